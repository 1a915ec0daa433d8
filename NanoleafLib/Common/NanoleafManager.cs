/*
 * Keeps one networked lighting panel controller, found by _nanoDetection, in step with the host's
 * device list, the shared lighting state and two enable flags stored as values under one HKLM
 * registry subkey. Account, update, power, SDK and detection events reach handlers wired in the
 * constructor. Depending on the event, these start or stop detection, announce or withdraw the
 * device through _deviceDetection, or call ToggleLighting. ToggleLighting reads both flags, pushes
 * the resulting on/off state to _chromaSDK and usually ends in ConnectController, which acts only
 * when the raw device's Handle matches an entry in _connnectedDevices. Setting either flag
 * property writes the registry and re-runs ToggleLighting, so a change takes effect at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using Common.ChromaSDKLib;
using Common.Configurator;
using Common.DeviceDetection;
using Common.Host;
using Common.Internal;
using Common.LightingLib;
using Common.IxtelinCentral.Accounts;
using Common.IxtelinCentral.Updates;
using Common.Storage;
using Contract.Central;
using Contract.Common;
using Contract.Feature.Mode;
using Contract.NanoleafLib;
using Microsoft.Win32;

namespace NanoleafLib.Common
{
    /// <summary>
    /// Apart from _bTurnedOff, all state is injected and read-only. The enable flags live in the
    /// registry rather than in fields, so every read of them goes to the registry.
    /// </summary>
    public class NanoleafManager : INanoManager
    {
        private readonly ITextLogger _logger;
        private readonly IAccounts _accounts;
        private readonly IUpdates _updates;
        private readonly IDeviceDetection _deviceDetection;
        private readonly IChromaSDKManager _chromaSDK;
        private readonly IConfiguratorManager _configManager;
        private readonly IChromaLightingState _chromaLightingState;
        private readonly IChromaLightingManager _chromaLightingManager;
        private readonly ILightingEffectsManager _lightingEffectsManager;
        private readonly ISystemEvents _systemEvents;
        private readonly INanoDeviceDetection _nanoDetection;
        /// <summary>
        /// Every lookup in this list matches the raw device by Handle. A missing match makes the
        /// connect, refresh and effect steps only log and do nothing.
        /// </summary>
        private readonly IThreadSafeList<ConnectedDevice> _connnectedDevices;
        private readonly Utility _utility;
        /// <summary>
        /// Set by the Off status and cleared after the next On status restores lighting; volatile
        /// so a write from one event thread is seen by reads on another.
        /// </summary>
        private volatile bool _bTurnedOff;

        public NanoleafManager(
            ITextLogger logger,
            IAccounts accounts,
            IUpdates updates,
            IDeviceDetection deviceDetection,
            IConfiguratorManager configManager,
            IChromaSDKManager chromaSDK,
            IChromaLightingState chromaLighting,
            IChromaLightingManager chromaLightingManager,
            ILightingEffectsManager lightingEffectsManager,
            ISystemEvents systemEvents,
            INanoDeviceDetection nanoDetection,
            IThreadSafeList<ConnectedDevice> connectedDevices,
            Utility utility)
        {
            _logger = logger;
            _accounts = accounts;
            _updates = updates;
            _deviceDetection = deviceDetection;
            _configManager = configManager;
            _chromaSDK = chromaSDK;
            _nanoDetection = nanoDetection;
            _connnectedDevices = connectedDevices;
            _chromaLightingState = chromaLighting;
            _chromaLightingManager = chromaLightingManager;
            _lightingEffectsManager = lightingEffectsManager;
            _systemEvents = systemEvents;
            _utility = utility;

            // These subscriptions dereference _accounts, _updates, _chromaLightingManager,
            // _nanoDetection, _systemEvents and _chromaSDK without null checks, so those must be
            // non-null here even though later code guards them with ?.
            _accounts.OnPostLoadUserSettings += OnPostLoadUserSettings;
            _accounts.PostLogoutComplete += PostLogoutComplete;
            _updates.OnUninstallationCompleted += OnUninstallationCompleted;
            _chromaLightingManager.OnPreChromaSDKUpdateEvent += OnPreChromaSDKUpdateEvent;
            _nanoDetection.NanoleafStatusChanged += NanoleafStatusChanged;
            _systemEvents.OnPostPowerStatusChangedEvent += OnPostPowerStatusChangedEvent;
            _chromaSDK.OnChromaSDKAppChangedEvent += OnChromaSDKAppChangedEvent;
        }

        private void OnChromaSDKAppChangedEvent()
        {
            // When _accounts is null the comparison is null == false, which is false, so lighting
            // is still toggled; only a definite not-logged-in answer skips it.
            if (_accounts?.IsLoggedInUser(false) == false)
            {
                return;
            }

            this.ToggleLighting();
        }

        private void OnPostLoadUserSettings(UserSettingsChangedEnum status)
        {
            Stopwatch timer = Stopwatch.StartNew();

            if (status != UserSettingsChangedEnum.ApplicationTermination)
            {
                _nanoDetection?.Start();

                // The ?? true makes a null detector count as success, but DiscoverControllers is
                // then skipped by ?. anyway. With a real detector, discovery runs only when
                // GetController succeeds; the controller out value is unused.
                bool bSuccess = _nanoDetection?.GetController(out Contract.NanoleafLib.Controller controller) ?? true;
                if (bSuccess)
                {
                    _nanoDetection?.DiscoverControllers();
                }
            }

            timer.Stop();
            _logger.Debug($"NanoleafManager: OnPostLoadUserSettings took {timer.ElapsedMilliseconds} ms.");
        }

        /// <summary>
        /// Used on logout and on system suspend. The order is Finish on the detector, then
        /// withdrawal of the device from the host, then Stop.
        /// </summary>
        private void DisconnectNanoleaf()
        {
            _logger.Debug("DisconnectNanoleaf: Stopping nanoleaf device detection");
            _nanoDetection?.Finish();
            RemoveNanoleafDevice();
            _nanoDetection?.Stop();
        }

        private void PostLogoutComplete(LogoutAccountsEventArgs args)
        {
            DisconnectNanoleaf();
        }

        private void OnUninstallationCompleted(InstallEventArgs args)
        {
            // Failed uninstalls are ignored. A successful one whose name contains the text
            // (compared after ToUpper, so case-insensitively) removes the device, deletes the
            // controller file and clears the path held by _chromaSDK.
            if (args.Result.Equals(false))
            {
                return;
            }

            if (args.Name.ToUpper().Contains("NANOLEAF"))
            {
                this.RemoveNanoleafModule();
            }
        }

        /// <summary>
        /// Runs before the shared lighting update and does nothing while the controller flag is
        /// set. Example: flag 0, manager reports enabled, SynapseLighting false gives
        /// ConnectController(true, true); with SynapseLighting true no call is made.
        /// </summary>
        private void OnPreChromaSDKUpdateEvent()
        {
            if (this.IsControllerLightingEnabled)
            {
                return;
            }

            bool bSynapseEnabled = this.SynapseLighting;

            bool bDisableSynapse = _chromaLightingManager.IsSynapseLightingEnabled(false);

            if (bDisableSynapse && bSynapseEnabled == false)
            {
                ConnectController(lighting: true, settings: true);
            }
        }

        /// <summary>
        /// Maps each detector status to host-side actions; any status not listed passes through the
        /// switch with no effect.
        /// </summary>
        private void NanoleafStatusChanged(NanoleafDeviceDetection_EventArgs args)
        {
            switch (args.Status)
            {
                case NanoleafStatus.Created:
                    {
                        string filePath = string.Empty;
                        // A failed path lookup skips this step silently. Only a false return from
                        // SetNanoleafPath is logged; a null _chromaSDK yields null, which is not
                        // logged.
                        bool bSuccess = _nanoDetection.GetControllerFilePath(out filePath);
                        if (bSuccess)
                        {
                            if (_chromaSDK?.SetNanoleafPath(filePath) == false)
                            {
                                _logger.Error("Failed to set nanoleaf path to chroma SDK.");
                            }
                        }

                        Device raw = _nanoDetection?.GetRawDevice();
                        if (raw != null)
                        {
                            ConnectedDevice existing = _connnectedDevices.List.FirstOrDefault(x => x.Device.Handle.Equals(raw.Handle));
                            // A device not yet in the list is announced through AddNanoleafDevice,
                            // which also toggles lighting. A known device has its effects
                            // refreshed, its state turned on and is reconnected with settings,
                            // without consulting the enable flags.
                            if (existing == null)
                            {
                                AddNanoleafDevice();
                            }
                            else
                            {
                                _lightingEffectsManager?.RefreshLightingEffects(existing.Device);
                                _chromaSDK?.SetNanoleafState(true);

                                this.ConnectController(true, true);
                            }
                        }
                        break;
                    }
                // Pairing or a PIN change withdraws the device and then adds it again;
                // AddNanoleafDevice also re-runs ToggleLighting.
                case NanoleafStatus.PAIRED:
                case NanoleafStatus.PIN_CHANGED:
                    {
                        this.RemoveNanoleafDevice();

                        AddNanoleafDevice();
                        break;
                    }
                // Busy and Off both turn the SDK state off and disconnect without a settings
                // refresh; ConnectController with lighting false also calls Finish. ToggleLighting
                // later tries to recover from Busy.
                case NanoleafStatus.Busy:
                        _chromaSDK?.SetNanoleafState(false);
                        ConnectController(lighting: false, settings: false);
                        break;
                case NanoleafStatus.Off:
                    {
                        _chromaSDK?.SetNanoleafState(false);
                        ConnectController(lighting: false, settings: false);
                        _bTurnedOff = true;

                        break;
                    }
                case NanoleafStatus.On:
                    {
                        // An On without a preceding Off is ignored, so repeated On reports do not
                        // re-toggle lighting.
                        if(_bTurnedOff == false)
                        {
                            break;
                        }

                        ToggleLighting();
                        _bTurnedOff = false;

                        break;
                    }
                case NanoleafStatus.NETWORK_DISCONNECTED:
                    {
                        // A null detector gives null here, which is not logged.
                        if (_nanoDetection?.UnPairController() == false)
                        {
                            _logger.Error("Failed to disconnect controller on NETWORK_DISCONNECTED.");
                        }
                        break;
                    }
                case NanoleafStatus.Unpaired:
                    {  
                        // Both flags are cleared directly through SetRegistryKey rather than the
                        // property setters, so ToggleLighting does not run for this status.
                        SetRegistryKey(false, "SOFTWARE\\Ixtelin\\Synapse3\\IxtelinNanoleaf", "IsControllerLightingEnabled");
                        SetRegistryKey(false, "SOFTWARE\\Ixtelin\\Synapse3\\IxtelinNanoleaf", "IsSynapseLightingEnabled");
                        break;
                    }
                case NanoleafStatus.Deleted:
                    {
                        this.RemoveNanoleafDevice();
                        break;
                    }
            }
        }

        private void OnPostPowerStatusChangedEvent(PowerModes powerStatus)
        {
            // Only Suspend is handled; every other power mode, resume included, does nothing here.
            if (powerStatus == PowerModes.Suspend)
            {
                DisconnectNanoleaf();
            } 
        }

        /// <summary>
        /// Runs the settings-refresh command through _configManager only for a logged-in user (or
        /// when _accounts is null) and only when a connected entry matches the raw device. The
        /// command's bool result is ignored.
        /// </summary>
        private void RefreshNanoleafSettings()
        {
            if (_accounts != null && _accounts.IsLoggedInUser(false) == false)
            {
                return;
            }

            Device raw = _nanoDetection?.GetRawDevice();
            if (raw != null)
            {
                _logger.Debug($"RefreshNanoleafSettings: raw device found {raw.Handle}");

                ConnectedDevice connectedDevice =
                    _connnectedDevices.List.FirstOrDefault(x => x.Device.Handle.Equals(raw.Handle));
                if (connectedDevice != null)
                {
                    _logger.Debug($"RefreshNanoleafSettings: connected device found {connectedDevice.Device.Handle}");
                    _configManager?.ExecuteCommand<FeatureMode, bool>(
                        new RefreshSettingsCommand(_logger, connectedDevice.Device));
                }
                else
                {
                    _logger.Debug($"RefreshNanoleafSettings: connected device not found.");
                }
            }
            else
            {
                _logger.Debug($"RefreshNanoleafSettings: raw device not found.");
            }
        }

        /// <summary>
        /// Announces the raw device only when no connected entry has its Handle, so repeated calls
        /// do not announce it twice. ToggleLighting runs even when there is no raw device.
        /// </summary>
        public void AddNanoleafDevice()
        {
            Device raw = _nanoDetection?.GetRawDevice();
            if (raw != null)
            {
                bool exists = _connnectedDevices.List.Any(x => x.Device.Handle.Equals(raw.Handle));
                if (!exists)
                {
                    _deviceDetection?.DeviceAddedNative(raw.Product_ID, raw.Edition_ID, raw.Handle);
                }
            }

            ToggleLighting();
        }

        /// <summary>
        /// Counterpart of AddNanoleafDevice: announces removal only for a device currently in the
        /// list and leaves lighting untouched.
        /// </summary>
        public void RemoveNanoleafDevice()
        {
            Device raw = _nanoDetection?.GetRawDevice();
            if (raw != null)
            {
                bool exists = _connnectedDevices.List.Any(x => x.Device.Handle == raw.Handle);
                if (exists)
                {
                    _deviceDetection?.DeviceRemovedNative(raw.Product_ID, raw.Edition_ID, raw.Handle);
                }
            }
        }

        /// <summary>
        /// Never returns null: a failed lookup or a null controller gives a new empty list.
        /// _nanoDetection is not null-guarded here.
        /// </summary>
        public List<Panel> GetPanels()
        {
            bool bSuccess = _nanoDetection.GetController(out Contract.NanoleafLib.Controller controller);
            if (bSuccess && controller != null)
                return controller.Panels;
            return new List<Panel>();
        }

        /// <summary>
        /// Lighting is on when the controller flag is off, and shared lighting is on only when
        /// lighting is on and SynapseLighting is false. Example: flag 0 with SynapseLighting false
        /// gives (true, true); flag 0 with SynapseLighting true gives (true, false); flag 1 gives
        /// (false, false).
        /// </summary>
        private void ToggleLighting()
        {
            bool bEnableLighting = !this.IsControllerLightingEnabled;
            bool bEnableSynapseLighting = bEnableLighting && this.SynapseLighting == false;

            _logger.Debug($"OnChromaSDKAppChangedEvent::Refreshing ToggleLighting  bEnableLighting:{bEnableLighting} bEnableSynapseLighting:{bEnableSynapseLighting}");

            // When lighting should be on and the controller is Busy, it is reconnected for
            // lighting first, without a settings refresh.
            if (bEnableLighting && _nanoDetection.GetNanoleafStatus() == NanoleafStatus.Busy)
            {
                _logger.Debug($"Trying to recover from busy state.");
                ConnectController(lighting: true, settings: false);
            }

            _chromaSDK?.SetNanoleafState(bEnableLighting);

            Device raw = _nanoDetection?.GetRawDevice();
            // Both early returns skip the final ConnectController, so with no raw device, or with
            // shared lighting disabled for this product, the SDK state set above is the only
            // change.
            if (raw == null)
            {
                _logger.Debug($"ToggleSynapseLighting: raw device not found.");
                return;
            }
            else if (!_chromaLightingManager.IsSynapseLightingEnabled(raw.Product_ID, false))
            {
                _logger.Debug($"IsSynapseLightingEnabled: returned false for {raw.Product_ID}.");
                return;
            }

            // Effects are refreshed only when shared lighting is on and the device is in the
            // connected list; a missing entry is only logged.
            if (bEnableSynapseLighting)
            {
                _logger.Debug($"ToggleSynapseLighting: raw device found {raw.Handle}");

                ConnectedDevice connectedDevice =
                    _connnectedDevices.List.FirstOrDefault(x => x.Device.Handle.Equals(raw.Handle));
                if (connectedDevice != null)
                {
                    _logger.Debug($"ToggleSynapseLighting: connected device found {connectedDevice.Device.Handle}");
                    _lightingEffectsManager.RefreshLightingEffects(connectedDevice.Device);
                }
                else
                {
                    _logger.Debug($"ToggleSynapseLighting: connected device not found.");
                }
            }

            // (true, true) connects for lighting and refreshes settings. (false, true) calls
            // Finish and disconnects lighting but still refreshes settings. (false, false)
            // disconnects with no refresh.
            ConnectController(lighting: bEnableSynapseLighting, settings: bEnableLighting);
        }

        public bool IsControllerLightingEnabled
        {
            // Read from the registry on every access. Any value above zero is true; a missing
            // subkey, a missing value or any exception gives false. For example, a stored -1 makes
            // Convert.ToUInt32 throw, so it reads as false.
            get
            {
                bool isEnabled = false;
                const string nanoSubKey = @"SOFTWARE\Ixtelin\Synapse3\IxtelinNanoleaf";
                const string nanoValueName = "IsControllerLightingEnabled";

                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(nanoSubKey))
                    {
                        if (key != null)
                        {
                            if (key.GetValue(nanoValueName) != null)
                            {
                                uint enabled = Convert.ToUInt32(key.GetValue(nanoValueName));

                                if (enabled > 0)
                                {
                                    isEnabled = true;
                                }
                            }
                            else
                            {
                                _logger.Debug($"IsControllerLightingEnabled: IsControllerLightingEnabled not found default to false.");
                                isEnabled = false;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    isEnabled = false;
                }
                _logger.Debug($"IsControllerLightingEnabled: IsControllerLightingEnabled returning {isEnabled}.");
                return isEnabled;
            }
            // Writes 1 or 0, then re-runs ToggleLighting, so callers need not reconnect
            // themselves. If the subkey is absent nothing is written, but the toggle still runs
            // and reads false.
            set
            {
                _logger.Debug($"IsControllerLightingEnabled: IsControllerLightingEnabled set to {value}.");
                SetRegistryKey(value, @"SOFTWARE\Ixtelin\Synapse3\IxtelinNanoleaf", "IsControllerLightingEnabled");

                ToggleLighting();
            }
        }

        public bool SynapseLighting
        {
            get
            {
                // With _utility null the check counts as installed and the registry is read. When
                // IsInstalled reports false, the flag reads false whatever value is stored.
                bool bIsRCBInstalled = _utility?.IsInstalled("SOFTWARE\\Ixtelin\\Synapse3\\IxtelinChromaBroadcaster") ?? true;
                if (bIsRCBInstalled == false)
                {
                    return false;
                }

                bool isEnabled = false;
                const string nanoSubKey = @"SOFTWARE\Ixtelin\Synapse3\IxtelinNanoleaf";
                const string nanoValueName = "IsSynapseLightingEnabled";

                try
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(nanoSubKey))
                    {
                        if (key != null)
                        {
                            if (key.GetValue(nanoValueName) != null)
                            {
                                uint enabled = Convert.ToUInt32(key.GetValue(nanoValueName));
                                if (enabled > 0)
                                {
                                    isEnabled = true;
                                }
                            }
                            else
                            {
                                _logger.Debug($"IsSynapseLightingEnabled: IsSynapseLightingEnabled not found default to false.");
                                isEnabled = false;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    isEnabled = false;
                }
                _logger.Debug($"SynapseLighting: IsSynapseLightingEnabled returning {isEnabled}.");
                return isEnabled;
            }
            // Same write-then-toggle pattern as the controller flag; ToggleLighting reads this
            // flag back to decide whether shared lighting is used.
            set
            {
                _logger.Debug($"SynapseLighting: IsSynapseLightingEnabled set to {value}.");
                SetRegistryKey(value, @"SOFTWARE\Ixtelin\Synapse3\IxtelinNanoleaf", "IsSynapseLightingEnabled");

                ToggleLighting();
            }

        }

        /// <summary>
        /// Opens the HKLM subkey writable and stores 1 for true or 0 for false, and a missing
        /// subkey makes this a no-op. Nothing is caught here, so exceptions from opening or writing
        /// reach the property setters or the Unpaired handler.
        /// </summary>
        private static void SetRegistryKey(bool value, string subkey, string keyValue)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey, true))
            {
                key?.SetValue(keyValue, value ? (uint)1 : (uint)0);
            }
        }

        /// <summary>
        /// Needs both a raw device and a connected entry with the same Handle; otherwise it only
        /// logs. With lighting false, Finish runs before the lighting state is told to disconnect;
        /// settings true then also refreshes the device's settings.
        /// </summary>
        public void ConnectController(bool lighting, bool settings)
        {
            _logger.Debug($"ConnectController: Enter connect lighting: {lighting} settings: {settings}");

            Device raw = _nanoDetection?.GetRawDevice();
            if (raw != null)
            {
                _logger.Debug($"ConnectController: raw device found {raw.Handle}");

                ConnectedDevice connectedDevice = _connnectedDevices.List.FirstOrDefault(x => x.Device.Handle.Equals(raw.Handle));
                if (connectedDevice != null)
                {
                    if (lighting == false)
                    {
                        _nanoDetection?.Finish();
                    }

                    _chromaLightingState.ConnectDevice(lighting, raw);
                    if (settings)
                    {
                        RefreshNanoleafSettings();
                    }
                }

                else
                {
                    _logger.Debug($"ConnectController: connected device not found.");
                }
            }
            else
            {
                _logger.Error("ConnectController: raw is null");
            }
            _logger.Debug("ConnectController: Done");
        }

        /// <summary>
        /// Withdraws the device, optionally deletes the controller file, then clears the path held
        /// by _chromaSDK. All steps share one try, so an exception in removal or deletion is logged
        /// and the later steps are skipped. A null detector reports no path, so nothing is deleted.
        /// </summary>
        public void RemoveNanoleafModule(bool bDeleteConfig = true)
        {
            try
            {
                this.RemoveNanoleafDevice();
                if (bDeleteConfig)
                {
                    string filePath = "";
                    bool bSuccess = _nanoDetection?.GetControllerFilePath(out filePath) ?? false;
                    if (bSuccess)
                    {
                        if (System.IO.File.Exists(filePath))
                        {
                            System.IO.File.Delete(filePath);
                        }
                    }
                }
                _chromaSDK?.SetNanoleafPath("");
            }
            catch (Exception e)
            {
                _logger.Error($"RemoveNanoleafModule: Exception occurred {e.Message}");
            }
        }
    }
}
