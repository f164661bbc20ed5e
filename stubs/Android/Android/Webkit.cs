// Stands in for Android.Webkit (Mono.Android): WebView, WebViewClient and IWebResourceRequest.
// The stand-in WebView renders nothing: loading fetches the page off the main thread, takes a
// content height from its text, then calls the client's OnPageFinished on the main thread. The
// height: scripts, styles and tags are stripped (<br> and the ends of block elements end a line),
// each non-blank line wraps at 40 characters (a phone's width), and each line is 24 px high.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.Webkit
{
    public interface IWebResourceRequest
    {
        Net.Uri Url { get; }
    }

    public class WebViewClient
    {
        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
#pragma warning disable 618
            return ShouldOverrideUrlLoading(view, request.Url.ToString());
#pragma warning restore 618
        }

        [Obsolete("deprecated")]
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return false;
        }
    }

    public class WebView
    {
        public const int LineHeight = 24;
        public const int LineLength = 40;
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        private WebViewClient client = new WebViewClient();
        private int loads;

        public WebView(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Url { get; private set; }

        /// <summary>Height of the loaded content, in CSS pixels.</summary>
        public int ContentHeight { get; private set; }

        /// <summary>0 while a page loads, 100 once OnPageFinished has run.</summary>
        public int Progress { get; private set; } = 100;

        /// <summary>Stand-in only: the colour last given to SetBackgroundColor, so the device can show it.</summary>
        public Color BackgroundColor { get; private set; } = new Color(-1);

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public void SetWebViewClient(WebViewClient client)
        {
            this.client = client ?? new WebViewClient();
        }

        public void LoadUrl(string url)
        {
            var load = ++loads;
            Url = url;
            Progress = 0;
            Task.Run(async () =>
            {
                var height = 0;
                try
                {
                    height = MeasureHeight(await Http.GetStringAsync(url).ConfigureAwait(false));
                }
                catch (Exception)
                {
                    // An unreachable page finishes as an empty one.
                }

                new Handler(Looper.MainLooper).Post(() =>
                {
                    if (load != loads)
                    {
                        return;
                    }

                    ContentHeight = height;
                    try
                    {
                        client.OnPageFinished(this, url);
                    }
                    finally
                    {
                        Progress = 100;
                    }
                });
            });
        }

        /// <summary>
        /// Stand-in only: the user follows a link in the page. As on a phone, the client decides first,
        /// and the view loads the address itself only when the client does not take it.
        /// </summary>
        public void FollowLink(string url)
        {
            if (!client.ShouldOverrideUrlLoading(this, new Request(Net.Uri.Parse(url))))
            {
                LoadUrl(url);
            }
        }

        private static int MeasureHeight(string html)
        {
            var text = Regex.Replace(html, @"<(script|style|head)\b.*?</\1\s*>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(Regex.Replace(text, @"\s+", " "), @"<br\s*/?>|</(p|div|h[1-6]|li|tr|table|ul|ol|blockquote|pre|section|article)\s*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty));
            return text.Split('\n').Sum(line => (line.Trim().Length + LineLength - 1) / LineLength) * LineHeight;
        }

        private sealed class Request : IWebResourceRequest
        {
            public Request(Net.Uri url)
            {
                Url = url;
            }

            public Net.Uri Url { get; }
        }
    }
}
