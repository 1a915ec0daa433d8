/*
 * Drives the lifecycle of a device customize screen. InitializePlugin subscribes to device,
 * mapping, language and model events, creates the service clients and the device-specific top
 * view, then starts a cancellable task that loads light packs, default mappings and key mappings
 * before a UI-thread continuation hides the busy animation and rebinds assignments. The second
 * constructor, taking a string and a view model, loads profiles and mappings on a BackgroundWorker
 * and then raises the macro-data-loaded event. OnLoad attaches the view and the profile-reload
 * handler. MainControl_Unloaded cancels the load, clears visuals, removes handlers and disposes
 * the clients that InitializePlugin and OnLoad set up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using Ixtelin.Synapse3.Common;
using System.Collections.Generic;
using Ixtelin.Synapse3.CommonResources.Common;
using NanoleafModel;
using System.Threading.Tasks;
using Ixtelin.Synapse3.ProfileControl;
using Ixtelin.Synapse3.NanoleafViewModel;
using Ixtelin.Synapse3.NanoLeafCustomizeView;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.ComponentModel;
using System.Linq;
using System.Windows.Shapes;
using System.Timers;
using System.Runtime.InteropServices;
using Contract.Common;
using Contract.MappingsLib;
using Contract.DefaultMappingsLib;
using Contract.KeymappingsLib;
using Contract.MacroLib;
using Contract.LightingEffectsLib;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.ButtonAssignment;
using Ixtelin.Synapse3.SaveRemappedButton;
using Gma.System.MouseKeyHook;
using System.Windows.Media.Animation;
using Ixtelin.Synapse3.Model;
using System.Windows.Markup;

namespace Ixtelin.Synapse3.NanoleafUI
{
    public partial class CustomizeScreen : UserControl, IMacro
    {
        private BrushConverter converter;
        private UserNavigationHistory objUserNavigationHistory;
        /// <summary>
        /// Key fields that hold scan code, virtual key, extended key and modifier state for the
        /// control.
        /// </summary>
        private ushort scanCode;
        private ushort virtualKey;
        private ExtendedKey extendedKey;
        private Modifier modifier;

        /// <summary>
        /// The device-specific top view, built by Nanoleaf.TopViewFactory for the current device in
        /// either constructor path and hosted in NanoLeafCustomizeContentControl once OnLoad runs.
        /// </summary>
        public INanoLeafCustomizeView NanoLeafCustomizeViewControl;

        /// <summary>
        /// Filled by Worker_DoWork from effectsClient.LoadLightPacsSync; reset to an empty list in
        /// both construction paths so it is never null afterwards.
        /// </summary>
        private List<LightingEffects> objLightPacks = null;
        private bool IsFromRemap = false;
        private DeviceEventsClient dec = null;
        private Profile objCurrentSelectedProfile;
        private IKeyboardMouseEvents globalHook;
        private bool selectedTabIndexInitialized = false;
        private NanoleafViewModel.NanoleafViewModel objNanoLeafVM;
        /// <summary>
        /// WPF pack URI pointing to an image in the common resources assembly.
        /// </summary>
        private const string topViewImage = @"pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Images/PluginImages/515_0_0.png";
        private string btnGroupListJson;
        private LightingEffectsClient effectsClient = null;
        private ButtonModel lastSelectedButtonModel = null;
        string pressedKeyName = string.Empty;
        List<string> ArrowKeys = new List<string> { "Key_LeftArrow", "Key_RightArrow", "Key_UpArrow", "Key_DownArrow" };
        /// <summary>
        /// Created fresh on every InitializePlugin call and cancelled in MainControl_Unloaded,
        /// which stops Worker_DoWork at its next cancellation check.
        /// </summary>
        private CancellationTokenSource _tokenSource = null;
        ButtonAssignment.KeyboardFunctionCommon _keyboardFunctionCommon;
        System.Timers.Timer _timer;
        bool bCustomizeTab = false;
        bool bLightingTab = false;
        private List<Profile> objProfileList = new List<Profile>();
        private bool isCancelRemap = false;
        private bool isFromWheel = false;
        ProfileControllerClient objProfileControllerClient = null;
        MappingClient objMappingClient = null;
        /// <summary>
        /// Replaced wholesale by every fetch from objMappingClient; until the first fetch finishes
        /// it is the empty Mappings created during construction.
        /// </summary>
        Mappings objKeyMappingList = null;
        MacroClient objMacroClient = null;
        /// <summary>
        /// Cached by SetDefaultMappings: fetched only while it is still null, so later calls reuse
        /// the first result.
        /// </summary>
        DefaultMappings _defaultMappings = null;
        DefaultMappingClient _defaultMappingsClient = null;
        private KeyHelper _keyHelper = null;
        /// <summary>
        /// Key names held as a fixed list of sixteen entries: F1 to F12 plus four named keys.
        /// </summary>
        List<string> keyDisabledOnHypershift = new List<string>() { "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10", "F11", "F12", "Key_Menu", "PAUSE", "PRT_SC", "SCR_LK" };
        private MappingStateClient _mappingStateClient = null;
        private KeyboardKeysClient _keyLib = null;
        /// <summary>
        /// True from construction until OnLoad finishes, and set again at the start of
        /// InitializePlugin.
        /// </summary>
        private bool _isLoading = false;
        #region Dependency Properties
        /// <summary>
        /// Win32 call returning the handle of the window that currently has the foreground.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// Win32 call returning the id of the thread that created the window and writing the owning
        /// process id to the out parameter.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern Int32 GetWindowThreadProcessId(IntPtr handle, out Int32 processId);
        /// <summary>
        /// Registered without metadata, so the property reads null until the host assigns the tab
        /// control; MainControl_Unloaded resets its selected index to -1.
        /// </summary>
        public static readonly DependencyProperty tbPluginSubMenuProperty = DependencyProperty.Register("tbPluginSubMenu", typeof(TabControl), typeof(CustomizeScreen));
        public TabControl tbPluginSubMenu
        {
            get { return (TabControl)GetValue(tbPluginSubMenuProperty); }
            set { SetValue(tbPluginSubMenuProperty, value); }
        }

        public static readonly DependencyProperty tabCustomizeProperty = DependencyProperty.Register("tabCustomize", typeof(RzTabItem), typeof(CustomizeScreen));
        public RzTabItem tabCustomize
        {
            get { return (RzTabItem)GetValue(tabCustomizeProperty); }
            set { SetValue(tabCustomizeProperty, value); }
        }
        public PluginModel PluginModelObject { get; set; }
        #endregion

        #region Constructors
        public CustomizeScreen()
        {
            _isLoading = true;
            InitializeComponent();
        }

        #endregion

        #region Event Functions
        /// <summary>
        /// Marshals synchronously onto the application dispatcher, because the device event may
        /// arrive off the UI thread and the view model and view are UI-bound; true maps to
        /// GamingModeState 1 and false to 0.
        /// </summary>
        private void Dec_OnGameModeStateChanged(Contract.Common.Device device, bool value)
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (value)
                {
                    objNanoLeafVM.SelectedProfile.GetGamingMode.GamingModeState = 1;
                }
                else
                {
                    objNanoLeafVM.SelectedProfile.GetGamingMode.GamingModeState = 0;
                }

                // Any exception from rebinding is swallowed, so the gaming-mode state stays
                // updated even if the view fails to refresh.
                try
                {
                    NanoLeafCustomizeViewControl.AssignmentBinding();
                }
                catch (Exception ex)
                {

                }
            }));
        }
        /// <summary>
        /// Reloads key status for the selected profile's dual mode, then refreshes translations on
        /// both the current and the previous assignment model.
        /// </summary>
        private void UtilityFunctions_LanguageChanged()
        {
            LoadKeysStatus(objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode);
            if (GetSetObjIBaseModel != null)
            {
                // This is an exact type test, so a subclass of DefaultModel takes the first branch
                // and gets the parameterless UpdateTranslations.
                if (GetSetObjIBaseModel.GetType() != typeof(DefaultModel))
                {
                    GetSetObjIBaseModel.UpdateTranslations();
                    oldButtonActionBaseModel.UpdateTranslations();
                }
                else
                {
                    if (GetSetObjIBaseModel is DefaultModel)
                    {
                        (GetSetObjIBaseModel as DefaultModel).UpdateTranslations(DisableAssignmentType.Disable.ToString());
                        (oldButtonActionBaseModel as DefaultModel).UpdateTranslations(DisableAssignmentType.Disable.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Must run before OnLoad: it sets up the view model binding, the device and language
        /// subscriptions, the service clients and the top view that OnLoad puts on screen and
        /// MainControl_Unloaded later tears down.
        /// </summary>
        public void InitializePlugin(NanoleafViewModel.NanoleafViewModel nanoleafViewModel)
        {
            _isLoading = true;
            // EnableCancelSaveButton and DisableCancelSaveButton are handed over as callbacks.
            _keyboardFunctionCommon = new KeyboardFunctionCommon(EnableCancelSaveButton, DisableCancelSaveButton);


            objLightPacks = new List<LightingEffects>();
            lastSelectedButtonModel = null;
            converter = new BrushConverter();
            objNanoLeafVM = nanoleafViewModel;

            this.DataContext = objNanoLeafVM;
            dec = DeviceEventsClient.getInstance();

            dec.OnProfileChanged += new DeviceEventsClient.OnProfileSwitch(Dec_OnProfileChanged);
            dec.OnEventResetOnboardMemChanged += new DeviceEventsClient.OnEventResetOnboardMem(Dec_OnEventResetOnboardMemChanged);
            dec.OnMappingsChanged += Dec_OnMappingsChanged;

            objUserNavigationHistory = UserNavigationHistory.GetInstance();
            objProfileControllerClient = new ProfileControllerClient();
            objMappingClient = new MappingClient();
            objKeyMappingList = new Mappings();
            objCurrentSelectedProfile = new Profile();
            objMacroClient = new MacroClient();
            IsFromRemap = false;
            selectedTabIndexInitialized = false;
            _keyHelper = new KeyHelper();
            _defaultMappingsClient = new DefaultMappingClient();
            effectsClient = new LightingEffectsClient();
            _mappingStateClient = new MappingStateClient();
            _keyLib = new KeyboardKeysClient();
            // The top view is chosen by the current device and gets layout values set directly
            // here, unlike the negative left margin of -160 used in the macro constructor.
            NanoLeafCustomizeViewControl = Nanoleaf.TopViewFactory.GetObject(ApplicationSetting._instance.CurrentDevice);
            ((UserControl)NanoLeafCustomizeViewControl).VerticalAlignment = VerticalAlignment.Top;
            ((UserControl)NanoLeafCustomizeViewControl).HorizontalAlignment = HorizontalAlignment.Center;
            ((UserControl)NanoLeafCustomizeViewControl).Padding = new Thickness(5);
            ((UserControl)NanoLeafCustomizeViewControl).Margin = new Thickness(-130, 0, 0, 20);
            LoadButtonGroups();
            ((UserControl)NanoLeafCustomizeViewControl).DataContext = this.objNanoLeafVM;
            UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChanged;

            Task t;
            try
            {
                // Subscribed inside the try, so if the lookup below throws, the handler is still
                // attached and only the margin change and anything after it in the block is
                // skipped.
                objNanoLeafVM.NanoleafModel.PropertyChanged += GetNanoLeaf_PropertyChanged;
                System.Windows.Application rzApp = Application.Current;
                // Looks up the named grid in the main window's visual tree; a failed lookup or
                // null result ends in the catch and is logged with the device name.
                Grid bottomProductCover = UtilityFunctions.FindElementByName<Grid>(rzApp.MainWindow, "bottomProductCover");
                bottomProductCover.Margin = new Thickness(0, 0, 0, 0);
            }
            catch (Exception ex1)
            {
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Exception: "
                    + Environment.NewLine + ex1.ToString());

            }

            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;

            // The token is passed both to the task constructor and into Worker_DoWork, so
            // cancellation is checked between loading steps as well as before the task starts.
            t = new Task(() => { Worker_DoWork(token); }, token);

            // The continuation has no continuation options, so it runs whether the task completes,
            // faults or is cancelled, and it is scheduled on the synchronization context captured
            // here, putting Worker_RunWorkerCompleted on the UI thread.
            t.ContinueWith(
                (task) =>
                {
                    Worker_RunWorkerCompleted();

                }, TaskScheduler.FromCurrentSynchronizationContext());

            if (!_tokenSource.IsCancellationRequested)
                t.Start();
            // Shown after the task starts and hidden again by Worker_RunWorkerCompleted.
            customizeTabBusyAnimation.Visibility = Visibility.Visible;
            // Registers the dirty-check with the host; the callback's result is
            // CheckForDirtyChange's return value, and MainControl_Unloaded removes it.
            UtilityFunctions.SetCurrentPluginCallBack(CallBackType.CallBackTypeCheckForDirtyChanges, (object func) => CheckForDirtyChange());
        }
        /// <summary>
        /// Returns true only when an assignment model exists, differs from the saved copy, and the
        /// save prompt returns "Cancel"; every other case, including no model, returns false.
        /// </summary>
        private bool CheckForDirtyChange()
        {
            bool IsCancel = false;
            if (getSetObjIBaseModel != null)
            {
                if (!getSetObjIBaseModel.Compare(oldButtonActionBaseModel))
                {
                    string res = ShowSaveRemappedWindow();
                    if (res == "Cancel")
                        IsCancel = true;
                    else
                        IsCancel = false;
                }
            }
            return IsCancel;
        }
        /// <summary>
        /// Returns the same instance as NanoLeafCustomizeViewControl, seen through ICustomizeView.
        /// </summary>
        public ICustomizeView GetCustomizeView
        {
            get { return NanoLeafCustomizeViewControl; }
        }
        /// <summary>
        /// Lighter setup used with a macro string: it creates the clients and top view but
        /// subscribes to no device or language events and starts no cancellable task, loading data
        /// on a BackgroundWorker instead.
        /// </summary>
        public CustomizeScreen(string forMacro, NanoleafViewModel.NanoleafViewModel nanoleafViewModel)
        {

            lastSelectedButtonModel = null;
            _keyboardFunctionCommon = new KeyboardFunctionCommon(EnableCancelSaveButton, DisableCancelSaveButton);

            objNanoLeafVM = nanoleafViewModel;

            this.DataContext = objNanoLeafVM;

            objProfileControllerClient = new ProfileControllerClient();
            objMappingClient = new MappingClient();
            objKeyMappingList = new Mappings();
            objCurrentSelectedProfile = new Profile();
            objMacroClient = new MacroClient();

            objLightPacks = new List<LightingEffects>();
            _keyHelper = new KeyHelper();
            _defaultMappingsClient = new DefaultMappingClient();

            effectsClient = new LightingEffectsClient();
            _mappingStateClient = new MappingStateClient();
            _keyLib = new KeyboardKeysClient();
            NanoLeafCustomizeViewControl = Nanoleaf.TopViewFactory.GetObject(ApplicationSetting._instance.CurrentDevice);
            ((UserControl)NanoLeafCustomizeViewControl).Margin = new Thickness(-160, 0, 0, 0);
            LoadButtonGroups();            
            objNanoLeafVM.NanoleafModel.PropertyChanged += GetNanoLeaf_PropertyChanged;

            // RunWorkerCompleted fires after Worker_LoadMacroData returns by any path, including
            // its early return and its catch, so the macro-data-loaded event is always raised.
            var worker = new System.ComponentModel.BackgroundWorker();

            worker.DoWork += Worker_LoadMacroData;
            worker.RunWorkerCompleted += Worker_MacroDataLoaded;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Raised from RunWorkerCompleted.
        /// </summary>
        private void Worker_MacroDataLoaded(object sender, RunWorkerCompletedEventArgs e)
        {
            UtilityFunctions.RaiseMacroDataLoadedEvent();
        }

        /// <summary>
        /// Runs on the worker thread; with no selected profile it returns after LoadProfiles,
        /// leaving objKeyMappingList as the empty Mappings from the constructor.
        /// </summary>
        private void Worker_LoadMacroData(object sender, DoWorkEventArgs e)
        {
            try
            {
                LoadProfiles();
                if (objNanoLeafVM.NanoleafModel.SelectedProfile == null)
                {
                    return;
                }
                ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.CollectionChanged -= PlugedDevices_CollectionChanged;
                ApplicationSetting._instance.ActiveProfile = objNanoLeafVM.NanoleafModel.SelectedProfile.DeviceProfile;
                // Started without being awaited, so default mappings load alongside the
                // key-mapping fetch that follows.
                Task.Run(() => SetDefaultMappings());
                objKeyMappingList = objMappingClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
            }
            catch (Exception ex)
            {
                RzLogger.WriteLine("exception:" + ex);
            }
        }

        /// <summary>
        /// Runs on the task created in InitializePlugin; each cancellation check throws
        /// OperationCanceledException, which the first catch logs, so the task ends normally and
        /// the continuation still runs.
        /// </summary>
        private void Worker_DoWork(CancellationToken token)
        {
            try
            {
                RzLogger.UIPerformanceTimeLog("Customize worker thread started");
                if (token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }
                if (objNanoLeafVM.NanoleafModel.SelectedProfile == null)
                {
                    return;
                }
                // Sets IsAnimation on the selected profile's brightness model before the data
                // loads.
                objNanoLeafVM.NanoleafModel.SelectedProfile.GetBrightness.IsAnimation = true;

                if (objNanoLeafVM.NanoleafModel.SelectedProfile == null)
                {
                    return;
                }
                ApplicationSetting._instance.ActiveProfile = objNanoLeafVM.NanoleafModel.SelectedProfile.DeviceProfile;
                // A synchronous service call made on this background task.
                objLightPacks = effectsClient.LoadLightPacsSync();
                // Not awaited; LoadMappings proceeds immediately and _defaultMappings may still be
                // null when the continuation runs.
                Task.Run(async () => { await SetDefaultMappings(); });
                if (token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }
                LoadMappings();
                if (token.IsCancellationRequested)
                {
                    token.ThrowIfCancellationRequested();
                }
                // Dispatcher.Invoke blocks this task until LoadKeysStatus finishes on the UI
                // thread, so key status is applied before the continuation hides the busy
                // animation.
                this.Dispatcher.Invoke(() => LoadKeysStatus(objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode));
            }
            catch (OperationCanceledException e)
            {
                RzLogger.WriteLine(string.Format("\n{0} thrown in NanoLeaf Customize Screen - Worker_DoWork\n", "OperationCanceledException"));
            }
            catch (Exception ex)
            {
                RzLogger.WriteLine("Exception:" + ex);
            }
        }
        /// <summary>
        /// Replaces objKeyMappingList with the current device's mappings fetched by device handle.
        /// </summary>
        private void LoadMappings()
        {
            objKeyMappingList = objMappingClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
        }

        /// <summary>
        /// Runs on the UI synchronization context after Worker_DoWork in every outcome; it hides
        /// the busy animation and binds assignments to whatever mappings were loaded.
        /// </summary>
        private void Worker_RunWorkerCompleted()
        {
            try
            {
                customizeTabBusyAnimation.Visibility = Visibility.Hidden;
                NanoLeafCustomizeViewControl.AssignmentBinding();
                RzLogger.UIPerformanceTimeLog("Customize worker thread completed");
            }
            catch (Exception ex)
            {
                RzLogger.WriteLine("Exception:" + ex);
            }
        }

        /// <summary>
        /// Ignores the mappings passed in and refetches by device handle; BeginInvoke queues the
        /// work on the UI thread without blocking the raising thread.
        /// </summary>
        private void Dec_OnMappingsChanged(Mappings mappings)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                objKeyMappingList = objMappingClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
                LoadKeysStatus(objNanoLeafVM.SelectedProfile.IsDualMode);
                NanoLeafCustomizeViewControl.AssignmentBinding();
            }));
        }

        /// <summary>
        /// Reacts only when the reset device has the current device's product id; it then reloads
        /// profiles and switches to that device's active profile.
        /// </summary>
        private void Dec_OnEventResetOnboardMemChanged(Device device, bool success)
        {
            if (device.Product_ID == ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Product_ID)
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {

                    ReloadProfiles();
                    Profile profile = objProfileControllerClient.GetActiveProfileByDeviceHandle(device.Handle);
                    (this.DataContext as NanoleafViewModel.NanoleafViewModel).NanoleafModel.IsCallFromUI = false;
                    custProfile.SetProfile(profile.Name);
                    (this.DataContext as NanoleafViewModel.NanoleafViewModel).NanoleafModel.IsCallFromUI = true;
                }));
            }
        }
        /// <summary>
        /// Fetches default mappings only while the cache is null; after the first successful
        /// result, later calls return without a service call.
        /// </summary>
        private async Task SetDefaultMappings()
        {
            if (_defaultMappings == null)
            {
                _defaultMappings = await _defaultMappingsClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
            }
        }
        /// <summary>
        /// Dispose functions
        /// </summary>
        #region dispose function

        public void MainControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each step is inside one try whose catch is empty, so an exception partway through
            // stops the remaining cleanup without any report.
            try
            {
                if (_tokenSource != null)
                {
                    // Stops Worker_DoWork at its next cancellation check; the UI continuation
                    // still runs afterwards.
                    _tokenSource.Cancel();
                }
                // When the high-contrast flag is set, it is cleared and the method returns before
                // any other cleanup, so handlers and clients stay in place for that unload.
                if (ApplicationSetting.GetApplicationSettingInstance().WindowsHighContrastTheme)
                {
                    ApplicationSetting.GetApplicationSettingInstance().WindowsHighContrastTheme = false;
                    return;
                }

                // Detaches the top view before its borders and Key_Enter paths are made
                // transparent.
                NanoLeafCustomizeContentControl.Content = null;
                var descendents = UtilityFunctions.FindVisualChildren<Border>(NanoLeafCustomizeViewControl as Control);
                foreach (Border child in descendents)
                {
                    child.Background = Brushes.Transparent;
                    child.BorderBrush = Brushes.Transparent;
                }
                var paths = UtilityFunctions.FindVisualChildren<Path>(NanoLeafCustomizeViewControl as Control).Where(p => p.Name.Equals("Key_Enter"));
                foreach (Path path in paths)
                {
                    path.Fill = Brushes.Transparent;
                    path.Stroke = Brushes.Transparent;
                }
                // Set before the tab index is reset to -1.
                selectedTabIndexInitialized = true;
                tbPluginSubMenu.SetCurrentValue(TabControl.SelectedIndexProperty, -1);
                // Each panel is hidden only if it is currently visible; the visibility flag is
                // cleared first so ShowHideButtonMapping receives the updated pair of flags.
                if (this.DataContext != null && ((NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible)
                {
                    ((NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible = false;
                    UtilityFunctions.ShowHideButtonMapping(pnlButtonListing, false, ((NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, rectDummyButtonList, 227);
                }

                if (this.DataContext != null && ((NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible)
                {
                    ((NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible = false;
                    UtilityFunctions.ShowHideButtonMapping(pnlButtonAssignments, false, ((NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, rectDummyButtonList, 227);
                }

                // Clears both assignment models, so a later dirty check finds no model and returns
                // false.
                getSetObjIBaseModel = null;
                oldButtonActionBaseModel = null;
                ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.CollectionChanged -= PlugedDevices_CollectionChanged;

                UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChanged;
                UtilityFunctions.RemoveCurrentPluginCallBack();
                // Removes the handler that OnLoad adds; the device, language and model
                // subscriptions from InitializePlugin are removed just below.
                custProfile.ReloadProfiles -= new ProfileDetails.ReloadProfilesEvent(ReloadProfiles);
                if (dec != null)
                {
                    dec.OnProfileChanged -= new DeviceEventsClient.OnProfileSwitch(Dec_OnProfileChanged);
                    dec.OnEventResetOnboardMemChanged -= new DeviceEventsClient.OnEventResetOnboardMem(Dec_OnEventResetOnboardMemChanged);
                    dec.OnMappingsChanged -= Dec_OnMappingsChanged;
                }
                if (objNanoLeafVM != null)
                    objNanoLeafVM.NanoleafModel.PropertyChanged -= GetNanoLeaf_PropertyChanged;
                bCustomizeTab = false;
                bLightingTab = false;


                // Each client is disposed and then nulled, so a second unload skips clients that
                // are already gone.
                if (objProfileControllerClient != null)
                {
                    objProfileControllerClient.Dispose();
                    objProfileControllerClient = null;
                }

                if (objMacroClient != null)
                {
                    objMacroClient.Dispose();
                    objMacroClient = null;
                }

                if (objMappingClient != null)
                {
                    objMappingClient.Dispose();
                    objMappingClient = null;
                }
                if (_defaultMappingsClient != null)
                {
                    _defaultMappingsClient.Dispose();
                    _defaultMappingsClient = null;
                }
                if (_keyLib != null)
                {
                    _keyLib.Dispose();
                    _keyLib = null;
                }
                if (_keyHelper != null)
                {
                    _keyHelper.Dispose();
                    _keyHelper = null;
                }
                if (effectsClient != null)
                {
                    effectsClient.Dispose();
                    effectsClient = null;
                }
                if (_mappingStateClient != null)
                {
                    _mappingStateClient.Dispose();
                    _mappingStateClient = null;
                }
                // Clears the stored button-group string.
                btnGroupListJson = string.Empty;
                if (NanoLeafCustomizeViewControl != null)
                {
                    ((UserControl)NanoLeafCustomizeViewControl).DataContext = null;
                }

                RemoveHooks();
                // Cleared last, after hooks are removed, so the view model casts above still see
                // it.
                this.DataContext = null;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Pairs with MainControl_Unloaded: it attaches the device-collection handler, puts the top
        /// view on screen, and subscribes to profile reloads, then marks loading as finished.
        /// </summary>
        public void OnLoad()
        {
            ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.CollectionChanged += PlugedDevices_CollectionChanged;
            NanoLeafCustomizeContentControl.Content = NanoLeafCustomizeViewControl;
            custProfile.ReloadProfiles += new ProfileDetails.ReloadProfilesEvent(ReloadProfiles);
            _isLoading = false;
        }

        #endregion

        /// <summary>
        /// In basic mode nothing is reloaded. Otherwise profiles returned by the service but not
        /// already wrapped in the view model are added, and the list is rebuilt sorted by local
        /// name.
        /// </summary>
        private void ReloadProfiles()
        {

            if (!ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
            {
                objProfileList = objProfileControllerClient.GetProfilesByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
                // Except compares the fetched Profile objects with the DeviceProfile of each
                // wrapped entry, using Profile's equality.
                var list = objProfileList.Except(objNanoLeafVM.GetProfileList.Select(x => x.DeviceProfile)).ToList();
                foreach (var item in list)
                {
                    NanoleafProfile profile = new NanoleafProfile() { DeviceProfile = item, ProfileNameLocal = item.Name };
                    objNanoLeafVM.NanoleafModel.GetProfileList.Add(profile);
                }

                // Example: with wrapped profiles named A and C and a fetch returning A, B and C,
                // only B is added, and the new collection is ordered A, B, C.
                objNanoLeafVM.GetProfileList = new ObservableCollection<NanoleafProfile>(objNanoLeafVM.NanoleafModel.GetProfileList.OrderBy(o => o.ProfileNameLocal));
            }
        }

        #endregion

    }
}
