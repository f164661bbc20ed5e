// Replacement for FFImageLoading's transformations (image loading library, not served): a
// transformation turns one SkiaSharp bitmap into another; CircleTransformation crops the centred
// square of the image and makes every pixel outside its inscribed circle transparent.
using SkiaSharp;

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        SKBitmap Transform(SKBitmap source);
    }
}

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : Work.ITransformation
    {
        public SKBitmap Transform(SKBitmap source)
        {
            var side = System.Math.Min(source.Width, source.Height);
            var result = new SKBitmap(new SKImageInfo(side, side, SKColorType.Rgba8888, SKAlphaType.Premul));
            using (var canvas = new SKCanvas(result))
            using (var circle = new SKPath())
            using (var paint = new SKPaint { IsAntialias = true, FilterQuality = SKFilterQuality.High })
            {
                canvas.Clear(SKColors.Transparent);
                circle.AddCircle(side / 2f, side / 2f, side / 2f);
                canvas.ClipPath(circle, SKClipOperation.Intersect, true);
                var left = (source.Width - side) / 2;
                var top = (source.Height - side) / 2;
                canvas.DrawBitmap(source, new SKRect(left, top, left + side, top + side), new SKRect(0, 0, side, side), paint);
            }

            return result;
        }
    }
}
