// Replacement for FFImageLoading's CachedImage (image loading library, not served): a Xamarin.Forms
// Image that also keeps a loading placeholder, its transformations and the downsampling choice.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(
            nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder
        {
            get => (ImageSource)GetValue(LoadingPlaceholderProperty);
            set => SetValue(LoadingPlaceholderProperty, value);
        }

        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();

        public bool DownsampleToViewSize { get; set; }
    }
}
