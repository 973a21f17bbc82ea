// Stand-in for Microsoft.Graph 4.x (Microsoft Graph / OneDrive client). The served 4.x needs
// Microsoft.Graph.Core 2.x, which is not served, and OneDrive is a server that can't be had here.
// Only the v4 members the app calls. Each call first runs the authentication provider on a request
// message, as the real client does; a call the provider did not authorize is refused. The signed-in
// user is STUB_SIGNIN_USER, else the OS user name. The drive's app folder is the local folder
// STUB_ONEDRIVE_FOLDER (default LocalApplicationData/OneDrive/AppRoot), so backups are real files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    /// <summary>
    /// Nothing goes over the network: each call only hands a request message to the authentication
    /// provider, then works on local files and returns items with no metadata, where the real
    /// client sends the request to Microsoft Graph and fills in what it returns.
    /// </summary>
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        readonly Func<HttpRequestMessage, Task> authenticate;
        public DelegateAuthenticationProvider(Func<HttpRequestMessage, Task> authenticateRequestAsyncDelegate) => authenticate = authenticateRequestAsyncDelegate;
        public Task AuthenticateRequestAsync(HttpRequestMessage request) => authenticate(request);
    }

    public class ServiceException : Exception
    {
        /// <summary>
        /// The real ServiceException is built from an Error object holding the code and message;
        /// this stub takes them as two strings and joins them into Message.
        /// </summary>
        public ServiceException(string code, string message) : base(code + ": " + message) { }
    }

    public class User
    {
        public string DisplayName { get; set; }
        public string Mail { get; set; }
        public string UserPrincipalName { get; set; }
        public Drive Drive { get; set; }
        public List<Drive> Drives { get; set; }
    }

    public class Drive { }

    public class DriveItem { }

    public class GraphServiceClient
    {
        readonly IAuthenticationProvider authenticationProvider;
        public GraphServiceClient(IAuthenticationProvider authenticationProvider) => this.authenticationProvider = authenticationProvider;
        public UserRequestBuilder Me => new UserRequestBuilder(this);

        internal async Task SendAsync(HttpMethod method, string url)
        {
            var request = new HttpRequestMessage(method, url);
            await authenticationProvider.AuthenticateRequestAsync(request);
            if (request.Headers.Authorization == null)
                throw new ServiceException("InvalidAuthenticationToken", "Access token is empty.");
        }
    }

    public class UserRequestBuilder
    {
        readonly GraphServiceClient client;
        internal UserRequestBuilder(GraphServiceClient client) => this.client = client;
        public UserRequest Request() => new UserRequest(client);
        public DriveRequestBuilder Drive => new DriveRequestBuilder(client);
    }

    public class UserRequest
    {
        readonly GraphServiceClient client;
        internal UserRequest(GraphServiceClient client) => this.client = client;

        public async Task<User> GetAsync()
        {
            await client.SendAsync(HttpMethod.Get, "me");
            var name = Environment.GetEnvironmentVariable("STUB_SIGNIN_USER");
            if (string.IsNullOrEmpty(name)) name = Environment.UserName;
            return new User { DisplayName = name, Mail = name + "@localhost", UserPrincipalName = name + "@localhost" };
        }
    }

    public class DriveRequestBuilder
    {
        readonly GraphServiceClient client;
        internal DriveRequestBuilder(GraphServiceClient client) => this.client = client;
        public DriveSpecialCollectionRequestBuilder Special => new DriveSpecialCollectionRequestBuilder(client);
    }

    public class DriveSpecialCollectionRequestBuilder
    {
        readonly GraphServiceClient client;
        internal DriveSpecialCollectionRequestBuilder(GraphServiceClient client) => this.client = client;
        public DriveItemRequestBuilder AppRoot => new DriveItemRequestBuilder(client, "");
    }

    /// <summary>An item of the app folder, by its path inside it ("" is the folder itself).</summary>
    public class DriveItemRequestBuilder
    {
        readonly GraphServiceClient client;
        readonly string path;
        internal DriveItemRequestBuilder(GraphServiceClient client, string path) { this.client = client; this.path = path; }
        public DriveItemRequestBuilder ItemWithPath(string path) => new DriveItemRequestBuilder(client, Path.Combine(this.path, path));
        public DriveItemRequest Request() => new DriveItemRequest(client, path);
        public DriveItemContentRequestBuilder Content => new DriveItemContentRequestBuilder(client, path);

        internal static string LocalFile(string path)
        {
            var folder = Environment.GetEnvironmentVariable("STUB_ONEDRIVE_FOLDER");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OneDrive", "AppRoot");
            return Path.Combine(folder, path);
        }

        internal static string Url(string path) => "me/drive/special/approot:/" + path + ":";

        internal static string ExistingFile(string path)
        {
            var file = LocalFile(path);
            if (!File.Exists(file)) throw new ServiceException("itemNotFound", "The resource could not be found.");
            return file;
        }
    }

    public class DriveItemRequest
    {
        readonly GraphServiceClient client;
        readonly string path;
        internal DriveItemRequest(GraphServiceClient client, string path) { this.client = client; this.path = path; }

        public async Task<DriveItem> GetAsync()
        {
            await client.SendAsync(HttpMethod.Get, DriveItemRequestBuilder.Url(path));
            DriveItemRequestBuilder.ExistingFile(path);
            return new DriveItem();
        }
    }

    public class DriveItemContentRequestBuilder
    {
        readonly GraphServiceClient client;
        readonly string path;
        internal DriveItemContentRequestBuilder(GraphServiceClient client, string path) { this.client = client; this.path = path; }
        public DriveItemContentRequest Request() => new DriveItemContentRequest(client, path);
    }

    public class DriveItemContentRequest
    {
        readonly GraphServiceClient client;
        readonly string path;
        internal DriveItemContentRequest(GraphServiceClient client, string path) { this.client = client; this.path = path; }

        public async Task<Stream> GetAsync()
        {
            await client.SendAsync(HttpMethod.Get, DriveItemRequestBuilder.Url(path) + "/content");
            // The file is read whole into a MemoryStream, where the real call streams the
            // download.
            return new MemoryStream(File.ReadAllBytes(DriveItemRequestBuilder.ExistingFile(path)));
        }

        public async Task<T> PutAsync<T>(Stream content) where T : DriveItem, new()
        {
            await client.SendAsync(HttpMethod.Put, DriveItemRequestBuilder.Url(path) + "/content");
            var file = DriveItemRequestBuilder.LocalFile(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var target = File.Create(file)) await content.CopyToAsync(target);
            // The returned item is empty, where the real call gives back the uploaded item's
            // metadata.
            return new T();
        }
    }
}
