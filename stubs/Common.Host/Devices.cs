// Stand-in for the host app's device side: Common.DeviceDetection, Common.DeviceCallbacks, Common.MacroLib,
// Common.ChromaSDKLib, Common.LightingLib, Common.Host, Common.IxtelinCentral.*. Each keeps what it is told.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Internal;
using Contract.Central;
using Contract.Common;
using Contract.MappingsLib;
using Microsoft.Win32;

namespace Common.DeviceDetection
{
    public class ConnectedDevice
    {
        public Device Device { get; set; }
    }

    public class ConnectedDeviceList : ThreadSafeList<ConnectedDevice>
    {
        public ConnectedDeviceList(ITextLogger logger) : base(logger) { }
        protected override string Name => "ConnectedDevices";
    }

    public class DeviceDetection_EventArgs : EventArgs
    {
        public DeviceDetection_EventArgs(Device device) { Device = device; }
        public Device Device { get; }
    }

    public interface IDeviceDetection
    {
        void DeviceAddedNative(uint pid, uint eid, long handle);
        void DeviceRemovedNative(uint pid, uint eid, long handle);
    }

    /// <summary>Adds and removes native devices in the connected-devices list, as the host does.</summary>
    public class DeviceDetection : IDeviceDetection
    {
        private readonly IThreadSafeList<ConnectedDevice> _devices;
        public DeviceDetection(IThreadSafeList<ConnectedDevice> devices) { _devices = devices; }

        public void DeviceAddedNative(uint pid, uint eid, long handle) =>
            _devices.Add(new ConnectedDevice { Device = new Device { Product_ID = pid, Edition_ID = eid, Handle = handle } });

        public void DeviceRemovedNative(uint pid, uint eid, long handle)
        {
            foreach (var d in _devices.List.Where(x => x.Device.Handle == handle))
                _devices.Remove(d);
        }
    }
}

namespace Common.DeviceCallbacks
{
    public interface IGUIDCallback { }
    public interface IKeymapSwitchCallback { }
    public interface IBrightnessCallback { }
    public interface IWindowsCommandCallback { }
    public interface IInterDeviceCallback { }
    public interface IProfileCallback { }

    public interface IMappingCallbackManager
    {
        void Register(List<Mapping> mappings);
    }

    public class MappingCallbackManager : IMappingCallbackManager
    {
        public readonly List<List<Mapping>> Registered = new List<List<Mapping>>();
        public void Register(List<Mapping> mappings) => Registered.Add(mappings);
    }
}

namespace Common.MacroLib
{
    public interface IMacroCallback { }
    public class MacroEventDictionary : Dictionary<Guid, object> { }
}

namespace Common.ChromaSDKLib
{
    public delegate void ChromaEvent();

    public interface IChromaSDKManager
    {
        bool SetNanoleafPath(string path);
        void SetNanoleafState(bool state);
        event ChromaEvent OnChromaSDKAppChangedEvent;
    }

    public interface IChromaLightingManager
    {
        event ChromaEvent OnPreChromaSDKUpdateEvent;
        bool IsSynapseLightingEnabled(bool refresh = true);
        bool IsSynapseLightingEnabled(uint productId, bool refresh);
    }

    public interface IChromaLightingState
    {
        void ConnectDevice(bool connect, Device device);
    }

    public class ChromaSDKManager : IChromaSDKManager
    {
        public string NanoleafPath;
        public bool? NanoleafState;
        public event ChromaEvent OnChromaSDKAppChangedEvent;
        public bool SetNanoleafPath(string path) { NanoleafPath = path; return true; }
        public void SetNanoleafState(bool state) => NanoleafState = state;
        public void AppChanged() => OnChromaSDKAppChangedEvent?.Invoke();
    }

    public class ChromaLightingManager : IChromaLightingManager
    {
        public bool SynapseLightingEnabled;
        public event ChromaEvent OnPreChromaSDKUpdateEvent;
        public bool IsSynapseLightingEnabled(bool refresh = true) => SynapseLightingEnabled;
        public bool IsSynapseLightingEnabled(uint productId, bool refresh) => SynapseLightingEnabled;
        public void PreChromaSDKUpdate() => OnPreChromaSDKUpdateEvent?.Invoke();
    }

    public class ChromaLightingState : IChromaLightingState
    {
        public readonly List<KeyValuePair<bool, Device>> Connects = new List<KeyValuePair<bool, Device>>();
        public void ConnectDevice(bool connect, Device device) => Connects.Add(new KeyValuePair<bool, Device>(connect, device));
    }
}

namespace Common.LightingLib
{
    public interface ILightingEffectsManager
    {
        void RefreshLightingEffects(Device device);
    }

    public class LightingEffectsManager : ILightingEffectsManager
    {
        public readonly List<Device> Refreshed = new List<Device>();
        public void RefreshLightingEffects(Device device) => Refreshed.Add(device);
    }
}

namespace Common.Host
{
    public interface ISystemEvents
    {
        event Action<PowerModes> OnPostPowerStatusChangedEvent;
    }

    public class SystemEvents : ISystemEvents
    {
        public event Action<PowerModes> OnPostPowerStatusChangedEvent;
        public void PowerStatusChanged(PowerModes mode) => OnPostPowerStatusChangedEvent?.Invoke(mode);
    }
}

namespace Common.IxtelinCentral.Accounts
{
    public interface IAccounts
    {
        event Action<UserSettingsChangedEnum> OnPostLoadUserSettings;
        event Action<LogoutAccountsEventArgs> PostLogoutComplete;
        bool IsLoggedInUser(bool refresh);
    }

    public class Accounts : IAccounts
    {
        public bool LoggedIn = true;
        public event Action<UserSettingsChangedEnum> OnPostLoadUserSettings;
        public event Action<LogoutAccountsEventArgs> PostLogoutComplete;
        public bool IsLoggedInUser(bool refresh) => LoggedIn;
        public void UserSettingsLoaded(UserSettingsChangedEnum status) => OnPostLoadUserSettings?.Invoke(status);
        public void Logout() { LoggedIn = false; PostLogoutComplete?.Invoke(new LogoutAccountsEventArgs()); }
    }
}

namespace Common.IxtelinCentral.Updates
{
    public interface IUpdates
    {
        event Action<InstallEventArgs> OnUninstallationCompleted;
    }

    public class Updates : IUpdates
    {
        public event Action<InstallEventArgs> OnUninstallationCompleted;
        public void UninstallationCompleted(string name, bool result) =>
            OnUninstallationCompleted?.Invoke(new InstallEventArgs { Name = name, Result = result });
    }
}

namespace SimpleInjector.Packaging
{
    public interface IPackage
    {
        void RegisterServices(Container container);
    }
}
