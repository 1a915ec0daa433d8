/*
 * Fills the button models of the currently selected profile with the stored key mappings of one
 * layer, normal or Hypershift, then carries the focus and function selection of the last selected
 * button over to its reloaded counterpart. For each mapping of the layer it walks the profile's
 * button groups and finds the button the mapping's input names. It sets that button's default text
 * from _defaultMappings and then, by the mapping's group, writes the display text, the Assignment
 * kind, the selected FunctionList entry and a fresh assignment model. RefreshButtonGroup runs
 * before the mapping pass, and the focus pass runs after it, so the focus pass's selection copy
 * has the last word. Shared state read here includes objKeyMappingList, _defaultMappings,
 * objLightPacks, objMacroClient, _keyHelper, _keyLib, _keyboardFunctionCommon and the
 * ApplicationSetting singleton.
 */
using Contract.KeymappingsLib;
using Contract.LightingEffectsLib;
using Contract.MappingsLib;
using Contract.MacroLib;
using Ixtelin.Synapse3.ButtonAssignmentFactory;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Contract.Common;
using System.Runtime.InteropServices;
using System.Globalization;
using Synapse3.Macros.Common.Utilities;
namespace Ixtelin.Synapse3.NanoleafUI
{
    /// <summary>
    /// Interaction logic for CustomizeScreen.xaml
    /// </summary>
    public partial class CustomizeScreen : UserControl, IMacro
    {
        /// <summary>
        /// Loads the keys status.
        /// </summary>
        /// <param name="isHyperShift">if set to <c>true</c> [is hyper shift].</param>
        public void LoadKeysStatus(bool isHyperShift)
        {
            // RefreshButtonGroup gets the same layer flag and runs before any mapping is read, so
            // every value the loops below write is laid over its result rather than under it.
            RefreshButtonGroup(isHyperShift);
            // Only mappings of the requested layer are kept: with isHyperShift true the Hypershift
            // layer is loaded, with false the normal one. ToList takes a snapshot, so the loop
            // walks a fixed list while the button models change. An empty result goes straight to
            // the focus pass at the end.
            List<Contract.MappingsLib.Mapping> objMappings = objKeyMappingList.MappingList.Where(o => o.IsHyperShift == isHyperShift).ToList();
            // Each mapping is matched against the groups one by one. A non-default mapping leaves
            // the group loop through the break at the end of its handling once a matching button
            // has been filled, so later groups are not searched. Default mappings have no break
            // and go on through every group.
            foreach (var objMapping in objMappings)
            {
                // Groups come from the selected profile on objNanoLeafVM. The button key is
                // searched per group, so the same key in two groups counts as two separate
                // buttons.
                foreach (ButtonGroup group in objNanoLeafVM.NanoleafModel.SelectedProfile.GetSetButtonGroup)
                {
                    // objButton starts empty and is filled only by one of the branches below. An
                    // input equal to either MW_Unassigned key takes no branch, so the list stays
                    // empty and the count check below skips the mapping.
                    List<ButtonModel> objButton = new List<ButtonModel>();
                    // The top-right button and the four scroll-wheel directions use different key
                    // names in the mapping and in the button models, so they are translated one by
                    // one. Every other input is a panel, matched by its id, as the top view names its
                    // buttons ("Panel_<id>") and as the save path finds the mapping of a button.
                    if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.TOPRIGHT))
                        objButton = group.ButtonList.Where(
                            o => o.ButtonKey == KeyValue.TopRightButton.ToString()).ToList();
                    else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.SCROLLWHEEL_UP))
                        objButton = group.ButtonList.Where(
                            o => o.ButtonKey == KeyValue.ScrollWheelUp.ToString()).ToList();
                    else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.SCROLLWHEEL_DOWN))
                        objButton = group.ButtonList.Where(
                            o => o.ButtonKey == KeyValue.ScrollWheelDown.ToString()).ToList();
                    else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.SCROLLWHEEL_LEFT))
                        objButton = group.ButtonList.Where(
                            o => o.ButtonKey == KeyValue.ScrollWheelLeft.ToString()).ToList();
                    else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.SCROLLWHEEL_RIGHT))
                        objButton = group.ButtonList.Where(
                            o => o.ButtonKey == KeyValue.ScrollWheelRight.ToString()).ToList();
                    else if (objMapping.DKMInput.ToString() != UtilityFunctions.GetStringValue(HardwareKeyType.MW_Unassigned_1) &&
                            objMapping.DKMInput.ToString() != UtilityFunctions.GetStringValue(HardwareKeyType.MW_Unassigned_2))
                        objButton = group.ButtonList.Where(o => o.ButtonKey == "Panel_" + objMapping.IDInput.ID).ToList();

                    // Everything below acts only on the first matching button, through
                    // FirstOrDefault; a second button with the same key in the same group is left
                    // as it was. Because of this check, FirstOrDefault is not null in the block.
                    if (objButton.Count() > 0)
                    {
                        // index is the position of this input in _defaultMappings. For the
                        // top-right button and the four scroll directions the lookup compares
                        // against the named key constant, and for every other input it compares
                        // DKMInput directly. FindIndex returns -1 when no default entry exists,
                        // which leads to the Disable fallback text.
                        int index = -1;
                        if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.TOPRIGHT))
                            index = _defaultMappings.MappingList.FindIndex(
                                o => o.DKMInput == HardwareKeyType.TOPRIGHT);
                        else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.SCROLLWHEEL_UP))
                            index = _defaultMappings.MappingList.FindIndex(
                                o => o.DKMInput == HardwareKeyType.SCROLLWHEEL_UP);
                        else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.SCROLLWHEEL_DOWN))
                            index = _defaultMappings.MappingList.FindIndex(
                                o => o.DKMInput == HardwareKeyType.SCROLLWHEEL_DOWN);
                        else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.SCROLLWHEEL_LEFT))
                            index = _defaultMappings.MappingList.FindIndex(
                                o => o.DKMInput == HardwareKeyType.SCROLLWHEEL_LEFT);
                        else if (objMapping.DKMInput.ToString() == UtilityFunctions.GetStringValue(HardwareKeyType.SCROLLWHEEL_RIGHT))
                            index = _defaultMappings.MappingList.FindIndex(
                                o => o.DKMInput == HardwareKeyType.SCROLLWHEEL_RIGHT);
                        else
                            index = _defaultMappings.MappingList.FindIndex(
                                o => o.DKMInput == objMapping.DKMInput);

                        // This stays null when there is no default mapping, and that null is what
                        // selects the Disable text a few lines down. Example: index -1 leaves it
                        // null, so DefaultValue becomes the localized Disable string.
                        string defaultAssignmentValue = null;
                        if (index >= 0)
                        {
                            // The default text is used only when it is not empty; an empty one
                            // leaves the Disable text set below.
                            defaultAssignmentValue = _keyHelper.GetAssignmentText(_defaultMappings.MappingList[index]);
                            if (!string.IsNullOrEmpty(defaultAssignmentValue))
                                objButton.FirstOrDefault().DefaultValue = defaultAssignmentValue;

                        }

                        // objFunctions is a deferred LINQ query over the button's FunctionList
                        // that keeps the entries keyed "DISABLE". It is not materialized, so each
                        // Count and FirstOrDefault call below runs it again against the current
                        // list. The match is case-sensitive here, unlike the one in the NONE
                        // branch further down.
                        IEnumerable<AssignmentFunctions> objFunctions = objButton.FirstOrDefault().FunctionList.Where(o => o.FunctionKey == "DISABLE");
                        // Default Assignment text setting for disable to display it on buttons when there is no default mapping text
                        if (string.IsNullOrEmpty(defaultAssignmentValue))
                            objButton.FirstOrDefault().DefaultValue = UtilityFunctions.GetLocalizedValue(DisableAssignmentType.DISABLE);

                        // IsDefault chooses between two paths. A default mapping only touches the
                        // Disable entry and the texts. Any other mapping goes through the
                        // group-by-group chain below and ends with IsMapped and the break out of
                        // the group loop.
                        if (objMapping.IsDefault)
                        {
                            // A default mapping changes nothing more on a button whose
                            // FunctionList has no "DISABLE" entry; only the DefaultValue set above
                            // remains.
                            if (objFunctions.Count() > 0)
                            {
                                //when there is no mapping for the button in database & selected configuration is default then by default Disable radio button should be selected
                                //Record does not exist
                                if (objMapping.MappingGroup == MappingGroup.NONE)
                                {
                                    // Both texts are set to the localized Disable string, which
                                    // overwrites any default text taken from _defaultMappings
                                    // above.
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(DisableAssignmentType.DISABLE);
                                    objButton.FirstOrDefault().DefaultValue = UtilityFunctions.GetLocalizedValue(DisableAssignmentType.DISABLE);

                                    objFunctions.FirstOrDefault().IsSelected = true;
                                    // DefaultModel, not DisableModel, is attached here, and
                                    // IsDisabled is not set, unlike in the explicit NONE branch
                                    // for non-default mappings further down.
                                    objButton.FirstOrDefault().ButtonAssignmentModel = new DefaultModel();
                                }
                                //when configuration is default
                                else
                                {
                                    // The shown text comes from _keyHelper.GetAssignmentText for
                                    // this mapping, the same helper that produced the default text
                                    // above. The Disable entry is still the one marked selected.
                                    objFunctions.FirstOrDefault().IsSelected = true;
                                    objButton.FirstOrDefault().AssignmentValue = _keyHelper.GetAssignmentText(objMapping);
                                }
                            }
                        }
                        // when application mappings are set
                        else
                        {
                            // Each group branch below writes, in its own order, the display text
                            // (AssignmentValue), the Assignment kind string, the selected
                            // FunctionList entry and a new ButtonAssignmentModel. A group with no
                            // branch here, such as DPI, leaves those fields of the button as they
                            // were.
                            if (objMapping.MappingGroup == MappingGroup.SENSITIVITY)
                            {
                                // The sensitivity assignment picks a localized label. A value
                                // outside these six leaves AssignmentValue at whatever it held
                                // before, and that text still goes through the title casing below.
                                if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.DEFAULT)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.DEFAULT);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.DECREASE)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.DECREASE);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.INCREASE)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.INCREASE);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.SETTO)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.SETTO);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.TOGGLE)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.TOGGLE);
                                }
                                else if (objMapping.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.CYCLE)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.CYCLE);
                                }

                                // Only the FunctionList entry keyed "SENSITIVITY" ends up selected
                                // and every other entry is cleared, so no earlier selection
                                // survives. The other groups use the same pattern with their own
                                // key.
                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "SENSITIVITY";
                                }

                                // A new SensitivityModel is built from the mapping. The
                                // independent flag turns on separate X and Y values, and X and Y
                                // pass through Convert.ToInt32, so the stage holds whole numbers.
                                SensitivityModel objFunction = new SensitivityModel(false);
                                objFunction.Stage.IsXYSensitivityEnabled = objMapping.SensitivityGroup.Independent;
                                objFunction.Stage.XValue = Convert.ToInt32(objMapping.SensitivityGroup.X); ;
                                objFunction.Stage.YValue = Convert.ToInt32(objMapping.SensitivityGroup.Y);

                                objButton.FirstOrDefault().ButtonAssignmentModel = objFunction;
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.SENSITIVITY);
                                // TextInfo.ToTitleCase of the current culture capitalises the
                                // first letter of each lowercase word and leaves words written
                                // entirely in capitals unchanged. Example: "increase sensitivity"
                                // becomes "Increase Sensitivity", while "DPI" stays "DPI". Only
                                // the display text is changed.
                                objButton.FirstOrDefault().AssignmentValue = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(objButton.FirstOrDefault().AssignmentValue);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.MOUSE)
                            {
                                // For mouse mappings the function entry is selected first and the
                                // label is set afterwards. The order does not matter here because
                                // the two steps touch different properties.
                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "MOUSE FUNCTION";
                                }

                                // Ten mouse assignments have labels here. Any other
                                // MouseAssignment value leaves AssignmentValue as it was before
                                // this mapping, and that text is then title-cased as well.
                                if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.LEFTCLICK)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.LEFTCLICK);
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.RIGHTCLICK)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.RIGHTCLICK);
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.MIDDLECLICK)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.MIDDLECLICK);
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.BACK)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.BACK);
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.FORWARD)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.FORWARD);
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.DPIUP)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.DPIUP);
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.DPIDOWN)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.DPIDOWN);
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.SCROLLUP)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.SCROLLUP);
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.SCROLLDOWN)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.SCROLLDOWN);
                                }
                                else if (objMapping.MouseGroup.MouseAssignment == MouseAssignment.SCROLLRIGHT)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MouseAssignmentType.SCROLLRIGHT);
                                }


                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.MOUSE);
                                // Turbo state is copied unchanged from the mapping onto the
                                // button's TurboModeMouse: the on/off flag and the speed in keys
                                // per second.
                                objButton.FirstOrDefault().TurboModeMouse.IsEnabled = objMapping.MouseGroup.TurboMode.IsTurbo;
                                objButton.FirstOrDefault().TurboModeMouse.TurboSpeed = objMapping.MouseGroup.TurboMode.KeysPerSecond;
                                // This is the same culture title casing as for sensitivity labels,
                                // applied after the Assignment kind and turbo state are set.
                                objButton.FirstOrDefault().AssignmentValue = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(objButton.FirstOrDefault().AssignmentValue);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.INTERDEVICE)
                            {
                                // Inter-device mappings build an InterdeviceModel that names the
                                // target device by Product_ID and Edition_ID and holds the action
                                // it performs. The model is attached to the button only after all
                                // sub-cases, at the end of this branch.
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.INTERDEVICE);
                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "INTER-DEVICE";
                                }

                                // IsSelectedDeviceMapped is set true for every inter-device
                                // mapping loaded here, whether or not the device is currently
                                // plugged in.
                                InterdeviceModel objModel = new Model.InterdeviceModel(false);
                                objModel.SelectedDevice.Device.Product_ID = objMapping.InterDeviceGroup.PID;
                                objModel.SelectedDevice.Device.Edition_ID = objMapping.InterDeviceGroup.EID;
                                objModel.IsSelectedDeviceMapped = true;

                                // The target device is looked up among the plugged devices of the
                                // settings singleton by both Product_ID and Edition_ID, and the
                                // button is flagged as not connected when none matches. Example: a
                                // mapping for PID 5, EID 1 counts as not connected when only a PID
                                // 5, EID 2 device is present. This method only ever sets the flag
                                // to true.
                                if (ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.Where(
                                                                                 t => t.Product_ID == objMapping.InterDeviceGroup.PID &&
                                                                                    t.Edition_ID == objMapping.InterDeviceGroup.EID).Count() == 0)
                                    objButton.FirstOrDefault().IsInterDeviceNotConnected = true;


                                if (objMapping.InterDeviceGroup.InterDeviceType == InterDeviceType.SENSITIVITY)
                                {
                                    // TryFindResource looks up the option label by key in the
                                    // application resources. ToString is called on the result
                                    // directly, so each of these resource keys has to exist there.
                                    objModel.SelectedOption = new InterdeviceOptions() { Option = Application.Current.TryFindResource("INTERDEVICE_OPTION_SENSITIVITY").ToString() };
                                    // Only the DEFAULT sensitivity assignment copies the
                                    // independent flag and the X and Y values into the model's
                                    // sensitivity stage. TOGGLE, CYCLE, SETTO, INCREASE and
                                    // DECREASE set only the label.
                                    if (objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.DEFAULT)
                                    {
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.DEFAULT);
                                        objModel.ObjSensitivityModel.Stage.IsXYSensitivityEnabled = objMapping.InterDeviceGroup.SensitivityGroup.Independent;
                                        objModel.ObjSensitivityModel.Stage.XValue = Convert.ToInt32(objMapping.InterDeviceGroup.SensitivityGroup.X); ;
                                        objModel.ObjSensitivityModel.Stage.YValue = Convert.ToInt32(objMapping.InterDeviceGroup.SensitivityGroup.Y);
                                    }
                                    else if (objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.TOGGLE)
                                    {
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.TOGGLE);
                                    }
                                    else if (objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.CYCLE)
                                    {
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.CYCLE);
                                    }
                                    else if (objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.SETTO)
                                    {
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.SETTO);
                                    }
                                    else if (objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.INCREASE)
                                    {
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.INCREASE);
                                    }
                                    else if (objMapping.InterDeviceGroup.SensitivityGroup.SensitivityAssignment == SensitivityAssignment.DECREASE)
                                    {
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.DECREASE);
                                    }

                                }
                                else if (objMapping.InterDeviceGroup.InterDeviceType == InterDeviceType.SWITCHPROFILE)
                                {
                                    // Switch-profile targets store the profile group and the
                                    // SWITCHPROFILE action, and the label is "Switch Profile "
                                    // followed by the profile name. Example: a profile named Work
                                    // gives "Switch Profile Work".
                                    objModel.SelectedOption = new InterdeviceOptions() { Option = Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHPROFILE").ToString() };
                                    objModel.SelectedProfile = objMapping.InterDeviceGroup.ProfileGroup;
                                    objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SWITCHPROFILE;
                                    objButton.FirstOrDefault().AssignmentValue = "Switch Profile " + objMapping.InterDeviceGroup.ProfileGroup.Name;
                                    // A lightpack is named only when the mapping carries a
                                    // non-empty Guid and objLightPacks holds a pack with that
                                    // Guid. Its name is then appended after " , ". Example: pack
                                    // Blue turns "Switch Profile Work" into "Switch Profile Work ,
                                    // Blue". An unknown Guid leaves both the label and
                                    // SelectedLightPac untouched.
                                    if (objMapping.InterDeviceGroup.LightpackGuid != Guid.Empty)
                                    {
                                        if (objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.LightpackGuid).Count() > 0)
                                        {
                                            objModel.SelectedLightPac = objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.LightpackGuid).FirstOrDefault();
                                            objButton.FirstOrDefault().AssignmentValue = objButton.FirstOrDefault().AssignmentValue + " , " + objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.LightpackGuid).FirstOrDefault().Name;
                                        }
                                    }
                                }
                                else if (objMapping.InterDeviceGroup.InterDeviceType == InterDeviceType.COMMONPROFILE)
                                {
                                    // COMMONPROFILE loads exactly like SWITCHPROFILE: the same
                                    // option resource, the same SWITCHPROFILE action, and the same
                                    // label and lightpack rule. The screen therefore shows no
                                    // difference between the two.
                                    objModel.SelectedOption = new InterdeviceOptions() { Option = Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHPROFILE").ToString() };
                                    objModel.SelectedProfile = objMapping.InterDeviceGroup.ProfileGroup;
                                    objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SWITCHPROFILE;
                                    objButton.FirstOrDefault().AssignmentValue = "Switch Profile " + objMapping.InterDeviceGroup.ProfileGroup.Name;
                                    if (objMapping.InterDeviceGroup.LightpackGuid != Guid.Empty)
                                    {
                                        if (objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.LightpackGuid).Count() > 0)
                                        {
                                            objModel.SelectedLightPac = objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.LightpackGuid).FirstOrDefault();
                                            objButton.FirstOrDefault().AssignmentValue = objButton.FirstOrDefault().AssignmentValue + " , " + objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.LightpackGuid).FirstOrDefault().Name;
                                        }
                                    }
                                }
                                else if (objMapping.InterDeviceGroup.InterDeviceType == InterDeviceType.PROFILENAVIGATION)
                                {
                                    // Profile navigation reuses the switch-profile option label,
                                    // and each navigation kind maps one to one onto an InterDevice
                                    // action and its localized text. Any other value leaves
                                    // SelectedProfileAction at the model's initial value and
                                    // AssignmentValue as it was.
                                    objModel.SelectedOption = new InterdeviceOptions() { Option = Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHPROFILE").ToString() };
                                    if (objMapping.InterDeviceGroup.ProfileNavigationGroup.ProfileNavigationAssignment == ProfileNavigationAssignment.NEXTPROFILE)
                                    {
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.NEXTPROFILE;
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.NEXTPROFILE);
                                    }
                                    else if (objMapping.InterDeviceGroup.ProfileNavigationGroup.ProfileNavigationAssignment == ProfileNavigationAssignment.PREVIOUSPROFILE)
                                    {
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.PREVIOUSPROFILE;
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.PREVIOUSPROFILE);
                                    }
                                    else if (objMapping.InterDeviceGroup.ProfileNavigationGroup.ProfileNavigationAssignment == ProfileNavigationAssignment.CYCLE)
                                    {
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.CYCLE;
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.CYCLE);
                                    }
                                    else if (objMapping.InterDeviceGroup.ProfileNavigationGroup.ProfileNavigationAssignment == ProfileNavigationAssignment.EXIT)
                                    {
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.EXIT;
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.EXIT);
                                    }
                                }
                                else if (objMapping.InterDeviceGroup.InterDeviceType == InterDeviceType.KEYMAPPING)
                                {
                                    // Keymap mappings use the switch-keymap option label.
                                    // SWITCHKEYMAP and COMMONKEYMAP both select a new Keymapping
                                    // that carries only the stored Id and both use the
                                    // SWITCHKEYMAP action, so they load identically.
                                    objModel.SelectedOption = new InterdeviceOptions() { Option = Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHKEYMAP").ToString() };
                                    if (objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType == KeymapAssignmentType.SWITCHKEYMAP)
                                    {

                                        objModel.SelectedKeyMappingProfile = new Keymapping();
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SWITCHKEYMAP;
                                        objModel.SelectedKeyMappingProfile.Id = objMapping.InterDeviceGroup.KeymapGroup.Id;

                                        objButton.FirstOrDefault().AssignmentValue = "Switch Keymap " + objMapping.InterDeviceGroup.KeymapGroup.Name;
                                        // This follows the same lightpack rule as for profiles but
                                        // reads KeymapGroup.LightpackGuid. Example: keymap Gaming
                                        // with pack Red shows "Switch Keymap Gaming , Red".
                                        if (objMapping.InterDeviceGroup.KeymapGroup.LightpackGuid != Guid.Empty)
                                        {
                                            if (objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.KeymapGroup.LightpackGuid).Count() > 0)
                                            {
                                                objModel.SelectedLightPac = objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.KeymapGroup.LightpackGuid).FirstOrDefault();
                                                objButton.FirstOrDefault().AssignmentValue = objButton.FirstOrDefault().AssignmentValue + " , " + objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.KeymapGroup.LightpackGuid).FirstOrDefault().Name;
                                            }
                                        }
                                    }
                                    else if (objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType == KeymapAssignmentType.COMMONKEYMAP)
                                    {
                                        objModel.SelectedKeyMappingProfile = new Keymapping();
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SWITCHKEYMAP;

                                        objModel.SelectedKeyMappingProfile.Id = objMapping.InterDeviceGroup.KeymapGroup.Id;

                                        objButton.FirstOrDefault().AssignmentValue = "Switch Keymap " + objMapping.InterDeviceGroup.KeymapGroup.Name;
                                        if (objMapping.InterDeviceGroup.KeymapGroup.LightpackGuid != Guid.Empty)
                                        {
                                            if (objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.KeymapGroup.LightpackGuid).Count() > 0)
                                            {
                                                objModel.SelectedLightPac = objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.KeymapGroup.LightpackGuid).FirstOrDefault();
                                                objButton.FirstOrDefault().AssignmentValue = objButton.FirstOrDefault().AssignmentValue + " , " + objLightPacks.Where(o => o.Guid == objMapping.InterDeviceGroup.KeymapGroup.LightpackGuid).FirstOrDefault().Name;
                                            }
                                        }
                                    }
                                    else if (objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType == KeymapAssignmentType.NEXTKEYMAP)
                                    {
                                        // Next, previous, cycle and exit only set the action and
                                        // its localized label; no Keymapping or lightpack is
                                        // attached. The keymap CYCLE value maps to CYCLE_KEYMAP,
                                        // not to the profile CYCLE action.
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.NEXTKEYMAP;
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.NEXTKEYMAP);
                                    }
                                    else if (objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType == KeymapAssignmentType.PREVIOUSKEYMAP)
                                    {
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.PREVIOUSKEYMAP;
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.PREVIOUSKEYMAP);
                                    }
                                    else if (objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType == KeymapAssignmentType.CYCLE)
                                    {
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.CYCLE_KEYMAP;
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.CYCLE_KEYMAP);
                                    }
                                    else if (objMapping.InterDeviceGroup.KeymapGroup.KeymapAssignmentType == KeymapAssignmentType.EXITKEYMAP)
                                    {
                                        objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.EXITKEYMAP;
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.EXITKEYMAP);
                                    }
                                }

                                // The model is attached even when InterDeviceType matched none of
                                // the cases above. In that case it holds only the device ids and
                                // the mapped flag.
                                objButton.FirstOrDefault().ButtonAssignmentModel = objModel;
                            }
                            else if (objMapping.MappingGroup == MappingGroup.KEY)
                            {
                                // The key label is built as the modifier name followed by the key
                                // name. It stays empty when the mapping has no KeyGroup, and that
                                // empty text is still written to the button and passed on below.
                                string assignmentValue = string.Empty;

                                if (null != objMapping.KeyGroup)
                                {
                                    // GetRzModifierName receives the modifier flags cast to int,
                                    // and the key name from _keyLib is appended directly with no
                                    // separator added here. GetKeyName also gets the NUMERICKEY
                                    // modifier flag as a separate bool and the layout of the
                                    // current device from ApplicationSetting._instance.
                                    assignmentValue = RzKeyConverter.GetRzModifierName((int)objMapping.KeyGroup.KeyAssignment.Modifier);

                                    assignmentValue += _keyLib.GetKeyName(objMapping.KeyGroup.KeyAssignment.Scancode,
                                                                        objMapping.KeyGroup.KeyAssignment.Modifier.HasFlag(Modifier.NUMERICKEY),
                                                                        ApplicationSetting._instance.CurrentDevice.Layout);
                                }
                                objButton.FirstOrDefault().AssignmentValue = assignmentValue;
                                // The label and the button's key are handed to
                                // _keyboardFunctionCommon together with the mapping, after the
                                // label has already been written to the button.
                                _keyboardFunctionCommon.SetKeyboardFunctionAssignmentValue(objMapping, assignmentValue, objButton.FirstOrDefault().ButtonKey);
                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "KEYBOARD FUNCTION";
                                }

                                objButton.FirstOrDefault().ButtonAssignmentModel = new KeyboardFunctionModel();
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.KEYBOARD_FUNCTION);

                                // Turbo settings are copied only when a KeyGroup exists. Without
                                // one, TurboModeKeyboard keeps the values it had before.
                                if (objMapping.KeyGroup != null)
                                {
                                    objButton.FirstOrDefault().TurboModeKeyboard.IsEnabled = objMapping.KeyGroup.TurboMode.IsTurbo;
                                    objButton.FirstOrDefault().TurboModeKeyboard.TurboSpeed = objMapping.KeyGroup.TurboMode.KeysPerSecond;
                                }

                            }
                            else if (objMapping.MappingGroup == MappingGroup.NONE)
                            {
                                // An explicit NONE mapping on a non-default configuration fully
                                // disables the button: it gets the localized Disable label, a
                                // DisableModel, the DISABLE Assignment kind and IsDisabled set
                                // true.
                                objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(DisableAssignmentType.DISABLE);
                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    // This match ignores case under the invariant culture, so an
                                    // entry keyed "Disable" or "disable" is selected too, and all
                                    // other entries are cleared.
                                    item.IsSelected = string.Equals(item.FunctionKey, "DISABLE", StringComparison.InvariantCultureIgnoreCase);
                                }
                                objButton.FirstOrDefault().ButtonAssignmentModel = new DisableModel();
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.DISABLE);

                                objButton.FirstOrDefault().IsDisabled = true;
                            }
                            else if (objMapping.MappingGroup == MappingGroup.LAUNCH_PROGRAM)
                            {
                                LaunchProgramsModel objModel = new LaunchProgramsModel();
                                // A program path is shown by its last backslash-separated part.
                                // Example: "C:\Tools\app.exe" splits into three parts and shows
                                // "app.exe". A path with no backslash is shown whole. When both
                                // Path and Url are empty, neither flag is set and the label stays
                                // as it was.
                                if (objMapping.LaunchGroup.Path != "")
                                {
                                    string[] path = objMapping.LaunchGroup.Path.Split('\\');
                                    string intermAssignmentValue = path[path.Length - 1];
                                    objButton.FirstOrDefault().AssignmentValue = intermAssignmentValue;
                                    objModel.SelectedProgram = true;
                                }
                                else if (objMapping.LaunchGroup.Url != "")
                                {
                                    // The Url is used only when Path is empty, so Path wins when
                                    // both are set: only the program is shown and only
                                    // SelectedProgram becomes true.
                                    objButton.FirstOrDefault().AssignmentValue = objMapping.LaunchGroup.Url;
                                    objModel.SelectedWebsite = true;
                                }

                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "LAUNCH PROGRAM";
                                }
                                objButton.FirstOrDefault().ButtonAssignmentModel = objModel;
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.LAUNCH_PROGRAM);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.TEXT)
                            {
                                TextFunctionModel objModel = new TextFunctionModel();

                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "TEXT FUNCTION";
                                }
                                // The stored text block becomes the label exactly as stored, with
                                // no title casing applied here.
                                objButton.FirstOrDefault().AssignmentValue = objMapping.TextBlockGroup.Text;
                                objButton.FirstOrDefault().ButtonAssignmentModel = new Ixtelin.Synapse3.Model.TextFunctionModel();
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.TEXT_FUNCTION);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.SWITCH_PROFILE || objMapping.MappingGroup == MappingGroup.COMMON_PROFILE || objMapping.MappingGroup == MappingGroup.DUAL_PROFILE)
                            {
                                // SWITCH_PROFILE, COMMON_PROFILE and DUAL_PROFILE mappings all
                                // load into the same SwitchProfileModel and show the same
                                // Assignment kind and selected function entry.
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.SWITCH_PROFILE);
                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "SWITCH PROFILE";
                                }

                                SwitchProfileModel objModel = new SwitchProfileModel();

                                objModel.SelectedProfile = objMapping.ProfileGroup;

                                // A non-empty ProfileId sets the SWITCHPROFILE action and shows
                                // the profile name. The navigation checks that follow run
                                // regardless, so a stored navigation value overwrites both.
                                // Example: a set ProfileId with NEXTPROFILE stored ends with the
                                // NEXTPROFILE action and its localized label.
                                if (objModel.SelectedProfile.ProfileId != System.Guid.Empty)
                                {
                                    objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SWITCHPROFILE;
                                    objButton.FirstOrDefault().AssignmentValue = objModel.SelectedProfile.Name;
                                }

                                if (objMapping.ProfileNavigationGroup.ProfileNavigationAssignment == ProfileNavigationAssignment.NEXTPROFILE)
                                {
                                    objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.NEXTPROFILE;
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.NEXTPROFILE);
                                }
                                else if (objMapping.ProfileNavigationGroup.ProfileNavigationAssignment == ProfileNavigationAssignment.PREVIOUSPROFILE)
                                {
                                    objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.PREVIOUSPROFILE;
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.PREVIOUSPROFILE);
                                }
                                else if (objMapping.ProfileNavigationGroup.ProfileNavigationAssignment == ProfileNavigationAssignment.CYCLE)
                                {
                                    objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.CYCLE;
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.CYCLE);
                                }
                                else if (objMapping.ProfileNavigationGroup.ProfileNavigationAssignment == ProfileNavigationAssignment.EXIT)
                                {
                                    objModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.EXIT;
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.EXIT);
                                }

                                // A lightpack found by LightpacGroup.Guid also turns on
                                // SwitchLightpacsProfile, and its name is appended to whatever
                                // label the steps above left. Example: "Work" with pack Blue shows
                                // "Work , Blue".
                                if (objMapping.LightpacGroup.Guid != Guid.Empty)
                                {
                                    if (objLightPacks.Where(o => o.Guid == objMapping.LightpacGroup.Guid).Count() > 0)
                                    {
                                        objModel.SwitchLightpacsProfile = true;
                                        objModel.SelectedLightPac = objLightPacks.Where(o => o.Guid == objMapping.LightpacGroup.Guid).FirstOrDefault();
                                        objButton.FirstOrDefault().AssignmentValue = objButton.FirstOrDefault().AssignmentValue + " , " + objLightPacks.Where(o => o.Guid == objMapping.LightpacGroup.Guid).FirstOrDefault().Name;
                                    }
                                }

                                objButton.FirstOrDefault().ButtonAssignmentModel = objModel;
                            }
                            else if (objMapping.MappingGroup == MappingGroup.LIGHTING)
                            {
                                // Lighting mappings show the lightpack name stored in the mapping
                                // itself; no lookup in objLightPacks is made.
                                objButton.FirstOrDefault().AssignmentValue = objMapping.LightpacGroup.Name;

                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "SWITCH LIGHTING";
                                }

                                objButton.FirstOrDefault().ButtonAssignmentModel = new Ixtelin.Synapse3.Model.SwitchLightingModel();
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.SWITCH_LIGHTING);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.MACRO)
                            {
                                // The macro is fetched from objMacroClient by the stored Id, and
                                // the Name of the returned macro becomes the label.
                                Macro obj = objMacroClient.Get(objMapping.MacroGroup.Id);
                                objButton.FirstOrDefault().AssignmentValue = obj.Name;

                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "MACRO";
                                }

                                MacrosConfigrationModel objModel = new Ixtelin.Synapse3.Model.MacrosConfigrationModel();
                                objModel.RepeatCount = objMapping.MacroGroup.RepeatCount;
                                // The numeric value of the playback option becomes the Id, and the
                                // switch fills the matching option text. A value outside the five
                                // cases keeps the Id but leaves Option at its initial value.
                                // RepeatCount is copied unchanged.
                                objModel.SelectedPlybackOption.Id = (int)objMapping.MacroGroup.MacroPlaybackOption;
                                switch (objMapping.MacroGroup.MacroPlaybackOption)
                                {
                                    case MacroPlaybackOption.ONCE:
                                        objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.ONCE);
                                        break;
                                    case MacroPlaybackOption.MULTIPLE_TIME:
                                        objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.MULTIPLE_TIME);
                                        break;
                                    case MacroPlaybackOption.CONTINUOUS:
                                        objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.CONTINUOUS);
                                        break;
                                    case MacroPlaybackOption.HOLD_UNTIL_NEXT_KEYPRESS:
                                        objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.HOLD_UNTIL_NEXT_KEYPRESS);
                                        break;
                                    case MacroPlaybackOption.HOLD_UNTIL_RELEASED:
                                        objModel.SelectedPlybackOption.Option = UtilityFunctions.GetStringValue(PlayBackOptionsEnum.HOLD_UNTIL_RELEASED);
                                        break;
                                }
                                Contract.Common.Device device = UtilityFunctions.ConvertDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
                                // IsMacro is set true here and is not cleared anywhere in this
                                // method.
                                objButton.FirstOrDefault().IsMacro = true;
                                objButton.FirstOrDefault().ButtonAssignmentModel = objModel;
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.MACRO);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.MULTIMEDIA)
                            {
                                // Each multimedia assignment maps to one localized label, and
                                // CALCULATOR and CALCULATOR_1 both show the calculator label. An
                                // unlisted value leaves AssignmentValue as it was.
                                switch (objMapping.MultimediaGroup.MultimediaAssignment)
                                {
                                    case MultimediaAssignment.PLAYPAUSE:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.PLAYPAUSE);
                                        break;
                                    case MultimediaAssignment.STOP:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.STOP);
                                        break;
                                    case MultimediaAssignment.PREVIOUSTRACK:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.PREVIOUSTRACK);
                                        break;
                                    case MultimediaAssignment.NEXTTRACK:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.NEXTTRACK);
                                        break;
                                    case MultimediaAssignment.MAIL:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.MAIL);
                                        break;
                                    case MultimediaAssignment.MEDIA_PLAYER:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.MEDIA_PLAYER);
                                        break;
                                    case MultimediaAssignment.BROWSER:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.BROWSER);
                                        break;
                                    case MultimediaAssignment.CALCULATOR:
                                    case MultimediaAssignment.CALCULATOR_1:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.CALCULATOR);
                                        break;
                                    case MultimediaAssignment.MY_COMPUTER:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.MY_COMPUTER);
                                        break;
                                    case MultimediaAssignment.PEDOMETER:
                                        objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(MultimediaAssignmentType.PEDOMETER);
                                        break;
                                }
                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "MULTIMEDIA";
                                }

                                objButton.FirstOrDefault().ButtonAssignmentModel = new MultimediaModel();
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.MULTIMEDIA);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.WINDOWS_SHORTCUT)
                            {

                                // Each Windows shortcut assignment picks its localized label. An
                                // unmatched value keeps the previous text, which is still
                                // title-cased below.
                                if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.MINIMIZE)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.MINIMIZE);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.MINIMIZE_ALL)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.MINIMIZE_ALL);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.SHOWDESKTOP)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.SHOWDESKTOP);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.RESTOREALL)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.RESTOREALL);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.RESTORE)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.RESTORE);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.MAXIMIZE)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.MAXIMIZE);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.CROSS_APPLICATION_DOWN)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.CROSS_APPLICATION_DOWN);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.CROSS_APPLICATION_UP)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.CROSS_APPLICATION_UP);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.CLOSE_APPLICATION)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.CLOSE_APPLICATION);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.PAN_THREE_FINGER_LEFT)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.PAN_THREE_FINGER_LEFT);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.PAN_THREE_FINGER_RIGHT)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.PAN_THREE_FINGER_RIGHT);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.TASK_VIEW)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.TASK_VIEW);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.CORTANA)
                                {
                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.CORTANA);
                                }
                                else if (objMapping.WindowsShortcutGroup.WindowsShortcutAssignment == WindowsShortcutAssignment.ACTION_CENTER)
                                {

                                    objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetLocalizedValue(WindowsShortcutAssignmentType.ACTION_CENTER);
                                }

                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    item.IsSelected = item.FunctionKey == "WINDOWS SHORTCUTS";
                                }

                                objButton.FirstOrDefault().ButtonAssignmentModel = new WindowsShortcutsModel();
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.WINDOWS_SHORTCUT);
                                // Title casing runs last, after the Assignment kind and the model
                                // are set, and changes only the label.
                                objButton.FirstOrDefault().AssignmentValue = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(objButton.FirstOrDefault().AssignmentValue);
                            }
                            else if (objMapping.MappingGroup == MappingGroup.HYPER_SHIFT)
                            {
                                // The Hypershift label comes from GetStringValue rather than from
                                // GetLocalizedValue, which most of the fixed labels here use.
                                objButton.FirstOrDefault().AssignmentValue = UtilityFunctions.GetStringValue(HyperShiftAssignmentType.KEY);

                                foreach (var item in objButton.FirstOrDefault().FunctionList)
                                {
                                    if (item.FunctionKey == "IXTELIN HYPERSHIFT")
                                    {
                                        // In dual mode a Hypershift button is disabled. The check
                                        // after the loop does the same even if no "IXTELIN
                                        // HYPERSHIFT" entry exists.
                                        if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode)
                                            objButton.FirstOrDefault().IsDisabled = true;

                                        item.IsSelected = true;
                                    }
                                    else
                                        item.IsSelected = false;
                                }
                                if (objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode)
                                {
                                    objButton.FirstOrDefault().IsDisabled = true;
                                }


                                // A fresh HypershiftModel and the HYPERSHIFT Assignment kind are
                                // set whether or not the profile is in dual mode; dual mode only
                                // adds IsDisabled.
                                objButton.FirstOrDefault().ButtonAssignmentModel = new HypershiftModel();
                                objButton.FirstOrDefault().Assignment = UtilityFunctions.GetStringValue(AssignmentType.HYPERSHIFT);

                            }

                            // IsMapped is set for every group handled here except DPI, which also
                            // has no branch of its own above. A DPI mapping therefore leaves the
                            // button's assignment fields and IsMapped untouched but still ends the
                            // group search.
                            if (objMapping.MappingGroup != MappingGroup.DPI)
                            objButton.FirstOrDefault().IsMapped = true;
                            // This leaves only the group loop, so the next mapping starts its
                            // search at the first group again. Default mappings never reach this
                            // break.
                            break;
                        }
                    }
                }
            }
            // traverse on list after all custom configurations are loaded, 
            // this is add subtle highlight effect on button assignment list on which mouse hover is added
            if (lastSelectedButtonModel != null)
            {
                // Every group is searched for a button with the same ButtonKey as
                // lastSelectedButtonModel. Each match gets IsFocused, and
                // ButtonAssignmentFunctions ends up bound to the FunctionList of the last match
                // found.
                foreach (var group in objNanoLeafVM.NanoleafModel.SelectedProfile.GetSetButtonGroup)
                {
                    ButtonModel objButtonModel = group.ButtonList.Where(x => x.ButtonKey == lastSelectedButtonModel.ButtonKey).FirstOrDefault();
                    if (objButtonModel != null)
                    {
                        objButtonModel.IsFocused = true;

                        //Assign copy of AssignmentFunctions of last lastSelectedButtonModel object to new objButtonModel.
                        ButtonAssignmentFunctions.ItemsSource = objButtonModel.FunctionList;
                        // The selection is copied by FunctionKey from the previously selected
                        // model and overrides the entry the mapping pass selected. Example: if the
                        // old model had "MACRO" selected and the mapping chose "KEYBOARD
                        // FUNCTION", only "MACRO" stays selected. When the old model had nothing
                        // selected, the new button keeps the selection from the mapping pass.
                        var selectedAssignmentFunction = lastSelectedButtonModel.FunctionList.FirstOrDefault(x => x.IsSelected == true);
                        if (selectedAssignmentFunction != null)
                        {
                            foreach (var item in objButtonModel.FunctionList)
                            {
                                item.IsSelected = (item.FunctionKey == selectedAssignmentFunction.FunctionKey);
                            }
                        }
                    }
                }
            }
        }
    }
}
