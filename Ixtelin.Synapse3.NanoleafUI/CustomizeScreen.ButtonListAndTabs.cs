/*
 * Builds the Nanoleaf customize screen's button list and handles its sub-menu tabs.
 * LoadButtonGroups reads a layout text file from beside the assembly into btnGroupListJson.
 * RefreshButtonGroup turns that text into the selected profile's button groups, hides some keys
 * and fills in default assignment text from _defaultMappings. Tab clicks and button clicks first
 * compare GetSetObjIBaseModel with oldButtonActionBaseModel and offer to save an unsaved remap
 * before anything changes. A button click then focuses that button, binds its function list and
 * passes its assignment, plus a pipe-joined parameter string, to DisplayUI.
 */
namespace Ixtelin.Synapse3.NanoleafUI
{
    #region .Net References

    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Ixtelin.Synapse3.CommonResources.Common;

    #endregion

    using System.Windows.Media.Animation;

    using Ixtelin.Synapse3.ButtonAssignmentFunctionHelper;
    using Ixtelin.Synapse3.Common;
    using Ixtelin.Synapse3.Logging;
    using Ixtelin.Synapse3.Model;
    using Ixtelin.Synapse3.NanoLeafCustomizeView;
    using Ixtelin.Synapse3.NanoleafViewModel;
    using Ixtelin.Synapse3.SwitchProfile;

