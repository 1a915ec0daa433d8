// Stand-in for the host app's Ixtelin.AccountManager: the account client as far as the UI theme goes.
using System;

namespace Ixtelin.AccountManager
{
    public enum UiTheme
    {
        Dark,
        Light
    }

    public class UIThemeChangedEventArgs : EventArgs
    {
        public UiTheme NewTheme { get; set; }
    }

    /// <summary>Holds the user's UI theme (the account's setting; the host raises UIThemeChanged when it changes).</summary>
    public class AccountsClient
    {
        private static readonly AccountsClient _instance = new AccountsClient();
        private readonly UiTheme _theme = UiTheme.Dark;

        public static AccountsClient Instance() => _instance;

        public event Action<object, UIThemeChangedEventArgs> UIThemeChanged;

        public UiTheme GetUITheme() => _theme;
    }
}
