// Replacement for Telerik UI for Xamarin's RadListView (outside UI library, not served): a
// StackLayout with one child view per item of ItemsSource (the ItemTemplate's cell view, with the
// item as its BindingContext), following collection changes, which as with the native list must come
// on the main thread (else they throw). Tapping an item view raises ItemTapped; ScrollItemIntoView
// on the last item asks a load-on-demand source for more.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    public class RadListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView), null,
            propertyChanged: (b, o, n) => ((RadListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(RadListView), null,
            propertyChanged: (b, o, n) => ((RadListView)b).Rebuild());

        public static readonly BindableProperty LayoutDefinitionProperty = BindableProperty.Create(
            nameof(LayoutDefinition), typeof(ListViewLayoutBase), typeof(RadListView), null,
            propertyChanged: (b, o, n) => ((RadListView)b).OnLayoutChanged((ListViewLayoutBase)o, (ListViewLayoutBase)n));

        public static readonly BindableProperty IsLoadOnDemandEnabledProperty = BindableProperty.Create(
            nameof(IsLoadOnDemandEnabled), typeof(bool), typeof(RadListView), false);

        public RadListView()
        {
            Spacing = 0;
        }

        public event EventHandler<ItemTapEventArgs> ItemTapped;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ListViewLayoutBase LayoutDefinition
        {
            get => (ListViewLayoutBase)GetValue(LayoutDefinitionProperty);
            set => SetValue(LayoutDefinitionProperty, value);
        }

        public bool IsLoadOnDemandEnabled
        {
            get => (bool)GetValue(IsLoadOnDemandEnabledProperty);
            set => SetValue(IsLoadOnDemandEnabledProperty, value);
        }

        /// <summary>
        /// This stub stores the mode but never reads it, while the library uses it to decide how
        /// load-on-demand asks for more items.
        /// </summary>
        public LoadOnDemandMode LoadOnDemandMode { get; set; }

        /// <summary>
        /// The three item styles are only stored here and never applied to item views, unlike the
        /// library, which styles its items with them.
        /// </summary>
        public ListViewItemStyle ItemStyle { get; set; }

        public ListViewItemStyle SelectedItemStyle { get; set; }

        public ListViewItemStyle PressedItemStyle { get; set; }

        /// <summary>
        /// Brings the item into view; reaching the last item of a load-on-demand source while
        /// IsLoadOnDemandEnabled asks that source for more.
        /// </summary>
        public void ScrollItemIntoView(object item)
        {
            // Nothing scrolls in this stub, unlike the library, which moves the item into view;
            // the only effect is the load-on-demand request below, whose task is not awaited.
            if (IsLoadOnDemandEnabled && ItemsSource is ListViewLoadOnDemandCollection source
                && source.Count > 0 && Equals(source[source.Count - 1], item))
            {
                _ = source.LoadMoreAsync();
            }
        }

        private void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldNotifier)
            {
                oldNotifier.CollectionChanged -= OnCollectionChanged;
            }

            if (newSource is INotifyCollectionChanged newNotifier)
            {
                newNotifier.CollectionChanged += OnCollectionChanged;
            }

            Rebuild();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Device.IsInvokeRequired)
            {
                throw new InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
            }

            if (sender != ItemsSource)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
            {
                for (var i = 0; i < e.NewItems.Count; i++)
                {
                    Children.Insert(e.NewStartingIndex + i, CreateView(e.NewItems[i]));
                }
            }
            else
            {
                Rebuild();
            }
        }

        private void Rebuild()
        {
            Children.Clear();
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                Children.Add(CreateView(item));
            }
        }

        private View CreateView(object item)
        {
            var content = ItemTemplate?.CreateContent();
            var view = (content as ListViewTemplateCell)?.View ?? content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            ApplyLength(view);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => ItemTapped?.Invoke(this, new ItemTapEventArgs(item));
            view.GestureRecognizers.Add(tap);
            return view;
        }

        private void OnLayoutChanged(ListViewLayoutBase oldLayout, ListViewLayoutBase newLayout)
        {
            if (oldLayout != null)
            {
                oldLayout.PropertyChanged -= OnLayoutPropertyChanged;
            }

            if (newLayout != null)
            {
                newLayout.PropertyChanged += OnLayoutPropertyChanged;
            }

            OnLayoutPropertyChanged(this, EventArgs.Empty);
        }

        private void OnLayoutPropertyChanged(object sender, EventArgs e)
        {
            var layout = LayoutDefinition;
            Orientation = (layout as ListViewLinearLayout)?.Orientation ?? StackOrientation.Vertical;
            Spacing = layout == null ? 0 : Orientation == StackOrientation.Vertical ? layout.VerticalItemSpacing : layout.HorizontalItemSpacing;
            foreach (var view in Children)
            {
                ApplyLength(view);
            }
        }

        private void ApplyLength(View view)
        {
            var length = LayoutDefinition?.ItemLength ?? -1;
            if (length > 0 && Orientation == StackOrientation.Vertical)
            {
                view.HeightRequest = length;
            }
            else if (length > 0)
            {
                view.WidthRequest = length;
            }
        }
    }
}
