/*
 * Wraps one shared MSAL PublicClientApplication for Azure AD B2C sign-in and provides the token,
 * account and identifier the rest of the app needs. The static constructor builds the client from
 * Constants. Each public getter goes through AuthenticateAsync, which tries the token cache
 * silently first and falls back to an interactive prompt hosted by UIParent. Failures are reported
 * to App Center Crashes: the getters rethrow them, while AuthenticateAsync swallows them and
 * returns null. LogoutAsync empties the account cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MiteMex.Mobile.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Identity.Client;
using Xamarin.Forms;

namespace MiteMex.Mobile.Utils
{
    public static class AuthenticationHelper
    {
        /// <summary>
        /// Passed unchanged to the interactive sign-in calls; it stays null unless a caller assigns
        /// it before a prompt is needed.
        /// </summary>
        public static UIParent UIParent { get; set; } = null;

        static AuthenticationHelper()
        {
            var clientApplication = new PublicClientApplication(Constants.APPLICATION_ID, Constants.AUTHORITY);
            // The redirect URI is built from the application id in the msal{id}://auth form that
            // MSAL public clients use to return from the browser.
            clientApplication.RedirectUri = $"msal{Constants.APPLICATION_ID}://auth";
            AuthenticationClient = clientApplication;
        }

        public static PublicClientApplication AuthenticationClient { get; }

        public static async Task<string> GetAuthTokenAsync()
        {
            try
            {
                return (await AuthenticateAsync()).AccessToken;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                throw;
            }
        }

        public static async Task<string> GetAuthIdTokenAsync()
        {
            try
            {
                return (await AuthenticateAsync()).IdToken;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                throw;
            }
        }

        public static async Task<IAccount> GetUserAsync()
        {
            try
            {
                return (await AuthenticateAsync()).Account;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                throw;
            }
        }

        /// <summary>
        /// Picks the cached account whose id matches the sign-up/sign-in policy and passes the
        /// authority explicitly; unlike AuthenticateAsync, it rethrows every failure after tracking
        /// it.
        /// </summary>
        public static async Task<AuthenticationResult> AuthenticateAsync_Old()
        {
            var users = await AuthenticationClient.GetAccountsAsync();
            try
            {
                return await AuthenticationClient.AcquireTokenSilentAsync(Constants.SCOPES,
                    GetAccountByPolicy(users, Constants.POLICY_SIGNUP_SIGNIN), Constants.AUTHORITY, false);
            }
            catch (MsalUiRequiredException)
            {
                try
                {
                    return await AuthenticationClient.AcquireTokenAsync(Constants.SCOPES,
                        GetAccountByPolicy(users, Constants.POLICY_SIGNUP_SIGNIN), UIParent);
                }
                catch (MsalException ex)
                {
                    Crashes.TrackError(ex);
                    throw;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                throw;
            }
        }

        public static async Task<AuthenticationResult> AuthenticateAsync(bool retry = false)
        {
            AuthenticationResult result = null;
            // Only the first cached account is used; currentAccount is null when the cache is
            // empty.
            var currentAccount = (await AuthenticationClient.GetAccountsAsync()).FirstOrDefault();
            try
            {
                result = await AuthenticationClient.AcquireTokenSilentAsync(Constants.SCOPES, currentAccount);
            }
            catch (MsalUiRequiredException ex)
            {
                try
                {
                    // Interactive sign-in; an MSAL failure here is tracked, and result stays null.
                    result = await AuthenticationClient.AcquireTokenAsync(Constants.SCOPES, UIParent);
                }
                catch (MsalException mex)
                {
                    Crashes.TrackError(mex);
                }
            }
            catch (Exception ex)
            {
                // With retry set and an account present, any non-UI failure removes that account
                // and tries once more. The inner call passes retry as false, so there is at most
                // one retry. Otherwise the error is only tracked.
                if (retry && currentAccount != null)
                {
                    await AuthenticationClient.RemoveAsync(currentAccount);
                    result = await AuthenticateAsync();
                }
                else
                {
                    Crashes.TrackError(ex);
                }
            }

            return result;
        }

        public static async Task<string> GetIdentifierAsync()
        {
            // The identifier comes from the account returned by AuthenticateAsync, so reading it
            // can trigger an interactive sign-in.
            return (await GetUserAsync()).HomeAccountId.Identifier;
        }

        public static async Task LogoutAsync()
        {
            // Removes every cached account, so the next AuthenticateAsync has no account to use
            // silently.
            foreach (var user in await AuthenticationClient.GetAccountsAsync())
            {
                await AuthenticationClient.RemoveAsync(user);
            }
        }

        /// <summary>
        /// Returns the first account whose ObjectId, cut at its first '.', ends with the policy
        /// name ignoring case, or null if none does. For example,
        /// "1a2b-b2c_1_mobilesigninup.tenant" becomes "1a2b-b2c_1_mobilesigninup", which matches
        /// B2C_1_MobileSignInUp.
        /// </summary>
        private static IAccount GetAccountByPolicy(IEnumerable<IAccount> accounts, string policy)
        {
            foreach (var account in accounts)
            {
                var userIdentifier = account.HomeAccountId.ObjectId.Split('.')[0];
                if (userIdentifier.EndsWith(policy.ToLower(), StringComparison.InvariantCultureIgnoreCase))
                    return account;
            }

            return null;
        }
        private static string Base64UrlDecode(string s)
        {
            // Maps the URL-safe alphabet back to standard Base64 before decoding.
            s = s.Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of four with '='. A 6-character input gets (4 - 6 % 4) % 4 = 2
            // pad characters; an 8-character input gets (4 - 0) % 4 = 0.
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            var byteArray = Convert.FromBase64String(s);
            var decoded = Encoding.UTF8.GetString(byteArray, 0, byteArray.Count());
            return decoded;
        }
    }
}
