/*
 * Shows a modal first-run page whose one button toggles between signing in and signing out. The
 * button's text is the only record of sign-in state. A successful sign-in flips the text and
 * closes the modal, while sign-out only flips it back. Identity-library failures are logged and
 * followed by a logout; other failures are reported as crashes. Both failure paths show the same
 * alert.
 */
namespace MiteMex.Mobile.Views {
    using System;
    using System.Collections.Generic;
    using Microsoft.AppCenter.Analytics;
    using Microsoft.AppCenter.Crashes;
    using Microsoft.Identity.Client;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstRun : ContentPage {
        public FirstRun() {
            InitializeComponent();
        }

        async void OnSignInSignOutAsync(object sender, EventArgs e) {
            try {
                // The branch depends on the text matching the localized Enter string, so
                // UpdateSignInState must keep the text in step.
                if (this.btnSignInSignOut.Text == Resx.AppResources.Enter) {
                    await Utils.AuthenticationHelper.AuthenticateAsync(retry: false);
                    this.UpdateSignInState(true);
                    await App.NavigationService.PopModalAsync();
                }
                else {
                    await Utils.AuthenticationHelper.LogoutAsync();
                    this.UpdateSignInState(false);
                }
            }
            catch (MsalException ex) {
                // Logs the inner exception's message when there is one, otherwise the outer
                // message.
                Analytics.TrackEvent("Warning", new Dictionary<string, string>() { { "MsalException", ex.InnerException?.Message ?? ex.Message } });

                // Sign out user in case of token expiration. It will allow to sign in again.
                await Utils.AuthenticationHelper.LogoutAsync();
                this.UpdateSignInState(false);

                await this.DisplayAlert($"{Resx.AppResources.Exception}:", Resx.AppResources.MSALError, Resx.AppResources.Dismiss);
            }
            catch (Exception ex) {
                Crashes.TrackError(ex);
                await this.DisplayAlert($"{Resx.AppResources.Exception}:", Resx.AppResources.MSALError, Resx.AppResources.Dismiss);
                // No logout runs here; the button returns to Enter only after the alert is
                // dismissed.
                this.UpdateSignInState(false);
            }
        }

        void UpdateSignInState(bool isSignedIn) {
            this.btnSignInSignOut.Text = isSignedIn ? Resx.AppResources.Exit : Resx.AppResources.Enter;
        }
    }
}
