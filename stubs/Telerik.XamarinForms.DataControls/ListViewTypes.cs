// Replacement for Telerik UI for Xamarin's RadListView companion types (outside UI library, not
// served): the template cell, the layout definitions, the item style and the tap event data.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
    public enum LoadOnDemandMode
    {
        Automatic,
        Manual,
    }

    /// <summary>
    /// Holds only None and Top; Telerik's BorderLocation also names the other sides.
    /// </summary>
    public enum BorderLocation
    {
        None,
        Top,
    }

    public class ListViewTemplateCell : BindableObject
    {
        public View View { get; set; }
    }

    public class ItemTapEventArgs : EventArgs
    {
        public ItemTapEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class ListViewItemStyle
    {
        public Color BackgroundColor { get; set; }

        public double BorderWidth { get; set; }

        public BorderLocation BorderLocation { get; set; }
    }

    public abstract class ListViewLayoutBase : BindableObject
    {
        public static readonly BindableProperty ItemLengthProperty = BindableProperty.Create(
            nameof(ItemLength), typeof(double), typeof(ListViewLayoutBase), -1d);

        public static readonly BindableProperty HorizontalItemSpacingProperty = BindableProperty.Create(
            nameof(HorizontalItemSpacing), typeof(double), typeof(ListViewLayoutBase), 0d);

        public static readonly BindableProperty VerticalItemSpacingProperty = BindableProperty.Create(
            nameof(VerticalItemSpacing), typeof(double), typeof(ListViewLayoutBase), 0d);

        public double ItemLength
        {
            get => (double)GetValue(ItemLengthProperty);
            set => SetValue(ItemLengthProperty, value);
        }

        public double HorizontalItemSpacing
        {
            get => (double)GetValue(HorizontalItemSpacingProperty);
            set => SetValue(HorizontalItemSpacingProperty, value);
        }

        public double VerticalItemSpacing
        {
            get => (double)GetValue(VerticalItemSpacingProperty);
            set => SetValue(VerticalItemSpacingProperty, value);
        }
    }

    public class ListViewLinearLayout : ListViewLayoutBase
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
            nameof(Orientation), typeof(StackOrientation), typeof(ListViewLinearLayout), StackOrientation.Vertical);

        public StackOrientation Orientation
        {
            get => (StackOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }
    }

    /// <summary>
    /// Has no SpanCount, so the number of columns cannot be set as on Telerik's grid layout.
    /// </summary>
    public class ListViewGridLayout : ListViewLayoutBase
    {
    }
}
