// Replacement for FFImageLoading's ImageService (image loading library, not served): loads an image
// from a URL with HttpClient, decodes it with SkiaSharp, applies the transformations in order and
// encodes the result as PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading
{
    public class ImageService
    {
        internal static readonly HttpClient Http = new HttpClient();

        public static ImageService Instance { get; } = new ImageService();

        public TaskParameter LoadUrl(string url) => new TaskParameter(url);
    }
}

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        private readonly string url;
        private readonly List<ITransformation> transformations = new List<ITransformation>();

        internal TaskParameter(string url)
        {
            this.url = url;
        }

        public TaskParameter Transform(ITransformation transformation)
        {
            transformations.Add(transformation);
            return this;
        }

        public async Task<Stream> AsPNGStreamAsync()
        {
            // Downloads the image again on every call with no memory or disk cache, unlike
            // FFImageLoading, which caches loaded images by default.
            var data = await ImageService.Http.GetByteArrayAsync(url).ConfigureAwait(false);
            var bitmap = SKBitmap.Decode(data) ?? throw new InvalidDataException($"Not an image: {url}");
            foreach (var transformation in transformations)
            {
                var next = transformation.Transform(bitmap);
                if (next != bitmap)
                {
                    bitmap.Dispose();
                }

                bitmap = next;
            }

            using (bitmap)
            using (var image = SKImage.FromBitmap(bitmap))
            using (var png = image.Encode(SKEncodedImageFormat.Png, 100))
            {
                return new MemoryStream(png.ToArray());
            }
        }
    }
}
