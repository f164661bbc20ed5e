/*
 * Binding converter that HTML-encodes a string on its way to the view and decodes it on the way
 * back; a value that is not a string, and null, both give null.
 */
using System;
using System.Globalization;
using System.Net;
using Xamarin.Forms;

namespace MiteMex.Mobile.Converters
{
    public class HtmlEncodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return WebUtility.HtmlEncode(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return WebUtility.HtmlDecode(value as string);
        }
    }
}
