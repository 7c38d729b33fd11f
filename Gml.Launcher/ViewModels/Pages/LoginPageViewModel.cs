/*
 * Drives the sign-in and registration form. Both actions validate the fields first, then go
 * through Call. Call raises IsProcessing, clears old errors, and turns a network failure or
 * timeout into a backend recheck plus an offline error. A successful sign-in replaces the
 * navigation stack with the overview page for the returned user. When the backend asks for a
 * second factor, IsTwoFactorRequired turns on, and ConfirmTwoFactorCommand repeats the sign-in
 * with the entered code. Registration that comes back without errors signs in with the same login
 * and password.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Avalonia.Controls.Notifications;
using Gml.Client;
using Gml.Client.Interfaces;
using Gml.Launcher.Assets.Resources;
using Gml.Launcher.Core;
using Gml.Launcher.Core.Services;
using ReactiveUI;

namespace Gml.Launcher.ViewModels.Pages;

public class LoginPageViewModel : PageViewModelBase
{
    private readonly IGmlClientManager _manager = GetService<IGmlClientManager>();
    private readonly IBackendChecker _backend = GetService<IBackendChecker>();
    private string? _login;
    private string? _email;
    private string? _password;
    private string? _passwordRepeat;
    private string? _twoFactorCode;
    private bool _isTwoFactorRequired;
    private bool _isProcessing;
    private IReadOnlyList<string> _errors = [];

    public LoginPageViewModel(IScreen screen) : base(screen)
    {
        // Both sign-in commands share SignIn; the plain one always sends no code, the confirm one
        // sends the current TwoFactorCode.
        LogInCommand = ReactiveCommand.CreateFromTask(() => SignIn(null));
        ConfirmTwoFactorCommand = ReactiveCommand.CreateFromTask(() => SignIn(TwoFactorCode));
        RegisterCommand = ReactiveCommand.CreateFromTask(Register);
    }

    public string? Login { get => _login; set => this.RaiseAndSetIfChanged(ref _login, value); }
    public string? Email { get => _email; set => this.RaiseAndSetIfChanged(ref _email, value); }
    public string? Password { get => _password; set => this.RaiseAndSetIfChanged(ref _password, value); }
    public string? PasswordRepeat { get => _passwordRepeat; set => this.RaiseAndSetIfChanged(ref _passwordRepeat, value); }
    public string? TwoFactorCode { get => _twoFactorCode; set => this.RaiseAndSetIfChanged(ref _twoFactorCode, value); }
    public bool IsTwoFactorRequired { get => _isTwoFactorRequired; set => this.RaiseAndSetIfChanged(ref _isTwoFactorRequired, value); }
    public IReadOnlyList<string> Errors { get => _errors; set => this.RaiseAndSetIfChanged(ref _errors, value); }

    public bool IsProcessing
    {
        get => _isProcessing;
        set
        {
            this.RaiseAndSetIfChanged(ref _isProcessing, value);
            this.RaisePropertyChanged(nameof(CanSubmit));
        }
    }

    public bool CanSubmit => !IsProcessing;

    public ReactiveCommand<Unit, Unit> LogInCommand { get; }
    public ReactiveCommand<Unit, Unit> ConfirmTwoFactorCommand { get; }
    public ReactiveCommand<Unit, Unit> RegisterCommand { get; }

    private async Task SignIn(string? twoFactorCode)
    {
        if (string.IsNullOrWhiteSpace(Login) || string.IsNullOrWhiteSpace(Password))
        {
            Errors = [Resources.EmptyFields];
            return;
        }

        // Call returns null after a network failure that it has already reported, so nothing else
        // happens here.
        if (await Call(() => _manager.AuthorizeAsync(Login, Password, twoFactorCode)) is not { } result)
            return;
        // Set before the branches, so the code field appears as soon as the backend asks for it
        // and hides again when it no longer does.
        IsTwoFactorRequired = result.TwoFactorRequired;
        if (result.User is not null)
        {
            // NavigateAndReset clears the back stack, so going back cannot return to the login
            // page.
            await HostScreen.Router.NavigateAndReset.Execute(new OverviewPageViewModel(HostScreen, result.User));
        }
        else if (!result.TwoFactorRequired || twoFactorCode is not null)
        {
            // Reached when no user came back and either no second factor was asked for or a code
            // was already sent. A first attempt that only triggers the two-factor request
            // therefore shows no error.
            Errors = [Localization.GetString(SystemConstants.InvalidAuthData)];
            ShowMessage(SystemConstants.Error, SystemConstants.InvalidAuthData, NotificationType.Error);
        }
    }

    /// <summary>A new account signs in at once.</summary>
    private async Task Register()
    {
        // The checks run in order and only the first failing one sets Errors; the repeat is
        // compared exactly, so "abc" and "abc " differ.
        if (string.IsNullOrWhiteSpace(Login) || string.IsNullOrWhiteSpace(Email) || string.IsNullOrWhiteSpace(Password))
            Errors = [Resources.EmptyFields];
        else if (Password != PasswordRepeat)
            Errors = [Resources.PasswordMismatch];
        else if (await Call(() => _manager.RegisterAsync(Login, Email, Password)) is { } result)
        {
            // Backend-reported errors replace the list as given.
            if (result.Errors.Count > 0)
                Errors = result.Errors;
            else
                await SignIn(null);
        }
    }

    /// <summary>A backend that does not answer is checked again and shown as offline.</summary>
    private async Task<AuthResult?> Call(Func<Task<AuthResult>> call)
    {
        // CanSubmit turns false for as long as the call runs.
        IsProcessing = true;
        Errors = [];
        try
        {
            return await call();
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            // Only transport failures and timeouts are caught here; other exceptions propagate to
            // the command that started the call.
            await _backend.UpdateBackendStatus();
            Errors = [Localization.GetString(SystemConstants.BackendOffline)];
            return null;
        }
        finally
        {
            // Reset in finally, so a thrown error cannot leave the form stuck in the processing
            // state.
            IsProcessing = false;
        }
    }
}
