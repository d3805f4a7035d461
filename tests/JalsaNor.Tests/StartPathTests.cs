/*
 * Runs the app's start through a fresh HostDriver per test. With no stored credentials the start
 * reaches MainActivity, whose register and login entries open LoginActivity in two different
 * forms, and whose language row changes the app's language. The assembly attribute turns off
 * xUnit's parallel running for the whole assembly.
 */
using System;
using Android.Host;
using Android.Widget;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalsaNor.Tests
{
    /// <summary>
    /// The app's start as the host runs it: splash, then the welcome screen or the home screen.
    /// </summary>
    [Collection("Cloud")]
    public class StartPathTests : IDisposable
    {
        readonly HostDriver host;

        public StartPathTests()
        {
            host = new HostDriver { Output = null };
            // Removing the stored credentials keeps the start from signing in.
            Xamarin.Essentials.SecureStorage.Remove("MobileNumber");
            Xamarin.Essentials.SecureStorage.Remove("Password");
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void WithoutCredentialsTheWelcomeScreenOffersRegisterAndLogin()
        {
            host.StartMain();
            Assert.True(host.WaitUntil(() => host.TopActivity is JalsaNor.MainActivity));
            Assert.NotNull(host.FindView<Button>("registerButton"));

            host.Click("registerButton");
            Assert.IsType<JalsaNor.Controller.LoginActivity>(host.TopActivity);
            // The dial code is waited for twice before the form is read.
            WaitForDialCode();
            WaitForDialCode();
            string signUp = host.FindView<Button>("btnLogin").Text;
            // In the register form the forgot-password link is gone.
            Assert.Equal(ViewStatesGone(), host.FindView<TextView>("tvForgetPass").Visibility);
            host.Back();

            host.Click("tVlogin");
            Assert.IsType<JalsaNor.Controller.LoginActivity>(host.TopActivity);
            WaitForDialCode();
            // The login form's button text differs from the register form's.
            Assert.NotEqual(signUp, host.FindView<Button>("btnLogin").Text);
        }

        /// <summary>
        /// The sign-in screen fills the dial code from the IP location a second after it opens.
        /// </summary>
        void WaitForDialCode()
        {
            Assert.True(host.WaitUntil(() => host.FindView<TextView>("tvCountryCode").Text != ""));
        }

        [Fact]
        public void TheChosenLanguageIsStoredAndApplied()
        {
            host.StartMain();
            Assert.True(host.WaitUntil(() => host.TopActivity is JalsaNor.MainActivity));
            host.Click("rlLanguage");
            host.Item("lvSpinnerItem", 1);
            Assert.True(host.WaitUntil(() => host.TopActivity is JalsaNor.MainActivity));
            // The chosen language is both stored and applied to the running screen's locale.
            Assert.Equal("fa", JalsaNor.Helpers.StorageHelper.GetLanguage("en"));
            Assert.Equal("fa", host.TopActivity.Resources.Configuration.Locale.Language);
        }

        static Android.Views.ViewStates ViewStatesGone() => Android.Views.ViewStates.Gone;
    }
}
