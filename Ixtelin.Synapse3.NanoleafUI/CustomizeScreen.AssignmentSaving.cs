/*
 * Turns the assignment being edited on the customize screen into a device key mapping and stores
 * it through the mapping client. SaveNewAssignments finds the focused button and validates the
 * change. It then picks that button's mapping from the cached objKeyMappingList, clones it, and
 * rewrites the clone according to the concrete type of getSetObjIBaseModel, updating the button's
 * displayed Assignment, AssignmentValue and IsMapped as it goes. After storing, it reloads
 * objKeyMappingList, adjusts the same key's HyperShift-layer mapping when the profile is not in
 * dual mode, and refreshes key status and binding.
 */
#region Using references
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Contract.Common;
using Contract.MappingsLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.NanoleafViewModel;
#endregion

namespace Ixtelin.Synapse3.NanoleafUI
{
    /// <summary>
    /// Editor screen for editing single key
    /// </summary>
    public partial class CustomizeScreen : UserControl, IMacro
    {
        #region Methods

        /// <summary>
        /// Save Latest Key Remap in Memory
        /// </summary>
        public async Task SaveNewAssignments()
        {
            //Prevents new remapping if the current remapping has not been saved yet. 
            DisableCancelSaveButton();

            // Get Source button
            ButtonModel objButtonModel = null;
            // Walks the selected profile's button groups and stops at the first group holding a
            // focused button, so objButtonModel is the first focused button in group order. If no
            // button is focused, objButtonModel stays null and that null is passed to the
            // validation call below.
            foreach (ButtonGroup objgroup in objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
            {
                // Within one group, FirstOrDefault returns the first focused entry in list order;
                // any later focused entry in the same group is ignored.
                objButtonModel = objgroup.ButtonList.Where(obj => obj.IsFocused).FirstOrDefault();
                if (objButtonModel != null)
                {
                    break;
                }
            }            

            // The change is only written when the helper accepts it for this button and the edited
            // model. On rejection the method returns before any mapping or button property
            // changes. The DisableCancelSaveButton call at the start has already run on this path,
            // as it has for the HID and PageID check that follows.
            if (!ButtonAssignmentFunctionHelper.ButtonAssignmentFunctionHelper.ValidateChangeInAssignment(objButtonModel, getSetObjIBaseModel))
            {
                return;
            }

            // A button with an empty or null HID or PageID is left unsaved; the method returns
            // before any mapping lookup happens.
            if (string.IsNullOrEmpty(objButtonModel.HID) || string.IsNullOrEmpty(objButtonModel.PageID))
                return;

            // Find Mapping for the src key
            IEnumerable<Mapping> itemMappings = new List<Mapping>();
            // Scroll wheels and the touchpad are matched on DKMInput against their hardware key
            // names. Every other button is matched when its ButtonKey is "Panel_" and IDInput.ID,
            // the name the top view gives each panel.
            if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollUp))
              itemMappings = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollUp));
            else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollDown))
              itemMappings = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollDown));
            else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollLeft))
              itemMappings = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollLeft));
            else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollRight))
              itemMappings = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollRight));
            else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.Touchpad))
              itemMappings = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.Pad));
            else
              itemMappings = objKeyMappingList.MappingList.Where(p => objButtonModel.ButtonKey == "Panel_" + p.IDInput.ID);

            // The first matching mapping is the default choice. itemMappings is a deferred LINQ
            // query over objKeyMappingList, so each FirstOrDefault, Where or Count below re-runs
            // the filter on the list as it is at that moment.
            Mapping objItemMapping = itemMappings.FirstOrDefault();

            // In dual mode a key can have both a normal and a HyperShift mapping, and any
            // HyperShift one replaces the first match. Example: a panel whose normal entry is
            // listed first and HyperShift entry second yields the normal entry outside dual mode
            // and the HyperShift entry in dual mode.
            if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode)
                 if (itemMappings.Where(p => p.IsHyperShift).Count() > 0)
                     objItemMapping = itemMappings.Where(p => p.IsHyperShift).FirstOrDefault();

            // Container sent to the mapping client at the end. It carries only the one mapping
            // built below, tagged with the current device converted to the contract type and with
            // the selected profile's device profile.
            Mappings mappings = new Mappings();
            mappings.Device = UtilityFunctions.ConvertDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
            mappings.Profile = objNanoLeafVM.NanoleafModel.SelectedProfile.DeviceProfile;

            // Clone mapping
            Mapping objMapping = new Mapping(objItemMapping);
            // Every branch below edits this clone. It starts out non-default, and most branches
            // set IsDefault to false again; the Default branch may replace the clone with a list
            // entry instead.
            objMapping.IsDefault = false;
            // Set assignment and get mapping object

            if (getSetObjIBaseModel.GetType() == typeof(DefaultModel))
            {
                // Default branch: the button shows the model's DefaultKey and counts as unmapped,
                // and its binding is refreshed before the stored mapping is chosen.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.DefaultAssignment);
                objButtonModel.IsMapped = false;
                objButtonModel.AssignmentValue = ((DefaultModel)getSetObjIBaseModel).DefaultKey;
                UpdateAssignmentBinding(objButtonModel);

                // Looks up the same key in _defaultMappings with the same matching rules as the
                // lookup above: scroll directions and the touchpad by DKMInput, panels by "Panel_"
                // plus IDInput.ID. FindIndex returns -1 when nothing matches, which keeps the
                // clone.
                int index = -1;
                if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollUp))
                    index = _defaultMappings.MappingList.FindIndex(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollUp));
                else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollDown))
                    index = _defaultMappings.MappingList.FindIndex(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollDown));
                else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollLeft))
                    index = _defaultMappings.MappingList.FindIndex(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollLeft));
                else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollRight))
                    index = _defaultMappings.MappingList.FindIndex(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollRight));
                else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.Touchpad))
                    index = _defaultMappings.MappingList.FindIndex(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.Pad));
                else
                    index = _defaultMappings.MappingList.FindIndex(x => objButtonModel.ButtonKey == "Panel_" + x.IDInput.ID);

                // When found, objMapping becomes the _defaultMappings entry itself rather than a
                // copy, so the IsHyperShift flag set near the end is written onto that shared
                // entry. Example: index 3 stores _defaultMappings.MappingList[3]; index -1 stores
                // the non-default clone.
                if (index >= 0)
                    objMapping = _defaultMappings.MappingList[index];
            }
            else if (getSetObjIBaseModel.GetType() == typeof(SwitchProfileModel))
            {
                // Switch profile branch: the button gets the SwitchProfile assignment and is
                // marked mapped. SelectedProfile is read with ?. for the direct switch, so a
                // missing profile leaves the display text null rather than throwing.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.SwitchProfile);
                objButtonModel.IsMapped = true;
                // The text the button shows after a reload: the target profile's name for a direct
                // switch, the action's name for navigation.
                objButtonModel.AssignmentValue = ((SwitchProfileModel)getSetObjIBaseModel).SelectedProfileAction == InterDevice_ProfileNavigationAssignment.SwitchProfileandLightbar
                    ? ((SwitchProfileModel)getSetObjIBaseModel).SelectedProfile?.Name
                    : UtilityFunctions.GetLocalizedValue(((SwitchProfileModel)getSetObjIBaseModel).SelectedProfileAction);
                UpdateAssignmentBinding(objButtonModel);

                // IndependentLighting is the group every action keeps unless the switch below
                // changes it. Only the direct switch replaces it, so Toggle, Cycle, Next and
                // Previous are stored as IndependentLighting with their action in a new
                // ProfileNavigationGroup. An action outside these cases keeps IndependentLighting
                // and the clone's previous navigation group.
                objMapping.MappingGroup = MappingGroup.IndependentLighting;
                objMapping.IsDefault = false;
                switch (((SwitchProfileModel)getSetObjIBaseModel).SelectedProfileAction)
                {
                    case InterDevice_ProfileNavigationAssignment.SwitchProfileandLightbar:
                        // A direct switch stores the target profile in ProfileGroup and an empty
                        // ProfileNavigationGroup, replacing any navigation action the clone had.
                        objMapping.MappingGroup = MappingGroup.SwitchProfile;
                        objMapping.ProfileNavigationGroup = new ProfileNavigationGroup();
                        objMapping.ProfileGroup = ((SwitchProfileModel)getSetObjIBaseModel).SelectedProfile;
                        // With SwitchLightpacsProfile set, the group is upgraded to
                        // SwitchProfileAndLightpac and the selected lightpac is stored too;
                        // otherwise LightpacGroup keeps whatever the clone held.
                        if (((SwitchProfileModel)getSetObjIBaseModel).SwitchLightpacsProfile)
                        {
                            objMapping.MappingGroup = MappingGroup.SwitchProfileAndLightpac;
                            objMapping.LightpacGroup = ((SwitchProfileModel)getSetObjIBaseModel).SelectedLightPac;
                        }
                        break;
                    case InterDevice_ProfileNavigationAssignment.ToggleProfie:
                        objMapping.ProfileNavigationGroup = new ProfileNavigationGroup();
                        objMapping.ProfileNavigationGroup.ProfileNavigationAssignment = ProfileNavigationAssignment.ToggleProfie;
                        break;
                    case InterDevice_ProfileNavigationAssignment.Cycle:
                        objMapping.ProfileNavigationGroup = new ProfileNavigationGroup();
                        objMapping.ProfileNavigationGroup.ProfileNavigationAssignment = ProfileNavigationAssignment.Cycle;
                        break;
                    case InterDevice_ProfileNavigationAssignment.Next:
                        objMapping.ProfileNavigationGroup = new ProfileNavigationGroup();
                        objMapping.ProfileNavigationGroup.ProfileNavigationAssignment = ProfileNavigationAssignment.Next;
                        break;
                    case InterDevice_ProfileNavigationAssignment.Previous:
                        objMapping.ProfileNavigationGroup = new ProfileNavigationGroup();
                        objMapping.ProfileNavigationGroup.ProfileNavigationAssignment = ProfileNavigationAssignment.Previous;
                        break;
                    default:
                        break;
                }

            }
            else if (getSetObjIBaseModel.GetType() == typeof(SwitchLightingModel))
            {
                // Switch lighting branch: the button shows the selected lightpac's name, and the
                // mapping stores that same lightpac under the SwitchLightpac group.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.SwitchLighting);
                objButtonModel.IsMapped = true;
                objButtonModel.AssignmentValue = ((SwitchLightingModel)getSetObjIBaseModel).SelectedLightpac.Name;
                UpdateAssignmentBinding(objButtonModel);

                objMapping.MappingGroup = MappingGroup.SwitchLightpac;
                objMapping.IsDefault = false;
                objMapping.LightpacGroup = ((SwitchLightingModel)getSetObjIBaseModel).SelectedLightpac;
            }
            else if (getSetObjIBaseModel.GetType() == typeof(TextFunctionModel))
            {
                // Text block branch: the typed text becomes the button's display value and is then
                // copied from there into the mapping's existing TextBlockGroup rather than a new
                // one.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.TextBlock);
                objButtonModel.IsMapped = true;
                objButtonModel.AssignmentValue = ((TextFunctionModel)getSetObjIBaseModel).TextValue;
                UpdateAssignmentBinding(objButtonModel);

                objMapping.MappingGroup = MappingGroup.TextBlock;
                objMapping.TextBlockGroup.Text = objButtonModel.AssignmentValue;
                // Each save gives the text block a new Guid, so saving the same text twice yields
                // two different ids.
                objMapping.TextBlockGroup.Id = Guid.NewGuid();
                objMapping.IsDefault = false;
            }
            else if (getSetObjIBaseModel.GetType() == typeof(KeyboardFunctionModel))
            {
                // Keyboard branch: unlike most branches it sets no AssignmentValue, leaving the
                // button's previous display value. The key itself comes from the captured
                // scanCode, virtualKey, extendedKey and modifier fields.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.Keyboard);
                objButtonModel.IsMapped = true;
                UpdateAssignmentBinding(objButtonModel);

                objMapping.MappingGroup = MappingGroup.KeyboardFunction;
                objMapping.IsDefault = false;

                // All four captured fields at their empty values means no new key was captured
                // since the last save, so the key already held by the cloned mapping is reused.
                // Example: saving with scanCode 0, virtualKey 0, ExtendedKey.None and
                // Modifier.None writes the old key back unchanged. If any one field is non-empty,
                // all four captured values are used as they stand.
                if ((scanCode == 0) && (virtualKey == 0) && (extendedKey == ExtendedKey.None) && (modifier == Modifier.None))
                {
                    scanCode = objMapping.KeyGroup.KeyAssignment.Scancode;
                    virtualKey = objMapping.KeyGroup.KeyAssignment.VirtualKey;
                    extendedKey = objMapping.KeyGroup.KeyAssignment.ExtendedKey;
                    modifier = objMapping.KeyGroup.KeyAssignment.Modifier;
                }

                // A fresh KeyGroup and KeyAssignment are built from the four values instead of
                // editing the clone's key group in place.
                objMapping.KeyGroup = new KeyGroup();
                objMapping.KeyGroup.KeyAssignment = new KeyAssignment();
                objMapping.KeyGroup.KeyAssignment.Scancode = scanCode;
                objMapping.KeyGroup.KeyAssignment.ExtendedKey = extendedKey;
                objMapping.KeyGroup.KeyAssignment.Modifier = modifier;
                objMapping.KeyGroup.KeyAssignment.VirtualKey = virtualKey;
                // The finished mapping goes to the shared keyboard helper before the captured
                // fields are cleared. The following line casts oldButtonActionBaseModel to
                // KeyboardFunctionModel, so the previously stored model must be a keyboard model
                // for this branch to complete.
                _keyboardFunctionCommon.UpdateKeyboardFunctionMapping(objMapping);
                ((KeyboardFunctionModel)oldButtonActionBaseModel).RebindKeyTo = ((KeyboardFunctionModel)GetSetObjIBaseModel).RebindKeyTo;

                // Resetting the captured key to its empty values makes the next keyboard save fall
                // back to the mapping's stored key unless a new key is captured first.
                scanCode = 0;
                extendedKey = ExtendedKey.None;
                modifier = Modifier.None;
                virtualKey = 0;
            }
            else if (getSetObjIBaseModel.GetType() == typeof(MouseFunctionModel))
            {
                // Mouse branch: the selected function text becomes the display value. The same
                // text is then copied onto oldButtonActionBaseModel, which is cast to
                // MouseFunctionModel and so must be one.
                objButtonModel.AssignmentValue = ((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function;
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.MouseFunction);
                objButtonModel.IsMapped = true;
                UpdateAssignmentBinding(objButtonModel);

                // A new MouseGroup replaces the clone's, so a function text that matches none of
                // the names below leaves MouseAssignment at the new group's starting value.
                objMapping.IsDefault = false;
                objMapping.MouseGroup = new MouseGroup();
                objMapping.MappingGroup = MappingGroup.MouseFunction;

                ((MouseFunctionModel)oldButtonActionBaseModel).SelectedFunction.Function = ((MouseFunctionModel)GetSetObjIBaseModel).SelectedFunction.Function; // Overwrite with the new value

                // The function text is matched case-insensitively by upper-casing both sides
                // against each localized mouse action name, and the first match wins. Example: if
                // the localized name were "Left Click", both "left click" and "LEFT CLICK" would
                // map to LeftClick.
                if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.LeftClick).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.LeftClick;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.RightClick).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.RightClick;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.HorizontalScrollLeft).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.HorizontalScrollLeft;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.HorizontalScrollRight).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.HorizontalScrollRight;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.ScrollDown).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.ScrollDown;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.ScrollUp).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.ScrollUp;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.BackClick).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.BackClick;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.ForwardClick).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.ForwardClick;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.ScrollTiltLeft).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.ScrollTiltLeft;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.ScrollTiltRight).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.ScrollTiltRight;
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.HorizontalScrollRightAlt).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.HorizontalScrollRight;// There are to different values that map to the same thing
                else if (((MouseFunctionModel)getSetObjIBaseModel).SelectedFunction.Function.ToUpper() == UtilityFunctions.GetLocalizedValue(MouseAssignmentType.HorizontalScrollLeftAlt).ToUpper())
                    objMapping.MouseGroup.MouseAssignment = MouseAssignment.HorizontalScrollLeft;// There are to different values that map to the same thing
            }
            else if (getSetObjIBaseModel.GetType() == typeof(SensitivityModel))
            {
                // Sensitivity branch: the selected type text is shown on the button and decides
                // the SensitivityAssignment of a new SensitivityGroup.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.Sensitivity);
                objButtonModel.IsMapped = true;
                objButtonModel.AssignmentValue = ((SensitivityModel)getSetObjIBaseModel).SelectedType.Type;
                UpdateAssignmentBinding(objButtonModel);

                objMapping.IsDefault = false;
                objMapping.MappingGroup = MappingGroup.Sensitivity;
                objMapping.SensitivityGroup = new SensitivityGroup();

                // The selected text is trimmed and upper-cased while the localized name is only
                // upper-cased, so case and surrounding spaces on the selection side are ignored.
                // Text matching no name leaves the new group's starting assignment.
                if (((SensitivityModel)getSetObjIBaseModel).SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.Increment).ToUpper())
                {
                    objMapping.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.Decrement; //INCREMENT_UP and DECREMENT_DOWN are swapped in the Backend
                }
                else if (((SensitivityModel)getSetObjIBaseModel).SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.Decrement).ToUpper())
                    objMapping.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.Increment;
                else if (((SensitivityModel)getSetObjIBaseModel).SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.ResetToDefault).ToUpper())
                    objMapping.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.ResetToDefault;
                else if (((SensitivityModel)getSetObjIBaseModel).SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.CycleUp).ToUpper())
                    objMapping.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.CycleUp;
                else if (((SensitivityModel)getSetObjIBaseModel).SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.CycleDown).ToUpper())
                    objMapping.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.CycleDown;
                else if (((SensitivityModel)getSetObjIBaseModel).SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.Clutch).ToUpper())
                    objMapping.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.Clutch;

            }
            else if (getSetObjIBaseModel.GetType() == typeof(InterdeviceModel))
            {
                // Interdevice branch: the mapping targets another device, identified by the
                // selected device's product and edition ids. This branch never refreshes the
                // button binding itself; the refresh at the end of the method covers it.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.Interdevice);
                objButtonModel.IsMapped = true;
                objMapping.IsDefault = false;
                objMapping.MappingGroup = MappingGroup.Interdevice;
                objMapping.InterDeviceGroup.PID = ((InterdeviceModel)getSetObjIBaseModel).SelectedDevice.Device.Product_ID;
                objMapping.InterDeviceGroup.EID = ((InterdeviceModel)getSetObjIBaseModel).SelectedDevice.Device.Edition_ID;

                ((InterdeviceModel)getSetObjIBaseModel).IsSelectedDeviceMapped = true;

                // The selected option text is compared with string resources in a fixed order:
                // sensitivity, then switch keymap, then switch profile. An option equal to none of
                // them leaves only the device ids and the Interdevice group set.
                if (((InterdeviceModel)getSetObjIBaseModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SENSITIVITY").ToString())
                {
                    // The display value is the sensitivity type text. The assignment is matched
                    // with the same trimmed, case-insensitive rules and the same Increment and
                    // Decrement pairing as the plain sensitivity branch.
                    objButtonModel.AssignmentValue = ((InterdeviceModel)getSetObjIBaseModel).ObjSensitivityModel.SelectedType.Type;
                    objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.Sensitivity;
                    objMapping.InterDeviceGroup.SensitivityGroup = new SensitivityGroup();

                    if (((InterdeviceModel)getSetObjIBaseModel).ObjSensitivityModel.SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.Increment).ToUpper())
                    {
                        // Only the Increment choice also copies the XY sensitivity flag and the X
                        // and Y values, read from the InterDevice control held in
                        // ButtonAssignmentContent. That control must be the current content for
                        // the cast to succeed.
                        objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.Decrement;
                        objMapping.InterDeviceGroup.SensitivityGroup.Independent = ((ButtonAssignment.InterDevice)ButtonAssignmentContent.Content).GetMouseDPIModel.IsXYSensitivity;
                        objMapping.InterDeviceGroup.SensitivityGroup.X = Convert.ToUInt32(((ButtonAssignment.InterDevice)ButtonAssignmentContent.Content).GetMouseDPIModel.X);
                        objMapping.InterDeviceGroup.SensitivityGroup.Y = Convert.ToUInt32(((ButtonAssignment.InterDevice)ButtonAssignmentContent.Content).GetMouseDPIModel.Y);
                    }
                    else if (((InterdeviceModel)getSetObjIBaseModel).ObjSensitivityModel.SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.Decrement).ToUpper())
                        objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.Increment;
                    else if (((InterdeviceModel)getSetObjIBaseModel).ObjSensitivityModel.SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.ResetToDefault).ToUpper())
                        objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.ResetToDefault;
                    else if (((InterdeviceModel)getSetObjIBaseModel).ObjSensitivityModel.SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.CycleUp).ToUpper())
                        objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.CycleUp;
                    else if (((InterdeviceModel)getSetObjIBaseModel).ObjSensitivityModel.SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.CycleDown).ToUpper())
                        objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.CycleDown;
                    else if (((InterdeviceModel)getSetObjIBaseModel).ObjSensitivityModel.SelectedType.Type.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.Clutch).ToUpper())
                        objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment = SensitivityAssignment.Clutch;
                }
                else if (((InterdeviceModel)getSetObjIBaseModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHKEYMAP").ToString())
                {
                    // Switch keymap option: the mapping becomes a Keymap interdevice action with a
                    // fresh KeymapGroup, whose contents depend on the selected action below.
                    objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.Keymap;
                    objMapping.InterDeviceGroup.KeymapGroup = new KeymapGroup();

                    // The target device's active profile is fetched by its handle. Its ProfileId
                    // becomes the group Guid only when a profile is returned; otherwise the Guid
                    // keeps the clone's value.
                    Contract.Common.Profile objActiveProfile = objProfileControllerClient.GetActiveProfileByDeviceHandle(((InterdeviceModel)getSetObjIBaseModel).SelectedDevice.Device.Handle);
                    if (objActiveProfile != null)
                        objMapping.InterDeviceGroup.Guid = objActiveProfile.ProfileId;
                    switch (((InterdeviceModel)getSetObjIBaseModel).SelectedProfileAction)
                    {
                        case InterDevice_ProfileNavigationAssignment.SwitchKeymap:

                            // A direct keymap switch stores the chosen keymap profile's Id and
                            // Name. With SwitchLightpacsKeymap set it becomes
                            // SwitchLightAndProfile and also stores the lightpac Guid.
                            objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType = KeymapAssignmentType.SwitchProfile;
                            objMapping.InterDeviceGroup.KeymapGroup.Id = ((InterdeviceModel)getSetObjIBaseModel).SelectedKeyMappingProfile.Id;
                            objMapping.InterDeviceGroup.KeymapGroup.Name = ((InterdeviceModel)getSetObjIBaseModel).SelectedKeyMappingProfile.Name;

                            if (((InterdeviceModel)getSetObjIBaseModel).SwitchLightpacsKeymap)
                            {
                                objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType = KeymapAssignmentType.SwitchLightAndProfile;
                                objMapping.InterDeviceGroup.KeymapGroup.LightpackGuid = ((InterdeviceModel)getSetObjIBaseModel).SelectedLightPac.Guid;
                            }

                            // Only the direct switch sets display text, built from a fixed English
                            // prefix and the keymap name. The Previous, Next, Cycle and
                            // ReverseCycle actions leave AssignmentValue as it was.
                            objButtonModel.AssignmentValue = "Switch Keymap " + ((InterdeviceModel)getSetObjIBaseModel).SelectedKeyMappingProfile.Name;

                            break;
                        case InterDevice_ProfileNavigationAssignment.PreviousKeymap:

                            // Each navigation action sets the type and a new KeymapGroup again,
                            // replacing the group created above, and stores only its
                            // KeymapAssignmentType. The active-profile Guid set above is kept.
                            objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.Keymap;
                            objMapping.InterDeviceGroup.KeymapGroup = new KeymapGroup();
                            objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType = KeymapAssignmentType.Previous;

                            break;
                        case InterDevice_ProfileNavigationAssignment.NextKeymap:

                            objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.Keymap;
                            objMapping.InterDeviceGroup.KeymapGroup = new KeymapGroup();
                            objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType = KeymapAssignmentType.Next;

                            break;
                        case InterDevice_ProfileNavigationAssignment.CycleKeymap:

                            objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.Keymap;
                            objMapping.InterDeviceGroup.KeymapGroup = new KeymapGroup();
                            objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType = KeymapAssignmentType.Cycle;

                            break;
                        case InterDevice_ProfileNavigationAssignment.ReverseCycle:

                            objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.Keymap;
                            objMapping.InterDeviceGroup.KeymapGroup = new KeymapGroup();
                            objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType = KeymapAssignmentType.ReverseCycle;

                            break;
                        default:
                            break;
                    }
                }
                else if (((InterdeviceModel)getSetObjIBaseModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHPROFILE").ToString())
                {
                    // Switch profile option: the type, profile Guid and ProfileGroup are set
                    // before the switch. Navigation actions change only the type to
                    // ProfileNavigation, so they still carry the selected profile's Guid and
                    // ProfileGroup.
                    objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.Profile;
                    objMapping.InterDeviceGroup.Guid = ((InterdeviceModel)getSetObjIBaseModel).SelectedProfile.ProfileId;
                    objMapping.InterDeviceGroup.ProfileGroup = ((InterdeviceModel)getSetObjIBaseModel).SelectedProfile;

                    switch (((InterdeviceModel)getSetObjIBaseModel).SelectedProfileAction)
                    {
                        case InterDevice_ProfileNavigationAssignment.SwitchProfileandLightbar:

                            objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.Profile;
                            objMapping.InterDeviceGroup.Guid = ((InterdeviceModel)getSetObjIBaseModel).SelectedProfile.ProfileId;
                            objMapping.InterDeviceGroup.ProfileGroup = ((InterdeviceModel)getSetObjIBaseModel).SelectedProfile;
                            if (((InterdeviceModel)getSetObjIBaseModel).SwitchLightpacsProfile)
                            {
                                // With SwitchLightpacsProfile the type becomes
                                // ProfileWithLightpack and the lightpac Guid is stored. The
                                // display text below is set for the direct switch only.
                                objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.ProfileWithLightpack;
                                objMapping.InterDeviceGroup.LightpackGuid = ((InterdeviceModel)getSetObjIBaseModel).SelectedLightPac.Guid;
                            }

                            objButtonModel.AssignmentValue = "Switch Profile " + ((InterdeviceModel)getSetObjIBaseModel).SelectedProfile.Name;

                            break;
                        case InterDevice_ProfileNavigationAssignment.ToggleProfie:

                            // Toggle, Cycle, Next and Previous each store ProfileNavigation with a
                            // new navigation group holding the matching action. An action outside
                            // these cases keeps the Profile type set before the switch.
                            objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.ProfileNavigation;
                            objMapping.InterDeviceGroup.ProfileNavigationGroup = new ProfileNavigationGroup();
                            objMapping.InterDeviceGroup.ProfileNavigationGroup.ProfileNavigationAssignment = ProfileNavigationAssignment.ToggleProfie;

                            break;
                        case InterDevice_ProfileNavigationAssignment.Cycle:

                            objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.ProfileNavigation;
                            objMapping.InterDeviceGroup.ProfileNavigationGroup = new ProfileNavigationGroup();
                            objMapping.InterDeviceGroup.ProfileNavigationGroup.ProfileNavigationAssignment = ProfileNavigationAssignment.Cycle;

                            break;
                        case InterDevice_ProfileNavigationAssignment.Next:

                            objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.ProfileNavigation;
                            objMapping.InterDeviceGroup.ProfileNavigationGroup = new ProfileNavigationGroup();
                            objMapping.InterDeviceGroup.ProfileNavigationGroup.ProfileNavigationAssignment = ProfileNavigationAssignment.Next;

                            break;
                        case InterDevice_ProfileNavigationAssignment.Previous:

                            objMapping.InterDeviceGroup.InterDeviceType = InterDeviceType.ProfileNavigation;
                            objMapping.InterDeviceGroup.ProfileNavigationGroup = new ProfileNavigationGroup();
                            objMapping.InterDeviceGroup.ProfileNavigationGroup.ProfileNavigationAssignment = ProfileNavigationAssignment.Previous;

                            break;
                        default:
                            break;
                    }
                }

            }
            else if (getSetObjIBaseModel.GetType() == typeof(MacrosConfigrationModel))
            {
                // Macro branch: only the mapping changes. The button's Assignment, IsMapped and
                // AssignmentValue are not set here, and the binding is refreshed only at the end
                // of the method.
                MacrosConfigrationModel mcModel = getSetObjIBaseModel as MacrosConfigrationModel;
                objMapping.IsDefault = false;
                objMapping.MappingGroup = MappingGroup.Macro;
                objMapping.MacroGroup = new MacroGroup();

                // The mapping refers to the selected macro by its Guid and keeps the model's
                // repeat count unchanged.
                objMapping.MacroGroup.Id = mcModel.SelectedMacro.Guid;
                objMapping.MacroGroup.RepeatCount = mcModel.RepeatCount;

                // Playback option text is compared exactly, case included, with each localized
                // option name. No match leaves the new MacroGroup's starting playback option.
                if (mcModel.SelectedPlybackOption.Option == UtilityFunctions.GetLocalizedValue(PlayBackOptionsEnum.ROUND_ROBIN))
                    objMapping.MacroGroup.MacroPlaybackOption = MacroPlaybackOption.RoundRobbin;
                else if (mcModel.SelectedPlybackOption.Option == UtilityFunctions.GetLocalizedValue(PlayBackOptionsEnum.HOLD_TO_REPEAT))
                    objMapping.MacroGroup.MacroPlaybackOption = MacroPlaybackOption.HoldToRepeat;
                else if (mcModel.SelectedPlybackOption.Option == UtilityFunctions.GetLocalizedValue(PlayBackOptionsEnum.TOGGLE))
                    objMapping.MacroGroup.MacroPlaybackOption = MacroPlaybackOption.Toggle;
                else if (mcModel.SelectedPlybackOption.Option == UtilityFunctions.GetLocalizedValue(PlayBackOptionsEnum.TOGGLE_HOLD))
                    objMapping.MacroGroup.MacroPlaybackOption = MacroPlaybackOption.ToogleHold;
                else if (mcModel.SelectedPlybackOption.Option == UtilityFunctions.GetLocalizedValue(PlayBackOptionsEnum.TOGGLE_REPEAT))
                    objMapping.MacroGroup.MacroPlaybackOption = MacroPlaybackOption.ToogleRepeat;
            }
            else if (getSetObjIBaseModel.GetType() == typeof(LaunchProgramsModel))
            {
                // Launch branch: the display value becomes the program path or the site address,
                // whichever mode is selected. It is left unchanged when that text is empty.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.LaunchProgram);
                objButtonModel.IsMapped = true;
                if (((LaunchProgramsModel)getSetObjIBaseModel).SelectedProgram)
                {
                    if (((LaunchProgramsModel)getSetObjIBaseModel).ProgramPath != "")
                        objButtonModel.AssignmentValue = ((LaunchProgramsModel)getSetObjIBaseModel).ProgramPath;
                }
                else if (((LaunchProgramsModel)getSetObjIBaseModel).SelectedWebsite)
                {
                    if (((LaunchProgramsModel)getSetObjIBaseModel).SiteAddress != "")
                    {
                        objButtonModel.AssignmentValue = ((LaunchProgramsModel)getSetObjIBaseModel).SiteAddress; ;
                    }
                }
                UpdateAssignmentBinding(objButtonModel);

                // An empty or null FileName is filled from the cloned mapping's previous
                // LaunchGroup.Path. This must run before the LaunchGroup is replaced a few
                // statements later, or the old path would be lost.
                if (((LaunchProgramsModel)getSetObjIBaseModel).FileName == null || ((LaunchProgramsModel)getSetObjIBaseModel).FileName == "")
                {
                    ((LaunchProgramsModel)getSetObjIBaseModel).FileName = objMapping.LaunchGroup.Path;
                }

                objMapping.IsDefault = false;
                objMapping.MappingGroup = MappingGroup.LaunchProgram;
                objMapping.LaunchGroup = new LaunchGroup();
                // Each save creates a new LaunchGroup with a new Guid, so none of the clone's
                // launch data survives except through FileName above.
                objMapping.LaunchGroup.Id = Guid.NewGuid();

                if (((LaunchProgramsModel)getSetObjIBaseModel).SelectedProgram)
                {
                    // Program mode stores FileName as the path, not ProgramPath, but only when
                    // ProgramPath is non-empty, and it clears the Url. Website mode stores
                    // SiteAddress when non-empty and clears the Path. With neither mode selected,
                    // both fields keep the new group's starting values.
                    if (((LaunchProgramsModel)getSetObjIBaseModel).ProgramPath != "")
                        objMapping.LaunchGroup.Path = ((LaunchProgramsModel)getSetObjIBaseModel).FileName;
                    objMapping.LaunchGroup.Url = string.Empty;
                }
                else if (((LaunchProgramsModel)getSetObjIBaseModel).SelectedWebsite)
                {
                    if (((LaunchProgramsModel)getSetObjIBaseModel).SiteAddress != "")
                        objMapping.LaunchGroup.Url = ((LaunchProgramsModel)getSetObjIBaseModel).SiteAddress;
                    objMapping.LaunchGroup.Path = string.Empty;
                }
                // The save button is disabled a second time at the end of this branch; every
                // branch has already gone through the call at the start of the method.
                DisableCancelSaveButton();
            }
            else if (getSetObjIBaseModel.GetType() == typeof(MultimediaModel))
            {
                // Multimedia branch: the selected function text is shown on the button and mapped
                // into a new MultimediaGroup.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.Multimedia);
                objButtonModel.IsMapped = true;
                objButtonModel.AssignmentValue = ((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function;
                UpdateAssignmentBinding(objButtonModel);

                objMapping.IsDefault = false;
                objMapping.MappingGroup = MappingGroup.MultimediaFunction;
                objMapping.MultimediaGroup = new MultimediaGroup();

                // Matching trims the selected text and ignores case under invariant culture rules.
                // The first match wins, and an unmatched text leaves the new group's starting
                // assignment.
                if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.MEDIA_PLAY_PAUSE), StringComparison.InvariantCultureIgnoreCase))
                    objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.MediaPlayPause;
                else if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.MEDIA_NEXT), StringComparison.InvariantCultureIgnoreCase))
                    objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.MediaNext;
                else if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.VOLUME_UP), StringComparison.InvariantCultureIgnoreCase))
                    objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.VolumeUp;
                else if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.VOLUME_DOWN), StringComparison.InvariantCultureIgnoreCase))
                    objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.VolumeDown;
                else if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.MEDIA_STOP), StringComparison.InvariantCultureIgnoreCase))
                    objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.MediaStop;
                else if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.MEDIA_PREVIOUS), StringComparison.InvariantCultureIgnoreCase))
                    objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.MediaPrevious;
                else if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.MUTE), StringComparison.InvariantCultureIgnoreCase))
                    objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.Mute;
                else if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.LAUNCH_MEDIA_CENTER), StringComparison.InvariantCultureIgnoreCase))
                {
                    // For launch media center, the group created above is not null here, so the
                    // inner check decides. If the new group already reads LaunchMediaCenter it is
                    // set to IllegalUSB; otherwise it is set to LaunchMediaCenter.
                    if (objMapping.MultimediaGroup != null)
                    {
                        if (objMapping.MultimediaGroup.MultimediaAssignment == MultimediaAssignment.LaunchMediaCenter)
                            objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.IllegalUSB;
                        else
                            objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.LaunchMediaCenter;
                    }
                }
                else if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.VOLUME_UP_ALT), StringComparison.InvariantCultureIgnoreCase))
                    objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.VolumeUp_Alt;
                else if (((MultimediaModel)getSetObjIBaseModel).SelectedFunction.Function.Trim().Equals(UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.VOLUME_DOWN_ALT), StringComparison.InvariantCultureIgnoreCase))
                    objMapping.MultimediaGroup.MultimediaAssignment = MultimediaAssignment.VolumeDown_Alt;

            }
            else if (getSetObjIBaseModel.GetType() == typeof(Windows8CharmsModel))
            {
                // Windows 8 charms branch: the selected charm name is shown on the button and
                // mapped into a new Windows8CharmsGroup.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.Windows8Charms);
                objButtonModel.IsMapped = true;
                objButtonModel.AssignmentValue = ((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name;
                UpdateAssignmentBinding(objButtonModel);

                objMapping.IsDefault = false;
                objMapping.MappingGroup = MappingGroup.Windows8Charm;
                objMapping.Windows8CharmsGroup = new Windows8CharmsGroup();

                // These are separate if statements rather than an else-if chain, so every name is
                // tested. The comparison trims only the selected name and is case-sensitive, and
                // if two localized names were equal, the later assignment would win.
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.LaunchMetroSearch))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.LaunchMetroSearch;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.LaunchMetroShare))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.LaunchMetroShare;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.LaunchMertoSettings))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.LaunchMetroSettings;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.LaunchMetroStart))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.LaunchMetroStart;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.LaunchMetroDevices))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.LaunchMetroDevices;

                // Swipe Gestures
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.SwipeLeftSwipeRight))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.SwipeLeftSwipeRight;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.SwipeRightSwipeLeft))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.SwipeRightSwipeLeft;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.SwipeDownSwipeUp))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.SwipeDownSwipeUp;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.SwipeUpSwipeDown))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.SwipeUpSwipeDown;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.SwipeUpSwipeRightSwipeDownSwipeLeft))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.SwipeUpSwipeRightSwipeDownSwipeLeft;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.SwipeLeftSwipeDownSwipeRightSwipeUp))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.SwipeLeftSwipeDownSwipeRightSwipeUp;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.SwipeLeftSwipeUpSwipeRightSwipeDown))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.SwipeLeftSwipeUpSwipeRightSwipeDown;
                if (((Windows8CharmsModel)getSetObjIBaseModel).SelectedCharm.Name.Trim() == UtilityFunctions.GetLocalizedValue(Windows8CharmsAssignmentType.SwipeRightSwipeUpSwipeLeftSwipeDown))
                    objMapping.Windows8CharmsGroup.Windows8CharmsAssignment = Windows8CharmsAssignment.SwipeRightSwipeUpSwipeLeftSwipeDown;
            }
            else if (getSetObjIBaseModel.GetType() == typeof(WindowsShortcutsModel))
            {
                // Windows shortcuts branch: the selected shortcut text is shown on the button and
                // mapped into a new WindowsShortcutGroup.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.WindowsShortcuts);
                objButtonModel.IsMapped = true;
                objButtonModel.AssignmentValue = ((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut;
                UpdateAssignmentBinding(objButtonModel);

                objMapping.IsDefault = false;
                objMapping.MappingGroup = MappingGroup.WindowsShortcutFunction;
                objMapping.WindowsShortcutGroup = new WindowsShortcutGroup();

                // The selected text is trimmed and upper-cased, then compared with each
                // upper-cased localized name in an else-if chain. The first match wins, and no
                // match leaves the new group's starting assignment.
                if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.Ctrl_C).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.Copy;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.Ctrl_V).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.Paste;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.Ctrl_S).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.Save;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.Ctrl_X).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.Cut;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.Ctrl_Z).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.Undo;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.ESC).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.Cancel;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.ForwardKeyCycle).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.ForwardKeyCycle;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.BackwardKeyCycle).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.BackwardKeyCycle;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.Alt_F4).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.CloseWindow;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.RetainOnlyMinimzeButton).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.RetainMinimzeButton;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.RetainOnlyMaximizeButton).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.RetainMaximizeButton;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.RetainOnlyRestoreButton).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.RetainRestoreButton;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.RetainOnlyCloseButton).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.RetainCloseButton;

                else if (((WindowsShortcutsModel)getSetObjIBaseModel).SelectedShortcut.Shourtcut.Trim().ToUpper() == UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.RetainOnlyHelpButton).ToUpper())
                    objMapping.WindowsShortcutGroup.WindowsShortcutAssignment = WindowsShortcutAssignment.RetainHelpButton;
            }
            else if (getSetObjIBaseModel.GetType() == typeof(DisableModel))
            {
                // Disable branch: the only branch that sets IsDisabled. The button shows the
                // localized disable text, and the mapping changes only its group.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.Disable);
                objButtonModel.IsMapped = true;
                objButtonModel.IsDisabled = true;
                objButtonModel.AssignmentValue = UtilityFunctions.GetLocalizedValue(DisableAssignmentType.Disable);
                UpdateAssignmentBinding(objButtonModel);

                objMapping.IsDefault = false;
                objMapping.MappingGroup = MappingGroup.Disable;
            }
            else if (getSetObjIBaseModel.GetType() == typeof(HypershiftModel))
            {
                // HyperShift branch: the mapping group becomes HyperShift, which outside dual mode
                // triggers the extra HyperShift-layer handling after the save.
                objButtonModel.Assignment = UtilityFunctions.GetStringValue(AssignmentType.Hypershift);
                objButtonModel.IsMapped = true;
                objButtonModel.AssignmentValue = UtilityFunctions.GetStringValue(HyperShiftAssignmentType.Hypershift);
                UpdateAssignmentBinding(objButtonModel);

                objMapping.IsDefault = false;
                objMapping.MappingGroup = MappingGroup.HyperShift;
            }

            // Close popup
            if (popButtonAssignmentDirtyChanges != null)
                popButtonAssignmentDirtyChanges.IsOpen = false;

            // Save Memory
            if (getSetObjIBaseModel.GetType() != typeof(KeyboardFunctionModel) && getSetObjIBaseModel.GetType() != typeof(MouseFunctionModel))
                oldButtonActionBaseModel = getSetObjIBaseModel.Copy<IBaseModel>();    // Only Keyboard and Mouse shouldn't copy this way cos it overwriting the FocusedObj

            // The stored mapping belongs to the HyperShift layer exactly when the profile is in
            // dual mode. Example: editing a panel in a non-dual profile saves it with IsHyperShift
            // false, even if the clone came from a HyperShift mapping.
            if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode)
                objMapping.IsHyperShift = true;
            else
                objMapping.IsHyperShift = false;

            // The single mapping is sent to the client. objKeyMappingList is then reloaded for the
            // current device handle, so the HyperShift steps below search the stored state rather
            // than the earlier cache.
            mappings.MappingList.Add(objMapping);
            objMappingClient.Set(mappings);
            objKeyMappingList = objMappingClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);

            // Outside dual mode, when the button's ButtonAssignmentModel is a HypershiftModel, the
            // key's HyperShift-layer mapping is reset. Scroll directions and the touchpad are set
            // to Disable, while panels get KeyboardFunction. A HyperShift entry for the key must
            // exist in the reloaded list for this to work.
            if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode == false && objButtonModel.ButtonAssignmentModel != null)
            {
                if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(HypershiftModel))
                {
                    IEnumerable<Mapping> objMappinglocal = new List<Mapping>();
                    if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollUp))
                    {
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollUp) && p.IsHyperShift == true);
                        objMappinglocal.FirstOrDefault().MappingGroup = MappingGroup.Disable;
                    }
                    else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollDown))
                    {
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollDown) && p.IsHyperShift == true);
                        objMappinglocal.FirstOrDefault().MappingGroup = MappingGroup.Disable;
                    }
                    else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollLeft))
                    {
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollLeft) && p.IsHyperShift == true);
                        objMappinglocal.FirstOrDefault().MappingGroup = MappingGroup.Disable;
                    }
                    else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollRight))
                    {
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollRight) && p.IsHyperShift == true);
                        objMappinglocal.FirstOrDefault().MappingGroup = MappingGroup.Disable;
                    }
                    else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.Touchpad))
                    {
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.Pad) && p.IsHyperShift == true);
                        objMappinglocal.FirstOrDefault().MappingGroup = MappingGroup.Disable;
                    }
                    else
                    {
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => objButtonModel.ButtonKey == "Panel_" + p.IDInput.ID && p.IsHyperShift == true);
                        objMappinglocal.FirstOrDefault().MappingGroup = MappingGroup.KeyboardFunction;
                    }
                                        
                    // The default mapping for the same key is found with IsSameKey, and its
                    // KeyGroup is copied, or null when no default matches. The entry is then
                    // marked default and HyperShift before the whole list is stored and reloaded.
                    Mapping defaultMapping = _defaultMappings.MappingList.FirstOrDefault(p => p.IsSameKey(objMappinglocal.FirstOrDefault()));


                    objMappinglocal.FirstOrDefault().KeyGroup = defaultMapping?.KeyGroup;
                    objMappinglocal.FirstOrDefault().IsDefault = true;
                    objMappinglocal.FirstOrDefault().IsHyperShift = true;
                    objMappingClient.Set(objKeyMappingList);
                    objKeyMappingList = objMappingClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
                }
            }

            // Outside dual mode, a mapping saved with the HyperShift group also needs a
            // HyperShift-layer entry. The reloaded list is searched for that key's HyperShift
            // mapping using the same matching rules as the lookups above.
            if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode == false)
            {
                if (objMapping.MappingGroup == MappingGroup.HyperShift)
                {
                    IEnumerable<Mapping> objMappinglocal = new List<Mapping>();
                    if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollUp))
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollUp) && p.IsHyperShift == true);
                    else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollDown))
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollDown) && p.IsHyperShift == true);
                    else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollLeft))
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollLeft) && p.IsHyperShift == true);
                    else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.ScrollRight))
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.ScrollRight) && p.IsHyperShift == true);
                    else if (objButtonModel.ButtonKey == UtilityFunctions.GetStringValue(ButtonKeyType.Touchpad))
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => p.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.Pad) && p.IsHyperShift == true);
                    else
                        objMappinglocal = objKeyMappingList.MappingList.Where(p => objButtonModel.ButtonKey == "Panel_" + p.IDInput.ID && p.IsHyperShift == true);

                    // With no HyperShift entry, the saved mapping is flagged IsHyperShift and the
                    // one-mapping container is sent a second time. Otherwise the existing entry
                    // becomes a non-default HyperShift mapping and the whole list is stored. Both
                    // paths reload the list afterwards.
                    if (objMappinglocal.Count() == 0)
                    {
                        objMapping.IsHyperShift = true;
                        objMappingClient.Set(mappings);
                        objKeyMappingList = objMappingClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
                    }
                    else
                    {
                        objMappinglocal.FirstOrDefault().IsDefault = false;
                        objMappinglocal.FirstOrDefault().MappingGroup = MappingGroup.HyperShift;
                        objMappingClient.Set(objKeyMappingList);
                        objKeyMappingList = objMappingClient.GetByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
                    }
                }                
            }

            // Key status is reloaded with the dual-mode flag only after all saves and reloads have
            // finished.
            if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode)
                LoadKeysStatus(true);
            else
                LoadKeysStatus(false);

            // A final binding refresh picks up display values set late, including those of the
            // Interdevice and Macro branches, which have no refresh of their own.
            UpdateAssignmentBinding(objButtonModel);
        }
        #endregion
    }
}
