// Stands in for Java.Util.Locale (Mono.Android): the device's default locale, here the machine's
// culture (CultureInfo.CurrentCulture); a machine without one gets "en_US", as a phone always has
// a locale.
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale
    {
        private Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public static Locale Default
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                if (string.IsNullOrEmpty(culture.Name))
                {
                    return new Locale("en", "US");
                }

                var parts = culture.Name.Split('-');
                return new Locale(parts[0], culture.IsNeutralCulture ? string.Empty : parts[parts.Length - 1]);
            }
        }

        public string Language { get; }

        public string Country { get; }

        public override string ToString()
        {
            return Country.Length == 0 ? Language : Language + "_" + Country;
        }
    }
}
