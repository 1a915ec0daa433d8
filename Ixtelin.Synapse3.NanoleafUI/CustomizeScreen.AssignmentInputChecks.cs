/*
 * Copies an incoming button-assignment model into a new instance of the same concrete type, then
 * decides per assignment screen whether the cancel and save buttons should be enabled.
 * CheckInputAssignments reads the model held in GetSetObjIBaseModel through `as` casts, so the
 * property must first be set to the model type that matches the screen being checked.
 * Property-changed handlers subscribed to the copied models in CheckInputAssignments re-run the
 * enable or disable decision as the user edits text or a program path. A separate handler shows or
 * hides the on-the-fly panel when the sensitivity type changes, and a mouse-wheel handler scrolls
 * a list by the raw wheel delta.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.Synapse3.ButtonAssignment;
using Ixtelin.Synapse3.ButtonAssignmentFactory;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.NanoleafViewModel;
using Ixtelin.Synapse3.Configurator.Plugins;
using Ixtelin.Synapse3.Configurator.Plugins.BaseModels;

namespace Ixtelin.Synapse3.NanoleafUI
{
    /// <summary>
    /// Interaction logic for CustomizeScreen.xaml
    /// </summary>
    public partial class CustomizeScreen : UserControl, IMacro
    {
        /// <summary>
        /// Gets or sets GetSetObjIBaseModel.
        /// </summary>
        public IBaseModel GetSetObjIBaseModel
        {
            get
            {
                return this.getSetObjIBaseModel;
            }

            // Matches on the exact runtime type with GetType, so a subclass of any listed model
            // falls through every branch, leaves the previous model in place and only rebinds
            // DataContext below. The value must not be null because GetType is called on it first.
            set
            {
                if (value.GetType() == typeof(DefaultModel))
                {
                    // Each branch builds a new instance and assigns only the listed properties
                    // from the incoming model, so any property left out of an initializer keeps
                    // the new instance's default.
                    this.getSetObjIBaseModel = new DefaultModel() { DefaultKey = ((DefaultModel)value).DefaultKey };
                }
                else if (value.GetType() == typeof(KeyboardFunctionModel))
                {
                    this.getSetObjIBaseModel = new KeyboardFunctionModel() { RebindKeyTo = ((KeyboardFunctionModel)value).RebindKeyTo };
                }
                else if (value.GetType() == typeof(TextFunctionModel))
                {
                    this.getSetObjIBaseModel = new TextFunctionModel() { TextValue = ((TextFunctionModel)value).TextValue };
                }
                else if (value.GetType() == typeof(MouseFunctionModel))
                {
                    this.getSetObjIBaseModel = new MouseFunctionModel() { Functions = ((MouseFunctionModel)value).Functions, SelectedFunction = ((MouseFunctionModel)value).SelectedFunction };
                }
                else if (value.GetType() == typeof(SensitivityModel))
                {
                    // The nested Stage initializer does not create a Stage; it sets
                    // IsXYSensitivityEnabled, XValue and YValue on the Stage object that the new
                    // SensitivityModel already holds.
                    this.getSetObjIBaseModel = new SensitivityModel(false) { SensitivityTypes = ((SensitivityModel)value).SensitivityTypes, SelectedType = ((SensitivityModel)value).SelectedType, Stage = { IsXYSensitivityEnabled = ((SensitivityModel)value).Stage.IsXYSensitivityEnabled, XValue = ((SensitivityModel)value).Stage.XValue, YValue = ((SensitivityModel)value).Stage.YValue }, SensitivityStages = ((SensitivityModel)value).SensitivityStages };
                }
                else if (value.GetType() == typeof(MacrosConfigrationModel))
                {
                    // A new macros model is created on every set, so this subscription attaches to
                    // the fresh instance; subscriptions made on earlier instances stay on those
                    // replaced objects.
                    this.getSetObjIBaseModel = new MacrosConfigrationModel() { PlaybackOptions = ((MacrosConfigrationModel)value).PlaybackOptions, SelectedPlybackOption = ((MacrosConfigrationModel)value).SelectedPlybackOption, SelectedMacro = ((MacrosConfigrationModel)value).SelectedMacro, AvailableMacros = ((MacrosConfigrationModel)value).AvailableMacros, RepeatCount = ((MacrosConfigrationModel)value).RepeatCount };
                    ((ObservableObjectModel)this.getSetObjIBaseModel).PropertyChanged += this.MacrosConfigurationModel_MacroChanged;
                }
                else if (value.GetType() == typeof(LaunchProgramsModel))
                {
                    this.getSetObjIBaseModel = new LaunchProgramsModel() { ProgramPath = ((LaunchProgramsModel)value).ProgramPath, SiteAddress = ((LaunchProgramsModel)value).SiteAddress };
                }
                else if (value.GetType() == typeof(MultimediaModel))
                {
                    this.getSetObjIBaseModel = new MultimediaModel() { MultimediaFunctions = ((MultimediaModel)value).MultimediaFunctions, SelectedFunction = ((MultimediaModel)value).SelectedFunction };
                }
                else if (value.GetType() == typeof(Windows8CharmsModel))
                {
                    this.getSetObjIBaseModel = new Windows8CharmsModel() { CharmsList = ((Windows8CharmsModel)value).CharmsList, SelectedCharm = ((Windows8CharmsModel)value).SelectedCharm };
                }
                else if (value.GetType() == typeof(WindowsShortcutsModel))
                {
                    this.getSetObjIBaseModel = new WindowsShortcutsModel() { ShortcutsList = ((WindowsShortcutsModel)value).ShortcutsList, SelectedShortcut = ((WindowsShortcutsModel)value).SelectedShortcut };
                }
                else if (value.GetType() == typeof(SwitchProfileModel))
                {
                    this.getSetObjIBaseModel = new SwitchProfileModel() { AllProfiles = ((SwitchProfileModel)value).AllProfiles, SelectedProfile = ((SwitchProfileModel)value).SelectedProfile, SelectedProfileAction = ((SwitchProfileModel)value).SelectedProfileAction, SelectedLightPac = ((SwitchProfileModel)value).SelectedLightPac, SwitchLightpacsProfile = ((SwitchProfileModel)value).SwitchLightpacsProfile };
                }
                else if (value.GetType() == typeof(SwitchLightingModel))
                {
                    this.getSetObjIBaseModel = new SwitchLightingModel() { AllLightpacs = ((SwitchLightingModel)value).AllLightpacs, SelectedLightpac = ((SwitchLightingModel)value).SelectedLightpac };
                }
                else if (value.GetType() == typeof(DisableModel))
                {
                    // Disable and Hypershift carry no copied data, so a bare new instance is
                    // enough.
                    this.getSetObjIBaseModel = new DisableModel();
                }
                else if (value.GetType() == typeof(HypershiftModel))
                {
                    this.getSetObjIBaseModel = new HypershiftModel();
                }
                else if (value.GetType() == typeof(InterdeviceModel))
                {
                    // The constructor argument is passed the same way as for SensitivityModel; the
                    // initializer then copies the device, profile, keymap, lightpac and option
                    // settings one by one.
                    this.getSetObjIBaseModel = new InterdeviceModel(false) { ConnectedDevices = ((InterdeviceModel)value).ConnectedDevices, SelectedDevice = ((InterdeviceModel)value).SelectedDevice, IsSelectedDeviceMapped = ((InterdeviceModel)value).IsSelectedDeviceMapped, SelectedProfile = ((InterdeviceModel)value).SelectedProfile, DeviceProfiles = ((InterdeviceModel)value).DeviceProfiles, KeyMappingProfiles = ((InterdeviceModel)value).KeyMappingProfiles, SelectedKeyMappingProfile = ((InterdeviceModel)value).SelectedKeyMappingProfile, ObjSensitivityModel = ((InterdeviceModel)value).ObjSensitivityModel, SelectedOption = ((InterdeviceModel)value).SelectedOption, ValuesToBeLoaded = ((InterdeviceModel)value).ValuesToBeLoaded, SelectedProfileAction = ((InterdeviceModel)value).SelectedProfileAction, SelectedLightPac = ((InterdeviceModel)value).SelectedLightPac, ShowKeymaps = ((InterdeviceModel)value).ShowKeymaps, SwitchLightpacsProfile = ((InterdeviceModel)value).SwitchLightpacsProfile, SwitchLightpacsKeymap = ((InterdeviceModel)value).SwitchLightpacsKeymap, Options = ((InterdeviceModel)value).Options };
                }

                // The content host may not exist yet when the property is set early; once it does,
                // binding it to the new copy keeps edits away from the incoming model object.
                if (this.ButtonAssignmentContent != null)
                    this.ButtonAssignmentContent.DataContext = this.GetSetObjIBaseModel;
            }
        }
        /// <summary>
        /// This method is used to check input assignments.
        /// </summary>
        /// <param name="ObjInterface">This is ObjInterface</param>
        /// <param name="assignment">This is assignment</param>
        private void CheckInputAssignments(BtnAssignmentScreenInterface ObjInterface, string assignment)
        {
            // All three optional buttons are collapsed first so that only the branch for the
            // current screen can make one of them visible again, and a control from a previous
            // screen never stays shown.
            this.configureLightpacs.Visibility = Visibility.Collapsed;
            this.launchCharacterMap.Visibility = Visibility.Collapsed;
            this.configureMacros.Visibility = Visibility.Collapsed;
            // These three assignments need no further input from the user, so saving is allowed at
            // once.
            if ((ObjInterface is DefaultButtonAssignment) || (ObjInterface is HypershiftControl) || ObjInterface is DisableControl)
                this.EnableCancelSaveButton();
            else if (ObjInterface is MouseFunction)
            {
                // An empty assignment string means nothing has been chosen yet; the buttons then
                // depend on whether there is anything to choose. For example, Functions.Count 0
                // disables them and Functions.Count 4 enables them.
                if (assignment == string.Empty)
                {
                    if ((this.GetSetObjIBaseModel as MouseFunctionModel).Functions.Count == 0)
                        this.DisableCancelSaveButton();
                    else
                        this.EnableCancelSaveButton();
                }
                else
                    this.EnableCancelSaveButton();
            }
            else if (ObjInterface is MultiMedia)
            {
                // Same rule as the mouse branch, applied to the multimedia function list.
                if (assignment == string.Empty)
                {
                    if ((this.GetSetObjIBaseModel as MultimediaModel).MultimediaFunctions.Count == 0)
                        this.DisableCancelSaveButton();
                    else
                        this.EnableCancelSaveButton();
                }
                else
                    this.EnableCancelSaveButton();
            }
            else if (ObjInterface is Windows8Charms)
            {
                // Same rule, applied to the charms list.
                if (assignment == string.Empty)
                {
                    if ((this.GetSetObjIBaseModel as Windows8CharmsModel).CharmsList.Count == 0)
                        this.DisableCancelSaveButton();
                    else
                        this.EnableCancelSaveButton();
                }
                else
                    this.EnableCancelSaveButton();
            }
            else if (ObjInterface is WindowsShortCuts)
            {
                // Same rule, applied to the shortcuts list; the extra inner braces do not change
                // the logic.
                if (assignment == string.Empty)
                {
                    {
                        if ((this.GetSetObjIBaseModel as WindowsShortcutsModel).ShortcutsList.Count == 0)
                            this.DisableCancelSaveButton();
                        else
                            this.EnableCancelSaveButton();
                    }
                }
                else
                    this.EnableCancelSaveButton();
            }
            else if (ObjInterface.GetType() == typeof(KeyboardFunction))
            {
                // A keyboard assignment has no list to fall back on, so with nothing assigned the
                // buttons stay disabled until a key is captured.
                if (assignment == string.Empty)
                {
                    this.DisableCancelSaveButton();
                }
                else
                {
                    this.EnableCancelSaveButton();
                }

                // Focus is moved in stages: to the keyboard screen, then through its SetFocus,
                // then to the key-code control, both as keyboard focus and as logical focus inside
                // the screen's StackPanel, so typed keys reach the capture control.
                Keyboard.Focus((KeyboardFunction)this.ButtonAssignmentContent.Content);
                ((KeyboardFunction)this.ButtonAssignmentContent.Content).SetFocus();
                Keyboard.Focus(this.GetKeyCodeControl());
                // Requires the first ContentPresenter under the content host to hold a
                // KeyboardFunction whose Content is a StackPanel; any other layout makes these
                // casts fail.
                FocusManager.SetFocusedElement(((StackPanel)((KeyboardFunction)UtilityFunctions.FindVisualChild<ContentPresenter>(this.ButtonAssignmentContent).Content).Content), this.GetKeyCodeControl());
                // Walks every button group and every button in it to find the entry whose
                // Assignment equals the KeyCode string, and gives that list item focus so the
                // selection matches the screen shown. This requires each group's container and its
                // inner ListBox to be generated already.
                foreach (ButtonGroup btn in this.ButtonAssignmentList.Items)
                {
                    ListBoxItem item = this.ButtonAssignmentList.ItemContainerGenerator.ContainerFromItem(btn) as ListBoxItem;
                    ListBox listbox = UtilityFunctions.FindVisualChild<ListBox>(item);
                    foreach (ButtonModel button in listbox.Items)
                    {
                        ListBoxItem buttonItem = listbox.ItemContainerGenerator.ContainerFromItem(button) as ListBoxItem;
                        if (((ButtonModel)buttonItem.Content).Assignment == UtilityFunctions.GetStringValue(AssignmentType.KeyCode))
                        {
                            buttonItem.Focus();
                            Keyboard.Focus(buttonItem);
                            FocusManager.SetFocusedElement(listbox, buttonItem);
                        }
                    }
                }
            }
            else if (ObjInterface.GetType() == typeof(AssignMacro))
            {
                // Macro assignments get the configure-macros button, and saving needs at least one
                // available macro when nothing is assigned yet.
                this.configureMacros.Visibility = Visibility.Visible;
                if (assignment == string.Empty)
                {
                    if ((this.GetSetObjIBaseModel as MacrosConfigrationModel).AvailableMacros.Count == 0)
                        this.DisableCancelSaveButton();
                    else
                        this.EnableCancelSaveButton();
                }
                else
                    this.EnableCancelSaveButton();
            }
            else if (ObjInterface.GetType() == typeof(ButtonAssignment.SwitchProfile))
            {
                if (assignment == string.Empty)
                {
                    // With nothing assigned, saving needs both at least one profile and a chosen
                    // action; for example, three profiles with action None still disables the
                    // buttons.
                    if ((this.GetSetObjIBaseModel as SwitchProfileModel).AllProfiles.Count == 0 || (this.GetSetObjIBaseModel as SwitchProfileModel).SelectedProfileAction == SwitchProfileAction.None)
                        this.DisableCancelSaveButton();
                    else
                        this.EnableCancelSaveButton();
                }
                else
                    this.EnableCancelSaveButton();
            }
            else if (ObjInterface.GetType() == typeof(SwitchLighting))
            {
                // Lighting assignments show the configure-lightpacs button and need at least one
                // lightpac before saving with nothing assigned.
                this.configureLightpacs.Visibility = Visibility.Visible;
                if (assignment == string.Empty)
                {
                    if ((this.GetSetObjIBaseModel as SwitchLightingModel).AllLightpacs.Count == 0)

                        this.DisableCancelSaveButton();
                    else
                        this.EnableCancelSaveButton();
                }
                else
                    this.EnableCancelSaveButton();
            }
            else if (ObjInterface.GetType() == typeof(InterDevice))
            {
                if (assignment == string.Empty)
                {
                    // Same two-part rule as switch profile: at least one connected device and an
                    // action other than None.
                    if ((this.GetSetObjIBaseModel as InterdeviceModel).ConnectedDevices.Count == 0 || (this.GetSetObjIBaseModel as InterdeviceModel).SelectedProfileAction == InterDeviceAction.None)

                        this.DisableCancelSaveButton();
                    else
                        this.EnableCancelSaveButton();
                }
                else
                    this.EnableCancelSaveButton();
            }
            else if (ObjInterface.GetType() == typeof(LaunchProgram))
            {
                // Both paths subscribe so later edits of the path or site address re-run the
                // completeness check in LaunchProgramsModel_PropertyChanged. Without any assignment the
                // buttons start disabled.
                if (assignment == string.Empty)
                {
                    (this.GetSetObjIBaseModel as LaunchProgramsModel).PropertyChanged += new PropertyChangedEventHandler(this.LaunchProgramsModel_PropertyChanged);
                    this.DisableCancelSaveButton();
                }
                else
                {
                    (this.GetSetObjIBaseModel as LaunchProgramsModel).PropertyChanged += new PropertyChangedEventHandler(this.LaunchProgramsModel_PropertyChanged);
                    this.EnableCancelSaveButton();
                }
            }
            else if (ObjInterface.GetType() == typeof(TextFunction))
            {
                // Text assignments show the character-map button; as with launch program, later
                // text edits are re-checked by TextFunction_PropertyChanged.
                this.launchCharacterMap.Visibility = Visibility.Visible;
                if (assignment == string.Empty)
                {
                    (this.GetSetObjIBaseModel as TextFunctionModel).PropertyChanged += new PropertyChangedEventHandler(this.TextFunction_PropertyChanged);
                    this.DisableCancelSaveButton();
                }
                else
                {
                    (this.GetSetObjIBaseModel as TextFunctionModel).PropertyChanged += new PropertyChangedEventHandler(this.TextFunction_PropertyChanged);
                    this.EnableCancelSaveButton();
                }
            }
            else
                this.DisableCancelSaveButton();
        }

        /// <summary>
        /// This Method is used to handle text value changes
        /// </summary>
        /// <param name="sender">This is sender object</param>
        /// <param name="e">This is pro change event argument</param>
        private void TextFunction_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change re-checks the whole text. For example, TextValue "Hi" enables
            // the buttons, while "" or null disables them; a sender that is not a
            // TextFunctionModel also yields null through `?.` and disables them.
            if (!string.IsNullOrEmpty((sender as TextFunctionModel)?.TextValue))
            {
                this.EnableCancelSaveButton();
            }
            else
            {
                this.DisableCancelSaveButton();
            }
        }

        /// <summary>
        /// This Method is used to handle launch program changes
        /// </summary>
        /// <param name="sender">This is sender object</param>
        /// <param name="e">This is pro change event argument</param>
        private void LaunchProgramsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Saving is allowed when a program is selected with a non-empty path, or when a
            // website is selected with a non-empty address. For example, SelectedProgram true with
            // path "" but SelectedWebsite true with address "x" still enables the buttons. The
            // expression reads SelectedWebsite without `?.`, so sender must be a
            // LaunchProgramsModel.
            if ((!string.IsNullOrEmpty((sender as LaunchProgramsModel)?.ProgramPath) && (sender as LaunchProgramsModel).SelectedProgram) || ((sender as LaunchProgramsModel).SelectedWebsite && !string.IsNullOrEmpty((sender as LaunchProgramsModel)?.SiteAddress)))
            {
                this.EnableCancelSaveButton();
            }
            else
            {
                this.DisableCancelSaveButton();
            }
        }

        /// <summary>
        /// This Method is used to handle sensitivity type changes
        /// </summary>
        /// <param name="sender">This is sender object</param>
        /// <param name="e">This is pro change event argument</param>
        private void ObjSensitivityModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of SelectedType reacts here; every other property change leaves the
            // buttons and the panel untouched.
            if (e.PropertyName == "SelectedType")
            {
                // Choosing any sensitivity type is enough to allow saving, so the buttons are
                // enabled before the type itself is inspected.
                this.EnableCancelSaveButton();
                // The selected type is compared with the localized text for on-the-fly
                // sensitivity, so both sides must come from the same localization for the
                // on-the-fly panel to appear.
                if ((this.GetSetObjIBaseModel as SensitivityModel).SelectedType.Type == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.OnTheFly))
                    this.onthefly.Visibility = Visibility.Visible;
                else
                    this.onthefly.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This is ListScroller_PreviewMouseWheel event
        /// </summary>
        /// <param name="sender">This is sender value</param>
        /// <param name="e">This is MouseWheelEventArgs</param>
        private void listScroller_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Find the scroll viewer
            ScrollViewer svListParent = (ScrollViewer)sender;

            // Column scrolling will be done manually
            svListParent.ScrollToVerticalOffset(svListParent.VerticalOffset - e.Delta);
            // Marking the event handled stops the wheel from also scrolling an outer scroller.
            // Offset 300 with one upward notch (Delta 120) moves to 180, and a downward notch
            // (Delta -120) moves to 420.
            e.Handled = true;
        }
    }
}
