using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Windows.Media.Animation;
using Squirrel;
using Microsoft.Win32;

#pragma warning disable CA2007
#pragma warning disable CS4014
#pragma warning disable CS8826

// ReSharper disable All
#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 618
#pragma warning disable 649
#pragma warning disable 693
#pragma warning disable 1057
#pragma warning disable 1591
#pragma warning disable 1998
