/*
 * Makes every Xamarin.Forms WebView on Android draw with a transparent background, size its height
 * to the loaded page, and hand link navigation to an outside app. The assembly attribute registers
 * the renderer. OnElementChanged then attaches a client bound to the current Forms element. That
 * client's page-finished callback writes the measured content height back into the element's
 * HeightRequest.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Webkit;
using System.Threading.Tasks;
using MiteMex.Mobile.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebView = Android.Webkit.WebView;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(TransparentWebViewRenderer))]

namespace MiteMex.Mobile.Droid
{
    public class TransparentWebViewRenderer : WebViewRenderer
    {
        private Xamarin.Forms.WebView _xwebView;
        private WebView _webView;
        public TransparentWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // Each renderer's client resizes that renderer's own element.
            _xwebView = e.NewElement;
            _webView = Control;

            Control.SetBackgroundColor(Android.Graphics.Color.Transparent);

            _webView.SetWebViewClient(new ExtendedWebViewClient(Context, _xwebView));
        }

        private class ExtendedWebViewClient : WebViewClient
        {
            private Context _context;
            private Xamarin.Forms.WebView _xwebView;

            public ExtendedWebViewClient(Context context, Xamarin.Forms.WebView xwebView)
            {
                _context = context;
                _xwebView = xwebView;
            }

            public override async void OnPageFinished(WebView view, string url)
            {
				if (_xwebView != null)
                {

                    // Polls at most 10 times, 100 ms apart (about one second in all), while the
                    // page still reports a content height of zero.
                    int i = 10;
                    int lastHeight = view.ContentHeight; // added a variable to retain the last height to have a default
                    try
                    {
                        while (view.ContentHeight == 0 && i-- > 0)
                        {
                            await Task.Delay(100); // have to wait if there are logs to get the real height
                            lastHeight = view.ContentHeight;
                        }
                    }
                    finally
                    {
                        // If the height stays 0 through all ten waits, HeightRequest becomes the
                        // 100 floor; if it reads 450 after two waits, it becomes 450. The else
                        // branch reads ContentHeight again rather than using lastHeight.
                        _xwebView.HeightRequest = lastHeight <= 100 ? 100 : view.ContentHeight;
                    }
                }

                // Runs only after the polling ends, because the method awaits first.
                base.OnPageFinished(view, url);
            }

            //the below opens every link in the device's browser, including those with target="_blank"
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetData(request.Url);
                _context.StartActivity(intent);
                // Returning true stops the WebView from loading the URL itself.
                return true;
            }

			/// <summary>
			/// Applies the same external-app handoff for the string-URL form of the callback.
			/// </summary>
			[System.Obsolete]
			public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                var intent = new Intent(Intent.ActionView);
                intent.SetData(Uri.Parse(url));
                _context.StartActivity(intent);
                return true;
            }
        }
    }
}
