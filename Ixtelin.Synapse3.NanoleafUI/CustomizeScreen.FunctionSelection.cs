/*
 * Reacts to profile switches, fills the profile list, opens the modal save-remapped dialog, and
 * picks which assignment editor to show for the focused device button. The listbox selection
 * handler finds the focused button, packs its current assignment into a pipe-separated string when
 * the chosen function matches it, and hands that string to DisplayUI. DisplayUI builds the editor
 * through a factory, loads it, and attaches a global keyboard hook only for the keyboard editor;
 * RemoveHooks detaches any hook before the next editor is built. SetMappingState sends 1 or 0 to
 * the mapping-state client around keyboard capture. Change events from the editors all go through
 * MainControl_Checked, which decides whether Save and Cancel are enabled.
 */
using Contract.Common;
using Gma.System.MouseKeyHook;
using NanoleafModel;
using Ixtelin.Synapse3.ButtonAssignment;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CommonResources;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.NanoLeafCustomizeView;
using Ixtelin.Synapse3.NanoleafViewModel;
using Ixtelin.Synapse3.SaveRemappedButton;
using Ixtelin.Synapse3.SwitchProfile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.NanoleafUI
{
    /// <summary>
    /// Interaction logic for CustomizeScreen.xaml
    /// </summary>
    public partial class CustomizeScreen : UserControl, IMacro
    {
        /// <summary>
        /// After a profile change, reloads the device's key mappings, clears button focus, rebinds
        /// assignments and collapses any open button-list or action panel. Any exception is logged
        /// and swallowed, so a failure partway leaves the steps already done in place.
        /// </summary>
        private void CustomizeScreenActionOnProfileChanged(object sender)
        {
            try
            {
                // Mappings are looked up by the handle of the device currently held in the
                // application settings.
                objKeyMappingList = objMappingClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
                // Both branches pass the same value as IsDualMode, so the key status always
                // follows the new profile's dual-mode flag.
                if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode)
                    LoadKeysStatus(true);
                else
                    LoadKeysStatus(false);
                // No button stays focused across a profile switch; DisplayUI and the selection
                // handler look for the focused button and find none until the user picks one
                // again.
                foreach (var group in objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
                    group.ButtonList.ToList().ForEach(c => c.IsFocused = false);
                NanoLeafCustomizeViewControl.AssignmentBinding();

                // Indexing [0] needs at least one button group; an empty list throws here and is
                // caught by the handler below.
                objNanoLeafVM.NanoleafModel.SelectedProfile.GetSetButtonGroup[0].GroupImage = topViewImage;
                // Hide and visiblity of Button Listing and Action pannel 

                if (((Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible)
                {
                    ((Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible = false;
                    // The flag is cleared before the call, so ShowHideButtonMapping receives the
                    // new hidden state together with the current action-panel state.
                    UtilityFunctions.ShowHideButtonMapping(pnlButtonListing, false, ((Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, null, 227);

                }
                // Checked separately from the list panel, so both panels are closed when both were
                // open.
                if (((Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible)
                {
                    ((Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible = false;
                    UtilityFunctions.ShowHideButtonMapping(pnlButtonAssignments, false, ((Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, null, 227);

                }
            }
            catch (Exception ex)
            {
                // Only logged; the caller gets no sign that the refresh failed.
                RzLogger.WriteLine("Exception:" + ex);
            }
        }
        /// <summary>
        /// Shows the overlay border, opens the save-remapped dialog modally and returns
        /// SaveRemappedResult only when the user confirms; otherwise it returns an empty string.
        /// </summary>
        public string ShowSaveRemappedWindow()
        { 
                string assignment = string.Empty;
                // FindName returns null when the main window has no element with that name, so
                // both visibility changes are guarded.
                System.Windows.Controls.Border border = (System.Windows.Controls.Border)Application.Current.MainWindow.FindName("profilesOverlayBorder");

                // Show  blurr
                if (border != null)
                    border.Visibility = System.Windows.Visibility.Visible;

                MainWindow objSaveRemapped = new MainWindow();

                // Setting Owner ties the dialog to the main window; ShowDialog blocks until the
                // dialog closes, so the border is collapsed only afterwards.
                objSaveRemapped.Owner = Application.Current.MainWindow;
                bool? dialogResult = objSaveRemapped.ShowDialog();

                // ShowDialog returns a nullable bool; false and null both leave the result empty.
                if (dialogResult == true)
                    assignment = SaveRemappedResult(objSaveRemapped);

                if (border != null)
                    border.Visibility = System.Windows.Visibility.Collapsed;
                return assignment;
        }
        // To Load all the profiles in combobox 
        private void LoadProfiles()
        {
            // In basic mode the profile list is left untouched.
            if (!ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
            {
                DeviceInfo objDeviceInformation = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice;
                // Dispatcher.Invoke runs the clear synchronously on the UI thread, so the bound
                // collection is changed only there even when this method runs on another thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    objNanoLeafVM.GetProfileList.Clear();
                }));

                // Profiles and the active profile are both fetched by the current device handle.
                objProfileList = objProfileControllerClient.GetProfilesByDeviceHandle(objDeviceInformation.Handle);

                // The active profile is fetched once and matched against each listed profile by
                // ProfileId.
                Profile objActiveProfile = objProfileControllerClient.GetActiveProfileByDeviceHandle(objDeviceInformation.Handle);

                foreach (Profile objProfile in objProfileList)
                {
                    // Each device profile is wrapped in a view-model item that carries a separate
                    // local copy of its name for display.
                    NanoleafProfile objNanoLeafProfile = new NanoleafProfile()
                    {
                        DeviceProfile = objProfile,
                        ProfileNameLocal = objProfile.Name
                    };

                    // Each add is marshalled to the UI thread in turn, in the order the client
                    // returned the profiles.
                    this.Dispatcher.Invoke(new Action(() =>
                    {

                        objNanoLeafVM.NanoleafModel.GetProfileList.Add(objNanoLeafProfile);

                    }));
                    ///Find and set active profile
                    if (objProfile.ProfileId == objActiveProfile.ProfileId)
                    {
                        // The matching profile becomes both the current device profile and the
                        // view model's selection; custProfile is updated on the UI thread only
                        // when it exists.
                        objCurrentSelectedProfile = objNanoLeafProfile.DeviceProfile;
                        objNanoLeafVM.SelectedProfile = objNanoLeafProfile;
                        this.Dispatcher.Invoke(new Action(() =>
                        {

                            if (custProfile != null)
                                custProfile.SetProfile(objNanoLeafProfile.ProfileNameLocal);
                        }));

                    }
                }

                // order profiles based on their name
                objNanoLeafVM.GetProfileList = new System.Collections.ObjectModel.ObservableCollection<NanoleafModel.NanoleafProfile>(objNanoLeafVM.NanoleafModel.GetProfileList.OrderBy(o => o.ProfileNameLocal));
            }

        }

        // Dispose hooks
        private void RemoveHooks()
        {
            // With no hook created yet, nothing is detached or disposed.
            if (globalHook != null)
            {
                // Both handlers are detached before Dispose, so no key events reach this screen
                // from the hook being torn down.
                globalHook.KeyDownExt -= GlobalHook_KeyDownExt;
                globalHook.KeyUpExt -= GlobalHook_KeyUpExt;

                globalHook.Dispose();
            }
        }

        // Display customized UI based on the button assignment selected
        private void DisplayUI(string type, string assignment)
        {
            // The panel-type literal, matched case-insensitively, is replaced by the upper-cased
            // localized default function name; every other type is passed to the factory
            // unchanged.
            String newUIType = "";
            if (type.ToUpper() == "NANO LEAF PANEL")
                newUIType = Application.Current.TryFindResource("Function_DEFAULT").ToString().ToUpper();

            else
                newUIType = type;

            // Collapses ixtelinhypershift and drops any existing hook before the new editor is
            // built, so a hook from a previous keyboard editor never outlives it.
            ixtelinhypershift.Visibility = Visibility.Collapsed;
            RemoveHooks();
            // Mapping state is set to 1 first; only the keyboard branch below turns it back to 0.
            SetMappingState(true);
            // The factory returns null for types it has no editor for; the content is then an
            // empty string and no further setup runs.
            BtnAssignmentScreenInterface _objAssignment = ButtonAssignmentFactory.ButtonAssignmentFactory.CreateandReturnObj(newUIType);
            if (_objAssignment != null)
            {
                ButtonAssignmentContent.Content = _objAssignment;
                UpdateAssignmentUI(newUIType, assignment);
            }
            else
            {
                ButtonAssignmentContent.Content = "";
            }
            if (_objAssignment != null)
            {
                // Runs only when an editor exists, after UpdateAssignmentUI has loaded the
                // assignment into it.
                CheckInputAssignments(_objAssignment, assignment);
                // The loop overwrites this value with the first focused button found while walking
                // the groups in order.
                ButtonModel lastSelectedButtonModel = new ButtonModel();
                // check for the selected button

                foreach (var group in objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
                {
                    // FirstOrDefault gives null when nothing in this group is focused, so the
                    // search goes on to the next group.
                    lastSelectedButtonModel = group.ButtonList.Where(obj => (obj.IsFocused)).FirstOrDefault();

                    if (lastSelectedButtonModel != null)
                        break;
                }

                // Add global Hooks
                if (_objAssignment.GetType() == typeof(KeyboardFunction))
                {
                    // A global hook is created only for the keyboard editor, so key presses are
                    // seen through the hook as well as inside the window; mapping state 0 is sent
                    // while it is active.
                    globalHook = Gma.System.MouseKeyHook.Hook.GlobalEvents();
                    globalHook.KeyDownExt += GlobalHook_KeyDownExt;
                    globalHook.KeyUpExt += GlobalHook_KeyUpExt;
                    SetMappingState(false);
                    // Content was set to this editor above, so this holds whenever the keyboard
                    // branch runs; KeyUp on the key-code control re-evaluates Save and Cancel
                    // through MainControl_KeyUp.
                    if (ButtonAssignmentContent.Content.GetType() == typeof(KeyboardFunction))
                    {
                        GetKeyCodeControl().KeyUp += MainControl_KeyUp;
                    }
                }

                // The header comes from the focused button's assignment, with the panel literal
                // swapped for the localized default name as above.
                string headerText = string.Empty;
                if (lastSelectedButtonModel.Assignment.ToUpper() == "NANO LEAF PANEL")
                    headerText = Application.Current.TryFindResource("Function_DEFAULT").ToString();
                else
                    headerText = lastSelectedButtonModel.Assignment;

                // Case-insensitive: an editor type "X FUNCTION" and an assignment "X Function"
                // compare equal, so reopening the editor for the current assignment leaves Save
                // and Cancel disabled until something changes.
                if ((newUIType.ToUpper() == headerText.ToUpper()))
                {
                    DisableCancelSaveButton();
                }
            }
        }

        /// <summary>
        /// Both buttons are null-checked, so this can run before they exist.
        /// </summary>
        private void DisableCancelSaveButton()
        {
            if (btnSave != null)
                btnSave.IsEnabled = false;
            if (btnButtonAssignmentCancel != null)
                btnButtonAssignmentCancel.IsEnabled = false;
        }
        #region Save / Cancel Button Operations
        /// <summary>
        /// Slider value changes, text changes and key-up all route to MainControl_Checked, which
        /// ignores its sender and event arguments.
        /// </summary>
        private void MainControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            MainControl_Checked(null, null);
        }
        private void MainControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            MainControl_Checked(null, null);
        }
        private void MainControl_Checked(object sender, RoutedEventArgs e)
        {
            // With no content, or with an editor other than keyboard or mouse, the buttons keep
            // their current state.
            if (ButtonAssignmentContent.Content != null)
            {
                if (ButtonAssignmentContent.Content is KeyboardFunction)
                {
                    // Key recording with no rebind key yet keeps Save and Cancel disabled; if the
                    // model is not a KeyboardFunctionModel, the ?. gives null, which also counts
                    // as empty.
                    if (_keyboardFunctionCommon.IsKeyRecordingSelected() && string.IsNullOrEmpty((this.GetSetObjIBaseModel as KeyboardFunctionModel)?.RebindKeyTo))
                        DisableCancelSaveButton();
                    else
                        EnableCancelSaveButton();
                }
                else if (ButtonAssignmentContent.Content is MouseFunction)
                {
                    // Any change in the mouse editor enables Save and Cancel with no further
                    // check.
                    EnableCancelSaveButton();
                }
            }
        }
        private void MainControl_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            MainControl_Checked(null, null);
        }
        #endregion

        /// <summary>
        /// A mouse click sets the mapping state back to 1.
        /// </summary>
        private void GlobalHook_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            SetMappingState(true);
        }

        /// <summary>
        /// Maps true to State 1 and false to State 0 and sends a new MappingState object through
        /// the client on each call.
        /// </summary>
        private void SetMappingState(bool state)
        {
            Contract.MappingStateLib.MappingState mappingState = new Contract.MappingStateLib.MappingState();
            mappingState.State = state ? 1u : 0u;
            _mappingStateClient.Set(mappingState);
        }

        #region Button Listing - Selection Assignment
        /// <summary>
        /// Runs when a function is picked in the assignment list. It finds the focused button,
        /// opens the matching editor with a prepared value, and then syncs IsSelected across the
        /// list items.
        /// </summary>
        private void ButtonAssignmentSubList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is used, even if several were added.
                AssignmentFunctions obj = e.AddedItems[0] as AssignmentFunctions;
                onthefly.Visibility = Visibility.Collapsed;
                // Compared against the upper-cased localized default name, the same form DisplayUI
                // produces for the panel literal.
                if (obj.FunctionName == Application.Current.TryFindResource("Function_DEFAULT").ToString().ToUpper())
                {
                    foreach (var group in ((Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile.GetSetButtonGroup)
                    {
                        IEnumerable<ButtonModel> selectedItem = group.ButtonList.Where(P => P.IsFocused == true);

                        // Only the first focused button in the first group that has one is used,
                        // and it is stored in the lastSelectedButtonModel field.
                        if (selectedItem.Count() > 0)
                        {
                            ButtonModel defaultItem = selectedItem.FirstOrDefault();
                            lastSelectedButtonModel = defaultItem;
                            // For UP, DOWN, LEFT, RIGHT and RESISTANCE_MINUS the default editor
                            // opens with the localized DISABLED value instead of the button's
                            // DefaultValue.
                            if (defaultItem.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.UP) || defaultItem.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.DOWN) || defaultItem.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.LEFT) || defaultItem.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.RIGHT) || defaultItem.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.RESISTANCE_MINUS))
                                DisplayUI(obj.FunctionName, UtilityFunctions.GetLocalizedValue(DisableAssignmentType.DISABLED));
                            else
                                DisplayUI(obj.FunctionName, defaultItem.DefaultValue);
                            // Stops at the first group with a focused button; if no group has one,
                            // DisplayUI is never called.
                            break;
                        }
                    }

                }
                else
                {
                    foreach (var group in objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
                    {
                        IEnumerable<ButtonModel> selectedItem = group.ButtonList.Where(P => P.IsFocused == true);

                        if (selectedItem.Count() > 0)
                        {
                            lastSelectedButtonModel = selectedItem.FirstOrDefault();
                            // Case-insensitive match: when the picked function is the button's
                            // current assignment, the editor is prefilled with the current value;
                            // otherwise it opens empty.
                            if (obj.FunctionName.ToLower() == selectedItem.FirstOrDefault().Assignment.ToLower())
                            {
                                if (selectedItem.FirstOrDefault().ButtonAssignmentModel != null)
                                {
                                    // A sensitivity assignment set to OFF also shows onthefly; it
                                    // then falls through to the plain AssignmentValue call below.
                                    if (selectedItem.FirstOrDefault().ButtonAssignmentModel.GetType() == typeof(SensitivityModel))
                                    {
                                        if (selectedItem.FirstOrDefault().AssignmentValue == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.OFF))
                                        {
                                            onthefly.Visibility = Visibility.Visible;
                                        }
                                    }

                                    // Automatic sensitivity is packed as
                                    // value|IsXYSensitivityEnabled|XValue|YValue, e.g. value "A",
                                    // enabled true, X 400, Y 600 gives "A|True|400|600".
                                    if (selectedItem.FirstOrDefault().ButtonAssignmentModel.GetType() == typeof(SensitivityModel) && selectedItem.FirstOrDefault().AssignmentValue.ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.AUTOMATIC).ToUpper())
                                    {

                                        string assignmentValue = selectedItem.FirstOrDefault().AssignmentValue;
                                        assignmentValue = assignmentValue + "|" + ((SensitivityModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).Stage.IsXYSensitivityEnabled;
                                        assignmentValue = assignmentValue + "|" + ((SensitivityModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).Stage.XValue;
                                        assignmentValue = assignmentValue + "|" + ((SensitivityModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).Stage.YValue;
                                        DisplayUI(obj.FunctionName, assignmentValue);

                                    }
                                    else if (selectedItem.FirstOrDefault().ButtonAssignmentModel.GetType() == typeof(MacrosConfigrationModel))
                                    {
                                        // Macros are packed as value|playback option Id|playback
                                        // Option|RepeatCount and displayed under the button's own
                                        // Assignment text.
                                        string assignmentValue = selectedItem.FirstOrDefault().AssignmentValue;
                                        assignmentValue = assignmentValue + "|" + ((MacrosConfigrationModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedPlybackOption.Id;
                                        assignmentValue = assignmentValue + "|" + ((MacrosConfigrationModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedPlybackOption.Option;
                                        assignmentValue = assignmentValue + "|" + ((MacrosConfigrationModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).RepeatCount;
                                        DisplayUI(selectedItem.FirstOrDefault().Assignment, assignmentValue);
                                    }
                                    else if (selectedItem.FirstOrDefault().ButtonAssignmentModel.GetType() == typeof(SwitchProfileModel))
                                    {
                                        // The switch-profile string is built by
                                        // SwitchProfileHelper from the whole button model.
                                        string assignmentValue = SwitchProfileHelper.GetAssignmentFromSwitchProfileButtonModel(selectedItem.FirstOrDefault());
                                        DisplayUI(selectedItem.FirstOrDefault().Assignment, assignmentValue);
                                    }
                                    else if (selectedItem.FirstOrDefault().ButtonAssignmentModel.GetType() == typeof(InterdeviceModel))
                                    {
                                        // Inter-device assignments start as
                                        // ProductID|EditionID|Option, and one of the option
                                        // branches below may append more fields.
                                        string assignmentValue = ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedDevice.Device.Product_ID.ToString();
                                        assignmentValue = assignmentValue + "|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedDevice.Device.Edition_ID.ToString();
                                        assignmentValue = assignmentValue + "|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedOption.Option;
                                        // For the sensitivity option, the button's value is
                                        // appended, and for automatic the three XY fields follow
                                        // it as in the plain sensitivity case.
                                        if(((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SENSITIVITY").ToString())
                                        {
                                            assignmentValue = assignmentValue + "|" + selectedItem.FirstOrDefault().AssignmentValue;
                                            if (selectedItem.FirstOrDefault().AssignmentValue.ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.AUTOMATIC).ToUpper())
                                            {
                                                assignmentValue = assignmentValue + "|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).ObjSensitivityModel.Stage.IsXYSensitivityEnabled;
                                                assignmentValue = assignmentValue + "|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).ObjSensitivityModel.Stage.XValue;
                                                assignmentValue = assignmentValue + "|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).ObjSensitivityModel.Stage.YValue;
                                            }
                                        } else if (((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHKEYMAP").ToString())
                                        {
                                            // Selecting a keymap appends |SWITCHKEYMAP|Id, plus
                                            // |Guid when a light pac with a non-empty Guid is set.
                                            // The navigation actions append |KEYMAPNAVIGATION| and
                                            // the button value; any other action appends nothing.
                                            switch (((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedProfileAction)
                                            {
                                                case InterDevice_ProfileNavigationAssignment.SWITCH_KEYMAP_SELECT_PROFILE:
                                                    if (((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedLightPac != null && ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedLightPac.Guid != Guid.Empty)
                                                        assignmentValue += "|SWITCHKEYMAP|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedKeyMappingProfile.Id + "|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedLightPac.Guid;
                                                    else
                                                        assignmentValue += "|SWITCHKEYMAP|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedKeyMappingProfile.Id;
                                                    break;
                                                case InterDevice_ProfileNavigationAssignment.NEXT_KEYMAP:
                                                case InterDevice_ProfileNavigationAssignment.PREVIOUS_KEYMAP:
                                                case InterDevice_ProfileNavigationAssignment.CYCLE_THROUGH_KEYMAPS:
                                                case InterDevice_ProfileNavigationAssignment.CYCLE_UP_THROUGH_KEYMAPS:
                                                    assignmentValue = assignmentValue + "|" + "KEYMAPNAVIGATION" + "|" + selectedItem.FirstOrDefault().AssignmentValue;
                                                    break;
                                            }
                                        }
                                        else if (((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHPROFILE").ToString())
                                        {
                                            // Same layout as the keymap branch, using
                                            // SWITCHPROFILE with the profile's ProfileId and
                                            // PROFILENAVIGATION for the navigation actions.
                                            switch (((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedProfileAction)
                                            {
                                                case InterDevice_ProfileNavigationAssignment.SWITCH_SELECT_PROFILE:
                                                    if (((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedLightPac != null && ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedLightPac.Guid != Guid.Empty)
                                                        assignmentValue += "|SWITCHPROFILE|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedProfile.ProfileId + "|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedLightPac.Guid;
                                                    else
                                                        assignmentValue += "|SWITCHPROFILE|" + ((InterdeviceModel)selectedItem.FirstOrDefault().ButtonAssignmentModel).SelectedProfile.ProfileId;
                                                    break;
                                                case InterDevice_ProfileNavigationAssignment.NEXT_PROFILE:
                                                case InterDevice_ProfileNavigationAssignment.PREVIOUS_PROFILE:
                                                case InterDevice_ProfileNavigationAssignment.CYCLE_THROUGH_PROFILES:
                                                case InterDevice_ProfileNavigationAssignment.CYCLE_UP_THROUGH_PROFILES:
                                                    assignmentValue += "|" + "PROFILENAVIGATION" + "|" + selectedItem.FirstOrDefault().AssignmentValue;
                                                    break;
                                            }
                                        }
                                        
                                        // If the option matches none of the three resources, the
                                        // editor receives only the three leading fields.
                                        DisplayUI(selectedItem.FirstOrDefault().Assignment, assignmentValue);
                                    }
                                    else
                                    {
                                        // Any other model type, including sensitivity that is not
                                        // automatic, passes the raw AssignmentValue.
                                        DisplayUI(obj.FunctionName, selectedItem.FirstOrDefault().AssignmentValue);
                                    }
                                }
                                else
                                {
                                    DisplayUI(obj.FunctionName, selectedItem.FirstOrDefault().AssignmentValue);
                                }

                            }
                            else
                            {
                                // A function other than the current assignment opens its editor
                                // with no prefilled value.
                                DisplayUI(obj.FunctionName, string.Empty);
                            }
                            // As in the default branch, only the first group with a focused button
                            // is handled.
                            break;
                        }
                    }
                }

                // Selection is matched by FunctionName, so every item sharing the picked name is
                // marked selected and all others are cleared.
                foreach (AssignmentFunctions item in ((ListBox)sender).Items)
                {
                    if (item.FunctionName == obj.FunctionName)
                        item.IsSelected = true;
                    else
                        item.IsSelected = false;
                }
            }
            // Marked handled even when nothing was added, so the SelectionChanged event stops
            // bubbling at this list.
            e.Handled = true;
        }
        #endregion
    }
}
