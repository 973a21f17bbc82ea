// Stand-in for Microsoft.Identity.Client (MSAL), the sign-in service. The served package can't sign
// in here: no Microsoft sign-in server, a placeholder client id, no interactive UI on this platform.
// Only the members the app calls. Interactive sign-in signs in the local user (STUB_SIGNIN_USER, else
// the OS user name) and keeps the account for the life of the application object; silent sign-in
// without that account throws MsalUiRequiredException, as the real one does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// Sign-in never leaves the process: builder settings and requested scopes are ignored, and the
    /// access token is a new GUID held in memory, where the real MSAL uses them to request tokens
    /// from the identity service.
    /// </summary>
    public interface IAccount
    {
        string Username { get; }
    }

    public class AuthenticationResult
    {
        public string AccessToken { get; internal set; }
    }

    public class MsalUiRequiredException : Exception
    {
        public MsalUiRequiredException(string message) : base(message) { }
    }

    public class PublicClientApplicationBuilder
    {
        public static PublicClientApplicationBuilder Create(string clientId) => new PublicClientApplicationBuilder();
        public PublicClientApplicationBuilder WithRedirectUri(string redirectUri) => this;
        public PublicClientApplicationBuilder WithIosKeychainSecurityGroup(string keychainSecurityGroup) => this;
        public IPublicClientApplication Build() => new PublicClientApplication();
    }

    public interface IPublicClientApplication
    {
        Task<IEnumerable<IAccount>> GetAccountsAsync();
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
        Task RemoveAsync(IAccount account);
    }

    class Account : IAccount
    {
        public string Username { get; set; }
        public string Token { get; set; }
    }

    class PublicClientApplication : IPublicClientApplication
    {
        internal Account SignedIn;

        public async Task<IEnumerable<IAccount>> GetAccountsAsync() => SignedIn == null ? new IAccount[0] : new IAccount[] { SignedIn };

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account) =>
            new AcquireTokenSilentParameterBuilder(this, account);

        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes) =>
            new AcquireTokenInteractiveParameterBuilder(this);

        public async Task RemoveAsync(IAccount account)
        {
            if (account == SignedIn) SignedIn = null;
        }
    }

    public class AcquireTokenSilentParameterBuilder
    {
        readonly PublicClientApplication app;
        readonly IAccount account;
        internal AcquireTokenSilentParameterBuilder(PublicClientApplication app, IAccount account) { this.app = app; this.account = account; }

        public async Task<AuthenticationResult> ExecuteAsync()
        {
            // Silent sign-in succeeds only for the very account object that interactive sign-in
            // stored and returns its unchanged token; nothing is refreshed.
            if (account == null || account != app.SignedIn)
                throw new MsalUiRequiredException("No account or login hint was passed to the AcquireTokenSilent call.");
            return new AuthenticationResult { AccessToken = app.SignedIn.Token };
        }
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        readonly PublicClientApplication app;
        internal AcquireTokenInteractiveParameterBuilder(PublicClientApplication app) => this.app = app;
        public AcquireTokenInteractiveParameterBuilder WithParentActivityOrWindow(object parent) => this;

        public async Task<AuthenticationResult> ExecuteAsync()
        {
            var name = Environment.GetEnvironmentVariable("STUB_SIGNIN_USER");
            if (string.IsNullOrEmpty(name)) name = Environment.UserName;
            app.SignedIn = new Account { Username = name, Token = Guid.NewGuid().ToString() };
            return new AuthenticationResult { AccessToken = app.SignedIn.Token };
        }
    }
}
