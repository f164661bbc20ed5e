// Replacement for Telerik UI for Xamarin's RadTabView and its TabViewItem, TabViewHeader and
// TabViewHeaderItem (outside UI library, not served): every item's header item sits in the header
// strip and every item's content in the content area, all as real children, but only the selected
// item's content is visible. Tapping an enabled header item selects its item.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public enum TabViewHeaderPosition
    {
        Top,
        Bottom,
    }

    public class RadTabView : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(
            nameof(Header), typeof(TabViewHeader), typeof(RadTabView), null,
            propertyChanged: (b, o, n) => ((RadTabView)b).OnHeaderChanged((TabViewHeader)o));

        public static readonly BindableProperty HeaderPositionProperty = BindableProperty.Create(
            nameof(HeaderPosition), typeof(TabViewHeaderPosition), typeof(RadTabView), TabViewHeaderPosition.Top,
            propertyChanged: (b, o, n) => ((RadTabView)b).Arrange());

        private readonly Grid contentArea = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
        private readonly ObservableCollection<TabViewItem> items = new ObservableCollection<TabViewItem>();
        private TabViewItem selected;

        public RadTabView()
        {
            Spacing = 0;
            items.CollectionChanged += (s, e) =>
            {
                foreach (TabViewItem item in e.NewItems ?? new TabViewItem[0])
                {
                    item.PropertyChanged += (o, a) => Sync();
                }

                Sync();
            };
            Header = new TabViewHeader();
        }

        public IList<TabViewItem> Items => items;

        public TabViewHeader Header
        {
            get => (TabViewHeader)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public TabViewHeaderPosition HeaderPosition
        {
            get => (TabViewHeaderPosition)GetValue(HeaderPositionProperty);
            set => SetValue(HeaderPositionProperty, value);
        }

        private void OnHeaderChanged(TabViewHeader oldHeader)
        {
            oldHeader?.Children.Clear();
            Arrange();
            Sync();
        }

        private void Arrange()
        {
            Children.Clear();
            if (Header != null && HeaderPosition == TabViewHeaderPosition.Top)
            {
                Children.Add(Header);
            }

            Children.Add(contentArea);
            if (Header != null && HeaderPosition == TabViewHeaderPosition.Bottom)
            {
                Children.Add(Header);
            }
        }

        /// <summary>
        /// Only a header tap changes tabs in this stub; a swipe over the content does nothing,
        /// though the library can switch tabs that way.
        /// </summary>
        private void Select(TabViewHeaderItem header)
        {
            var item = items.FirstOrDefault(i => i.Header == header);
            if (item != null && header.IsEnabled)
            {
                selected = item;
                Sync();
            }
        }

        private void Sync()
        {
            if (selected == null || !items.Contains(selected))
            {
                selected = items.FirstOrDefault();
            }

            foreach (var item in items)
            {
                var isSelected = item == selected;
                if (item.Header != null)
                {
                    item.Header.Owner = this;
                    item.Header.IsSelected = isSelected;
                    if (Header != null && item.Header.Parent != Header)
                    {
                        Header.Children.Add(item.Header);
                    }
                }

                if (item.Content != null)
                {
                    // Visibility is set before the content joins the tree, so a hidden tab's
                    // content never counts as shown.
                    item.Content.IsVisible = isSelected;
                    if (item.Content.Parent != contentArea)
                    {
                        contentArea.Children.Add(item.Content);
                    }
                }
            }
        }

        internal static void OnHeaderTapped(TabViewHeaderItem header)
        {
            header.Owner?.Select(header);
        }
    }

    public class TabViewItem : BindableObject
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(
            nameof(Header), typeof(TabViewHeaderItem), typeof(TabViewItem));

        public static readonly BindableProperty ContentProperty = BindableProperty.Create(
            nameof(Content), typeof(View), typeof(TabViewItem));

        public TabViewHeaderItem Header
        {
            get => (TabViewHeaderItem)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
    }

    public class TabViewHeader : StackLayout
    {
        public TabViewHeader()
        {
            Orientation = StackOrientation.Horizontal;
            Spacing = 0;
        }
    }

    public class TabViewHeaderItem : TemplatedView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(TabViewHeaderItem));

        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected), typeof(bool), typeof(TabViewHeaderItem), false);

        public TabViewHeaderItem()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => RadTabView.OnHeaderTapped(this);
            GestureRecognizers.Add(tap);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        internal RadTabView Owner { get; set; }
    }
}
