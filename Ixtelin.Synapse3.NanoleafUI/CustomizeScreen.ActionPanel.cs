/*
 * Drives the button-assignment action panel of the customize screen: it writes macro assignments
 * into the device's key mapping list, closes or cancels the panel, and handles the dirty-changes
 * popup choices. getSetObjIBaseModel holds the assignment being edited and
 * oldButtonActionBaseModel is the baseline it is compared against; closing with a difference opens
 * the save window, whose result is routed back through SaveRemappedResult to the popup handlers.
 * Most handlers act on the focused button, found by scanning the selected profile's button groups
 * for the first button with IsFocused set. Cancel rebuilds the panel from that button's stored
 * assignment by packing its settings into pipe-separated strings for DisplayUI.
 */
namespace Ixtelin.Synapse3.NanoleafUI
{
    #region

    using Ixtelin.Synapse3.Common;
    using Ixtelin.Synapse3.Configurator.Plugins;
    using Ixtelin.Synapse3.DynamicTabMenuControl;
    using Ixtelin.Synapse3.Logging;
    using Ixtelin.Synapse3.Model;
    using Ixtelin.Synapse3.NanoleafViewModel;
    using Ixtelin.Synapse3.SaveRemappedButton;
    using Ixtelin.Synapse3.SwitchProfile;
    using Ixtelin.Synapse3.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using Contract.MacroLib;

    #endregion

    /// <summary>
    /// Interaction logic for CustomizeScreen.xaml
    /// </summary>
    public partial class CustomizeScreen : UserControl, Common.IMacro
    {
        #region Variables

        /// <summary>
        /// The assignment model currently being edited in the action panel; null means no edit is
        /// pending, which makes the close button tear the panel down directly and stops the
        /// keyboard content from being focused on click.
        /// </summary>
        IBaseModel getSetObjIBaseModel = null; // Holds instance of ButtonAssignmentModels
        /// <summary>
        /// Baseline the edited model is compared with when the panel is closed, and the source that
        /// Don't Save copies back into getSetObjIBaseModel.
        /// </summary>
        IBaseModel oldButtonActionBaseModel = null; // Holds instance of ButtonAssignmentModels

        #endregion

