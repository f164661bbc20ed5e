/*
 * Builds the app's resource dictionary in code: named colours, platform-specific font families,
 * implicit styles keyed by control type, keyed styles for lists and detail views, and a tab header
 * template. CreateSetter and CreatePlatformValue supply each style's setters and per-platform
 * values.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Push;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using MiteMex.Mobile.Helpers;

namespace MiteMex.Mobile
{
    public partial class App : Application
    {
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            // Colours
            var primary = Color.FromRgb(255, 110, 64);
            var lightPink = Color.FromRgb(255, 227, 218);
            var dark = Color.FromRgb(45, 58, 122);
            var lightViolet = Color.FromRgb(68, 82, 184);
            var gray = Color.FromRgb(90, 89, 91);
            var white = Color.FromRgb(255, 255, 255);

            resources.Add("Primary", primary);
            resources.Add("LightPink", lightPink);
            resources.Add("Dark", dark);
            resources.Add("LightViolet", lightViolet);
            resources.Add("Gray", gray);
            resources.Add("White", white);

            // Page backgrounds
            resources.Add(new Style(typeof(ContentPage))
            {
                ApplyToDerivedTypes = true,
                Setters = { CreateSetter(VisualElement.BackgroundColorProperty, dark) }
            });
            resources.Add(new Style(typeof(NavigationPage))
            {
                ApplyToDerivedTypes = true,
                Setters = { CreateSetter(VisualElement.BackgroundColorProperty, dark) }
            });

            // Fonts
            var regularFont = CreatePlatformValue(
                "Champagne&Limousines",
                "Fonts/Champagne Limousines.ttf#Champagne & Limousines");
            resources.Add("RegularFont", regularFont);

            var boldFont = CreatePlatformValue(
                "Champagne&Limousines-Bold",
                "Fonts/Champagne Limousines Bold.ttf#Champagne & Limousines");
            resources.Add("BoldFont", boldFont);

            var italicFont = CreatePlatformValue(
                "Champagne&Limousines-Italic",
                "Fonts/Champagne Limousines Italic.ttf#Champagne & Limousines");
            resources.Add("ItalicFont", italicFont);

            var boldItalicFont = CreatePlatformValue(
                "Champagne&Limousines-BoldItalic",
                "Fonts/Champagne Limousines Bold Italic.ttf#Champagne & Limousines");
            resources.Add("BoldItalicFont", boldItalicFont);

            var awesome = CreatePlatformValue(
                "Font Awesome 5 Free",
                "fa-regular-400.ttf#Font Awesome 5 Free Regular");
            resources.Add("Awesome", awesome);

            // Implicit control styles
            resources.Add(new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontFamilyProperty, regularFont),
                    CreateSetter(Label.TextColorProperty, white)
                }
            });

            resources.Add(new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.FontFamilyProperty, regularFont),
                    CreateSetter(Button.FontSizeProperty, 20d),
                    CreateSetter(Button.TextColorProperty, white),
                    CreateSetter(VisualElement.BackgroundColorProperty, primary)
                }
            });

            resources.Add("AlternateButton", new Style(typeof(Button))
            {
                Setters =
                {
                    CreateSetter(Button.FontFamilyProperty, regularFont),
                    CreateSetter(Button.FontSizeProperty, 20d),
                    CreateSetter(Button.TextColorProperty, dark),
                    CreateSetter(VisualElement.BackgroundColorProperty, lightPink)
                }
            });

            resources.Add(new Style(typeof(RadButton))
            {
                Setters =
                {
                    CreateSetter(Button.FontFamilyProperty, regularFont),
                    CreateSetter(Button.FontSizeProperty, 20d),
                    CreateSetter(Button.TextColorProperty, white)
                }
            });

            // Side view
            resources.Add("SideViewListItemStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, CreatePlatformValue(18d, 22d)),
                    CreateSetter(Label.FontFamilyProperty, regularFont),
                    CreateSetter(Label.TextColorProperty, white)
                }
            });

            resources.Add("SideViewPrivacyPolicy", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 22d),
                    CreateSetter(Label.FontFamilyProperty, awesome),
                    CreateSetter(Label.TextColorProperty, white)
                }
            });

            // Busy indicator
            resources.Add(new Style(typeof(RadBusyIndicator))
            {
                Setters =
                {
                    CreateSetter(RadBusyIndicator.AnimationTypeProperty, AnimationType.Animation2),
                    CreateSetter(RadBusyIndicator.AnimationContentHeightRequestProperty, 100d),
                    CreateSetter(RadBusyIndicator.AnimationContentWidthRequestProperty, 100d),
                    CreateSetter(RadBusyIndicator.AnimationContentColorProperty, primary)
                }
            });

            // Event list
            resources.Add("EventListFirstLineStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, CreatePlatformValue(18d, 22d)),
                    CreateSetter(Label.FontFamilyProperty, boldFont),
                    CreateSetter(Label.TextColorProperty, white),
                    CreateSetter(View.MarginProperty, new Thickness(0, 10, 0, 0))
                }
            });

            resources.Add("EventListSecondLineStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontSizeProperty, 20d),
                    CreateSetter(Label.FontFamilyProperty, boldFont),
                    CreateSetter(Label.TextColorProperty, primary),
                    CreateSetter(View.MarginProperty, new Thickness(0, 0, 0, 0))
                }
            });

            // Event detail
            resources.Add("EventDetailRoundTeacherButtonStyle", new Style(typeof(RadButton))
            {
                Setters =
                {
                    CreateSetter(VisualElement.WidthRequestProperty, 50d),
                    CreateSetter(VisualElement.HeightRequestProperty, 50d),
                    CreateSetter(Button.BorderRadiusProperty, 25),
                    CreateSetter(VisualElement.BackgroundColorProperty, Color.Transparent),
                    CreateSetter(Button.FontFamilyProperty, boldFont),
                    CreateSetter(Button.TextColorProperty, white)
                }
            });

            resources.Add("EventDetailName", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontFamilyProperty, boldFont),
                    CreateSetter(Label.TextColorProperty, white),
                    CreateSetter(Label.FontAttributesProperty, FontAttributes.Bold),
                    CreateSetter(Label.FontSizeProperty, 22d)
                }
            });

            resources.Add("EventDetailLocation", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontFamilyProperty, italicFont),
                    CreateSetter(Label.TextColorProperty, white),
                    CreateSetter(Label.FontAttributesProperty, FontAttributes.Bold),
                    CreateSetter(Label.FontSizeProperty, 18d)
                }
            });

            resources.Add("EventDetailTeacherName", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontFamilyProperty, italicFont),
                    CreateSetter(Label.TextColorProperty, white),
                    CreateSetter(Label.FontAttributesProperty, FontAttributes.Bold),
                    CreateSetter(Label.FontSizeProperty, 14d)
                }
            });

            // Favourites and first run
            resources.Add("NoFavouritesDesription", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontFamilyProperty, regularFont),
                    CreateSetter(Label.TextColorProperty, white),
                    CreateSetter(Label.FontSizeProperty, 22d)
                }
            });

            resources.Add("FirstRunDescriptionLabel", new Style(typeof(Label))
            {
                Setters =
                {
                    CreateSetter(Label.FontFamilyProperty, regularFont),
                    CreateSetter(Label.TextColorProperty, white),
                    CreateSetter(Label.FontSizeProperty, 22d)
                }
            });

            // Tabs
            resources.Add("TabHeaderItemTemplate", new ControlTemplate(LoadTabHeaderItemTemplate));

            Resources = resources;
        }

        private static Setter CreateSetter(BindableProperty property, object value)
        {
            return new Setter { Property = property, Value = value };
        }

        /// <summary>
        /// The iOS value comes first and the Android value second; for example,
        /// CreatePlatformValue(18d, 22d) yields 18 on iOS and 22 on Android.
        /// </summary>
        private static OnPlatform<T> CreatePlatformValue<T>(T iOSValue, T androidValue)
        {
            var value = new OnPlatform<T>();
            value.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = iOSValue });
            value.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = androidValue });
            return value;
        }
    }
}
