// Stands in for small parts of Mono.Android: Android.Net.Uri, Android.Graphics.Color,
// Android.Runtime.ResourceIdManager (the Resource designer files call it) and Android.OS.Bundle.
namespace Android.Net
{
    public sealed class Uri
    {
        private readonly string text;

        private Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Transparent => new Color(0);

        public byte A => (byte)((uint)argb >> 24);
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Resource ids are fixed in the designer files here, so there is nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}