        /// <summary>
        /// Reacts to property changes raised by a macros configuration model; sender is cast to
        /// MacrosConfigrationModel in both branches, so the handler must only be attached to that
        /// type. NewMacro stores the new macro in the focused button's mapping, and SelectedMacro
        /// refreshes the playback settings and picks a default playback option.
        /// </summary>
        private void MacrosConfigurationModel_MacroChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NewMacro")
            {
                DeviceInfo deviceInfo = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice;
                // The mapping list is fetched again for the current device handle, so the write at
                // the end of this branch sends the client's current state rather than an older
                // list held by this control.
                objKeyMappingList = objMappingClient.GetByDeviceHandle(deviceInfo.Handle);
                ObservableCollection<ButtonGroup> objSelectedProfileButtonGroup = new ObservableCollection<ButtonGroup>();
                objSelectedProfileButtonGroup = (((NanoleafViewModel)this.DataContext).SelectedProfile.GetSetButtonGroup);
                ButtonModel objButtonModel = new ButtonModel();

                // The loop stops at the first group that contains a focused button, so only one
                // button is updated even if several carry the flag.
                foreach (ButtonGroup objButtonGroup in objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
                {
                    objButtonModel = objButtonGroup.ButtonList.Where(obj => obj.IsFocused).FirstOrDefault();
                    if (objButtonModel != null)
                        break;
                }
                System.Collections.Generic.IEnumerable<Contract.MappingsLib.Mapping> objtempMap = new List<Contract.MappingsLib.Mapping>();

                // The wheel keys are matched crosswise: the WHEEL_LEFT button uses the mapping
                // whose hardware input is WHEEL_RIGHT and vice versa, while the DPI and thumb keys
                // match the hardware input of the same name. Any other key matches a mapping by
                // panel ID, so a button key "Panel_3" pairs with the mapping whose IDInput.ID is
                // 3.
                if (objButtonModel.ButtonKey == Ixtelin.Synapse3.Common.UtilityFunctions.GetStringValue(ButtonKeyType.WHEEL_LEFT))
                    objtempMap = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.WHEEL_RIGHT));
                else if (objButtonModel.ButtonKey == Ixtelin.Synapse3.Common.UtilityFunctions.GetStringValue(ButtonKeyType.WHEEL_RIGHT))
                    objtempMap = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.WHEEL_LEFT));
                else if (objButtonModel.ButtonKey == Ixtelin.Synapse3.Common.UtilityFunctions.GetStringValue(ButtonKeyType.DPI_UP))
                    objtempMap = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.DPI_UP));
                else if (objButtonModel.ButtonKey == Ixtelin.Synapse3.Common.UtilityFunctions.GetStringValue(ButtonKeyType.DPI_DOWN))
                    objtempMap = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.DPI_DOWN));
                else if (objButtonModel.ButtonKey == Ixtelin.Synapse3.Common.UtilityFunctions.GetStringValue(ButtonKeyType.THUMB_TOP))
                    objtempMap = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.THUMB_TOP));
                else
                    objtempMap = objKeyMappingList.MappingList.Where(p => objButtonModel.ButtonKey == "Panel_" + p.IDInput.ID);
                // objtempMap is a deferred LINQ query over MappingList; it is evaluated again by
                // each FirstOrDefault and Where call that follows.
                var objMap = objtempMap.FirstOrDefault();

                // In dual mode a HyperShift mapping among the matches is preferred; when there is
                // none, the first match is kept.
                if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode)
                {

                    if (objtempMap.Where(p => p.IsHyperShift).Count() > 0)
                        objMap = objtempMap.Where(p => p.IsHyperShift).FirstOrDefault();
                }
                // When no mapping matches, no mapping is changed, but the whole list is still sent
                // back to the mapping client below.
                if (objMap != null)
                {
                    // The mapping is marked as not default and moved to the Macro group; a fresh
                    // MacroGroup replaces any earlier one, so previous macro playback settings are
                    // not carried over and playback is set to Once.
                    objMap.IsDefault = false;
                    objMap.MappingGroup = Contract.MappingsLib.MappingGroup.Macro;
                    objMap.MacroGroup = new Contract.MappingsLib.MacroGroup();
                    objMap.MacroGroup.Id = ((MacrosConfigrationModel)sender).NewMacro.Guid;
                    objMap.MacroGroup.MacroPlaybackOption = Contract.MappingsLib.MacroPlaybackOption.Once;
                }
                // The complete mapping list for the device is written, not just the mapping that
                // was edited.
                objMappingClient.Set(objKeyMappingList);
            }
            else if (e.PropertyName == "SelectedMacro")
            {
                // Playback settings are refreshed before the default option is chosen. Timeline
                // macros select the playback option whose Id is 4 (null when no option has that
                // Id); every other macro type takes the first option, which needs PlaybackOptions
                // to be non-empty.
                UpdateMacroPlaybackSettings(((MacrosConfigrationModel)sender).SelectedMacro, ((MacrosConfigrationModel)sender).PlaybackOptions);
                if (((MacrosConfigrationModel)sender).SelectedMacro.Type == MacroType.Timeline)
                    ((MacrosConfigrationModel)sender).SelectedPlybackOption = ((MacrosConfigrationModel)sender).PlaybackOptions.Where(p => p.Id == 4).FirstOrDefault();
                else

                    ((MacrosConfigrationModel)sender).SelectedPlybackOption = ((MacrosConfigrationModel)sender).PlaybackOptions[0];
            }

        }

        /// <summary>
        /// Clear assignment model from if clicked 'close' from insideSaveRemappedbutton popup
        /// </summary>
        public void ClearObjBaseModelAndCloseSaveRemappedWindow()
        {
            // Clearing the edited model first means a later close-button check finds no pending
            // change.
            getSetObjIBaseModel = null; // Update current object to null

            //Find and close saveremappedwindow

            MainWindow objMaindow = UtilityFunctions.FindVisualChild<MainWindow>(Application.Current.MainWindow);
            // The save window is found by its Name "SaveRemappedButton" among the application's
            // open windows. The main window's "profilesOverlayBorder" is collapsed before the
            // window closes, and both lookups tolerate the element not being found.
            if (Application.Current.Windows.OfType<Window>().Any(p => p.Name == "SaveRemappedButton"))
            {
                Border objOverlay = (Border)Application.Current.MainWindow.FindName("profilesOverlayBorder");

                if (objOverlay != null)
                    objOverlay.Visibility = Visibility.Collapsed;

                Window item = Application.Current.Windows.OfType<Window>().FirstOrDefault(p => p.Name == "SaveRemappedButton");
                if (item != null)
                    item.Close();

            }
        }

        /// <summary>
        /// Close button on button assignment action pane function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnCloseActionPanel_Click(object sender, RoutedEventArgs e)
        {
            // A non-null edited model that Compare reports as different from the baseline opens
            // the save window, and the panel stays open until the user picks an option there.
            // Otherwise the panel is torn down.
            if ((null != getSetObjIBaseModel) && !getSetObjIBaseModel.Compare(oldButtonActionBaseModel))
            {
                ShowSaveRemappedWindow();
            }
            else
            {
                // Remove subscriptions for keyboard key remap
                RemoveHooks();
                // All three edit trackers are reset, so the next button that is opened starts with
                // no baseline and no pending edit.
                getSetObjIBaseModel = null; // Update assignment if selection is modified
                oldButtonActionBaseModel = null;
                lastSelectedButtonModel = null;

                // Get focused button
                ButtonModel objButton = null;
                // Finds the focused button in the same way as the macro handler: the first match
                // in the first group that has one.
                foreach (ButtonGroup objButtonGroup in objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
                {
                    objButton = objButtonGroup.ButtonList.Where(obj => obj.IsFocused).FirstOrDefault();
                    if (objButton != null)
                        break;
                }

                // Remove focus flag to make it inactive
                if (objButton != null)
                {
                    // Missing turbo settings are filled with empty TurboModeModel instances so
                    // that UpdateAssignmentBinding receives a button with non-null turbo models.
                    if (objButton.TurboModeKeyboard == null) objButton.TurboModeKeyboard = new TurboModeModel();
                    if (objButton.TurboModeMouse == null) objButton.TurboModeMouse = new TurboModeModel();
                    // Clearing IsFocused leaves no focused button, so later focused-button scans
                    // return null until another button is selected.
                    objButton.IsFocused = false;
                    // Update binding attributes
                    UpdateAssignmentBinding(objButton);
                }

                // The panel is hidden only while it is shown: the visibility flag is cleared and
                // ShowHideButtonMapping updates pnlButtonAssignments from the list and action
                // visibility flags, after isCancelRemap has been reset.
                if (null != this.DataContext && ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible)  //7193, to avoid UI not updating issue when close button is clicked
                {
                    isCancelRemap = false;
                    ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible = false;
                    UtilityFunctions.ShowHideButtonMapping(pnlButtonAssignments, false, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible,
                        ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible);
                }
            }
        }

        /// <summary>
        /// Button cancel button click event to close button mapping panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnButtonAssignmentCancel_Click(object sender, RoutedEventArgs e)
        {
            // Remove subscriptions for keyboard key remap
            RemoveHooks();

            // Cancel discards what is on screen and rebuilds the panel from the focused button's
            // stored assignment; nothing happens beyond removing the hooks if no button is
            // focused.
            ButtonModel objButton = null;
            foreach (ButtonGroup objButtonGroup in objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
            {
                objButton = objButtonGroup.ButtonList.Where(obj => obj.IsFocused).FirstOrDefault();
                if (objButton != null)
                {
                    break;
                }

            }

            if (objButton != null)
            {
                if (objButton.TurboModeKeyboard == null) objButton.TurboModeKeyboard = new TurboModeModel();
                if (objButton.TurboModeMouse == null) objButton.TurboModeMouse = new TurboModeModel();
                // The function list is rebound to the focused button's own list before the
                // highlight pass below walks its items.
                ButtonAssignmentFunctions.ItemsSource = objButton.FunctionList;

                // Highlight list items
                foreach (AssignmentFunctions functionItem in ButtonAssignmentFunctions.Items)
                {
                    // The item named exactly like the button's Assignment is highlighted. For a
                    // keyboard assignment (case-insensitive match with the
                    // "assignmentTypeKeyboard" resource), the item whose name equals the "DEFAULT"
                    // resource, ignoring spaces and case, is highlighted instead. All other items
                    // are cleared.
                    if (functionItem.FunctionName == objButton.Assignment)
                    {
                        functionItem.IsSelected = true;
                        ButtonAssignmentFunctions.SelectedItem = functionItem;
                    }
                    // [Bug 8579] check for default key assignment, if so set the isselected as true for Default
                    else if (objButton.Assignment.ToUpper() == Application.Current.TryFindResource("assignmentTypeKeyboard").ToString().ToUpper()
                        && functionItem.FunctionName.Replace(" ", "").ToUpper() == Application.Current.TryFindResource("DEFAULT").ToString().Replace(" ", "").ToUpper())
                    {
                        functionItem.IsSelected = true; // Highlight default if it is key mapping
                        ButtonAssignmentFunctions.SelectedItem = functionItem;
                    }
                    else
                        functionItem.IsSelected = false;
                }

                //To maintain the highlight after exiting the changes
                String functionName = "";
                // Compared in upper case, like the highlight check above.
                if (objButton.Assignment.ToUpper() == Application.Current.TryFindResource("assignmentTypeKeyboard").ToString().ToUpper())
                    functionName = Application.Current.TryFindResource("Function_DEFAULT").ToString().ToUpper();
                else
                    functionName = objButton.Assignment;

                // The same selection is written into the button's FunctionList so the highlight
                // survives a later rebind. This comparison is exact and case-sensitive, so for
                // keyboard assignments only an item whose name equals the upper-cased
                // "Function_DEFAULT" text is selected.
                foreach (AssignmentFunctions functionListItem in objButton.FunctionList)
                {
                    if (functionListItem.FunctionName == functionName)
                        functionListItem.IsSelected = true;
                    else
                        functionListItem.IsSelected = false;
                }

                // Buttons without an assignment model, and model types not handled below, pass
                // Assignment and AssignmentValue to DisplayUI unchanged.
                if (null != objButton.ButtonAssignmentModel)
                {
                    // The on-the-fly tooltip is shown only for a sensitivity model whose value
                    // equals the localized ON_THE_FLY_SENSITIVITY text, and it is hidden in every
                    // other case.
                    if ((objButton.ButtonAssignmentModel.GetType() == typeof(SensitivityModel))
                        && (objButton.AssignmentValue == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.ON_THE_FLY_SENSITIVITY)))
                        onthefly.Visibility = Visibility.Visible;
                    else
                        onthefly.Visibility = Visibility.Collapsed;

                    // [Bug 8579] [NCS]Selection Details are lost for the selected button if user navigates
                    // Asssign value for SENSITIVITY type
                    if ((objButton.ButtonAssignmentModel.GetType() == typeof(SensitivityModel)) && objButton.AssignmentValue.ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.SENSITIVITY_CONTROL).ToUpper())
                    {
                        // Sensitivity control is packed as value|XY enabled|X|Y; with XY enabled,
                        // X 800 and Y 1200 this gives "<value>|True|800|1200", since bool.ToString
                        // yields "True" or "False".
                        string displayValue = objButton.AssignmentValue;
                        displayValue += "|" + ((SensitivityModel)objButton.ButtonAssignmentModel).Stage.IsXYSensitivityEnabled.ToString();
                        displayValue += "|" + ((SensitivityModel)objButton.ButtonAssignmentModel).Stage.XValue.ToString();
                        displayValue += "|" + ((SensitivityModel)objButton.ButtonAssignmentModel).Stage.YValue.ToString();
                        DisplayUI(objButton.Assignment, displayValue);
                    }
                    // Asssign value for MACRO type
                    else if (objButton.ButtonAssignmentModel.GetType() == typeof(MacrosConfigrationModel))
                    {
                        // Macros are packed as value|playback option Id|playback option
                        // text|repeat count, all read from the stored macros configuration model.
                        string displayValue = objButton.AssignmentValue;
                        displayValue += "|" + ((MacrosConfigrationModel)objButton.ButtonAssignmentModel).SelectedPlybackOption.Id;
                        displayValue += "|" + ((MacrosConfigrationModel)objButton.ButtonAssignmentModel).SelectedPlybackOption.Option;
                        displayValue += "|" + ((MacrosConfigrationModel)objButton.ButtonAssignmentModel).RepeatCount.ToString();
                        DisplayUI(objButton.Assignment, displayValue);
                    }
                    // Asssign value for POST ASSIGNMENT type
                    else if (objButton.ButtonAssignmentModel.GetType() == typeof(SwitchProfileModel))
                    {
                        // Switch-profile assignments take their whole display string from
                        // SwitchProfileHelper.
                        string displayValue = SwitchProfileHelper.GetAssignmentFromSwitchProfileButtonModel(objButton);
                        DisplayUI(objButton.Assignment, displayValue);
                    }
                    // Asssign value for INTERDEVICE type
                    else if (objButton.ButtonAssignmentModel.GetType() == typeof(InterdeviceModel))
                    {
                        // Interdevice assignments start with the target device's product ID,
                        // edition ID and the selected option text, and option-specific fields
                        // follow.
                        string displayValue = ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedDevice.Device.Product_ID.ToString();
                        displayValue += "|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedDevice.Device.Edition_ID.ToString();
                        displayValue += "|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedOption.Option;

                        // The sensitivity option appends the assignment value, and for sensitivity
                        // control also the XY flag and the X and Y values from the nested
                        // sensitivity model.
                        if (((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SENSITIVITY").ToString())
                        {
                            displayValue += "|" + objButton.AssignmentValue;

                            if (objButton.AssignmentValue.ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.SENSITIVITY_CONTROL).ToUpper())
                            {
                                displayValue += "|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).ObjSensitivityModel.Stage.IsXYSensitivityEnabled.ToString();
                                displayValue += "|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).ObjSensitivityModel.Stage.XValue.ToString();
                                displayValue += "|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).ObjSensitivityModel.Stage.YValue.ToString();
                            }
                        }
                        else if (((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHKEYMAP").ToString())
                        {
                            // Load-and-execute appends "|SWITCHKEYMAP|" plus the keymap profile
                            // Id, followed by the lightpac Guid only when a lightpac with a
                            // non-empty Guid is selected. The four directional actions append
                            // "|KEYMAPNAVIGATION|" plus the assignment value, and any other action
                            // appends nothing.
                            switch (((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedProfileAction)
                            {
                                case InterDevice_ProfileNavigationAssignment.LoadKeymapandexecuteKeymap:
                                    if (((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedLightPac != null && ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedLightPac.Guid != Guid.Empty)
                                        displayValue += "|SWITCHKEYMAP|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedKeyMappingProfile.Id + "|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedLightPac.Guid;
                                    else
                                        displayValue += "|SWITCHKEYMAP|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedKeyMappingProfile.Id;
                                    break;

                                case InterDevice_ProfileNavigationAssignment.KeymapUp:
                                case InterDevice_ProfileNavigationAssignment.KeymapDown:
                                case InterDevice_ProfileNavigationAssignment.KeymapLeft:
                                case InterDevice_ProfileNavigationAssignment.KeymapRight:
                                    displayValue += "|KEYMAPNAVIGATION|" + objButton.AssignmentValue;
                                    break;
                            }
                        }
                        else if (((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHPROFILE").ToString())
                        {
                            // Follows the keymap branch for profiles, using "|SWITCHPROFILE|" with
                            // the selected profile's ProfileId, or "|PROFILENAVIGATION|" for the
                            // four recent and ascending-order navigation actions.
                            switch (((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedProfileAction)
                            {
                                case InterDevice_ProfileNavigationAssignment.LoadProfileandexecuteProfile:
                                    if (((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedLightPac != null && ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedLightPac.Guid != Guid.Empty)
                                        displayValue += "|SWITCHPROFILE|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedProfile.ProfileId + "|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedLightPac.Guid;
                                    else
                                        displayValue += "|SWITCHPROFILE|" + ((InterdeviceModel)objButton.ButtonAssignmentModel).SelectedProfile.ProfileId;
                                    break;

                                case InterDevice_ProfileNavigationAssignment.NextProfileRecent:
                                case InterDevice_ProfileNavigationAssignment.PrevProfileRecent:
                                case InterDevice_ProfileNavigationAssignment.NextProfileAscOrder:
                                case InterDevice_ProfileNavigationAssignment.PrevProfileAscOrder:
                                    displayValue += "|PROFILENAVIGATION|" + objButton.AssignmentValue;
                                    break;
                            }
                        }

                        // A single DisplayUI call covers every interdevice form built above.
                        DisplayUI(objButton.Assignment, displayValue);
                    }
                    else // for Mouse Action Model
                    {
                        // Assignment model types not listed above, such as mouse actions, are
                        // shown from the raw assignment value.
                        DisplayUI(objButton.Assignment, objButton.AssignmentValue);
                    }
                }
                else
                {
                    DisplayUI(objButton.Assignment, objButton.AssignmentValue);
                }

                // Once undo goes to the remap page the remapping should get disable.
                DisableCancelSaveButton();
            }
        }

        /// <summary>
        /// Popup cancel button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPopupReturn_Click(object sender, RoutedEventArgs e)
        {
            // Return only closes the dirty-changes popup and keeps the pending edits.
            popButtonAssignmentDirtyChanges.IsOpen = false; // Hide dirty changes popup;
        }

        /// <summary>
        /// Popup don't save button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPopupDontSave_Click(object sender, RoutedEventArgs e)
        {
            // Don't Save sets the edited model to Copy of the baseline, so it matches the baseline
            // again before the save and cancel buttons are disabled; this requires
            // oldButtonActionBaseModel to be non-null.
            popButtonAssignmentDirtyChanges.IsOpen = false; // Hide dirty changes popup;
                                                            // Clone old data

            getSetObjIBaseModel = oldButtonActionBaseModel.Copy();
            DisableCancelSaveButton();
        }

        /// <summary>
        /// Save & close button events on popup window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnPopupSave_Click(object sender, RoutedEventArgs e)
        {
            // An async void event handler: the click returns at the first await, and an exception
            // thrown by SaveNewAssignments is raised on the UI synchronization context instead of
            // being returned to the caller.
            await SaveNewAssignments();
        }

        /// <summary>
        /// Save button click on remap button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same save path as the popup's Save button.
            await SaveNewAssignments();
        }

        /// <summary>
        /// Scroll texture image using mouse wheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomiseScroller_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Turn off mouse scroll if it is from profile control
            if (e.Source.GetType() != typeof(Ixtelin.Synapse3.ProfileControl.ProfileDetails))
            {
                ScrollViewer objScrollViewer = (ScrollViewer)sender;

                // Scroll up
                isFromWheel = true;
                // Each wheel step moves the texture grid by changing its margins. A negative Delta
                // while Bottom is below 300 lowers Top by 25 (not below 0) and raises Bottom by
                // 50, so Top 70, Bottom 100 becomes Top 45, Bottom 150. A positive Delta while
                // Bottom is above 100 raises Top by 25 (capped at 70) and lowers Bottom by 50.
                if (e.Delta < 0 && TextureGrid.Margin.Bottom < 300)
                {
                    TextureGrid.Margin = new Thickness(TextureGrid.Margin.Left, (TextureGrid.Margin.Top - 25 < 0) ? 0 : TextureGrid.Margin.Top - 25, TextureGrid.Margin.Right, TextureGrid.Margin.Bottom + 50);
                }
                else if (e.Delta > 0 && TextureGrid.Margin.Bottom > 100) // Scroll down
                {
                    TextureGrid.Margin = new Thickness(TextureGrid.Margin.Left, (TextureGrid.Margin.Top + 25 < 70) ? TextureGrid.Margin.Top + 25 : 70, TextureGrid.Margin.Right, TextureGrid.Margin.Bottom - 50);
                }
            }
        }

        /// <summary>
        /// Hide on-the-fly tooltip on click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAssignmentList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hide on-the-fly tooltip on click
            onthefly.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Set focus on the keyboard function content on click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAssignmentContent_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing is focused while no assignment is being edited (getSetObjIBaseModel null).
            if ((getSetObjIBaseModel?.GetType() == typeof(Model.KeyboardFunctionModel)) && (ButtonAssignmentContent.Content.GetType() == typeof(ButtonAssignment.KeyboardFunction)))
            {
                ((ButtonAssignment.KeyboardFunction)ButtonAssignmentContent.Content).SetFocus();
            }
        }

        /// <summary>
        /// Drop down lst filter change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbButtonsFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Customized filter hides every group with no mapped button and shows the rest;
            // All Buttons makes every group visible again.
            if (cmbItem_Customized.IsSelected)
            {
                int groupCount = 0;
                foreach (ButtonGroup buttonGroup in objNanoLeafVM.NanoleafModel.SelectedProfile.GetSetButtonGroup)
                {
                    groupCount = buttonGroup.ButtonList.Count(c => c.IsMapped);
                    if (groupCount == 0)
                        buttonGroup.IsGroupVisible = false;
                    else
                        buttonGroup.IsGroupVisible = true;
                }
            }
            else if (cmbItem_AllButtons.IsSelected && objNanoLeafVM != null)
            {
                foreach (ButtonGroup buttonGroup in objNanoLeafVM.NanoleafModel.SelectedProfile.GetSetButtonGroup)
                {
                    buttonGroup.IsGroupVisible = true;
                }
            }
            // Marking the event handled keeps the SelectionChanged routed event from bubbling to
            // enclosing selectors.
            e.Handled = true;
        }

        /// <summary>
        /// update tab toggled button status
        /// </summary>
        /// <param name="ti"></param>
        /// <param name="IsFirstTab"></param>
        private void updateTabStyle(TabItem ti, bool IsFirstTab)
        {

        }
        /// <summary>
        /// Set the language dictionary value in the application resource
        /// </summary>
        private void SetLanguageDictionary()
        {

        }

        /// <summary>
        /// Returns the assignment text of the mapping whose panel ID matches the focused button's
        /// key, and an empty string when that button has no HID or PageID.
        /// </summary>
        public String getDefaultKey()
        {
            String strvalue = string.Empty;

            ButtonModel objButton = null;
            foreach (ButtonGroup objButtonGroup in objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
            {
                objButton = objButtonGroup.ButtonList.Where(obj => obj.IsFocused).FirstOrDefault();
                if (objButton != null)
                {
                    break;
                }
            }
            // This check reads the button found by the loop above, so a focused button must exist.
            if (string.IsNullOrEmpty(objButton.HID) || string.IsNullOrEmpty(objButton.PageID))
                return string.Empty;

            Contract.MappingsLib.Mapping objMap = null;
            // The mapping of the panel the button key names is used. If none matches, null is
            // passed to GetAssignmentText.
            foreach (Contract.MappingsLib.Mapping map in objKeyMappingList.MappingList)
            {
                if (objButton.ButtonKey == "Panel_" + map.IDInput.ID)
                {
                    objMap = map;
                    break;
                }
            }

            strvalue = _keyHelper.GetAssignmentText(objMap);
            return strvalue;
        }

        // To disable the Hypershift button when we switch to Hypershift profile active
        private void DisableHypershiftButtonInHypershiftMode(ButtonModel objButton)
        {
            // In dual mode a button assigned the Hypershift model is disabled and every other
            // button is enabled; outside dual mode the button is always enabled.
            if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode)
            {
                if (objButton.ButtonAssignmentModel is Ixtelin.Synapse3.Model.HypershiftModel)
                    objButton.IsDisabled = true;
                else
                    objButton.IsDisabled = false;
            }
            else
            {
                objButton.IsDisabled = false;
            }
        }

        /// <summary>
        /// Routes the save window's result string to the popup handlers: "Cancel" keeps the edits,
        /// "DontSave" reverts them and "Save" starts the save, which is async void and may still be
        /// running when this returns. Any other result calls no handler, and the string is returned
        /// unchanged.
        /// </summary>
        private string SaveRemappedResult(Ixtelin.Synapse3.SaveRemappedButton.MainWindow objWindow)
        {

            switch (objWindow.result)
            {
                case "Cancel":
                    btnPopupReturn_Click(objWindow, new RoutedEventArgs());
                    break;
                case "DontSave":
                    btnPopupDontSave_Click(objWindow, new RoutedEventArgs());

                    break;
                case "Save":
                    btnPopupSave_Click(objWindow, new RoutedEventArgs());
                    break;
            }
            return objWindow.result;
        }

        public List<Contract.Common.Profile> GetDeviceProfiles(long handle)
        {
            // Profiles come straight from the profile controller client for the given device
            // handle, without filtering.
            List<Contract.Common.Profile> profileList = objProfileControllerClient.GetProfilesByDeviceHandle(handle);  // Get profile from controller
            return profileList;
        }

        /// <summary>
        /// Launch chroma perspective
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void configureLightpacs_Click(object sender, RoutedEventArgs e)
        {
            // Switches the main tab menu to the chroma module by giving its TabMenuVM a new
            // PluginModel. The window hosting this control must contain an element named
            // "MainTabMenu". The plugin type is the first key in pluginListDictionary whose value
            // is LightEffectInit, or the key type's default when none matches.
            Window win = Window.GetWindow(this);
            TabMenu objTabMenu = (TabMenu)(win.FindName("MainTabMenu"));
            TabMenuVM tops = (TabMenuVM)objTabMenu.DataContext;

            tops.CurentPlugin = new PluginModel
            {
                Name = Application.Current.TryFindResource(Constants.IXTELIN_CHROMA_MODULE).ToString().ToUpper(),
                PluginCode = Constants.IXTELIN_CHROMA_MODULE,
                Type = UtilityFunctions.pluginListDictionary.Where(p => p.Value == (int)PluginType.LightEffectInit).Select(p => p.Key).FirstOrDefault()
            };
        }

        public void SetMappings(Contract.MappingsLib.Mappings mappings)
        {
            // Replaces the mapping list used by getDefaultKey; the NewMacro branch of the macro
            // handler overwrites it again with a freshly fetched list.
            this.objKeyMappingList = mappings;

        }

    }
}
