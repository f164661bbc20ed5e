// Stand-in for Xamarin.Forms.GoogleMaps' pin icons (a map renderer, not served): a descriptor keeps
// what it was made from, the view or the stream's bytes.
using System.IO;

namespace Xamarin.Forms.GoogleMaps
{
    public enum BitmapDescriptorType
    {
        Stream,
        View,
    }

    public sealed class BitmapDescriptor
    {
        private readonly byte[] bytes;

        internal BitmapDescriptor(View view)
        {
            Type = BitmapDescriptorType.View;
            View = view;
        }

        internal BitmapDescriptor(byte[] bytes)
        {
            Type = BitmapDescriptorType.Stream;
            this.bytes = bytes;
        }

        public BitmapDescriptorType Type { get; }

        public View View { get; }

        /// <summary>A new read-only stream over the bytes it was made from, or null for a view.</summary>
        public Stream Stream => bytes == null ? null : new MemoryStream(bytes, false);
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromView(View view) => new BitmapDescriptor(view);

        public static BitmapDescriptor FromStream(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return new BitmapDescriptor(copy.ToArray());
            }
        }
    }
}
