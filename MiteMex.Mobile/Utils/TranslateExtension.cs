using System;
using MiteMex.Mobile.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiteMex.Mobile.Utils
{
    /// <summary>
    /// Gives the AppResources text of the key in Text, in AppResources.Culture; an unknown key
    /// shows as itself.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            if (this.Text == null)
            {
                return string.Empty;
            }

            return AppResources.ResourceManager.GetString(this.Text, AppResources.Culture) ?? this.Text;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return this.ProvideValue(serviceProvider);
        }
    }
}
