/*
 * Builds the editable model behind one button assignment from a function-choice name and the
 * assignment's saved text. The choice is compared, ignoring case, against localized resource
 * strings, and the first branch that matches creates its own model type and fills it from the
 * assignment text, which is often a '|'-separated list of fields. The filled model becomes
 * GetSetObjIBaseModel, the object the screen edits, and oldButtonActionBaseModel receives a Copy()
 * of the model as the baseline for that load. Several branches then attach a PropertyChanged
 * handler to the edited model, and some branches also set the profile-switch message tag or show
 * extra UI.
 */
using Contract.Common;
using Contract.KeymappingsLib;
using Contract.LightingEffectsLib;
using NanoleafModel;
using Ixtelin.Synapse3.ButtonAssignment;
using Ixtelin.Synapse3.ButtonAssignment.Common;
using Ixtelin.Synapse3.ButtonAssignmentFactory;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.NanoleafViewModel;
using Ixtelin.Synapse3.ProfileControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Contract.MappingsLib;
using Ixtelin.Synapse3.SwitchProfile;

namespace Ixtelin.Synapse3.NanoleafUI
{
   /// <summary>
   /// Interaction logic for CustomizeScreen.xaml
   /// </summary>
   public partial class CustomizeScreen : UserControl, IMacro
   {
      #region Methods

