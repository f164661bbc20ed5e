// Stand-in for Microsoft.Identity.Client (MSAL 2.x) (sign-in service, not served): the local account
// (MITEMEX_ACCOUNT) signs in at once; the signed-in account and its tokens are kept in the token-cache
// file "msal-token-cache.json" in the device data folder. An unreadable cache file is removed and the
// read throws an MsalException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MiteMex.Stubs;
using Newtonsoft.Json;

namespace Microsoft.Identity.Client
{
    public interface IAccount
    {
        AccountId HomeAccountId { get; }
    }

    public class AccountId
    {
        public AccountId(string identifier, string objectId)
        {
            Identifier = identifier;
            ObjectId = objectId;
        }

        public string Identifier { get; }
        public string ObjectId { get; }
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(string accessToken, string idToken, IAccount account)
        {
            AccessToken = accessToken;
            IdToken = idToken;
            Account = account;
        }

        public string AccessToken { get; }
        public string IdToken { get; }
        public IAccount Account { get; }
    }

    public class UIParent
    {
        /// <param name="activity">The platform's activity (Android) that hosts the sign-in.</param>
        public UIParent(object activity)
        {
            Activity = activity;
        }

        internal object Activity { get; }
    }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string errorMessage, Exception innerException = null)
            : base(errorMessage, innerException)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }

    public class MsalUiRequiredException : MsalException
    {
        public MsalUiRequiredException(string errorCode, string errorMessage)
            : base(errorCode, errorMessage)
        {
        }
    }

    public class PublicClientApplication
    {
        private const string Tenant = "identity-tenant.example";
        private static readonly object CacheLock = new object();

        /// <summary>
        /// Ignores the client ID and authority, which MSAL uses to pick the app registration and
        /// the sign-in endpoint; here every sign-in is the local account.
        /// </summary>
        public PublicClientApplication(string clientId, string authority)
        {
        }

        public string RedirectUri { get; set; }

        public Task<IEnumerable<IAccount>> GetAccountsAsync() =>
            Task.FromResult<IEnumerable<IAccount>>(ReadCache().Cast<IAccount>().ToList());

        public Task<AuthenticationResult> AcquireTokenSilentAsync(IEnumerable<string> scopes, IAccount account) =>
            AcquireTokenSilentAsync(scopes, account, null, false);

        public Task<AuthenticationResult> AcquireTokenSilentAsync(IEnumerable<string> scopes, IAccount account, string authority, bool forceRefresh)
        {
            if (account == null)
            {
                throw new MsalUiRequiredException("user_null", "No account was passed; the user must sign in.");
            }

            var entry = ReadCache().FirstOrDefault(e => e.Identifier == account.HomeAccountId?.Identifier)
                ?? throw new MsalUiRequiredException("no_tokens_found", "The account is not signed in; the user must sign in.");
            // Scopes are ignored and cached tokens never expire, unlike MSAL, which issues tokens
            // for the requested scopes and refreshes expired ones.
            return Task.FromResult(forceRefresh ? SignIn(entry.ObjectId) : entry.ToResult());
        }

        /// <summary>The user signs in as the local account.</summary>
        public Task<AuthenticationResult> AcquireTokenAsync(IEnumerable<string> scopes, UIParent parent) =>
            Task.FromResult(SignIn(Settings.Account()));

        /// <summary>
        /// Ignores the account and the parent and signs in at once, unlike MSAL, which shows an
        /// interactive sign-in.
        /// </summary>
        public Task<AuthenticationResult> AcquireTokenAsync(IEnumerable<string> scopes, IAccount account, UIParent parent) =>
            AcquireTokenAsync(scopes, parent);

        public Task RemoveAsync(IAccount account)
        {
            lock (CacheLock)
            {
                var entries = ReadCache();
                if (entries.RemoveAll(e => e.Identifier == account?.HomeAccountId?.Identifier) > 0)
                {
                    WriteCache(entries);
                }
            }

            return Task.CompletedTask;
        }

        private static AuthenticationResult SignIn(string objectId)
        {
            var entry = new CacheEntry
            {
                Identifier = $"{objectId}.{Tenant}",
                ObjectId = objectId,
                AccessToken = NewToken(),
                IdToken = NewToken()
            };
            lock (CacheLock)
            {
                var entries = ReadCache();
                entries.RemoveAll(e => e.Identifier == entry.Identifier);
                entries.Add(entry);
                WriteCache(entries);
            }

            return entry.ToResult();
        }

        private static string NewToken()
        {
            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            // Tokens are random opaque strings, unlike MSAL, whose ID token is a signed JWT
            // carrying the user's claims.
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static List<CacheEntry> ReadCache()
        {
            lock (CacheLock)
            {
                var path = Settings.DataFile("msal-token-cache.json");
                if (!File.Exists(path))
                {
                    return new List<CacheEntry>();
                }

                try
                {
                    var entries = JsonConvert.DeserializeObject<List<CacheEntry>>(File.ReadAllText(path));
                    if (entries == null || entries.Any(e => e?.Identifier == null || e.ObjectId == null))
                    {
                        throw new JsonException("The token cache holds no valid accounts.");
                    }

                    return entries;
                }
                catch (Exception ex) when (ex is JsonException || ex is IOException)
                {
                    File.Delete(path);
                    throw new MsalException("token_cache_unreadable", "The token cache could not be read.", ex);
                }
            }
        }

        private static void WriteCache(List<CacheEntry> entries) =>
            File.WriteAllText(Settings.DataFile("msal-token-cache.json"), JsonConvert.SerializeObject(entries, Formatting.Indented));

        private class CacheEntry : IAccount
        {
            public string Identifier { get; set; }
            public string ObjectId { get; set; }
            public string AccessToken { get; set; }
            public string IdToken { get; set; }

            [JsonIgnore]
            public AccountId HomeAccountId => new AccountId(Identifier, ObjectId);

            public AuthenticationResult ToResult() => new AuthenticationResult(AccessToken, IdToken, this);
        }
    }
}
