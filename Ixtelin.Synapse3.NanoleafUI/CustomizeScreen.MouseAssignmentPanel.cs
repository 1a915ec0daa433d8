/*
 * Handles the button-assignment panel of the customize screen. The selected entry of
 * lstBoxButtonsFunction drives everything. ResetAssignment clears that function's mapping on its
 * active layer, resets its sub-option index and re-shows its default control.
 * ShowUserControlInMainContainer swaps the control inside UIBORDER, updates the header, tooltip
 * and resolution texts, then calls UpdateTurboModeAssignmentChanged. That method compares the
 * selected lighting effect with the button's backlight mapping to enable or disable Apply. Both
 * dictionaries are keyed by function key and read with the indexer, so the selected function must
 * already have entries in them.
 */
namespace Ixtelin.Synapse3.NanoleafUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    using Contract.Common;
    using Contract.LightingEffectsLib;
    using Contract.Mappings;

    using Ixtelin.Synapse3.ButtonAssignment;
    using Ixtelin.Synapse3.Common;
    using Ixtelin.Synapse3.Model;
    using Ixtelin.Synapse3.NanoleafViewModel;
    using Ixtelin.Synapse3.ProfileControl;

    /// <summary>
    /// Customize Screen Class
    /// </summary>
    public partial class CustomizeScreen : UserControl, IMacro
    {
        // State of the mouse-assignment panel: its controller, the view shown per function key when nothing is
        // assigned, the selected sub-option per function key, and the texts of its header and tooltips.
        private AssignmentController objController = new AssignmentController();
        /// <summary>
        /// Starts null; UpdateTurboModeAssignmentChanged skips UpdateAssignStates while it is null.
        /// </summary>
        private AssignmentController ControllerViewModel = null;
        /// <summary>
        /// While this is macroState, UpdateTurboModeAssignmentChanged returns at once, so Apply is
        /// left as it is.
        /// </summary>
        private MappingState mappingType = MappingState.defaultState;
        /// <summary>
        /// ResetAssignment, UpdateBtnApplyStatus and GetborderForFunction read this with the
        /// indexer, so a function key with no entry throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, DefaultAssignmentUserControl> objUnAssignControlDictionary = new Dictionary<string, DefaultAssignmentUserControl>();
        /// <summary>
        /// After a ResetAssignment the index is 0 for every function. UpdateBtnApplyStatus treats
        /// index 0 and 1 of a MouseFunctionAssignmentView as states where Apply stays disabled.
        /// </summary>
        private Dictionary<string, int> dictButtonAssignmentSelectedIndex = new Dictionary<string, int>();
        /// <summary>
        /// SetAssignButton compares keyMapping.Owner with this group by reference, so only mappings
        /// owned by this exact instance match.
        /// </summary>
        private KeyMappingGroup mapGroup = new KeyMappingGroup();
        /// <summary>
        /// Starts empty, so until it is set the "USER" prefix test fails and the tooltip takes each
        /// new header description.
        /// </summary>
        private string currentFunctionKeyName = string.Empty;
        /// <summary>
        /// Set from the header description, or to the key name for a DPI key whose description
        /// mentions dpi.
        /// </summary>
        private string CatalogFunctionToolTip = string.Empty;
        /// <summary>
        /// Holds the last header description, or a DPStage text built from _DPStageCurrent.
        /// </summary>
        private string MouseResolution = string.Empty;
        private string _DPStageCurrent = string.Empty;
        private string functionKey = string.Empty;

        /// <summary>
        /// Triggers when a turbo mode assignment is made
        /// </summary>
        /// <param name="eFunctionKey">Virtual key</param>
        /// <param name="ctrl"> UserControl instance of the assignment made </param>
        public void NotifyButtonAssignmentChanged(string eFunctionKey, UserControl ctrl)
        {
            // Both parameters are ignored; the Apply state is re-evaluated with this control as
            // sender.
            UpdateTurboModeAssignmentChanged(this, null);
        }
        
        /// <summary>
        /// Gets the Customize screen UI Panel
        /// </summary>
        /// <returns> <see cref="Panel"/> Store control </returns>
        public System.Windows.Controls.Panel GetCustomizeUiPanel()
        {
            // The as-cast gives null when Content is not a Panel.
            return this.Content as System.Windows.Controls.Panel;
        }

        /// <summary>
        /// Gets the Customize screen UI Panel Name
        /// </summary>
        /// <returns> <see cref="Panel"/>PanelName </returns>
        public string GetCustomizePanelName()
        {
            // The same fixed name is returned for every instance.
            return ApplicationStrings.HomePanelName;
        }

        /// <summary>
        /// Resets assignment of the specified panel
        /// </summary>
        /// <param name="control"> <see cref="Panel"/> panel to reset </param>
        public void ResetAssignment(Panel control)
        {
            Log.Instance.logMsg("method", "Customize Screen | ResetAssignment *START*", BreadcrumbMsgType.Info);
            // The control argument is not used; the reset works on the function selected in the
            // list. With no selection, the method returns before its END log.
            AssignmentFunctions selectedItem = this.lstBoxButtonsFunction.SelectedItem as AssignmentFunctions;
            if (selectedItem == null)
            {
                return;
            }

            // A null entry skips the whole reset but still reaches the END log.
            if (objUnAssignControlDictionary[selectedItem.FunctionKey] != null)
            {
                // A default view is replaced by a fresh DefaultAssignmentUserControl, so the
                // refresh and GetborderForFunction below act on the new instance.
                if (objUnAssignControlDictionary[selectedItem.FunctionKey].Name == "DefaultAssignmentView")
                {
                    selectedItem.Mode = 0;
                    objUnAssignControlDictionary[selectedItem.FunctionKey] = new DefaultAssignmentUserControl();
                }

                // Reflection picks the layer by property name. For example, a hypershift function
                // has InterDeviceHyperShift set to null. If the property is missing, info is null
                // and nothing is cleared.
                string propName = selectedItem.IsHyperShift ? "InterDeviceHyperShift" : "InterDeviceMapping";
                PropertyInfo info = selectedItem.SelectedButtonSetting.GetType().GetProperty(propName);
                if (info != null)
                {
                    // Clears the mapping and re-checks Apply only when one was present, so
                    // resetting an unmapped function skips the extra check.
                    if (info.GetValue(selectedItem.SelectedButtonSetting, null) != null)
                    {
                        info.SetValue(selectedItem.SelectedButtonSetting, null);
                        this.UpdateTurboModeAssignmentChanged(this, null);
                    }
                }

                // Runs after the mapping is cleared, so the control refresh and IsMapped both see
                // the empty layer; IsMapped becomes false.
                objUnAssignControlDictionary[selectedItem.FunctionKey].UpdateAssignmentControl(selectedItem.SelectedButtonSetting);
                UpdateButtonModelStatus(selectedItem);
                //not None
                if (dictButtonAssignmentSelectedIndex[selectedItem.FunctionKey] != 0)
                {
                    // Non-wheel functions go straight back to index 0. Wheel functions reach 0
                    // either through HandleMWAssignments (index 1) or directly (any other index),
                    // so every path leaves the index at 0.
                    if (selectedItem.FunctionKey != VirtualKey.MOUSE_WHEEL_UP_KEY && selectedItem.FunctionKey != VirtualKey.MOUSE_WHEEL_DOWN_KEY)
                    {
                        dictButtonAssignmentSelectedIndex[selectedItem.FunctionKey] = 0;
                        if (objController != null)
                        {
                            // Puts the controller back in its default state along with the index.
                            objController.SetToState(MappingState.defaultState);
                        }

                        if (UIBORDER != null)
                        {
                            this.ShowUserControlInMainContainer(GetborderForFunction(selectedItem));
                        }
                    }
                    else
                    {
                        //MW && none
                        if (dictButtonAssignmentSelectedIndex[selectedItem.FunctionKey] == 1)
                        {
                            HandleMWAssignments(selectedItem);
                            if (objController != null)
                            {
                                objController.SetToState(MappingState.defaultState);
                            }

                            if (UIBORDER != null)
                            {
                                this.ShowUserControlInMainContainer(GetborderForFunction(selectedItem));
                            }
                        }
                        else
                        {
                            //MW && not None
                            dictButtonAssignmentSelectedIndex[selectedItem.FunctionKey] = 0;
                            if (objController != null)
                            {
                                objController.SetToState(MappingState.defaultState);
                            }

                            if (UIBORDER != null)
                            {
                                this.ShowUserControlInMainContainer(GetborderForFunction(selectedItem));
                            }
                        }
                    }
                }

                #region User Control Changes
                // Runs whether or not the index block ran, so the default control is shown again
                // after every reset while UIBORDER exists.
                if (UIBORDER != null)
                {
                    this.ShowUserControlInMainContainer(GetborderForFunction(selectedItem));
                }
                #endregion
                // Called again here, so a wheel function ends at index 0 even when the block above
                // was skipped. Restoring AssignmentValue to DefaultValue then finishes the reset.
                HandleMWAssignments(selectedItem);
                UpdateDefaultValueToMapping(selectedItem);
            }
            Log.Instance.logMsg("method", "Customize Screen | ResetAssignment *END*", BreadcrumbMsgType.Info);           
        }

        /// <summary>
        /// Show User Control in the Main Container
        /// </summary>
        /// <param name="control"> <see cref="Panel"/> panel to user control </param>
        public void ShowUserControlInMainContainer(Panel control)
        {
            try
            {
                // With no UIBORDER the method does nothing.
                if (UIBORDER != null)
                {
                    this.SetToAllauraButtonFlyout();
                    this.UIBORDER.Visibility = Visibility.Visible;
                    // A null control or an AssignmentHardWare4 hides the border and Apply, clears
                    // the header, and sets the child to null below.
                    if (control == null || control is AssignmentHardWare4)
                    {
                        control = null;
                        this.UIBORDER.Visibility = Visibility.Hidden;
                        this.txtButtonHeader.Description = string.Empty;

                        this.BtnApply.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        BtnApply.IsEnabled = true;
                        if (this.UIBORDER.Child != null)
                        {
                            // An existing child that implements IMappingsControllerAbstract takes
                            // the new control's mappings and stays displayed: control is pointed
                            // back at that child.
                            IMappingsControllerAbstract mappingInterface = this.UIBORDER.Child as IMappingsControllerAbstract;
                            if (mappingInterface != null)
                            {
                                mappingInterface.UpdateCurrentMappings(control as IMappingsControllerAbstract);
                                control = this.UIBORDER.Child as Panel;
                            }

                            IModePlugin configPanelInterface = this.UIBORDER.Child as IModePlugin;
                            if (configPanelInterface != null)
                            {
                                // The type name passed is that of control, which by now may be the
                                // existing child rather than the control passed in.
                                configPanelInterface.RefreshPanel(control.GetType().Name);
                            }
                        }
                    }

                    this.UIBORDER.Child = control;
                    // Apply is shown only with a control; the hidden-border case above keeps it
                    // hidden.
                    if (control != null)
                        this.BtnApply.Visibility = Visibility.Visible;
                    // The title is looked up first as "Title", then as "title", in UIBORDER's name
                    // scope.
                    TextBlock textBlock = this.UIBORDER.FindName("Title") as TextBlock;
                    if (textBlock == null)
                    {
                        textBlock = this.UIBORDER.FindName("title") as TextBlock;
                    }

                    if (textBlock != null)
                    {
                        string description = textBlock.Text;
                        this.txtButtonHeader.Description = description;
                        // For the DPI key with a description containing "dpi" in any case, the
                        // tooltip becomes the key name. Otherwise it becomes the description,
                        // unless the key name starts with "USER" in any case, in which case the
                        // previous tooltip is kept.
                        if (currentFunctionKeyName == VirtualKey.DPI_KEY && description.ToLower().Contains("dpi"))
                        {
                            CatalogFunctionToolTip = currentFunctionKeyName;
                        }
                        else
                        {
                            if (!currentFunctionKeyName.StartsWith("USER", StringComparison.CurrentCultureIgnoreCase))
                            {
                                CatalogFunctionToolTip = description;
                            }
                        }
                        
                        // Example: description "DPStage" and _DPStageCurrent "800" give "800 1/"
                        // when MouseResolution was "DPStage 1", and "800 2/" for any other earlier
                        // value. A blank _DPStageCurrent leaves MouseResolution unchanged; any
                        // other description replaces it.
                        MouseResolution = description.ToLower().Equals("dpstage")
                            ? (!string.IsNullOrWhiteSpace(_DPStageCurrent) ? string.Format("{0} {1}", _DPStageCurrent, MouseResolution == "DPStage 1" ? "1/" : "2/") : MouseResolution)
                            : description;
                    }

                    // Re-checks Apply with the new child as sender, after the child and header are
                    // in place.
                    this.UpdateTurboModeAssignmentChanged(this.UIBORDER.Child, null);
                    // Runs on every successful call that has a UIBORDER, including when the border
                    // was just hidden.
                    if (objFirmwareScreen != null)
                    {
                        objFirmwareScreen.Visibility = Visibility.Collapsed;
                        objFirmwareScreen.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.customError(ex);
                // After a failure the control is still put into the border and Apply is shown,
                // even when control is null.
                UIBORDER.Child = control;
                BtnApply.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Updates the Turbomode Assignment
        /// </summary>
        /// <param name="sender"> Object to be sent </param>
        /// <param name="e"> Args to be sent </param>
        public void UpdateTurboModeAssignmentChanged(object sender, EventArgs e)
        {
            try
            {
                // In macro state even UpdateAssignStates is skipped.
                if (this.mappingType == MappingState.macroState)
                {
                    return;
                }

                DevicePlugin objDevicePlugin = DevicePlugin.GetInstance();
                if (this.lstBoxButtonsFunction.SelectedItem != null)
                {
                    AssignmentFunctions objSelectedItem = this.lstBoxButtonsFunction.SelectedItem as AssignmentFunctions;
                    if (objSelectedItem != null)
                    {
                        ButtonModel selectedButton = objSelectedItem.SelectedButtonSetting;

                        // The layer is chosen the same way as in ResetAssignment: hypershift or
                        // normal mapping.
                        if (objSelectedItem.IsHyperShift)
                        {
                            SetAssignButton(objDevicePlugin, selectedButton.InterDeviceHyperShift, sender, e);
                        }
                        else
                        {
                            SetAssignButton(objDevicePlugin, selectedButton.InterDeviceMapping, sender, e);
                        }
                    }
                }

                // Runs even when no function is selected.
                if (null != this.ControllerViewModel)
                {
                    this.ControllerViewModel.UpdateAssignStates();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, for example a selected function whose
                // SelectedButtonSetting is null.
                Log.Instance.customError(ex);
            }
        }

        /// <summary>
        /// Set up the BtnApply. (Visible/Collapsed)+IsEnabled(True/False)
        /// Added 2015.6.3
        /// </summary>
        /// <param name="ctrl"> <see cref="UserControl"/></param>
        public void UpdateBtnApplyStatus(UserControl ctrl)
        {
            // With no selected function, nothing changes.
            AssignmentFunctions selectedSubFunction = this.lstBoxButtonsFunction.SelectedItem as AssignmentFunctions;
            Button selectedButton = null;
            if (selectedSubFunction != null)
            {
                // functionKey is a field; setting it here changes shared state even when the
                // method returns early below.
                functionKey = selectedSubFunction.FunctionKey;
                // Wheel buttons are found by ItemName inside the scroll-wheel grid; other buttons
                // are the container generated for the item in lstButtons. The cast throws if
                // FindName returns something other than a Button.
                if (functionKey == VirtualKey.MOUSE_WHEEL_UP_KEY || functionKey == VirtualKey.MOUSE_WHEEL_DOWN_KEY)
                {
                    selectedButton = (Button)this.remapScrollWheelControl.GrdMWControl.FindName(selectedSubFunction.ItemName);
                }
                else
                {
                    selectedButton = (Button)this.lstButtons.ItemContainerGenerator.ContainerFromItem(selectedSubFunction);
                }
                // ContainerFromItem gives null while no container exists for the item; Apply is
                // then left untouched.
                if (selectedButton == null)
                {
                    return;
                }

                UserControl defaultUsercontrol = this.objUnAssignControlDictionary[selectedSubFunction.FunctionKey];
                BtnApply.Visibility = Visibility.Visible;
                // Uses & rather than &&, so both sides are always evaluated. Example: a visible
                // MouseFunctionAssignmentView with index 2 enables Apply, and with index 1
                // disables it. Type names must match exactly, so subclasses do not count.
                if (ctrl.IsVisible & (ctrl.GetType().Name == "DefaultAssignmentView" || (ctrl.GetType().Name == "MouseFunctionAssignmentView" && (dictButtonAssignmentSelectedIndex[selectedSubFunction.FunctionKey] == 0 || dictButtonAssignmentSelectedIndex[selectedSubFunction.FunctionKey] == 1))))
                {
                    BtnApply.IsEnabled = false;
                }
                else
                {
                    BtnApply.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// SetAssignColor disables Apply and SetUnAssignColor enables it. Example: when the
        /// selected lighting effect is "Default" in any case, or has an empty Guid, Apply is
        /// disabled at once.
        /// </summary>
        private void SetAssignButton(DevicePlugin objDevicePlugin, InterDeviceMapping keyMapping, object sender, EventArgs e)
        {
            LightingGroups lightObj = objDevicePlugin.GetSelectedDeviceChroma().SelectedCBLightingEffect;
            if (!lightObj.FunctionKey.ToLower().Equals("default") && lightObj.Guid != string.Empty)
            {
                if (null != keyMapping)
                {
                    List<Mapping> BackLightLogo = keyMapping.GetBackLightLogo();
                    // Gives null when the list holds no backlight mapping, which the next test
                    // treats as a fresh assignment.
                    Mapping objOldMapping = GetMappingByKeyId(BackLightLogo, (int)HardwareKeyType.Backlight_KB);
                    {
                        // && binds tighter than ||, so this is old == null || ((old default or
                        // empty Guid) && Guids differ). The null test short-circuits before old is
                        // dereferenced.
                        if (null == objOldMapping ||
                            (objOldMapping.LightpacGroup.FunctionKey.ToLower().Equals("default") ||
                             objOldMapping.LightpacGroup.Guid == string.Empty) && (lightObj.Guid != objOldMapping.LightpacGroup.Guid))
                        {
                            this.SetAssignColor(sender);
                        }
                        else
                        {
                            if (null != objOldMapping)
                            {
                                // Same non-default effect already mapped: Apply is disabled only
                                // if the old mapping has no function key; otherwise it is left as
                                // it was.
                                if (!objOldMapping.LightpacGroup.FunctionKey.ToLower().Equals("default") && !objOldMapping.LightpacGroup.Guid.Equals(string.Empty) && (lightObj.Guid == objOldMapping.LightpacGroup.Guid))
                                {
                                    if (objOldMapping.FunctionKey == string.Empty)
                                    {
                                        this.SetAssignColor(sender);
                                    }
                                }
                                else
                                {
                                    if (null != objOldMapping)
                                    {
                                        // Each ColorMap entry that does not match enables Apply.
                                        // The first entry matching both Guids and owned by
                                        // mapGroup sets the final state and stops the loop. An
                                        // empty ColorMap leaves Apply unchanged.
                                        foreach (FunctionList fList in mapGroup.ColorMap)
                                        {
                                            if (fList.GUID == objOldMapping.LightpacGroup.Guid &&
                                                objOldMapping.LightpacGroup.Guid == lightObj.Guid && keyMapping.Owner == mapGroup)
                                            {
                                                if (objOldMapping.FunctionKey == string.Empty)
                                                {
                                                    this.SetAssignColor(sender);
                                                }
                                                else
                                                {
                                                    this.SetUnAssignColor(sender);
                                                }

                                                break;
                                            }
                                            else
                                            {
                                                this.SetUnAssignColor(sender);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                this.SetAssignColor(sender);
                            }
                        }
                    }
                }
                else
                {
                    this.SetAssignColor(sender);
                }
            }
            else
            {
                this.SetAssignColor(sender);
            }
        }

        private void SetAssignColor(object sender)
        {
            // The sender is ignored; only Apply's enabled state changes.
            this.BtnApply.IsEnabled = false;
        }

        private void SetUnAssignColor(object sender)
        {
            // The sender is ignored; only Apply's enabled state changes.
            this.BtnApply.IsEnabled = true;
        }

        private void SetToAllauraButtonFlyout()
        {
        }

        /// <summary>A function counts as mapped while its button holds a mapping on the function's layer.</summary>
        private void UpdateButtonModelStatus(AssignmentFunctions function)
        {
            // Example: a hypershift function whose button has only InterDeviceMapping set gets
            // IsMapped false.
            function.SelectedButtonSetting.IsMapped = (function.IsHyperShift ? function.SelectedButtonSetting.InterDeviceHyperShift : function.SelectedButtonSetting.InterDeviceMapping) != null;
        }

        /// <summary>A wheel function goes back to its first sub-option.</summary>
        private void HandleMWAssignments(AssignmentFunctions function)
        {
            // Non-wheel functions are untouched. The indexer setter adds the key if it is missing.
            if (function.FunctionKey == VirtualKey.MOUSE_WHEEL_UP_KEY || function.FunctionKey == VirtualKey.MOUSE_WHEEL_DOWN_KEY)
                dictButtonAssignmentSelectedIndex[function.FunctionKey] = 0;
        }

        private void UpdateDefaultValueToMapping(AssignmentFunctions function)
        {
            // Called last in ResetAssignment, after the mapping and control have been reset.
            function.SelectedButtonSetting.AssignmentValue = function.SelectedButtonSetting.DefaultValue;
        }

        private Panel GetborderForFunction(AssignmentFunctions function)
        {
            // Returns null when the stored control's Content is not a Panel, which
            // ShowUserControlInMainContainer treats as "hide the border".
            return objUnAssignControlDictionary[function.FunctionKey].Content as Panel;
        }

        private Mapping GetMappingByKeyId(List<Mapping> mappingList, int backLight_KB)
        {
            // Returns the first mapping whose DKMInput text equals the string value of
            // Backlight_KB, or null when none does.
            return mappingList.Find(delegate(Mapping x) { return x.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.Backlight_KB); });
        }
    }
}