    /// <summary>
    ///     Interaction logic for CustomizeScreen.xaml.
    /// </summary>
    public partial class CustomizeScreen : IMacro
    {
        /// <summary>
        ///     Loads the Button Assignment Layout.
        /// </summary>
        private void LoadButtonGroups()
        {
            // The path is the executing assembly's folder joined with the file name by a plain "/"
            // concatenation. The using block disposes the reader even when reading throws.
            using (var r = new StreamReader(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/ButtonAssignmentList_NanoLeaf.txt"))
            {
                // The whole file is kept as one string and is parsed later by GetButtonGroup in
                // RefreshButtonGroup, so this method has to run first for the file's layout to be
                // used.
                this.btnGroupListJson = r.ReadToEnd();
            }
        }

        /// <summary>
        /// Rebuilds the selected profile's button groups and applies visibility and defaults to
        /// them. When isHyperShift is true, arrow keys are also hidden and the HyperShift function
        /// is disabled on every button.
        /// </summary>
        private void RefreshButtonGroup(bool isHyperShift)
        {
            // When no layout text was loaded, the profile keeps its current group list, and the
            // steps below work on that list.
            if (this.btnGroupListJson != null)
                this.objNanoLeafVM.SelectedProfile.GetSetButtonGroup = this.NanoLeafCustomizeViewControl.GetButtonGroup(this.btnGroupListJson);

            // The helper receives the groups before the visibility and default values below are
            // set, so its changes apply to the freshly built list.
            ButtonAssignmentFunctionHelper.HideFunctionBasedOnModulesInstalled(this.objNanoLeafVM.SelectedProfile.GetSetButtonGroup);

            // ToTitleCase below follows the current thread's culture, so the casing rules of the
            // user's culture apply.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var textInfo = currentCulture.TextInfo;
            // Only the first group is walked, so at least one group must exist. Buttons in other
            // groups keep whatever visibility and defaults they already have.
            foreach (var objbtn in this.objNanoLeafVM.SelectedProfile.GetSetButtonGroup[0].ButtonList)
            {
                // The index stays -1 for hidden keys, so no default lookup is done for them.
                int index = -1;

                // Both function keys are hidden whether or not HyperShift is active.
                if (objbtn.ButtonKey == "Key_Left_Function" || objbtn.ButtonKey == "Key_Right_Function")
                {
                    objbtn.IsVisible = false;
                }
                else if (objbtn.ButtonKey == "Key_Window")
                {
                    objbtn.IsVisible = false;
                }
                else if (this.ArrowKeys.Contains(objbtn.ButtonKey) & isHyperShift)
                {
                    objbtn.IsVisible = false;
                }
                else
                {
                    // The default mapping of the panel the button key names is used.
                    index = this._defaultMappings.MappingList.FindIndex(x => objbtn.ButtonKey == "Panel_" + x.IDInput.ID);
                    // A mapping matches when "Panel_" plus its input ID equals the button key. For
                    // example, a mapping whose ID is 3 matches key "Panel_3". A negative index
                    // means there is no mapping, and the button keeps its current values.
                    if (index >= 0)
                    {
                        // The text is lowercased first so ToTitleCase re-capitalises every word.
                        // For example, "CTRL + C" becomes "ctrl + c" and then "Ctrl + C".
                        var buttonAssignmentValue = textInfo.ToTitleCase(this._keyHelper.GetAssignmentTextForCharlotte(this._defaultMappings.MappingList[index]).ToLower());
                        // Empty text is skipped so a blank lookup never wipes an existing default.
                        if (!string.IsNullOrEmpty(buttonAssignmentValue))
                        {
                            // Both properties are set, so each refresh resets the shown assignment
                            // to the mapped default.
                            objbtn.DefaultValue = buttonAssignmentValue;
                            objbtn.AssignmentValue = buttonAssignmentValue;
                        }
                    }
                }
            }

            // Across every button in every group, the first function whose name equals the
            // upper-cased HYPERSHIFT string is marked disabled.
            if (isHyperShift)
                this.objNanoLeafVM.SelectedProfile.GetSetButtonGroup.ToList().ForEach(p => p.ButtonList.ForEach(q => q.FunctionList.Where(r => r.FunctionName == UtilityFunctions.GetStringValue(HyperShiftAssignmentType.HYPERSHIFT).ToUpper()).FirstOrDefault().IsDisabled = true));
        }

        /// <summary>
        /// Switches the sub-menu tab for a click on a tab label or tab item. It may prompt to save
        /// a pending remap and then collapses the button panels. The two flags choose how much of
        /// the switch runs. Extra parameters mean it is called from other handlers rather than
        /// wired directly.
        /// </summary>
        public async void PluginMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e, bool IsMouseUp, bool IsMouseDown)
        {
            try
            {
                string selectedTabHeader = string.Empty;
                // Clicks from any other source type fall straight through and do nothing.
                if (e.Source is Label || e.Source is RzTabItem)
                {
                    // The header text is upper-cased with the invariant culture so it compares the
                    // same way as the tab headers in the loop below.
                    if (e.Source is Label)
                        selectedTabHeader = ((Label)e.Source).Content.ToString().ToUpper(CultureInfo.InvariantCulture);
                    else if (e.Source is RzTabItem)
                        selectedTabHeader = ((Label)((RzTabItem)e.Source).Header).Content.ToString().ToUpper(CultureInfo.InvariantCulture);

                    int tabIndex = 0;

                    // Each tab header is expected to be a Label. The loop stops at the first tab
                    // whose upper-cased label text equals the clicked text.
                    for (tabIndex = 0; tabIndex < this.tbPluginSubMenu.Items.Count; tabIndex++)
                    {
                        RzTabItem rzTabItem = this.tbPluginSubMenu.Items[tabIndex] as RzTabItem;
                        if (string.Equals(((Label)rzTabItem.Header).Content.ToString().ToUpper(CultureInfo.InvariantCulture), selectedTabHeader))
                        {
                            break;
                        }
                    }

                    // The matched tab, looked up by the index the search loop stopped on.
                    TabItem sti = this.tbPluginSubMenu.Items[tabIndex] as TabItem;

                    // Clicking the tab that is already selected changes nothing.
                    if (sti == this.tbPluginSubMenu.SelectedItem as TabItem)
                        return;

                    string remappingResult = string.Empty;

                    // When selectedTabIndexInitialized is set, the else branch restores the index
                    // from navigation history instead of switching.
                    if (!this.selectedTabIndexInitialized)
                    {
                        // A save prompt is only possible when both the edited and original models
                        // exist and the change did not come from a remap.
                        if (this.oldButtonActionBaseModel != null && this.GetSetObjIBaseModel != null && !this.IsFromRemap)
                        {
                            // A false Compare means the edited assignment differs from the saved
                            // one.
                            if (!this.GetSetObjIBaseModel.Compare(this.oldButtonActionBaseModel))
                            {
                                remappingResult = this.ShowSaveRemappedWindow();

                                // Cancel records the cancelled remap, marks the event handled and
                                // leaves the current tab in place.
                                if (remappingResult == "Cancel")
                                {
                                    this.isCancelRemap = true;
                                    e.Handled = true;
                                    return;
                                }
                            }
                        }
                        // The remap flag is cleared after the check so the next tab click is
                        // compared again.
                        this.IsFromRemap = false;
                        // The tab switch itself runs only when the call is not flagged as a
                        // mouse-down.
                        if (!IsMouseDown)
                        {
                            if (!IsMouseUp)
                            {
                                // When the call is also not a mouse-up, the first tab's style is
                                // updated too, not only the target tab's.
                                TabItem ti = this.tbPluginSubMenu.Items[0] as TabItem;
                                this.updateTabStyle(ti, false);
                            }
                            this.updateTabStyle(sti, false);
                            IsMouseUp = true;

                            // Each visibility flag is cleared before ShowHideButtonMapping is
                            // called, so the helper receives the new collapsed state. Both panels
                            // end up closed after any tab switch.
                            if (((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible)
                            {
                                ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible = false;
                                UtilityFunctions.ShowHideButtonMapping(this.pnlButtonListing, false, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, null, 227);
                            }

                            if (((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible)
                            {
                                ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible = false;
                                UtilityFunctions.ShowHideButtonMapping(this.pnlButtonAssignments, false, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, null, 227);
                            }

                            // Falls back to the application's main window when this control has no
                            // parent window.
                            Window objMainWindow = Window.GetWindow(this) ?? Application.Current.MainWindow;

                            // The main window must contain an element named pluginContent, whose
                            // margin is reset to zero.
                            ContentControl pluginContentPanel = (ContentControl)objMainWindow.FindName("pluginContent");
                            Thickness marginPlugin = new Thickness(0, 0, 0, 0);
                            pluginContentPanel.Margin = marginPlugin;

                            #region REMOVE BUTTON HIGHLIGHTING IF UNSAVED DATA REMOVED
                            // After "DontSave", the unsaved edit is dropped, so every button in
                            // every group loses its focus highlight.
                            if (remappingResult == "DontSave")
                            {
                                if (this.objNanoLeafVM?.SelectedProfile?.GetSetButtonGroup != null)
                                {
                                    foreach (ButtonGroup objgroup in this.objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
                                        objgroup.ButtonList.ToList().ForEach(c => c.IsFocused = false);
                                }
                            }
                            #endregion

                            // Only the customize tab has tab-specific work. Other tab names skip
                            // the switch.
                            switch (sti.Name)
                            {
                                case "tabCustomize":
                                    this.tbPluginSubMenu.SelectedItem = this.tabCustomize;
                                    // While loading, the method returns right after selecting the
                                    // tab, which also skips the product cover and product name
                                    // positioning below.
                                    if (this._isLoading==true)
                                    {
                                        return;
                                    }
                                    // bCustomizeTab makes the profile-change refresh run once. The
                                    // flag is cleared after the queued action finishes.
                                    if (this.bCustomizeTab)
                                    {
                                        // Awaiting the DispatcherOperation waits until the queued
                                        // action has run on the UI thread.
                                        await this.Dispatcher.BeginInvoke((Action)(() => { this.CustomizeScreenActionOnProfileChanged(sender); }));
                                        this.bCustomizeTab = false;
                                    }
                                    break;
                            }

                            // Other tabs reset the bottomProductCover margin. The customize tab
                            // instead positions the product name from the panel flags, which were
                            // both cleared above.
                            if (sti.Name != "tabCustomize")
                            {
                                var curApp = Application.Current;
                                var bottomProductCover = UtilityFunctions.FindElementByName<Grid>(curApp.MainWindow, "bottomProductCover");
                                bottomProductCover.Margin = new Thickness(0, 0, 0, 0);
                            }
                            else
                                UtilityFunctions.UpdateProductNamePosition(((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible);
                        }
                        else
                        {
                            // Leaving the event unhandled lets routing continue.
                            e.Handled = false;
                            // SetCurrentValue sets the tab to the current navigation entry's
                            // sub-menu index without replacing any binding on SelectedIndex.
                            this.tbPluginSubMenu.SetCurrentValue(TabControl.SelectedIndexProperty, UserNavigationHistory.GetInstance().UserNavigation.Where(p => p.IsCurrent.Equals(true)).FirstOrDefault().SubMenuItemIndex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the current device name and is not rethrown.
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
            }
        }

        /// <summary> Tab item mouse left button up. </summary>
        /// <param name="sender">        Source of the event. </param>
        /// <param name="e">             Mouse button event information. </param>
        /// <param name="isMouseDown">   true if this object is mouse down. </param>
        public void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e, bool isMouseDown)
        {
            // Nothing happens unless the caller reports a preceding mouse-down.
            if (isMouseDown)
            {
                // With an unsaved remap pending, the user is prompted instead of the tab being
                // styled and selected.
                if (this.getSetObjIBaseModel != null && !this.getSetObjIBaseModel.Compare(this.oldButtonActionBaseModel))
                {
                    var result = this.ShowSaveRemappedWindow();
                    // Cancel sends the selection back to the first tab.
                    if (result == "Cancel")
                    {
                        var ti = this.tbPluginSubMenu.Items[0] as TabItem;
                        ti.IsSelected = true;
                    }
                    // Routing continues so other handlers still see the mouse-up.
                    e.Handled = false;
                }
                else
                {
                    // A tab item gets its header label restored to full opacity, its style
                    // updated, and is made the selected tab. A bare label only gets its opacity
                    // restored.
                    if (sender is TabItem)
                    { //In the case of tabItem
                        var tabItem = (TabItem)sender;
                        var labelItem = tabItem.Header as Label;
                        labelItem.Opacity = 1;
                        this.updateTabStyle(tabItem, false);
                        ((TabItem)sender).IsSelected = true;
                        this.tbPluginSubMenu.SelectedItem = (TabItem)sender;
                    }
                    else if (sender is Label)
                    { // In the case of presenter
                        var labelItem = (Label)sender;
                        labelItem.Opacity = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Highlights the control whose name equals the hovered label's text. If no element has
        /// that name in the tab control's name scope, nothing changes.
        /// </summary>
        private void TabItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Label lb = (Label)sender;
            // The lookup uses the label's Content here, while MouseLeave uses the label's Name, so
            // both must match an element name for hover to work both ways.
            var item = (System.Windows.Controls.Control)this.tbPluginSubMenu.FindName(lb.Content.ToString());
            if (item != null)
                item.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
        }

        /// <summary>
        /// Restores the other foreground brush on the label being left, unless it is the selected
        /// tab's header label. The selected tab must have a Label header.
        /// </summary>
        private void TabItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            TabItem selectedTabItem = this.tbPluginSubMenu.SelectedItem as TabItem;
            Label selectedLabel = (Label)selectedTabItem.Header;
            Label presentBox = (Label)sender;

            // Labels are matched by Name, so the selected tab keeps its highlight when the pointer
            // leaves it.
            if (presentBox.Name.ToString() != selectedLabel.Name.ToString())
            {
                var item = (Control)this.tbPluginSubMenu.FindName(presentBox.Name.ToString());
                if (item != null)
                {
                    item.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CFFFFFF"));
                    item.Opacity = 1;
                }
            }
        }

        /// <summary>
        /// Shows or hides the button listing panel.
        /// </summary>
        /// <param name="sender"> Sender Object type of data </param>
        /// <param name="e">Routed event data</param>
        private void btnLeftMenuShow_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the button list panel. The flag is flipped before ShowHideButtonMapping so
            // the helper gets the new state along with the action panel's state.
            bool isButtonListVisible = ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible;
            if (!isButtonListVisible)
            {
                ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible = true;
                UtilityFunctions.ShowHideButtonMapping(this.pnlButtonListing, true, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, null, 227);
            }
            else
            {
                ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible = false;
                UtilityFunctions.ShowHideButtonMapping(this.pnlButtonListing, false, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, null, 227);
            }
        }

        /// <summary>
        /// Handles the PreviewMouseDown event of the listBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        private void listBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // With an unsaved remap pending, only the save prompt is shown, and the clicked button
            // is not selected, whatever the prompt returns.
            if (this.getSetObjIBaseModel != null && !this.getSetObjIBaseModel.Compare(this.oldButtonActionBaseModel))
            {
                this.ShowSaveRemappedWindow();
            }
            else
            {
                // Clears the function selection before the list is rebound to the clicked button's
                // functions.
                this.ButtonAssignmentFunctions.SelectedItem = null;

                // The sender must be a ListBoxItem whose DataContext is the ButtonModel it shows.
                var objButtonModel = (ButtonModel)((ListBoxItem)sender).DataContext;
                if (objButtonModel != null)
                {
                    // The clicked key is stored in the shared application settings instance.
                    ApplicationSetting._instance.ButtonAction = objButtonModel.ButtonKey;

                    // Focus is cleared on every button in every group so only the clicked button
                    // stays highlighted.
                    foreach (var objGroup in this.objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
                    {
                        objGroup.ButtonList.ToList().ForEach(c => c.IsFocused = false);
                    }

                    objButtonModel.IsFocused = true;
                    this.lastSelectedButtonModel = objButtonModel;

                    // AssignmentBinding runs and the top view is marked active before the function
                    // list is bound.
                    this.NanoLeafCustomizeViewControl.AssignmentBinding();
                    ((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile.IsTopViewActive = true;
                    this.ButtonAssignmentFunctions.ItemsSource = objButtonModel.FunctionList;
                    string functionName = "";


                    // A keyboard assignment is shown as the default function. The button's
                    // Assignment is compared with the upper-cased "assignmentTypeKeyboard"
                    // resource text, and a match selects the upper-cased "Function_DEFAULT" entry.
                    // Any other assignment selects the function with the same name.
                    if (objButtonModel.Assignment == Application.Current.TryFindResource("assignmentTypeKeyboard").ToString().ToUpper())
                    {
                        functionName = Application.Current.TryFindResource("Function_DEFAULT").ToString().ToUpper();
                    }
                    else
                    {
                        functionName = objButtonModel.Assignment;
                    }

                    // Exactly the functions whose name equals functionName are selected, and all
                    // others are cleared.
                    foreach (AssignmentFunctions objAF in objButtonModel.FunctionList)
                    {
                        if (objAF.FunctionName == functionName)
                            objAF.IsSelected = true;
                        else
                            objAF.IsSelected = false;
                    }
                }

                //Show the Button Action panel
                if (!((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible)
                {
                    ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible = true;
                    // The action panel is opened only if it is closed. Its flag is set first so
                    // the helper sees the new state.
                    UtilityFunctions.ShowHideButtonMapping(this.pnlButtonAssignments, true, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, null, 227);
                }

                // Sensitivity on the fly
                if (objButtonModel.ButtonAssignmentModel != null)
                {
                    // The on-the-fly element is shown only for a sensitivity model whose value
                    // equals the localized OnTheFly text.
                    if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(SensitivityModel) && objButtonModel.AssignmentValue == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.OnTheFly))
                    {
                        this.onthefly.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.onthefly.Visibility = Visibility.Collapsed;
                    }

                    // A sensitivity-count assignment is passed as value|XY-enabled|X|Y. For
                    // example, with XY enabled and both axes at 800, this gives
                    // "<value>|True|800|800".
                    if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(SensitivityModel) && objButtonModel.AssignmentValue.ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.SensitivityCount).ToUpper())
                    {
                        string uiparams = objButtonModel.AssignmentValue;
                        uiparams = uiparams + "|" + ((SensitivityModel)objButtonModel.ButtonAssignmentModel).Stage.IsXYSensitivityEnabled.ToString();
                        uiparams = uiparams + "|" + ((SensitivityModel)objButtonModel.ButtonAssignmentModel).Stage.XValue.ToString();
                        uiparams = uiparams + "|" + ((SensitivityModel)objButtonModel.ButtonAssignmentModel).Stage.YValue.ToString();
                        this.DisplayUI(objButtonModel.Assignment, uiparams);
                    }
                    else if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(MacrosConfigrationModel))
                    {
                        // Macro parameters are value|playback option id|playback option|repeat
                        // count.
                        string uiparams = objButtonModel.AssignmentValue;
                        uiparams = uiparams + "|" + ((MacrosConfigrationModel)objButtonModel.ButtonAssignmentModel).SelectedPlybackOption.Id;
                        uiparams = uiparams + "|" + ((MacrosConfigrationModel)objButtonModel.ButtonAssignmentModel).SelectedPlybackOption.Option;
                        uiparams = uiparams + "|" + ((MacrosConfigrationModel)objButtonModel.ButtonAssignmentModel).RepeatCount;

                        this.DisplayUI(objButtonModel.Assignment, uiparams);
                    }
                    else if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(SwitchProfileModel))
                    {
                        // Switch-profile parameters come entirely from SwitchProfileHelper.
                        string uiparams = SwitchProfileHelper.GetAssignmentFromSwitchProfileButtonModel(objButtonModel);
                        this.DisplayUI(objButtonModel.Assignment, uiparams);
                    }
                    else if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(InterdeviceModel))
                    {
                        // Inter-device parameters start as product id|edition id|option.
                        // Option-specific fields are then appended.
                        string uiparams = ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedDevice.Device.Product_ID.ToString();
                        uiparams = uiparams + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedDevice.Device.Edition_ID.ToString();
                        uiparams = uiparams + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedOption.Option;
                        // The sensitivity option adds the value, and for a sensitivity count also
                        // the XY flag and both axis values, as in the plain sensitivity case.
                        if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SENSITIVITY").ToString())
                        {
                            uiparams = uiparams + "|" + objButtonModel.AssignmentValue;
                            if (objButtonModel.AssignmentValue.ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.SensitivityCount).ToUpper())
                            {
                                uiparams = uiparams + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).ObjSensitivityModel.Stage.IsXYSensitivityEnabled.ToString();
                                uiparams = uiparams + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).ObjSensitivityModel.Stage.XValue.ToString();
                                uiparams = uiparams + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).ObjSensitivityModel.Stage.YValue.ToString();
                            }
                        }
                        else if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHKEYMAP").ToString())
                        {
                            // SWITCH_KEYMAP adds a marker and the key-map profile id, plus the
                            // light pack guid when one is set and not Guid.Empty. The four
                            // navigation actions add KEYMAPNAVIGATION and the value. Any other
                            // action adds nothing.
                            switch (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedProfileAction)
                            {
                                case Common.InterDevice_ProfileNavigationAssignment.SWITCH_KEYMAP:
                                    if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac != null && ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac.Guid != Guid.Empty)
                                        uiparams = uiparams + "|SWITCHKEYMAP|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedKeyMappingProfile.Id + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac.Guid;
                                    else
                                        uiparams = uiparams + "|SWITCHKEYMAP|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedKeyMappingProfile.Id;
                                    break;

                                case Common.InterDevice_ProfileNavigationAssignment.PREV_KEYMAP:
                                case Common.InterDevice_ProfileNavigationAssignment.NEXT_KEYMAP:
                                case Common.InterDevice_ProfileNavigationAssignment.FIRST_KEYMAP:
                                case Common.InterDevice_ProfileNavigationAssignment.LAST_KEYMAP:
                                    uiparams = uiparams + "|KEYMAPNAVIGATION|" + objButtonModel.AssignmentValue;
                                    break;
                            }
                        }
                        else if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHPROFILE").ToString())
                        {
                            // Profile switching follows the same pattern with SWITCHPROFILE and
                            // the profile id, while profile navigation adds PROFILENAVIGATION and
                            // the value.
                            switch (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedProfileAction)
                            {
                                case Common.InterDevice_ProfileNavigationAssignment.SWITCH_PROFILE:
                                    if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac != null && ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac.Guid != Guid.Empty)
                                        uiparams = uiparams + "|SWITCHPROFILE|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedProfile.ProfileId + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac.Guid;
                                    else
                                        uiparams = uiparams + "|SWITCHPROFILE|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedProfile.ProfileId;
                                    break;

                                case Common.InterDevice_ProfileNavigationAssignment.PREVIOUS_PROFILE:
                                case Common.InterDevice_ProfileNavigationAssignment.NEXT_PROFILE:
                                case Common.InterDevice_ProfileNavigationAssignment.FIRST_PROFILE:
                                case Common.InterDevice_ProfileNavigationAssignment.LAST_PROFILE:
                                    uiparams = uiparams + "|PROFILENAVIGATION|" + objButtonModel.AssignmentValue;
                                    break;
                            }
                        }

                        // The assembled inter-device string goes to DisplayUI with the assignment
                        // type.
                        this.DisplayUI(objButtonModel.Assignment, uiparams);
                    }
                    else
                    {
                        // Other model types pass the assignment value unchanged.
                        this.DisplayUI(objButtonModel.Assignment, objButtonModel.AssignmentValue);
                    }
                }
                else
                {
                    // Buttons without an assignment model also pass their value unchanged.
                    this.DisplayUI(objButtonModel.Assignment, objButtonModel.AssignmentValue);
                }
            }
        }
    }
}
