using System.Globalization;

[assembly: Xamarin.Forms.Dependency(typeof(MiteMex.Mobile.Droid.Localize))]

namespace MiteMex.Mobile.Droid
{
    /// <summary>
    /// The device's culture, from its default locale: "es_MX" becomes "es-MX"; a culture .NET does not
    /// know falls back to its language, then to the invariant culture
    /// (the neutral, English resources).
    /// </summary>
    public class Localize : MiteMex.Mobile.Utils.ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var netLanguage = Java.Util.Locale.Default.ToString().Replace("_", "-");
            try
            {
                return new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    return new CultureInfo(netLanguage.Split('-')[0]);
                }
                catch (CultureNotFoundException)
                {
                    return CultureInfo.InvariantCulture;
                }
            }
        }
    }
}
