/*
 * Contract for an S3-backed file client. It exposes an observable list of remote files, the time
 * of its last update and its connection arguments. Refresh starts a reload of that list, and
 * UploadFile returns the info of the file it stored.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.FileNexus.Scaffolding;

public interface IS3FileClient : IDisposableReactiveObject
{
    void Refresh();
    DateTime LastUpdateTimestamp { get; }
    IObservableList<RemoteFileInfo> Links { get; }
    S3FileClientArguments Properties { get; }
    Task<RemoteFileInfo> UploadFile(string fileName, Stream fileStream);
}
