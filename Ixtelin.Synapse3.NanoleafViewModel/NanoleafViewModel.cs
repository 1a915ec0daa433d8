/*
 * Backs a WPF page for a panel controller. It builds the model, the HTTP client and a detection
 * view model, and it listens to detection, session-switch and device-event notifications.
 * Controller status becomes four error flags, and these feed HasErrors, ShowOptions and
 * IsToggleDisabled. Profile commands call a ProfileControllerClient, most of them on thread-pool
 * tasks, then pass list edits to the UI dispatcher and rebuild a name-sorted list. The selected
 * profile and the profile list live on the NanoleafModel instance, and the SelectedProfile and
 * GetProfileList properties read and write through to it. UnLoad detaches the device-event,
 * detection load/unload and session-switch handlers, then unloads the detection view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Contract.Common;
using Contract.NanoleafLib;
using Microsoft.Win32;
using NanoleafModel;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.ViewModelCommon;
using BrightnessModel = Ixtelin.Synapse3.Model.BrightnessModel;
using LightingModel = Ixtelin.Synapse3.Model.LightingModel;

namespace Ixtelin.Synapse3.NanoleafViewModel
{
    public class NanoleafViewModel : ObservableObjectModel
    {
        /// <summary>
        /// Set by SystemEvents_SessionSwitch. While it is true, the Chroma-custom statuses raise no
        /// OnBrightnessChanged.
        /// </summary>
        private bool isInLockScreen;
        /// <summary>
        /// -1 means no tab has been chosen yet. TabSelectionChanged returns at once while it holds
        /// that value.
        /// </summary>
        private int selectedTabIndex = -1;
        /// <summary>
        /// Set true in the constructor and cleared by TabSelectionChanged.
        /// </summary>
        private bool isLoading;
        private NanoleafHttpClient _nanoleafHttpClient;
        public volatile bool IsUICall = true;
        private BrightnessModel brightnessDataContext;
        private LightingModel lightingDataContext;
        /// <summary>
        /// Backing store for SelectedProfile and GetProfileList, which both read through this
        /// instance. It must exist before either property is touched.
        /// </summary>
        private NanoleafModel.NanoleafModel nanoleaf;
        private NanoleafProfile selectedProfile;
        private ObservableCollection<NanoleafProfile> getProfileList;
        /// <summary>
        /// Passed on to the NanoleafDetectionViewModel that Initialize creates.
        /// </summary>
        private readonly bool _isCallForMacro;

        private ProfileControllerClient profileControllerClient;
        private DeviceEventsClient deviceEventsClient;
        /// <summary>
        /// Last controller snapshot. It is written on a Connected status, by Refresh and by the
        /// device-loaded handler, and read for the panel-count check.
        /// </summary>
        private Controller _nanoleafController;
        private LedBrightnessClient objBrightnessClient;
        private LightingModel _getLighting;
        private NanoleafDetectionViewModel detectionViewModel;
        private string _imageSource;
        private bool isRefreshing;
        private Visibility _isChromaBroadcasterInstalledAndVisible;
        private bool _isCanvasController;

        public event Action OnNanoleafDeviceLoaded;
        /// <summary>
        /// Raised on the UI thread: true for ChromaCustomOn and false for ChromaCustomNotOn. It is
        /// not raised while the session is locked.
        /// </summary>
        public event Action<bool> OnBrightnessChanged;

        /// <summary>
        /// Initialize wires the models and handlers before InitializeCommands binds the commands.
        /// After that, the registry check sets the broadcaster visibility.
        /// </summary>
        public NanoleafViewModel(bool isCallForMacro = false)
        {
            _isCallForMacro = isCallForMacro;
            isLoading = true;
            Initialize();
            InitializeCommands();
            CheckifChromaBroadcasterInstalled();
        }

        private void CheckifChromaBroadcasterInstalled()
        {
            // Visible only when UtilityFunctions.IsInstalled reports the registry path as
            // installed; otherwise Collapsed.
            IsChromaBroadcasterInstalledAndVisible = UtilityFunctions.IsInstalled("SOFTWARE\\Ixtelin\\Synapse3\\IxtelinChromaBroadcaster")
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void Initialize()
        {
            // Created first because the SelectedProfile and GetProfileList assignments below read
            // nanoleaf. If this line came later, they would throw NullReferenceException.
            nanoleaf = new NanoleafModel.NanoleafModel();
            _nanoleafHttpClient = new NanoleafHttpClient();
            _getLighting = new LightingModel();
            objBrightnessClient = new LedBrightnessClient();
            // Goes through the property setter, so SelectedProfileChanged also runs for this empty
            // profile.
            SelectedProfile = new NanoleafProfile();
            detectionViewModel = new NanoleafDetectionViewModel(_isCallForMacro);
            // The detection view model reports status, load and unload. Its handlers keep the
            // error flags, the tab, the image and the controller snapshot in step.
            detectionViewModel.OnNanoleafStatusChanged += DetectionViewModel_OnNanoleafStatusChanged;
            detectionViewModel.OnNanoleafDeviceLoaded += DetectionViewModel_OnNanoleafDeviceLoaded;
            detectionViewModel.OnNanoleafDeviceUnLoaded += DetectionViewModel_OnNanoleafDeviceUnLoaded;
            // SystemEvents.SessionSwitch is a static event and keeps this instance reachable until
            // UnLoad removes the handler.
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            // Default image shown before any controller is known. The IsCanvasController setter
            // replaces it later.
            ImageSource = "pack://application:,,,/Ixtelin.Synapse3.Nanoleaf.Resources;component/Images/canvas.png";
            GetProfileList = new ObservableCollection<NanoleafProfile>();
            profileControllerClient = new ProfileControllerClient();
            // getInstance returns a shared instance. The handlers added to it here are removed in
            // UnLoad.
            deviceEventsClient = DeviceEventsClient.getInstance();
            deviceEventsClient.OnProfileChanged += DeviceEventsClient_OnProfileChanged;
            BrightnessDataContext = new BrightnessModel();
            LightingDataContext = new LightingModel();
            deviceEventsClient = DeviceEventsClient.getInstance();
            deviceEventsClient.OnEventResetOnboardMemChanged += Dec_OnEventResetOnboardMemChanged;
        }

        /// <summary>
        /// Only SessionLock and SessionUnlock change the flag. Other reasons, such as a remote
        /// connect, leave it as it was.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                isInLockScreen = true;
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                isInLockScreen = false;
            }
        }

        private void DetectionViewModel_OnNanoleafStatusChanged(NanoleafStatus obj)
        {
            // Cleared first so that a later status removes an earlier panel-count error.
            IsPanelCountExceeded = false;

            if (obj == NanoleafStatus.Connected)
            {
                // Only Connected refreshes the controller snapshot. Any other status runs the
                // panel check against the controller already held in _nanoleafController.
                _nanoleafController = _nanoleafHttpClient?.GetController();
            }

            // When the panel count is above GetMaxPanelLimit, the method returns before the
            // switch. For example, a ChromaCustomOn status then raises no OnBrightnessChanged, and
            // IsUpdateRequired keeps its earlier value.
            if (_nanoleafController != null && _nanoleafController.Panels.Count >
                NanoleafHttpClient.GetMaxPanelLimit())
            {
                // A chained assignment runs right to left: IsRefreshing is set false first, then
                // IsDeviceNotFound, then IsDeviceBusy. Each setter raises its own notifications.
                IsDeviceBusy = IsDeviceNotFound = IsRefreshing = false;
                IsPanelCountExceeded = true;
                return;
            }

            // All four flags are cleared so that only the flag for the current status stays set.
            // Connected, and any status not listed in the switch, leaves no error.
            IsUpdateRequired = false;
            IsDeviceNotFound = false;
            IsRefreshing = false;
            IsDeviceBusy = false;


            switch (obj)
            {
                case NanoleafStatus.Incompatible:
                    IsUpdateRequired = true;
                    break;
                case NanoleafStatus.ControllerLimited:
                    IsDeviceBusy = true;
                    break;
                case NanoleafStatus.ChromaCustomNotOn:
                    // Dispatcher.Invoke blocks the calling thread until the handler has run on the
                    // UI thread, so subscribers always get the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!isInLockScreen)
                            OnBrightnessChanged?.Invoke(false);
                    });
                    break;
                case NanoleafStatus.ChromaCustomOn:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!isInLockScreen)
                            OnBrightnessChanged?.Invoke(true);
                    });
                    break;
                case NanoleafStatus.Disconnected:
                    IsDeviceNotFound = true;
                    break;
            }
        }

        /// <summary>
        /// Clears the current device, returns to tab 0 and sets IsCanvasController false, which
        /// switches the image to aurora.png.
        /// </summary>
        private void DetectionViewModel_OnNanoleafDeviceUnLoaded()
        {
            ApplicationSetting.GetApplicationSettingInstance().CurrentDevice = null;
            SelectedTabIndex = 0;
            IsCanvasController = false;
        }

        private void InitializeCommands()
        {
            // Each command wraps a private handler. Every handler ignores its parameter except
            // RenameProfile, which takes the new name as a string.
            AddProfileCommand = new RelayCommand(AddProfile);
            DeleteProfileCommand = new RelayCommand(DeleteProfile);
            DuplicateProfileCommand = new RelayCommand(DuplicateProfile);
            EditProfileCommand = new RelayCommand(RenameProfile);
            ToggleGlobalStateCommand = new RelayCommand(ToggleGlobalState);
            SynapseLightingCommand = new RelayCommand(SynapseLightingChange);
            UnpairCommand = new RelayCommand(Unpair);
            RefreshCommand = new RelayCommand(Refresh);
        }

        private void SynapseLightingChange(object obj)
        {
            // Sends the detection view model's current IsSynapseLightingEnabled value. Nothing is
            // sent when the client is null.
            _nanoleafHttpClient?.PutIsSynapseLightingEnabled(detectionViewModel.IsSynapseLightingEnabled);
        }

        /// <summary>
        /// async void: the command returns at the first await. IsRefreshing hides ShowOptions for
        /// the 500 ms delay. The queued dispatcher work then re-reads the controller into both the
        /// detection view model and this class, queries status, and runs the status handler, which
        /// clears IsRefreshing again.
        /// </summary>
        private async void Refresh(object obj)
        {
            IsRefreshing = true;
            await Task.Delay(500);
            Application.Current.Dispatcher?.BeginInvoke(new Action(async () =>
            {
                detectionViewModel.NanoleafController = _nanoleafController = _nanoleafHttpClient?.GetController();
                NanoleafStatus nanoleafStatus = await _nanoleafHttpClient?.QueryStatus();
                DetectionViewModel_OnNanoleafStatusChanged(nanoleafStatus);
            }));
        }

        private void Unpair(object obj)
        {
            // Runs on the thread pool and is not awaited, so the command returns before the unpair
            // call finishes.
            Task.Run(() => { _nanoleafHttpClient.Unpair(); });
        }


        /// <summary>
        /// Trace: if IsToggleOn is true and QueryStatus reports Disconnected, no PUT is sent but
        /// Refresh still runs. If IsToggleOn is false, there is no status query, PUT sends true,
        /// and no refresh follows.
        /// </summary>
        private async void ToggleGlobalState(object obj)
        {
            bool isPanelDisconnected = false;
            if (DetectionViewModel.IsToggleOn)
            {
                NanoleafStatus status =await  _nanoleafHttpClient?.QueryStatus();
                if(status == NanoleafStatus.Disconnected)
                    isPanelDisconnected = true;
            }
            
         
           
            if (!isPanelDisconnected)
            {
                // Sends the inverse of the detection view model's IsToggleOn value.
                _nanoleafHttpClient?.PutIsControllerLightingEnabled(!detectionViewModel.IsToggleOn);
            }

            
            if (detectionViewModel.IsToggleOn)
                Refresh(null);
        }

        /// <summary>
        /// Must be called when the page goes away. The static SessionSwitch handler and the shared
        /// DeviceEventsClient handlers would otherwise keep this instance reachable.
        /// </summary>
        public void UnLoad()
        {
            deviceEventsClient.OnProfileChanged -= DeviceEventsClient_OnProfileChanged;
            deviceEventsClient.OnEventResetOnboardMemChanged -= Dec_OnEventResetOnboardMemChanged;

            if (detectionViewModel != null)
            {
                detectionViewModel.OnNanoleafDeviceLoaded -= DetectionViewModel_OnNanoleafDeviceLoaded;
                detectionViewModel.OnNanoleafDeviceUnLoaded -= DetectionViewModel_OnNanoleafDeviceUnLoaded;
            }

            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;

            detectionViewModel?.Unload();
        }

        /// <summary>
        /// Skipped in basic mode. Profiles and the active profile come from the service by the
        /// current device handle. Each one is added to NanoleafModel.GetProfileList on the UI
        /// thread, and the entry whose ProfileId matches the active profile becomes
        /// SelectedProfile.
        /// </summary>
        private void LoadProfiles()
        {
            if (!ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
            {
                DeviceInfo device = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice;

                Application.Current.Dispatcher.Invoke(() => { GetProfileList.Clear(); });

                List<Profile> lstProfiles = profileControllerClient.GetProfilesByDeviceHandle(device.Handle);

                Profile objActiveProfile = profileControllerClient.GetActiveProfileByDeviceHandle(device.Handle);

                foreach (Profile profile in lstProfiles)
                {
                    NanoleafProfile objNanoLeafProfile = new NanoleafProfile()
                    {
                        DeviceProfile = profile,
                        ProfileNameLocal = profile.Name
                    };
                    Application.Current.Dispatcher.Invoke(() => { NanoleafModel.GetProfileList.Add(objNanoLeafProfile); });
                    if (profile.ProfileId == objActiveProfile.ProfileId)
                    {
                        SelectedProfile = objNanoLeafProfile;
                    }
                }
                // Replaces the model's collection with a copy sorted by ProfileNameLocal. The
                // setter raises GetProfileList only because the reference differs.
                GetProfileList = new ObservableCollection<NanoleafProfile>(NanoleafModel.GetProfileList.OrderBy(o => o.ProfileNameLocal));
            }
        }

        /// <summary>
        /// Except drops service profiles equal, by Profile's own Equals, to a DeviceProfile already
        /// listed, so only new profiles are appended. It runs on the caller's thread; the reset
        /// handler calls it through the dispatcher.
        /// </summary>
        public void ReloadProfiles()
        {
            if (!ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
            {
                List<Profile> deviceProfiles =
                    profileControllerClient.GetProfilesByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance()
                        .CurrentDevice.Handle).Except(GetProfileList.Select(x => x.DeviceProfile)).ToList();
                foreach (Profile profile in deviceProfiles)
                {
                    NanoleafProfile nanoleafProfile = new NanoleafProfile()
                    {
                        DeviceProfile = profile,
                        ProfileNameLocal = profile.Name,
                    };
                    NanoleafModel.GetProfileList.Add(nanoleafProfile);
                }
                GetProfileList = new ObservableCollection<NanoleafProfile>(NanoleafModel.GetProfileList.OrderBy(o => o.ProfileNameLocal));
            }
        }

        /// <summary>
        /// A null selection leaves ApplicationSetting's ActiveProfile unchanged.
        /// </summary>
        private void SelectedProfileChanged()
        {
            if (SelectedProfile != null)
            {
                ApplicationSetting._instance.ActiveProfile = SelectedProfile.DeviceProfile;
            }
        }

        /// <summary>
        /// Runs on the thread pool with its own ProfileControllerClient, disposed by the using
        /// block. An empty Name on the returned profile adds no entry, but the list is still
        /// re-sorted.
        /// </summary>
        private void AddProfile(object obj)
        {
            Task.Factory.StartNew(() =>
            {
                Device currentDevice = UtilityFunctions.ConvertDevice(ApplicationSetting.GetApplicationSettingInstance()
                    .CurrentDevice);
                using (ProfileControllerClient profileController = new ProfileControllerClient())
                {
                    Profile profile = profileController.Add(currentDevice);
                    if (profile.Name != "")
                    {
                        var newProfile = new NanoleafProfile
                        {
                            DeviceProfile = profile,
                            ProfileNameLocal = profile.Name
                        };
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            NanoleafModel.GetProfileList.Add(newProfile);
                            // IsCallFromUI is false only while this code sets SelectedProfile,
                            // then it is set back to true.
                            NanoleafModel.IsCallFromUI = false;
                            SelectedProfile = newProfile;
                            NanoleafModel.IsCallFromUI = true;
                        });
                    }

                    // Runs whether or not a profile was added, so the list is always rebuilt
                    // sorted by name.
                    GetProfileList =
                        new ObservableCollection<NanoleafProfile>(NanoleafModel.GetProfileList.OrderBy(o =>
                            o.ProfileNameLocal));
                }
            });
        }

        /// <summary>
        /// SelectedProfile is captured once before the service call. If Delete returns false,
        /// nothing changes.
        /// </summary>
        private void DeleteProfile(object obj)
        {
            Task.Factory.StartNew(() =>
            {
                using (ProfileControllerClient profileController = new ProfileControllerClient())
                {
                    NanoleafProfile spToBeDeleted = SelectedProfile;
                    if (profileController.Delete(spToBeDeleted.DeviceProfile))
                    {
                        DeviceInfo currentDevice = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice;
                        Profile profile = profileController.GetActiveProfileByDeviceHandle(currentDevice.Handle);
                        // IsCallFromRemoveProfile is true only around the removal on the UI
                        // thread.
                        NanoleafModel.IsCallFromRemoveProfile = true;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            NanoleafModel.GetProfileList.Remove(spToBeDeleted);
                        });
                        NanoleafModel.IsCallFromRemoveProfile = false;
                        // The service's active profile is selected only when its name is not empty
                        // and a matching ProfileId is still listed. Otherwise the selection is
                        // left as it is.
                        if (profile.Name != "")
                        {
                            var nanoleafProfile = NanoleafModel.GetProfileList.FirstOrDefault(p => p.DeviceProfile.ProfileId == profile.ProfileId);
                            if (nanoleafProfile != null)
                            {
                                NanoleafModel.IsCallFromUI = false;
                                SelectedProfile = nanoleafProfile;
                                NanoleafModel.IsCallFromUI = true;
                            }
                        }
                        // Re-sorted from the property getter, which returns a sorted copy of the
                        // model's list.
                        GetProfileList = new ObservableCollection<NanoleafProfile>(GetProfileList.OrderBy(o => o.ProfileNameLocal).ToList());
                    }
                }
            });
        }

        /// <summary>
        /// Returns without calling the service when the selected entry has no DeviceProfile.
        /// Otherwise the copy is appended, selected with IsCallFromUI false, and the list is
        /// re-sorted.
        /// </summary>
        private void DuplicateProfile(object obj)
        {
            Task.Factory.StartNew(() =>
            {
                Profile profile = SelectedProfile.DeviceProfile;
                if (profile == null)
                {
                    return;
                }

                using (ProfileControllerClient profileController = new ProfileControllerClient())
                {
                    Profile duplicatedProfile = profileController.Duplicate(profile);
                    NanoleafProfile newProfile = new NanoleafProfile
                    {
                        DeviceProfile = duplicatedProfile,
                        ProfileNameLocal = duplicatedProfile.Name
                    };
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NanoleafModel.GetProfileList.Add(newProfile);
                        NanoleafModel.IsCallFromUI = false;
                        SelectedProfile = newProfile;
                        NanoleafModel.IsCallFromUI = true;
                    });


                    GetProfileList =
                        new ObservableCollection<NanoleafProfile>(NanoleafModel.GetProfileList.OrderBy(o =>
                            o.ProfileNameLocal));
                }
            });
        }

        private void RenameProfile(object obj)
        {
            // The command parameter is expected to be a string; surrounding spaces are trimmed, so
            // "  Work " becomes "Work".
            string newName = (obj as string).Trim();
            // An empty name resets IsEscapeKey and returns without re-sorting.
            if (newName.Equals(""))
            {
                IsEscapeKey = false;
                return;
            }

            // A true IsEscapeKey skips the rename, but the list is still re-sorted and the flag
            // reset below.
            if (IsEscapeKey == false)
            {
                // string.Equals is ordinal and case-sensitive, so "work" is accepted beside
                // "Work". Keeping the current name unchanged matches the profile itself and is
                // rejected without a service call.
                if (GetProfileList.Where(p => p.DeviceProfile.Name.Equals(newName)).Count() > 0)
                {
                    IsEscapeKey = false;
                    return;
                }
                NanoleafProfile nanoLeaflProfileModel = SelectedProfile;

                using (ProfileControllerClient profileController = new ProfileControllerClient())
                {
                    // Both the device profile name and the local display name are changed before
                    // the service call, so the list sorts by the new name; a rejected rename puts
                    // the old name back.
                    string oldName = nanoLeaflProfileModel.DeviceProfile.Name, oldNameLocal = nanoLeaflProfileModel.ProfileNameLocal;
                    nanoLeaflProfileModel.DeviceProfile.Name = newName;
                    nanoLeaflProfileModel.ProfileNameLocal = newName;
                    // Rename returns a bool. On true the new names stay; on false both names are
                    // put back to what was saved above.
                    if (profileController.Rename(nanoLeaflProfileModel.DeviceProfile))
                    {
                        for (int i = 0; i < GetProfileList.Count; i++)
                        {
                            if (nanoLeaflProfileModel.DeviceProfile.ProfileId == GetProfileList[i].DeviceProfile.ProfileId)
                            {
                                GetProfileList[i] =
                                    nanoLeaflProfileModel;
                                break;
                            }
                        }
                    }
                    else
                    {
                        nanoLeaflProfileModel.DeviceProfile.Name = oldName;
                        nanoLeaflProfileModel.ProfileNameLocal = oldNameLocal;
                    }
                }
            }

            GetProfileList =
                new ObservableCollection<NanoleafProfile>(GetProfileList.OrderBy(o =>
                    o.ProfileNameLocal).ToList());
            // Cleared after every rename attempt that reaches this point.
            IsEscapeKey = false;
        }

        private void DeviceEventsClient_OnProfileChanged(Device device, Guid guid)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // When no listed profile has that id, FirstOrDefault yields null. The selection is
                // then cleared and ActiveProfile is left as it was.
                SelectedProfile = GetProfileList.FirstOrDefault(t => t.DeviceProfile.ProfileId == guid);
            });
        }

        /// <summary>
        /// Only a reset of the current device's onboard memory reloads the list; with no current
        /// device nothing is reloaded. The reload is marshalled to the UI thread because it changes
        /// a bound collection.
        /// </summary>
        private void Dec_OnEventResetOnboardMemChanged(Device device, bool success)
        {
            if (device.Product_ID == ApplicationSetting.GetApplicationSettingInstance().CurrentDevice?.Product_ID)
            {
                Application.Current.Dispatcher.Invoke(() => { ReloadProfiles(); });
            }
        }

        /// <summary>
        /// OnNanoleafDeviceLoaded is raised right after Refresh returns at its first await.
        /// Subscribers run before the 500 ms refresh and status query have finished.
        /// </summary>
        private void DetectionViewModel_OnNanoleafDeviceLoaded(Controller controller)
        {
            _nanoleafController = controller;
            DeviceInfo device = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice;

            if (device != null)
            {
                // Product ID 774 sets IsCanvasController true, which selects canvas.png; any other
                // ID selects aurora.png. With no current device, the previous value and image
                // stay.
                IsCanvasController = (device.Product_ID == 774u);
            }

            SelectedTabIndex = 2;
            Refresh(null);
            OnNanoleafDeviceLoaded?.Invoke();
        }

        #region Properties

        /// <summary>
        /// Raises a change on every set, even when the value is the same.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
            }
        }

        public LightingModel GetLighting
        {
            get { return _getLighting; }
            set
            {
                _getLighting = value;
                OnPropertyChanged("GetLighting");
            }
        }

        public NanoleafDetectionViewModel DetectionViewModel
        {
            get { return detectionViewModel; }
            set
            {
                detectionViewModel = value;
                OnPropertyChanged("DetectionViewModel");
            }
        }

        public string ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
                // ShowOptions depends on IsRefreshing, so bindings to it are told to re-read.
                OnPropertyChanged("ShowOptions");
            }
        }

        public Visibility IsChromaBroadcasterInstalledAndVisible
        {
            get { return _isChromaBroadcasterInstalledAndVisible; }
            set
            {
                _isChromaBroadcasterInstalledAndVisible = value;
                OnPropertyChanged("IsChromaBroadcasterInstalledAndVisible");
            }
        }

        public bool IsCanvasController
        {
            get { return _isCanvasController; }
            set
            {
                _isCanvasController = value;
                OnPropertyChanged("IsCanvasController");
                // The image follows the flag on every set.
                SetImageBasedOnController();
            }
        }

        private void SetImageBasedOnController()
        {
            ImageSource =
                IsCanvasController
                    ? "pack://application:,,,/Ixtelin.Synapse3.Nanoleaf.Resources;component/Images/canvas.png"
                    : "pack://application:,,,/Ixtelin.Synapse3.Nanoleaf.Resources;component/Images/aurora.png";
        }

        /// <summary>
        /// Profiles are loaded only while the list is empty, so later tab changes do not hit the
        /// service again.
        /// </summary>
        public void TabSelectionChanged()
        {
            if (SelectedTabIndex == -1)
                return;

            if (GetProfileList.Count == 0 && selectedTabIndex >= 0)
                LoadProfiles();
            isLoading = false;
        }

        public bool HasErrors
        {
            // True if any of the four status flags is set.
            get { return IsDeviceBusy || IsDeviceNotFound || IsPanelCountExceeded || IsUpdateRequired; }
        }

        public bool ShowOptions
        {
            // Example: IsDeviceNotFound true while a refresh is running gives false; once the
            // status handler clears IsRefreshing, it gives true.
            get { return HasErrors && !IsRefreshing; }
        }

        /// <summary>
        /// True only when there is an error and the toggle is on. IsUpdateRequired and IsDeviceBusy
        /// switch the toggle off when they become true, so only IsDeviceNotFound or
        /// IsPanelCountExceeded can give true here, unless the toggle is turned on again later.
        /// </summary>
        public bool IsToggleDisabled
        {
            get
            {
                if (HasErrors)
                {
                    return DetectionViewModel?.IsToggleOn == true;
                }

                return false;
            }
        }


        private bool isUpdateRequired;

        public bool IsUpdateRequired
        {
            get { return isUpdateRequired; }
            set
            {
                isUpdateRequired = value;
                OnPropertyChanged(nameof(IsUpdateRequired));
                if (value)
                {
                    // The toggle is switched off before the dependent notifications, so
                    // IsToggleDisabled is read with the toggle already off.
                    detectionViewModel.IsToggleOn = false;
                }

                OnPropertyChanged(nameof(HasErrors));
                OnPropertyChanged(nameof(ShowOptions));
                OnPropertyChanged(nameof(IsToggleDisabled));
            }
        }

        private bool isDeviceBusy;

        public bool IsDeviceBusy
        {
            get { return isDeviceBusy; }
            set
            {
                isDeviceBusy = value;
                OnPropertyChanged(nameof(IsDeviceBusy));
                if (value)
                {
                    detectionViewModel.IsToggleOn = false;
                }

                OnPropertyChanged(nameof(HasErrors));
                OnPropertyChanged(nameof(ShowOptions));
                OnPropertyChanged(nameof(IsToggleDisabled));
            }
        }


        private bool isDeviceNotFound;

        public bool IsDeviceNotFound
        {
            get { return isDeviceNotFound; }
            set
            {
                // Unlike IsUpdateRequired and IsDeviceBusy, this flag leaves the toggle as it is.
                isDeviceNotFound = value;
                OnPropertyChanged(nameof(IsDeviceNotFound));
                OnPropertyChanged(nameof(ShowOptions));
                OnPropertyChanged(nameof(HasErrors));
                OnPropertyChanged(nameof(IsToggleDisabled));
            }
        }


        private bool isPanelCountExceeded;

        public bool IsPanelCountExceeded
        {
            get { return isPanelCountExceeded; }
            set
            {
                isPanelCountExceeded = value;
                OnPropertyChanged(nameof(IsPanelCountExceeded));
                OnPropertyChanged(nameof(HasErrors));
                OnPropertyChanged(nameof(ShowOptions));
                OnPropertyChanged(nameof(IsToggleDisabled));
            }
        }


        public BrightnessModel BrightnessDataContext
        {
            get { return brightnessDataContext; }
            set
            {
                brightnessDataContext = value;
                OnPropertyChanged("BrightnessDataContext");
            }
        }

        public LightingModel LightingDataContext
        {
            get { return lightingDataContext; }
            set
            {
                lightingDataContext = value;
                OnPropertyChanged("LightingDataContext");
            }
        }

        /// <summary>
        /// Replacing the model also changes what SelectedProfile and GetProfileList return, but
        /// only a NanoleafModel change is raised.
        /// </summary>
        public NanoleafModel.NanoleafModel NanoleafModel
        {
            get { return nanoleaf; }
            set
            {
                nanoleaf = value;
                OnPropertyChanged("NanoleafModel");
            }
        }

        /// <summary>
        /// The stored value lives on the model. SelectedProfileChanged updates ApplicationSetting
        /// before the change notification, and setting the same reference again does nothing.
        /// </summary>
        public NanoleafProfile SelectedProfile
        {
            get { return nanoleaf.SelectedProfile; }
            set
            {
                if (nanoleaf.SelectedProfile != value)
                {
                    nanoleaf.SelectedProfile = value;
                    SelectedProfileChanged();
                    OnPropertyChanged("SelectedProfile");
                }
            }
        }

        /// <summary>
        /// When the model list is not empty, every read returns a new copy sorted by
        /// ProfileNameLocal. For entries B and A, each read gives a fresh A, B collection, and
        /// edits to it do not reach the model. An empty list is returned as the model's own
        /// instance. Code that must change the stored list goes through
        /// NanoleafModel.GetProfileList.
        /// </summary>
        public ObservableCollection<NanoleafProfile> GetProfileList
        {
            get
            {
                if (nanoleaf.GetProfileList.Count > 0)
                {
                    return new ObservableCollection<NanoleafProfile>(nanoleaf.GetProfileList.OrderBy(o =>
                        o.ProfileNameLocal));
                }
                else
                {
                    return nanoleaf.GetProfileList;
                }
            }
            set
            {
                // Only a different reference replaces the model's list and raises the change.
                if (nanoleaf.GetProfileList != value)
                {
                    nanoleaf.GetProfileList = value;
                    OnPropertyChanged("GetProfileList");
                }
            }
        }

        /// <summary>
        /// Read by RenameProfile, where true skips the rename; it is reset to false after each
        /// rename attempt.
        /// </summary>
        public bool IsEscapeKey { get; set; } = false;
        /// <summary>
        /// Assigned once in InitializeCommands.
        /// </summary>
        public System.Windows.Input.ICommand UnpairCommand { get; set; }
        public System.Windows.Input.ICommand RefreshCommand { get; set; }

        public System.Windows.Input.ICommand AddProfileCommand { get; set; }
        public System.Windows.Input.ICommand DeleteProfileCommand { get; set; }
        public System.Windows.Input.ICommand DuplicateProfileCommand { get; set; }
        public System.Windows.Input.ICommand EditProfileCommand { get; set; }
        public RelayCommand ToggleGlobalStateCommand { get; set; }

        public RelayCommand SynapseLightingCommand { get; set; }
        #endregion
    }
}
