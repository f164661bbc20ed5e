using System.Globalization;

namespace MiteMex.Mobile.Utils
{
    /// <summary>
    /// Implemented by each platform to give the device's culture.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
