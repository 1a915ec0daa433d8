/*
 * Hosts the Nanoleaf plugin page. It builds a view model and an HTTP client, binds the view model
 * as the DataContext, and forwards the view model's device-loaded, brightness and
 * connection-status events to the CustomizeScreen, BrightnessControl and LightingEffects children.
 * Loading attaches the profile handlers. Unloading tears down the view model and children, except
 * when the high-contrast flag is set, in which case it only clears that flag. A user's tab change
 * writes a navigation-history entry, sets the active profile and reloads the tab. The macro
 * members all delegate to CustomizeScreen, which the second constructor creates without calling
 * InitializeComponent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BrightnessUsercontrol;
using Contract.NanoleafLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CombinedLightingEffects;
using Ixtelin.Synapse3.CommonResources.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.ProfileControl;
using Contract.MappingsLib;

namespace Ixtelin.Synapse3.NanoleafUI
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl, CommonNavigationalPropertiesInterface, IMacro
    {
        private DispatcherTimer _dispatcher = new DispatcherTimer();
        private NanoleafViewModel.NanoleafViewModel _viewModel = null;
        private NanoleafHttpClient _NanoleafHttpClient = null;

        private BackgroundWorker _worker = null;
        /// <summary>
        /// True only while TbPluginSubMenu_SelectionChanged is doing its work, so selection changes
        /// raised during that work are ignored.
        /// </summary>
        private bool isLoading = false;

        public MainControl()
        {
            // The XAML tree is built before InitializePlugin creates the view model that becomes
            // its DataContext. Loaded and Unloaded can fire many times as the control leaves and
            // re-enters the visual tree.
            InitializeComponent();
            InitializePlugin();

            Loaded -= MainControl_Loaded;
            Loaded += MainControl_Loaded;

            Unloaded -= MainControl_Unloaded;
            Unloaded += MainControl_Unloaded;
        }

        public MainControl(string forMacro)
        {
            // In macro mode no InitializeComponent runs and no view-model events are subscribed.
            // Device, brightness and status events therefore reach nothing here, and only the
            // CustomizeScreen below is used.
            _viewModel = new NanoleafViewModel.NanoleafViewModel(true) { IsUICall = false };
            DataContext = _viewModel;
            _viewModel.IsUICall = true;

            CustomizeScreen = new CustomizeScreen(forMacro, _viewModel);
        }

        public void InitializePlugin()
        {
            // IsBackForward starts at -1, the same value UpdatePluginHistory restores after each
            // history entry.
            IsFirstRun = false;
            IsBackForward = -1;
            IsMouseUp = false;

            _viewModel = new NanoleafViewModel.NanoleafViewModel(false);
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            _NanoleafHttpClient = new NanoleafHttpClient();
            _viewModel.OnNanoleafDeviceLoaded += _viewModel_OnNanoleafDeviceLoaded;
            _viewModel.OnBrightnessChanged += ViewModelOnOnBrightnessChanged;
            _viewModel.DetectionViewModel.OnNanoleafStatusChanged += DetectionViewModel_OnNanoleafStatusChanged;

            // IsUICall is false only across the DataContext assignment and true afterwards, the
            // same bracket the macro constructor uses.
            _viewModel.IsUICall = false;
            DataContext = _viewModel;
            _viewModel.IsUICall = true;
        }

        private void ViewModelOnOnBrightnessChanged(bool isBrightnessOn)
        {
            // The flag is pushed first so that the following OnLoad reads the new brightness
            // state. Both calls are skipped if the child is null.
            BrightnessControl?.SetBrightness(isBrightnessOn);
            BrightnessControl?.OnLoad();
        }

        private void DetectionViewModel_OnNanoleafStatusChanged(NanoleafStatus status)
        {
            // Every status except Connected is ignored.
            if (status == NanoleafStatus.Connected)
            {
                // Invoke runs the block synchronously on the UI thread, so the raiser waits until
                // the screen is rebuilt. Pending state is cleared and the action panel closed
                // before the screen is reinitialised with the same view model.
                Dispatcher.Invoke(() =>
                                  {
                                      CustomizeScreen.ClearObjBaseModelAndCloseSaveRemappedWindow();
                                      CustomizeScreen?.btnCloseActionPanel_Click(this, null);
                                      CustomizeScreen.InitializePlugin(_viewModel);
                                      CustomizeScreen.OnLoad();
                                  });
            }
        }

        private void _viewModel_OnNanoleafDeviceLoaded()
        {
            // The tab selection is refreshed before the children reload, so they load against the
            // current tab.
            _viewModel.TabSelectionChanged();
            CustomizeScreen.InitializePlugin(_viewModel);
            CustomizeScreen.OnLoad();
            BrightnessControl?.OnLoad();
            LightingEffects?.OnLoad();
        }

        private void MainControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // When the flag is set, the unload is only consumed: the flag is reset and nothing is
            // torn down, so every handler stays attached.
            if (ApplicationSetting.GetApplicationSettingInstance().WindowsHighContrastTheme)
            {
                ApplicationSetting.GetApplicationSettingInstance().WindowsHighContrastTheme = false;
            }
            else
            {
                // Only this handler is detached, and Loaded re-attaches it. The device, brightness
                // and status handlers added in InitializePlugin stay subscribed.
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                _viewModel.UnLoad();
                LightingEffects?.Unload();
                BrightnessControl?.Unload();

                // Clearing the index lets the next selection after a reload differ from -1 and
                // pass the guard in TbPluginSubMenu_SelectionChanged. SetCurrentValue keeps the
                // index bound to the view model's SelectedTabIndex.
                TbPluginSubMenu.SetCurrentValue(TabControl.SelectedIndexProperty, -1);
                CustomizeScreen.MainControl_Unloaded(sender, e);
            }
        }

        public ICustomizeView GetCustomizeView
        {
            // Returns the customize view control held by CustomizeScreen; in macro mode, that is
            // the CustomizeScreen the second constructor made.
            get { return CustomizeScreen.NanoLeafCustomizeViewControl; }
        }

        private void MainControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unloading detached the profile handler; removing before adding keeps one of each
            // however often the control is loaded.
            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            lightingProfileDropDown.ReloadProfiles -= ReloadProfiles;
            lightingProfileDropDown.ReloadProfiles += ReloadProfiles;
        }

        private void ReloadProfiles()
        {
            // Lets the lighting profile drop-down ask the view model to reread its profiles.
            _viewModel.ReloadProfiles();
        }

        #region CommonNavigationalPropertiesInterface

        public bool IsMouseDown { get; set; }
        public bool IsMouseUp { get; set; }
        public bool IsFirstRun { get; set; }
        public int IsBackForward { get; set; }

        public int SelectedTab
        {
            // SetCurrentValue keeps the index binding. The change still raises SelectionChanged,
            // which does work only if the new index differs from the view model's
            // SelectedTabIndex.
            set { TbPluginSubMenu.SetCurrentValue(TabControl.SelectedIndexProperty, value); }
        }

        public string SelectedGrid
        {
            set
            {
            }
        }

        #endregion CommonNavigationalPropertiesInterface

        #region Events

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to SelectedProfile changes only.
            if (e.PropertyName == nameof(_viewModel.SelectedProfile))
            {
                Dispatcher.Invoke(() =>
                                  {
                                      // A null profile leaves the active profile unchanged.
                                      // Passing true makes LoadSelectedTab also reload brightness
                                      // and lighting for the new profile.
                                      if (_viewModel.SelectedProfile != null) ApplicationSetting._instance.ActiveProfile = _viewModel.SelectedProfile.DeviceProfile;
                                      LoadSelectedTab(isLoadLightingTab: true);
                                  });
            }
        }

        private void TbPluginSubMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Acts only on a real user change of the tab: skips selection changes bubbling up from
            // the lists inside the tabs, the cleared index (-1) set on unload, a reselect of the tab
            // the view model already holds, and re-entry while isLoading is set by the nested
            // selection that LoadSelectedTab or the history update can raise.
            if (e.OriginalSource == sender && sender is TabControl && (sender as TabControl).SelectedIndex != -1 && _viewModel.SelectedTabIndex != (sender as TabControl).SelectedIndex
                && !isLoading)
            {
                isLoading = true;
                UpdatePluginHistory();

                // This runs after the history entry is written, so the recorded tab reflects the
                // new selection.
                if (_viewModel.SelectedProfile != null) ApplicationSetting._instance.ActiveProfile = _viewModel.SelectedProfile.DeviceProfile;
                LoadSelectedTab();
                isLoading = false;
            }
        }

        /// <summary>
        /// Only the lighting tab has a case; for any other tab the switch does nothing. The cast
        /// assumes every item in TbPluginSubMenu is a TabItem.
        /// </summary>
        private void LoadSelectedTab(bool isLoadLightingTab = false)
        {
            if (TbPluginSubMenu.SelectedItem != null)
            {
                switch (((TabItem)TbPluginSubMenu.SelectedItem).Name)
                {
                    case nameof(tabLighting):
                        lightingProfileDropDown.ReloadProfiles -= ReloadProfiles;
                        lightingProfileDropDown.ReloadProfiles += ReloadProfiles;
                        break;
                }
            }

            if (isLoadLightingTab)
            {
                BrightnessControl?.OnLoad();
                LightingEffects?.OnLoad();
            }
        }

        #endregion Events

        #region UIHandling

        private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only after a mouse-down was recorded. Clearing IsMouseDown means a second
            // button-up without a new press does nothing.
            if (IsMouseDown)
            {
                if (sender is TabItem)
                {
                    // CustomizeScreen is told before the flags change, so it still receives
                    // IsMouseDown as true.
                    CustomizeScreen.TabItem_MouseLeftButtonUp(sender, e, IsMouseDown);

                    IsMouseDown = false;
                    IsMouseUp = true;
                    TabItem t = (TabItem)sender;
                    // Assumes the header is the Label, as every tab in the XAML is built (and as
                    // CustomizeScreen reads it).
                    Label lbl = t.Header as Label;
                    lbl.Opacity = 1.0;

                    ((TabItem)sender).IsSelected = true;

                    // Selecting the tab here raises SelectionChanged, which leads to the history
                    // and reload steps in TbPluginSubMenu_SelectionChanged.
                    TbPluginSubMenu.SelectedItem = (TabItem)sender;
                }
                else if (sender is Label)
                {
                    Label lbl = (Label)sender;
                    lbl.Opacity = 1.0;
                }
            }
        }

        private void UpdatePluginHistory()
        {
            try
            {
                var tabItem = TbPluginSubMenu.SelectedItem as TabItem;
                UserNavigationModel model = new UserNavigationModel();
                // Takes the first dictionary key mapped to 21, or null if no key has that value.
                model.MenuItem = UtilityFunctions.pluginListDictionary.Where(p => p.Value == 21).Select(p => p.Key).FirstOrDefault();
                // If no tab is selected or its header is not a Label, this throws. The catch below
                // then logs the error and no history entry is written.
                model.SubMenuItem = ((Label)tabItem.Header).Content.ToString();
                model.SubMenuItemIndex = TbPluginSubMenu.SelectedIndex;
                model.IsCurrent = true;
                model.DeviceName = "NANOLEAF".ToUpperInvariant();
                UserNavigationHistory.GetInstance().IsHistoryUpdate = false;
                UtilityFunctions.TraceAndUpdateUserNavigationHistory(model, IsBackForward);
                // The back/forward value applies to one entry only; later entries fall back to -1
                // until it is set again.
                IsBackForward = -1;
            }
            catch (Exception ex)
            {
                RzLogger.Error("UpdatePluginHistory" + ex);
            }
        }

        #endregion UIHandling

        private void TbPluginSubMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The flags are passed by value, so CustomizeScreen sees their current state but
            // cannot change these properties through this call.
            CustomizeScreen.PluginMenu_PreviewMouseLeftButtonDown(sender, e, IsMouseUp, IsMouseDown);
        }

        public void LoadKeysStatus(bool IsHyperShift)
        {
            CustomizeScreen.LoadKeysStatus(IsHyperShift);
        }

        public Task SaveNewAssignments()
        {
            // The task is returned without awaiting, so the caller decides when the save is
            // complete.
            return CustomizeScreen.SaveNewAssignments();
        }

        public void SetMappings(Mappings mappings)
        {
            CustomizeScreen.SetMappings(mappings);
        }

        public void UpdateMacroSettings(string assignment)
        {
            CustomizeScreen.UpdateMacroSettings(assignment);
        }
    }
}
