/*
 * Holds the fixed settings shared across the app. These are the API and storage base addresses,
 * which environment variables can override, and the B2C application, tenant, scope, policy and
 * authority values. It also holds URL templates for stored teacher and event content.
 */
using System;

namespace MiteMex.Mobile.Utils
{
    internal static class Constants
    {
        /// <summary>
        /// The MITEMEX_API_URI setting points the app at another server.
        /// </summary>
        internal static readonly string API_URI = Environment.GetEnvironmentVariable("MITEMEX_API_URI") ?? "https://www.portal-api.example/api/";
        internal const string API_ID = "YOUR_API_ID";

        //B2C
        internal const string APPLICATION_ID = "YOUR_APPLICATION_ID";
        internal const string TENANT = "identity-tenant.example";
        internal static readonly string[] SCOPES = { $"https://{TENANT}/mobileapi/read_data" };
        /// <summary>
        /// Later fields are built from this tenant-specific base, so it must be declared before
        /// them.
        /// </summary>
        internal static readonly string AUTHORITY_BASE = $"https://login.microsoftonline.com/tfp/{TENANT}/";
        internal const string SMALL_IMAGES_FOLDER = "sm";
        internal const string MEDIUM_IMAGES_FOLDER = "md";
        internal const string POLICY_SIGNUP_SIGNIN = "B2C_1_MobileSignInUp";
        /// <summary>
        /// Static readonly initializers run in declaration order, so this must stay below
        /// AUTHORITY_BASE. POLICY_SIGNUP_SIGNIN is a const and is always available.
        /// </summary>
        internal static readonly string AUTHORITY = $"{AUTHORITY_BASE}{POLICY_SIGNUP_SIGNIN}";

        //Storage Account
        internal static readonly string STORAGE_ACCOUT_URL = Environment.GetEnvironmentVariable("MITEMEX_STORAGE_URL") ?? "https://blobs.example";
        /// <summary>
        /// The doubled braces survive interpolation as {0} and {1}. The result is a format string
        /// of the storage URL plus /teachers-bio/{0}/{1}.html, to be filled by a later
        /// string.Format.
        /// </summary>
        internal static readonly string TEACHER_CONTENT_URL_TEMPLATE = $"{STORAGE_ACCOUT_URL}/teachers-bio/{{0}}/{{1}}.html";
        internal static string EVENT_CONTENT_URL_TEMPLATE = $"{STORAGE_ACCOUT_URL}/events-description/{{0}}/{{1}}.html";
        internal static readonly string TEACHER_IMAGE_URL_TEMPLATE = $"{STORAGE_ACCOUT_URL}/teachers-images/{{0}}/{{1}}.jpg";
        internal static string EVENT_IMAGE_URL_TEMPLATE = $"{STORAGE_ACCOUT_URL}/events-images/{{0}}/{{1}}.jpg";
        internal static readonly string PRIVACY_POLICY_URL = $"{STORAGE_ACCOUT_URL}/privacy-policy.html";
    }
}