      /// <summary>
      /// Branches are tried in order and only the first whose localized name equals cChoice runs; a
      /// choice matching none of them falls to the final else and gets empty DefaultModel
      /// instances. The assignment text is read differently per branch: a plain key, function or
      /// name, a "type|flag|x|y" sensitivity string, or the longer interdevice layout.
      /// </summary>
      public void UpdateAssignmentUI(string cChoice, string assignment)
      {
         // Both indicators are reset before any branch runs, so a message left by an earlier
         // choice does not carry over; only the switch-profile and switch-lighting branches set
         // the tag again.
         InvalidOBMFunctionMsg.Visibility = Visibility.Collapsed;
         CanSwitchProfiles.Tag = CanSwitchProfilesMessage.NoMessage;
         if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_DEFAULT").ToString().ToUpper()))
         {
            DefaultModel objDefault = new DefaultModel();

            // With an empty assignment, DefaultKey keeps whatever value a new DefaultModel starts
            // with.
            if (assignment != string.Empty)
               objDefault.DefaultKey = assignment;
            GetSetObjIBaseModel = objDefault;
            // The baseline is taken after the model is filled, so it reflects the loaded
            // assignment rather than an empty model.
            oldButtonActionBaseModel = objDefault.Copy();
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_MOUSE_FUNCTION").ToString().ToUpper()))
         {
            MouseFunctionModel obj_MouseFunctions = new MouseFunctionModel();
            // List.Find returns null when no function name matches, so unrecognised text leaves
            // SelectedFunction null rather than throwing.
            if (assignment != string.Empty)
               obj_MouseFunctions.SelectedFunction = obj_MouseFunctions.Functions.Find(a => a.Function.Equals(assignment, StringComparison.InvariantCultureIgnoreCase));
            GetSetObjIBaseModel = obj_MouseFunctions;
            // The handler below is attached to the edited model only; the baseline copy made here
            // is not subscribed.
            oldButtonActionBaseModel = obj_MouseFunctions.Copy();
            ((MouseFunctionModel)GetSetObjIBaseModel).PropertyChanged += MouseModel_PropertyChanged;
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_KEYBOARD_FUNCTION").ToString().ToUpper()))
         {
            KeyboardFunctionModel objKeyboardFunctionModel = new KeyboardFunctionModel();

            // This branch ignores the assignment argument and instead looks up the rebind value
            // from the current button's action name and whether the selected profile is in dual
            // mode.
            objKeyboardFunctionModel.RebindKeyTo = _keyboardFunctionCommon.GetKeyboardFunctionAssignmentValue(new ButtonKeyAssignment()
                                                                                                            {
                                                                                                               ButtonKey = objNanoLeafVM.NanoleafModel.ButtonActionName,
                                                                                                               IsHyperShift = objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode,
                                                                                                            });
            GetSetObjIBaseModel = objKeyboardFunctionModel;
            oldButtonActionBaseModel = objKeyboardFunctionModel.Copy();
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_Text").ToString().ToUpper()))
         {
            TextFunctionModel objTextFunctionModel = new TextFunctionModel();
            if (assignment != string.Empty)
               objTextFunctionModel.TextValue = assignment;
            GetSetObjIBaseModel = objTextFunctionModel;
            oldButtonActionBaseModel = objTextFunctionModel.Copy();
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_SENSITIVITY").ToString().ToUpper()))
         {
            SensitivityModel objSensitivityModel = new SensitivityModel(false);
            if (assignment != string.Empty)
            {
               // Field 0 names the sensitivity type; only the type matching the
               // "Sensitivity_Clutch" resource reads three more fields. For example "<clutch
               // name>|True|400|600" sets XY sensitivity on, X to 400 and Y to 600, while other
               // types use field 0 alone.
               string[] assignmentValue = assignment.Split('|');
               objSensitivityModel.SelectedType = objSensitivityModel.SensitivityTypes.Find(a => a.Type.ToUpper() == assignmentValue[0].ToUpper());
               if (assignmentValue[0].ToUpper() == Application.Current.TryFindResource("Sensitivity_Clutch").ToString().ToUpper())
               {
                  objSensitivityModel.Stage.IsXYSensitivityEnabled = Convert.ToBoolean(assignmentValue[1]);
                  objSensitivityModel.Stage.XValue = Convert.ToInt32(assignmentValue[2]);
                  objSensitivityModel.Stage.YValue = Convert.ToInt32(assignmentValue[3]);
               }
            }
            else
            {
               // With no saved assignment the fifth entry (index 4) of SensitivityTypes is
               // preselected.
               objSensitivityModel.SelectedType = objSensitivityModel.SensitivityTypes[4];
            }
            GetSetObjIBaseModel = objSensitivityModel;
            oldButtonActionBaseModel = objSensitivityModel.Copy();
            ((SensitivityModel)GetSetObjIBaseModel).PropertyChanged += ObjSensitivityModel_PropertyChanged;
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_INTERDEVICE").ToString().ToUpper()))
         {


            // The interdevice assignment text is laid out as productId|editionId|option followed
            // by option-specific fields starting at index 3.
            InterdeviceModel objInterdeviceModel = new InterdeviceModel(objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode);
            objInterdeviceModel.ConnectedDevices = InterdeviceHelper.GetConnectedDevices(false);
            // Both lightpac flags start false and are only set true when a saved switch assignment
            // carries a sixth field.
            objInterdeviceModel.SwitchLightpacsKeymap = false;
            objInterdeviceModel.SwitchLightpacsProfile = false;
            if (assignment != string.Empty)
            {
               objInterdeviceModel.ValuesToBeLoaded = true;
               string[] assignmentValue = assignment.Split('|');
               // If the saved device is not among the connected ones, a disabled placeholder entry
               // is added so the saved mapping can still be shown and selected.
               if (!objInterdeviceModel.ConnectedDevices.Any(p => p.Device.Product_ID == Convert.ToUInt16(assignmentValue[0]) && p.Device.Edition_ID == Convert.ToUInt16(assignmentValue[1])))
               {
                  Device device = new Device()
                  {
                     Product_ID = Convert.ToUInt16(assignmentValue[0]),
                     Edition_ID = Convert.ToUInt16(assignmentValue[1]),
                     Name = string.Empty
                  };
                  UtilityFunctions.AddDeviceResources(device);
                  // The display name is looked up under the key "productId_editionId", for example
                  // "123_4" for product 123 edition 4, after AddDeviceResources has been called
                  // for that device; an empty or missing result falls back to the "DeviceNotFound"
                  // text.
                  device.Name = Application.Current.TryFindResource(device.Product_ID + "_" + device.Edition_ID)?.ToString();
                  if (string.IsNullOrEmpty(device.Name))
                     device.Name = Application.Current.FindResource("DeviceNotFound").ToString();

                  objInterdeviceModel.ConnectedDevices.Add(new ConnectedDevice()
                  {
                     Device = device,
                     Enabled = false
                  });

                  // Sorting after the insert places the placeholder by ConnectedDevice.CompareTo
                  // instead of leaving it at the end.
                  objInterdeviceModel.ConnectedDevices.Sort((a, b) =>
                  {
                     return a.CompareTo(b);
                  });
               }
               // Because a missing device was added above, this lookup finds the entry whose
               // product and edition IDs match fields 0 and 1.
               objInterdeviceModel.SelectedDevice = objInterdeviceModel.ConnectedDevices.FirstOrDefault(p => p.Device.Product_ID == Convert.ToUInt16(assignmentValue[0]) && p.Device.Edition_ID == Convert.ToUInt16(assignmentValue[1]));
               objInterdeviceModel.IsSelectedDeviceMapped = true;
               // Field 2 holds the option text, which is compared against localized option names,
               // so saved text only matches when it equals the current resource strings.
               objInterdeviceModel.SelectedOption = new InterdeviceOptions() { Option = assignmentValue[2].ToString() };
               if (objInterdeviceModel.SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SENSITIVITY").ToString())
               {
                  // The sensitivity layout here is the same as in the plain sensitivity branch but
                  // shifted by three: type in field 3, then flag, X and Y in fields 4 to 6.
                  objInterdeviceModel.ObjSensitivityModel.SelectedType = objInterdeviceModel.ObjSensitivityModel.SensitivityTypes.Find(a => a.Type.ToUpper() == assignmentValue[3].ToUpper());
                  if (assignmentValue[3].ToUpper() == Application.Current.TryFindResource("Sensitivity_Clutch").ToString().ToUpper())
                  {
                     objInterdeviceModel.ObjSensitivityModel.Stage.IsXYSensitivityEnabled = Convert.ToBoolean(assignmentValue[4]);
                     objInterdeviceModel.ObjSensitivityModel.Stage.XValue = Convert.ToInt32(assignmentValue[5]);
                     objInterdeviceModel.ObjSensitivityModel.Stage.YValue = Convert.ToInt32(assignmentValue[6]);
                  }
               }
               else if (objInterdeviceModel.SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHKEYMAP").ToString())
               {
                  // Field 3 is a fixed, non-localized sub-kind tag; any other value leaves the
                  // keymap action as the model set it.
                  switch (assignmentValue[3])
                  {
                     case "SWITCHKEYMAP":
                        Guid keyMappingId = new Guid(assignmentValue[4]);
                        objInterdeviceModel.SelectedKeyMappingProfile = new Keymapping() { Id = keyMappingId };
                        objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SwitchKeymapAssignment;
                        // Exactly six fields means field 5 is a lightpac GUID to switch together
                        // with the keymap.
                        if (assignmentValue.Length == 6)
                        {
                           Guid lightpacGuid = new Guid(assignmentValue[5]);
                           objInterdeviceModel.SelectedLightPac = new LightingEffects() { Guid = lightpacGuid };
                           objInterdeviceModel.SwitchLightpacsKeymap = true;
                           objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SwitchKeymapAssignment;
                        }
                        break;
                     case "KEYMAPNAVIGATION":
                        // Field 4 is compared with the localized text of each navigation value;
                        // when none match, SelectedProfileAction is left unchanged.
                        if (assignmentValue[4] == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.KeymapBrowseForward))
                           objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.KeymapBrowseForward;
                        else if (assignmentValue[4] == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.KeymapBrowseBackward))
                           objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.KeymapBrowseBackward;
                        else if (assignmentValue[4] == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.SetToCurrentKeymap))
                           objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SetToCurrentKeymap;
                        else if (assignmentValue[4] == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.WrapBackward))
                           objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.WrapBackward;

                        break;

                     default:
                        break;
                  }
               }
               else if (objInterdeviceModel.SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHPROFILE").ToString())
               {
                  // Same sub-kind scheme as the keymap option, with "PROFILENAVIGATION" and
                  // "SWITCHPROFILE" as the recognised tags.
                  switch (assignmentValue[3])
                  {
                     case "PROFILENAVIGATION":
                        if (assignmentValue[4] == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.BrowseForward))
                           objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.BrowseForward;
                        else if (assignmentValue[4] == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.BrowseBackward))
                           objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.BrowseBackward;
                        else if (assignmentValue[4] == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.SetToNextParentProfile))
                           objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SetToNextParentProfile;
                        else if (assignmentValue[4] == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.SetToCurrentProfile))
                           objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SetToCurrentProfile;
                        break;
                     case "SWITCHPROFILE":
                        Guid profileId = new Guid(assignmentValue[4]);
                        objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.ProfileSwitching;
                        // Only the profile's Id is filled in here; the Profile object carries no
                        // other loaded data.
                        objInterdeviceModel.SelectedProfile = new Profile() { ProfileId = profileId };
                        // As with keymaps, a sixth field is read as the lightpac GUID and turns on
                        // SwitchLightpacsProfile.
                        if (assignmentValue.Length == 6)
                        {
                           Guid lightpacGuid = new Guid(assignmentValue[5]);
                           objInterdeviceModel.SelectedLightPac = new LightingEffects() { Guid = lightpacGuid };
                           objInterdeviceModel.SwitchLightpacsProfile = true;
                        }

                        break;

                     default:
                        break;
                  }
               }
            }
            else
            {
               // With no saved assignment the first connected device is preselected, or null when
               // none are connected, and the mapping is marked as not mapped.
               objInterdeviceModel.SelectedDevice = objInterdeviceModel.ConnectedDevices.FirstOrDefault();
               objInterdeviceModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.NotMapped;
               objInterdeviceModel.IsSelectedDeviceMapped = false;
            }
            // Unlike the other branches, the edited model here is itself a Copy() and the handler
            // is attached to that copy, so later changes to objInterdeviceModel do not reach the
            // screen.
            GetSetObjIBaseModel = objInterdeviceModel.Copy();
            oldButtonActionBaseModel = objInterdeviceModel.Copy();
            ((InterdeviceModel)GetSetObjIBaseModel).PropertyChanged += InterdeviceModel_PropertyChanged;
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_MACRO").ToString().ToUpper()))
         {
            // Macro loading is handled entirely by UpdateMacroSettings; this method sets no model
            // for it.
            UpdateMacroSettings(assignment); ;
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_SWITCH_PROFILE").ToString().ToUpper()))
         {
            SwitchProfileModel objSwitchProfileModel = new SwitchProfileModel();
            // The profiles come from the current device's handle, and the currently selected
            // profile is removed from the list using the list's Remove, so it is not offered as a
            // switch target.
            objSwitchProfileModel.AllProfiles = objProfileControllerClient.GetProfilesByDeviceHandle(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Handle);
            objSwitchProfileModel.AllProfiles.Remove(objCurrentSelectedProfile);
            objSwitchProfileModel.SwitchLightpacsProfile = false;
            if (objSwitchProfileModel.AllProfiles.Count > 0)
            {
               // Sorting by name and taking index 0 gives a preselected target whenever at least
               // one other profile exists.
               objSwitchProfileModel.AllProfiles = objSwitchProfileModel.AllProfiles.OrderBy(q => q.Name).ToList();
               objSwitchProfileModel.SelectedProfile = objSwitchProfileModel.AllProfiles[0];
            }
            // The assignment is either the localized text of a navigation action or a
            // '|'-separated string whose field 1 is a profile GUID; field 0 is not read here.
            if (assignment == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.BrowseForward))
               objSwitchProfileModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.BrowseForward;
            else if (assignment == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.BrowseBackward))
               objSwitchProfileModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.BrowseBackward;
            else if (assignment == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.SetToNextParentProfile))
               objSwitchProfileModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SetToNextParentProfile;
            else if (assignment == UtilityFunctions.GetLocalizedValue(InterDevice_ProfileNavigationAssignment.SetToCurrentProfile))
               objSwitchProfileModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.SetToCurrentProfile;
            else if (!string.IsNullOrEmpty(assignment))
            {
               string[] assignmentValue = assignment.Split('|');
               // For example "x|<guid>" selects the listed profile with that Id; if that profile
               // is not in the list, including the one removed above, SelectedProfile becomes
               // null.
               objSwitchProfileModel.SelectedProfile = objSwitchProfileModel.AllProfiles.FirstOrDefault(P => P.ProfileId == new Guid(assignmentValue[1]));
               objSwitchProfileModel.SelectedProfileAction = InterDevice_ProfileNavigationAssignment.ProfileSwitching;
               // More than two fields means field 2 is a lightpac GUID; it is looked up in the
               // model's LightPacs and is null when no lightpac matches.
               if (assignmentValue.Count() > 2)
               {
                  objSwitchProfileModel.SwitchLightpacsProfile = true;
                  objSwitchProfileModel.SelectedLightPac = objSwitchProfileModel.LightPacs.FirstOrDefault(x => x.Guid == new Guid(assignmentValue[2]));
               }
            }
            GetSetObjIBaseModel = objSwitchProfileModel;
            oldButtonActionBaseModel = objSwitchProfileModel.Copy();
            // An empty target list sets the NoProfiles message so the screen can show that there
            // is nothing to switch to.
            CanSwitchProfiles.Tag = objSwitchProfileModel.AllProfiles.Count > 0 ? CanSwitchProfilesMessage.NoMessage : CanSwitchProfilesMessage.NoProfiles;
            // The change handler is only attached when a target profile ended up selected.
            if (objSwitchProfileModel.SelectedProfile != null)
            {
               ((SwitchProfileModel)GetSetObjIBaseModel).PropertyChanged += SwitchProfileModel_PropertyChanged;
            }
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_Switch").ToString().ToUpper()))
         {
            SwitchLightingModel objSwitchLightingModel = new SwitchLightingModel();

            // The lightpac list comes from the screen's objLightPacks field, and when that list is
            // non-empty the active lightpac is preselected.
            objSwitchLightingModel.AllLightpacs = objLightPacks;
            if (objSwitchLightingModel.AllLightpacs != null && objSwitchLightingModel.AllLightpacs.Count > 0)
               objSwitchLightingModel.SelectedLightpac = effectsClient.GetActiveLightPacSync();
            // A non-empty assignment is a lightpac name and overrides the active one; a name with
            // no match sets SelectedLightpac to null.
            if (assignment != string.Empty)
            {
               IEnumerable<LightingEffects> selectedlightpac = objLightPacks.Where(P => P.Name == assignment);
               objSwitchLightingModel.SelectedLightpac = selectedlightpac.FirstOrDefault();
            }
            GetSetObjIBaseModel = objSwitchLightingModel;
            oldButtonActionBaseModel = objSwitchLightingModel.Copy();
            CanSwitchProfiles.Tag = objSwitchLightingModel.AllLightpacs.Count > 0 ? CanSwitchProfilesMessage.NoMessage : CanSwitchProfilesMessage.NoLightpacs;
            // As in the profile branch, the handler is only attached when a lightpac is selected.
            if (objSwitchLightingModel.SelectedLightpac != null)
               ((SwitchLightingModel)GetSetObjIBaseModel).PropertyChanged += SwitchLightingModel_PropertyChanged;

         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_LAUNCH_PROGRAM").ToString().ToUpper()))
         {
            LaunchProgramsModel objLaunchProramsModel = new LaunchProgramsModel();
            if (assignment != string.Empty)
            {
               // A case-insensitive ".exe" suffix decides the kind: "C:\Tools\app.EXE" becomes a
               // program path, while any other text is stored as a website address.
               if (assignment.ToLower().EndsWith(".exe"))
               {
                  objLaunchProramsModel.ProgramPath = assignment;
                  objLaunchProramsModel.SelectedProgram = true;
                  objLaunchProramsModel.SelectedWebsite = false;
               }
               else
               {
                  objLaunchProramsModel.SiteAddress = assignment;
                  objLaunchProramsModel.SelectedProgram = false;
                  objLaunchProramsModel.SelectedWebsite = true;
               }
            }
            // The edited model is a fresh instance that receives the four parsed fields one by
            // one, and the baseline is taken from the parsed model with Copy().
            GetSetObjIBaseModel = new LaunchProgramsModel();
            oldButtonActionBaseModel = new LaunchProgramsModel();
            ((LaunchProgramsModel)GetSetObjIBaseModel).ProgramPath = objLaunchProramsModel.ProgramPath;
            ((LaunchProgramsModel)GetSetObjIBaseModel).SelectedProgram = objLaunchProramsModel.SelectedProgram;
            ((LaunchProgramsModel)GetSetObjIBaseModel).SiteAddress = objLaunchProramsModel.SiteAddress;
            ((LaunchProgramsModel)GetSetObjIBaseModel).SelectedWebsite = objLaunchProramsModel.SelectedWebsite;
            oldButtonActionBaseModel = objLaunchProramsModel.Copy();
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_MULTIMEDIA").ToString().ToUpper()))
         {
            MultimediaModel objMultimedia = new MultimediaModel();

            if (assignment != string.Empty)
               objMultimedia.SelectedFunction = objMultimedia.MultimediaFunctions.Find(a => a.Function.ToUpper() == assignment.ToUpper());
            GetSetObjIBaseModel = objMultimedia;
            oldButtonActionBaseModel = objMultimedia.Copy();
            ((MultimediaModel)GetSetObjIBaseModel).PropertyChanged += MultimediaModel_PropertyChanged;
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_WINDOWS_8_CHARMS").ToString().ToUpper()))
         {
            Windows8CharmsModel objWindows8Charm = new Windows8CharmsModel();
            if (assignment != string.Empty)
               objWindows8Charm.SelectedCharm = objWindows8Charm.CharmsList.Find(a => a.Name.Equals(assignment, StringComparison.InvariantCultureIgnoreCase));
            GetSetObjIBaseModel = objWindows8Charm;
            oldButtonActionBaseModel = objWindows8Charm.Copy();
            ((Windows8CharmsModel)GetSetObjIBaseModel).PropertyChanged += Window8CharmsModel_PropertyChanged;
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_WINDOWS_SHORTCUTS").ToString().ToUpper()))
         {
            WindowsShortcutsModel objWindowsShortcutsModel = new WindowsShortcutsModel();
            if (assignment != string.Empty)
               objWindowsShortcutsModel.SelectedShortcut = objWindowsShortcutsModel.ShortcutsList.Find(a => a.Shourtcut.ToUpper() == assignment.ToUpper());
            GetSetObjIBaseModel = objWindowsShortcutsModel;
            oldButtonActionBaseModel = objWindowsShortcutsModel.Copy();
            ((WindowsShortcutsModel)GetSetObjIBaseModel).PropertyChanged += WindowShortcutsModel_PropertyChanged;
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_DISABLE").ToString().ToUpper()))
         {
            // Disable carries no assignment data, so the assignment text is ignored.
            DisableModel objDisableModel = new DisableModel();
            GetSetObjIBaseModel = objDisableModel;
            oldButtonActionBaseModel = objDisableModel.Copy();
         }
         else if (cChoice.ToUpper().Equals(Application.Current.TryFindResource("Function_IXTELIN_HYPERSHIFT").ToString().ToUpper()))
         {
            HypershiftModel objHypershiftModel = new HypershiftModel();
            GetSetObjIBaseModel = objHypershiftModel;
            oldButtonActionBaseModel = objHypershiftModel.Copy();
            // Only this branch changes the visibility of ixtelinhypershift; no other branch of
            // this method hides it again.
            ixtelinhypershift.Visibility = Visibility.Visible;
         }
         else
         {
            // to avoid the application from crashing
            GetSetObjIBaseModel = new DefaultModel();
            // The baseline is a separate DefaultModel instance rather than a Copy() of the edited
            // one.
            oldButtonActionBaseModel = new DefaultModel();
         }
      }

      #endregion Methods
   }
}
