// Stand-in for the host app's Contract.Central event contracts (account and installer events).
using System;

namespace Contract.Central
{
    public enum UserSettingsChangedEnum { Login, Switched, ApplicationTermination }

    public class LogoutAccountsEventArgs : EventArgs { }

    public class InstallEventArgs : EventArgs
    {
        public bool Result { get; set; }
        public string Name { get; set; }
    }
}
