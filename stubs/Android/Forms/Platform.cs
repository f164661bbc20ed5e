// Stands in for Xamarin.Forms.Platform.Android: FormsAppCompatActivity (hosts the application:
// makes it current, starts it, shows its pages), Platform (the renderers of the elements on
// screen), WebViewRenderer, ElementChangedEventArgs and ExportRendererAttribute. Nothing is drawn:
// pages are marked platform-enabled and sent Appearing/Disappearing as they are shown and hidden,
// and the only renderer is the WebViewRenderer, which loads the view's source into a WebView.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private readonly HashSet<NavigationPage> watched = new HashSet<NavigationPage>();
        private List<Page> shown = new List<Page>();
        private Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            application.ModalPushed += (sender, e) => ShowPages();
            application.ModalPopped += (sender, e) => ShowPages();
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    ShowPages();
                }
            };
            application.SendStart();
            ShowPages();
        }

        /// <summary>
        /// Shows the top modal page, or else the main page, down through the current pages of the
        /// navigation pages: each is marked platform-enabled (so its alerts reach the device) and
        /// sent Appearing; pages no longer shown are sent Disappearing.
        /// </summary>
        private void ShowPages()
        {
            var pages = new List<Page>();
            var page = application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? application.MainPage;
            for (; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                pages.Add(page);
                page.IsPlatformEnabled = true;
                if (page is NavigationPage navigationPage && watched.Add(navigationPage))
                {
                    navigationPage.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName)
                        {
                            ShowPages();
                        }
                    };
                }
            }

            var hidden = shown.Except(pages).Reverse().ToList();
            var appearing = pages.Except(shown).ToList();
            shown = pages;
            hidden.ForEach(p => ((IPageController)p).SendDisappearing());
            appearing.ForEach(p => ((IPageController)p).SendAppearing());
        }
    }

    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IRegisterable> Renderers = new ConditionalWeakTable<VisualElement, IRegisterable>();

        /// <summary>
        /// The renderer of an element on screen, created once from the registered renderers with the
        /// activity as its context; null when none is registered for the element's type.
        /// </summary>
        public static IRegisterable GetRenderer(VisualElement element)
        {
            if (!Renderers.TryGetValue(element, out var renderer))
            {
                renderer = Internals.Registrar.Registered.GetHandlerForObject<IRegisterable>(element, Forms.Context);
                Renderers.Add(element, renderer);
                (renderer as WebViewRenderer)?.SetElement((WebView)element);
            }

            return renderer;
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs
        where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public class WebViewRenderer : IRegisterable
    {
        public WebViewRenderer(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public global::Android.Webkit.WebView Control { get; private set; }

        public WebView Element { get; private set; }

        public void SetElement(WebView element)
        {
            var oldElement = Element;
            if (oldElement == element)
            {
                return;
            }

            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
            }

            OnElementChanged(new ElementChangedEventArgs<WebView>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
            {
                Control = new global::Android.Webkit.WebView(Context);
                Control.SetWebViewClient(new global::Android.Webkit.WebViewClient());
            }

            Load();
        }

        private void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
            {
                Load();
            }
        }

        private void Load()
        {
            if (Element?.Source is UrlWebViewSource source && !string.IsNullOrEmpty(source.Url))
            {
                Control.LoadUrl(source.Url);
            }
        }
    }
}
