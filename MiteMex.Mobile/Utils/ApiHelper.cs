/*
 * Fetches teacher and event data from the app's web API and turns the JSON into model objects.
 * Each public method builds a relative path, calls GetAsStringAsync and deserializes the body with
 * Json.NET. GetAsStringAsync gets a fresh bearer-authenticated client from CreateClientAsync for
 * every request. It retries once when ShouldRetryOnWebExceptionStatus matches a listed network
 * failure. Exceptions climb back to the public method, which reports them and falls back to an
 * empty sequence or null; no state is shared between calls except the read-only retry list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MiteMex.Mobile.Models;
using Newtonsoft.Json;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

namespace MiteMex.Mobile.Utils
{
    /// <summary>
    /// Thin wrappers over the web API; each public call logs failures and returns an empty sequence
    /// or null rather than throwing.
    /// </summary>
    internal class ApiHelper
    {
        /// <summary>
        /// Network failures worth a single retry; any other status is rethrown at once.
        /// </summary>
        static readonly WebExceptionStatus[] retryExceptions = new WebExceptionStatus[]
        {
            WebExceptionStatus.ReceiveFailure,
            WebExceptionStatus.ConnectionClosed,
            WebExceptionStatus.ConnectFailure,
            WebExceptionStatus.KeepAliveFailure,
        };
        /// <summary>
        /// Pages are passed through unchanged; the view model starts at 1, so its first call
        /// requests "teachers/1".
        /// </summary>
        public static async Task<IEnumerable<Teacher>> GetTeachersAsync(int pageNumber)
        {
            try
            {
                // The endpoint is relative to API_URI, for example page 3 requests "teachers/3".
                return JsonConvert.DeserializeObject<IEnumerable<Teacher>>(await GetAsStringAsync($"teachers/{pageNumber}"));
            }
            catch (Exception ex)
            {
                // A failed request is reported here after GetAsStringAsync has already reported
                // it, so one failure can show up twice; parse errors are reported only here.
                Crashes.TrackError(ex);
            }

            // A failure therefore looks the same as an empty page: TeacherListViewModel sets
            // HasMoreItems from Any(), so a failed on-demand load stops further requests.
            return await Task.FromResult(Enumerable.Empty<Teacher>());
        }

        public static async Task<TeacherDetail> GetTeacherDetailAsync(int teacherId)
        {
            try
            {
                // A body that is the JSON literal null also deserializes to null, the same value
                // the catch path returns.
                return JsonConvert.DeserializeObject<TeacherDetail>(await GetAsStringAsync($"teachers/detail/{teacherId}"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            // Detail callers therefore have to check for null, while the list methods return an
            // empty sequence instead.
            return null;
        }

        /// <summary>
        /// For example, longitude -99.13, latitude 19.43 and distance 5 give
        /// "teachers/position/-99.13/19.43/5"; plain interpolation under a comma-decimal culture
        /// would have written "-99,13".
        /// </summary>
        public static async Task<IEnumerable<Teacher>> GetTeachersByPositionAsync(double longitude, double latitude, double distance)
        {
            try
            {
                // Doubles go into the path in the invariant format, whatever the device's culture.
                return JsonConvert.DeserializeObject<IEnumerable<Teacher>>(await GetAsStringAsync(FormattableString.Invariant($"teachers/position/{longitude}/{latitude}/{distance}")));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return await Task.FromResult(Enumerable.Empty<Teacher>());
        }

        public static async Task<IEnumerable<Event>> GetTeacherEventsAsync(int teacherId, int pageNumber)
        {
            try
            {
                // The teacher id comes before the page number in the path, for example teacher 7,
                // page 2 gives "eventitems/teacher/7/2".
                return JsonConvert.DeserializeObject<IEnumerable<Event>>(await GetAsStringAsync($"eventitems/teacher/{teacherId}/{pageNumber}"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return await Task.FromResult(Enumerable.Empty<Event>());
        }

        public static async Task<IEnumerable<Event>> GetEventsAsync(int pageNumber)
        {
            try
            {
                return JsonConvert.DeserializeObject<IEnumerable<Event>>(await GetAsStringAsync($"eventitems/{pageNumber}"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return await Task.FromResult(Enumerable.Empty<Event>());
        }

        public static async Task<EventDetail> GetEventDetailAsync(int eventId)
        {
            try
            {
                return JsonConvert.DeserializeObject<EventDetail>(await GetAsStringAsync($"eventitems/detail/{eventId}"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return null;
        }

        /// <summary>
        /// Unlike the paged event list, the position query deserializes into EventDetail items.
        /// </summary>
        public static async Task<IEnumerable<EventDetail>> GetEventsByPositionAsync(double longitude, double latitude,
            double distance)
        {
            try
            {
                return JsonConvert.DeserializeObject<IEnumerable<EventDetail>>(await GetAsStringAsync(FormattableString.Invariant($"eventitems/position/{longitude}/{latitude}/{distance}")));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return await Task.FromResult(Enumerable.Empty<EventDetail>());
        }

        public static async Task<IEnumerable<EventDetail>> GetEventsByTeacherAndPositionAsync(int teacherId, double longitude, double latitude,
            double distance)
        {
            try
            {
                // The teacher id leads the path, and the coordinates follow in the same longitude,
                // latitude, distance order as the other position queries.
                return JsonConvert.DeserializeObject<IEnumerable<EventDetail>>(await GetAsStringAsync(FormattableString.Invariant($"eventitems/teacher/position/{teacherId}/{longitude}/{latitude}/{distance}")));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return await Task.FromResult(Enumerable.Empty<EventDetail>());
        }

        /// <summary>
        /// The geo endpoints take no page number, so each returns its whole set in a single
        /// response.
        /// </summary>
        public static async Task<IEnumerable<Event>> GetGeoEventsAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<IEnumerable<Event>>(await GetAsStringAsync($"geo/eventitems"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return await Task.FromResult(Enumerable.Empty<Event>());
        }

        public static async Task<IEnumerable<Teacher>> GetGeoTeachersAsync()
        {
            try
            {
                return JsonConvert.DeserializeObject<IEnumerable<Teacher>>(await GetAsStringAsync($"geo/teachers"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return await Task.FromResult(Enumerable.Empty<Teacher>());
        }

        public static async Task<IEnumerable<Event>> GetGeoEventsForTeacherAsync(int teacherId)
        {
            try
            {
                return JsonConvert.DeserializeObject<IEnumerable<Event>>(await GetAsStringAsync($"geo/teachers/{teacherId}/eventitems"));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return await Task.FromResult(Enumerable.Empty<Event>());
        }

        /// <summary>
        /// Reads the body whatever the HTTP status, so an error page reaches the JSON parser.
        /// </summary>
        private static async Task<string> GetAsStringAsync(string uriString, bool retry = true)
        {
            // The client, and with it the token request, is created outside the try. A token
            // failure is therefore neither retried nor reported here; it reaches the public
            // method's catch instead.
            var client = await CreateClientAsync();
            try
            {
                // The relative path is resolved against BaseAddress. With a base ending in "/", as
                // the default API_URI has, "teachers/3" becomes ".../api/teachers/3"; a base
                // without the slash would lose its last segment.
                var response = await client.GetAsync(uriString);
                return await response.Content.ReadAsStringAsync();

            }
            catch (Exception ex)
            {
                // retry is false on the second attempt, so there is at most one retry per request.
                if (retry && ShouldRetryOnWebExceptionStatus(ex, retryExceptions))
                {
                    // The retry is recorded as an analytics event, not a crash; only the final
                    // failure is reported as a crash.
                    Analytics.TrackEvent("Warning", new Dictionary<string, string> { { "HttpErrorRetry", ex.InnerException?.Message ?? ex.Message } });
                    // The retry runs the whole method again, so it builds another client and asks
                    // for a token again.
                    return await GetAsStringAsync(uriString, false);
                }
                Crashes.TrackError(ex);
                // The rethrow keeps the original stack and hands the exception to the public
                // method's catch.
                throw;
            }
        } 

        private static bool ShouldRetryOnWebExceptionStatus(Exception ex, IList<WebExceptionStatus> status)
        {
            // HttpClient usually wraps the WebException, so the inner exception is checked too.
            var webEx = ex as WebException ?? ex.InnerException as WebException;

            // Failures that are not a WebException at either level, such as the
            // TaskCanceledException HttpClient raises on a timeout, are never retried.
            if (webEx == null) return false;

            if (webEx != null && status.Contains(webEx.Status))
                return true;

            return false;
        }

        /// <summary>
        /// Every request builds a new client and first gets a token, which may prompt the user to
        /// sign in.
        /// </summary>
        private static async Task<HttpClient> CreateClientAsync()
        {
            // The token comes first because it goes into the Authorization header that every
            // request from this client sends.
            var token = await AuthenticationHelper.GetAuthTokenAsync();
            var client = new HttpClient
            {
                BaseAddress = new Uri(Constants.API_URI),
                DefaultRequestHeaders =
                {
                    Authorization = new AuthenticationHeaderValue("Bearer", token)
                }
            };
            return client;
        }
    }
}
