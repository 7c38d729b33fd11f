/*
 * Switches the login page between sign-in and registration layouts by flipping one flag and
 * updating control visibility and localized texts to match.
 */
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Gml.Launcher.ViewModels.Pages;

namespace Gml.Launcher.Views.Pages;

public partial class LoginPageView : ReactiveUserControl<LoginPageViewModel>
{
    /// <summary>
    /// Starts false, so the page opens in sign-in mode.
    /// </summary>
    private bool _isRegisterMode;

    public LoginPageView()
    {
        InitializeComponent();
    }

    private void OnSwitchAuthMode(object sender, RoutedEventArgs e)
    {
        // Each call inverts the flag, so repeated clicks alternate between the two modes.
        _isRegisterMode = !_isRegisterMode;
        EmailBlock.IsVisible = _isRegisterMode;
        PasswordRepeatBlock.IsVisible = _isRegisterMode;

        RegisterButton.IsVisible = _isRegisterMode;
        // Exactly one action button is shown at a time.
        LoginButton.IsVisible = !_isRegisterMode;

        AuthKicker.Text = _isRegisterMode ? Assets.Resources.Resources.KickerRegister : Assets.Resources.Resources.KickerAuth;
        AuthTitle.Text = _isRegisterMode ? Assets.Resources.Resources.AuthCreateAccount : Assets.Resources.Resources.AuthWelcome;
        SwitchHint.Text = _isRegisterMode ? Assets.Resources.Resources.SwitchHintHaveAccount : Assets.Resources.Resources.SwitchHintNoAccount;
        SwitchAction.Text = _isRegisterMode ? Assets.Resources.Resources.SwitchActionLogin : Assets.Resources.Resources.SwitchActionRegister;
    }
}
