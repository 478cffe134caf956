/*
 * Defines the share server's request and response shapes and a RestEase interface for creating
 * shares, reading a share and uploading a file. ShareRecord and UploadResult compare and hash by
 * value over all their string fields. IShareApi's static constructor reads the assembly version
 * and falls back to a resource string when the version is null. ResourceStrings serves those
 * strings from one lazily built table, which reads an embedded resource stream, decrypts it and
 * keys each string by its byte position.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
namespace LorraLia.Loader.Shared.Api
{
    /// <summary>	
    /// Shared content record returned by the share server.	
    /// </summary>	
    public sealed class ShareRecord : System.IEquatable<ShareRecord>
    {
        /// <summary>
        /// Equals checks this type as well as the fields, and it also seeds the hash.
        /// </summary>
        private System.Type EqualityContract => typeof(ShareRecord);
        private string userName;
        public string UserName { get => userName; set => userName = value; }
        private string content;
        public string Content { get => content; set => content = value; }
        public static bool operator !=(ShareRecord left, ShareRecord right) => !(left == right);
        /// <summary>
        /// Two null operands are equal by reference, and a null left side with a non-null right
        /// side gives false.
        /// </summary>
        public static bool operator ==(ShareRecord left, ShareRecord right) => ReferenceEquals(left, right) || (!(left is null) && left.Equals(right));
        /// <summary>
        /// Each step multiplies the running hash by -1521134295 and adds the next field's hash, so
        /// field order changes the result; a null field adds 0.
        /// </summary>
        public override int GetHashCode() => (System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.userName)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.content);
        public override bool Equals(object other) => this.Equals(other as ShareRecord);
        public bool Equals(ShareRecord other) => ReferenceEquals(this, other) || !(other is null) && this.EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this.userName, other.userName) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this.content, other.content);
        /// <summary>
        /// Returns a shallow copy, because the strings are immutable and are shared rather than
        /// duplicated.
        /// </summary>
        public ShareRecord Clone() => new ShareRecord(this);
        private ShareRecord(ShareRecord other) {
            this.userName = other.userName;
            this.content = other.content;
        }
        #pragma warning disable 1591
        public ShareRecord() {}
    }
}
namespace LorraLia.Loader.Shared.Api
{
    /// <summary>	
    /// Interface IShareApi to simplify implement new instance of a proxy class exutable to communicate with server.	
    /// </summary>	
    public partial interface IShareApi {
        /// <summary>
        /// The body request is serialized as the POST body, and the server's reply is read as the
        /// new share's EntityId.
        /// </summary>
        [RestEase.PostAttribute("api/share/new")]
        System.Threading.Tasks.Task<EntityId> CreateShare([RestEase.BodyAttribute] ContentRequest request);
        /// <summary>
        /// shareId is placed in the URL path in place of {shareId}.
        /// </summary>
        [RestEase.PostAttribute("api/share/{shareId}")]
        System.Threading.Tasks.Task<ShareRecord> ReadShare([RestEase.PathAttribute("shareId")] string shareId);
        /// <summary>
        /// Returns the full RestEase Response, so callers can inspect the HTTP status and headers
        /// before reading the UploadResult.
        /// </summary>
        [RestEase.PostAttribute("api/share/uploadFile")]
        System.Threading.Tasks.Task<RestEase.Response<UploadResult>> UploadFile([RestEase.BodyAttribute] System.Net.Http.HttpContent content);
        /// <summary>
        /// Runs once, before either static field is first read, so ClientVersionText is never left
        /// unset.
        /// </summary>
        static IShareApi() {
            ClientVersion = typeof(LorraLia.Loader.Shared.Api.IShareApi).Assembly.GetName().Version;
            // If the version is null, text from the resource table under key 8939 is used; that
            // first access builds the whole string table.
            ClientVersionText = ClientVersion?.ToString() ?? ResourceStrings.GetString(8939);
        }
        public static readonly System.Version ClientVersion;
        public static readonly string ClientVersionText;
    }
    /// <summary>	
    /// Result of a file upload.	
    /// </summary>	
    public sealed class UploadResult : System.IEquatable<UploadResult>
    {
        private System.Type EqualityContract => typeof(UploadResult);
        private string uploadedFileName;
        public string UploadedFileName { get => uploadedFileName; set => uploadedFileName = value; }
        private string url;
        public string Url { get => url; set => url = value; }
        private string id;
        public string Id { get => id; set => id = value; }
        public static bool operator !=(UploadResult left, UploadResult right) => !(left == right);
        public static bool operator ==(UploadResult left, UploadResult right) => ReferenceEquals(left, right) || (!(left is null) && left.Equals(right));
        /// <summary>
        /// Uses the same multiply-and-add chain as ShareRecord, over three fields.
        /// </summary>
        public override int GetHashCode() => ((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.uploadedFileName)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.url)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.id);
        public override bool Equals(object other) => this.Equals(other as UploadResult);
        public bool Equals(UploadResult other) => ReferenceEquals(this, other) || !(other is null) && this.EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this.uploadedFileName, other.uploadedFileName) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this.url, other.url) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this.id, other.id);
        public UploadResult Clone() => new UploadResult(this);
        private UploadResult(UploadResult other) {
            this.uploadedFileName = other.uploadedFileName;
            this.url = other.url;
            this.id = other.id;
        }
        #pragma warning disable 1591
        public UploadResult() {}
    }
}
/// <summary>	
/// Provides access to the strings stored in the assembly resources.	
/// </summary>	
internal sealed class ResourceStrings {
    /// <summary>
    /// Throws KeyNotFoundException when no string was stored under the key.
    /// </summary>
    public static string GetString(int key) => ResourceStrings.StringTable.Instance.Get(key);
    public static string XorString(int key) {
        var chars = "".ToCharArray();
        // XORs each character with 98 and then with the key, working from the last character to
        // the first.
        for (var i = chars.Length - 1; i >= 0; i--) {
            chars[i] = (char)(chars[i] ^ 98 ^ key);
        }
        return new string(chars);
    }
    #pragma warning disable 1591
    public ResourceStrings() {}
    
    private delegate string StringDecoder(int key);
    
    /// <summary>	
    /// Table of the resource strings, keyed by their position in the resource.	
    /// </summary>	
    private sealed class StringTable {
        #pragma warning disable 1591
        private StringTable() {
            // The resource name comes from the decoder with key 0, and the decrypted stream is
            // read in full as BinaryReader length-prefixed strings.
            MemoryStream stream = AesStreamDecryptor.DecryptStream(typeof(ResourceStrings.StringTable).GetTypeInfo().Assembly.GetManifestResourceStream(resourceNameDecoder.Invoke(0)));
            var reader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            var length = stream.Length;
            // Each key is the string's starting position plus 80, XORed with 12537; for position 0
            // this is 80 ^ 12537 = 12457. Positions only increase, so Add never sees a duplicate
            // key.
            while (stream.Position < length) {
                strings.Add(unchecked((int)stream.Position + 80) ^ 12537, reader.ReadString());
            }
        }
        #pragma warning restore 1591
        private static readonly StringDecoder resourceNameDecoder = new StringDecoder(ResourceStrings.XorString);
        /// <summary>
        /// This must stay below resourceNameDecoder, because static initializers run in source
        /// order and the constructor uses that decoder.
        /// </summary>
        public static readonly ResourceStrings.StringTable Instance = new ResourceStrings.StringTable();
        /// <summary>	
        /// Returns the resource string stored under the given key.	
        /// </summary>	
        /// <param name="key">The string key.</param>	
        /// <returns>System.String.</returns>	
        public string Get(int key) => strings[key];
        /// <summary>
        /// Filled only in the constructor, so lookups after construction read a fixed table.
        /// </summary>
        private Dictionary<int, string> strings;
    }
}
