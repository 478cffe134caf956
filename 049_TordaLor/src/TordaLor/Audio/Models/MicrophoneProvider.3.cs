/*
 * Lists active NAudio capture endpoints as MicrophoneLineData, with the All entry first, and keeps
 * a DynamicData SourceList in step with that list by adding new lines and removing lines that have
 * gone. SubscribeToNotifications registers notificationClient with the same device enumerator. Log
 * messages come from StringTable, which on first use loads every string from an embedded resource
 * into a dictionary keyed by each string's byte offset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using DynamicData;
using NAudio.CoreAudioApi;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Audio.Models
{
    internal sealed class MicrophoneProvider : DisposableReactiveObject, IMicrophoneProvider
    {
        private static readonly IFluentLog Log = typeof(MicrophoneProvider).PrepareLogger();
        /// <summary>
        /// Both periods are computed once, when the type is initialized: the first from the value
        /// for 26 in milliseconds, the second from the value for 27 in seconds.
        /// </summary>
        private static readonly TimeSpan ThrottlePeriod = TimeSpan.FromMilliseconds(emfebgkdsr.esrvetxxoz(26));
        private static readonly TimeSpan RecheckPeriod = TimeSpan.FromSeconds(emfebgkdsr.esrvetxxoz(27));
        private readonly SourceList<MicrophoneLineData> lines;
        private readonly MultimediaNotificationClient notificationClient;
        private readonly MMDeviceEnumerator deviceEnumerator;
        private readonly ReadOnlyObservableCollection<MicrophoneLineData> microphones;
        /// <summary>
        /// Re-enumerates the active capture endpoints on every call and returns the first one whose
        /// ID equals deviceId, or null when none matches.
        /// </summary>
        public MMDevice GetMixerControl(string deviceId)
        {
            return EnumerateCaptureDevices().FirstOrDefault(delegate (MMDevice microphoneLineData)
            {
                return microphoneLineData.ID == deviceId;
            });
        }

        public ReadOnlyObservableCollection<MicrophoneLineData> Microphones
        {
            get
            {
                return (ReadOnlyObservableCollection<MicrophoneLineData>)microphones;
            }
        }

        /// <summary>
        /// A nonzero result code from registration throws an ApplicationException that carries the
        /// code, so the second debug line is logged only on success.
        /// </summary>
        private void SubscribeToNotifications()
        {
            Log.Debug(string.Format(StringTable.GetString(5977), deviceEnumerator));
            int num = deviceEnumerator.RegisterEndpointNotificationCallback(notificationClient);
            if (num != 0)
            {
                throw new ApplicationException(string.Format(StringTable.GetString(5900), deviceEnumerator, num));
            }
            Log.Debug(string.Format(StringTable.GetString(6337), deviceEnumerator));
        }

        /// <summary>
        /// Lazy: each iteration queries the devices again, always yields All first, then one line
        /// per active capture endpoint with its ID and friendly name.
        /// </summary>
        private IEnumerable<MicrophoneLineData> EnumerateMicrophoneLines()
        {
            yield return MicrophoneLineData.All;
            foreach (MMDevice enumerateAudioEndPoint in EnumerateCaptureDevices())
            {
                yield return new MicrophoneLineData(enumerateAudioEndPoint.ID, enumerateAudioEndPoint.FriendlyName);
            }
        }

        private IEnumerable<MMDevice> EnumerateCaptureDevices()
        {
            return deviceEnumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
        }

        /// <summary>
        /// The Unit argument is ignored, so every trigger produces a fresh enumeration.
        /// </summary>
        private IEnumerable<MicrophoneLineData> GetLines(Unit trigger)
        {
            return EnumerateMicrophoneLines();
        }

        private void UpdateLines(IEnumerable<MicrophoneLineData> newLines)
        {
            Log.Debug(StringTable.GetString(6332) + lines.Items.DumpToTable(StringTable.GetString(6263)) + StringTable.GetString(6259) + newLines.DumpToTable(StringTable.GetString(6263)));
            // Except uses MicrophoneLineData equality. For example, current {All, A} and new {All,
            // B} adds B and then removes A, and All is never touched. A lazy newLines is
            // enumerated once for each use here.
            MicrophoneLineData[] array = newLines.Except(lines.Items).ToArray();
            if (array.Any())
            {
                Log.Debug(StringTable.GetString(6220) + array.DumpToTextRaw());
                ((ISourceList<MicrophoneLineData>)lines).AddRange((IEnumerable<MicrophoneLineData>)array);
            }
            MicrophoneLineData[] array2 = lines.Items.Except(newLines).ToArray();
            if (array2.Any())
            {
                Log.Debug(StringTable.GetString(6178) + array2.DumpToTextRaw());
                ((ISourceList<MicrophoneLineData>)lines).RemoveMany((IEnumerable<MicrophoneLineData>)array2);
            }
        }
    }
}

internal sealed class StringTable
{
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an id that has no entry.
    /// </summary>
    public static string GetString(int id)
    {
        return ResourceTable.Instance.Lookup(id);
    }

    /// <summary>
    /// XORs each character of the fixed string with 130 and with seed. ResourceTable calls this
    /// with seed 0 to get the resource name.
    /// </summary>
    public static string DecodeString(int seed)
    {
        char[] array = "îäÔË".ToCharArray();
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = (char)(array[i] ^ 130 ^ seed);
        }
        return new string(array);
    }

    private sealed class ResourceTable
    {
        /// <summary>
        /// This must stay above Instance, because static fields initialize in textual order and the
        /// constructor calls decoder.
        /// </summary>
        private static readonly StringDecoder decoder = DecodeString;
        public static readonly ResourceTable Instance = new ResourceTable();
        private Dictionary<int, string> entries;

        static ResourceTable()
        {
        }

        /// <summary>
        /// Reads length-prefixed strings until the end of the stream. Each key is the string's
        /// start offset plus 99, XORed with 539366620. Offsets strictly increase and the XOR maps
        /// distinct values to distinct values, so Add never meets a duplicate key.
        /// </summary>
        private ResourceTable()
        {
            Stream stream = emfebgkdtf.esrvetxxre(Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder(0)));
            BinaryReader binaryReader = new BinaryReader(stream);
            entries = new Dictionary<int, string>();
            long length = stream.Length;
            while (stream.Position < length)
            {
                entries.Add(((int)stream.Position + 99) ^ 539366620, binaryReader.ReadString());
            }
        }

        public string Lookup(int id)
        {
            return entries[id];
        }
    }

    private delegate string StringDecoder(int seed);
}
