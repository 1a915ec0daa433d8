/*
 * Handlers here listen for property-change notifications from each assignment model on the
 * customize screen and turn the Save and Cancel buttons on when the change counts as an edit. A
 * few changes turn them off instead: an action of NotMapped, or a disabled selected device. Each
 * handler compares e.PropertyName against fixed strings, so a renamed model property stops its
 * handler from reacting. When the interdevice model reports that its device collection changed,
 * its current values are copied onto oldButtonActionBaseModel. Every interdevice notification then
 * hides the on-the-fly and OBM messages and removes the on-the-fly and clutch sensitivity types
 * when an option is selected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Contract.Common;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.NanoleafUI
{
    /// <summary>
    /// Interaction logic for CustomizeScreen.xaml
    /// </summary>
    public partial class CustomizeScreen : UserControl, IMacro
    {
        /// <summary>
        /// sender is cast with as and then dereferenced, so this handler must be attached only to
        /// InterdeviceModel instances, or the later branches and the shared tail throw.
        /// </summary>
        private void InterdeviceModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // At most one branch of this else-if chain runs for a given property name, while the
            // code after the chain runs for every notification, including names that match no
            // branch.
            if (e.PropertyName == "IsSensitivityChanged" || e.PropertyName == "SelectedProfile" || e.PropertyName == "SelectedKeyMappingProfile" || e.PropertyName == "SwitchLightpacsProfile" || e.PropertyName == "SwitchLightpacsKeymap")
            {
                EnableCancelSaveButton();
            }
            else if (e.PropertyName == "SelectedLightPac")
            {
                var model = sender as InterdeviceModel;
                // When IsCallBackFromEdit is true, the lightpac change leaves both buttons as they
                // were.
                if (!model.IsCallBackFromEdit)
                    EnableCancelSaveButton();
            }
            else if (e.PropertyName == "SelectedOption" || e.PropertyName == "SelectedProfileAction")
            {
                // An action of NotMapped means no action is chosen, so both buttons are turned off
                // again.
                if ((sender as InterdeviceModel).SelectedProfileAction != InterDevice_ProfileNavigationAssignment.NotMapped)
                    EnableCancelSaveButton();
                else
                    DisableCancelSaveButton();
            }
            else if (e.PropertyName == "SelectedDevice")
            {
                // Only a selected device that is disabled turns the buttons off; a null or enabled
                // device leaves them unchanged.
                if ((sender as InterdeviceModel).SelectedDevice != null
                  && (sender as InterdeviceModel).SelectedDevice.Enabled == false)
                    DisableCancelSaveButton();
            }
            else if (e.PropertyName == "IsDevicesCollectionChanged")
            {
                (this.oldButtonActionBaseModel as InterdeviceModel).ConnectedDevices = (this.GetSetObjIBaseModel as InterdeviceModel).ConnectedDevices;
                (this.oldButtonActionBaseModel as InterdeviceModel).SelectedDevice = (this.GetSetObjIBaseModel as InterdeviceModel).SelectedDevice;
                (this.oldButtonActionBaseModel as InterdeviceModel).SelectedProfile = (this.GetSetObjIBaseModel as InterdeviceModel).SelectedProfile;
                (this.oldButtonActionBaseModel as InterdeviceModel).DeviceProfiles = (this.GetSetObjIBaseModel as InterdeviceModel).DeviceProfiles;
                (this.oldButtonActionBaseModel as InterdeviceModel).KeyMappingProfiles = (this.GetSetObjIBaseModel as InterdeviceModel).KeyMappingProfiles;
                (this.oldButtonActionBaseModel as InterdeviceModel).SelectedKeyMappingProfile = (this.GetSetObjIBaseModel as InterdeviceModel).SelectedKeyMappingProfile;
                (this.oldButtonActionBaseModel as InterdeviceModel).ObjSensitivityModel = (this.GetSetObjIBaseModel as InterdeviceModel).ObjSensitivityModel;
                (this.oldButtonActionBaseModel as InterdeviceModel).SelectedOption = (this.GetSetObjIBaseModel as InterdeviceModel).SelectedOption;
                (this.oldButtonActionBaseModel as InterdeviceModel).ValuesToBeLoaded = (this.GetSetObjIBaseModel as InterdeviceModel).ValuesToBeLoaded;
                (this.oldButtonActionBaseModel as InterdeviceModel).SelectedProfileAction = (this.GetSetObjIBaseModel as InterdeviceModel).SelectedProfileAction;
                (this.oldButtonActionBaseModel as InterdeviceModel).SelectedLightPac = (this.GetSetObjIBaseModel as InterdeviceModel).SelectedLightPac;
                (this.oldButtonActionBaseModel as InterdeviceModel).ShowKeymaps = (this.GetSetObjIBaseModel as InterdeviceModel).ShowKeymaps;
                (this.oldButtonActionBaseModel as InterdeviceModel).SwitchLightpacsProfile = (this.GetSetObjIBaseModel as InterdeviceModel).SwitchLightpacsProfile;
                (this.oldButtonActionBaseModel as InterdeviceModel).SwitchLightpacsKeymap = (this.GetSetObjIBaseModel as InterdeviceModel).SwitchLightpacsKeymap;
                (this.oldButtonActionBaseModel as InterdeviceModel).Options = (this.GetSetObjIBaseModel as InterdeviceModel).Options;
            }
            // Both messages are hidden on every notification and come back only through the OBM
            // check below, so an unrelated property change also clears them.
            onthefly.Visibility = Visibility.Hidden;
            InvalidOBMFunctionMsg.Visibility = Visibility.Hidden;
            // Sensitivity types are matched against localized resource strings, ignoring case, so
            // the removal follows whatever text the current resources hold.
            if ((sender as InterdeviceModel).SelectedOption != null)
            {
                SensitivityModel model = (sender as InterdeviceModel).ObjSensitivityModel as SensitivityModel;
                // FirstOrDefault finds only the first match, so a single pass removes one
                // on-the-fly entry; a second entry with the same name would remain.
                SensitivityType removeSensitivity = model.SensitivityTypes.FirstOrDefault(x => string.Equals(x.Type, Convert.ToString(Application.Current.TryFindResource("On_The_Fly_Sensitivity")), StringComparison.InvariantCultureIgnoreCase));
                if (removeSensitivity != null)
                    model.SensitivityTypes.Remove(removeSensitivity);

                removeSensitivity = model.SensitivityTypes.FirstOrDefault(x => string.Equals(x.Type, Convert.ToString(Application.Current.TryFindResource("Sensitivity_Clutch")), StringComparison.InvariantCultureIgnoreCase));
                if (removeSensitivity != null)
                    model.SensitivityTypes.Remove(removeSensitivity);

                // The clutch entry may just have been removed from the list, so selection moves to
                // the first remaining type, or to null if the list is now empty. SelectedType must
                // be non-null when this line runs.
                if (string.Equals(model.SelectedType.Type, Convert.ToString(Application.Current.TryFindResource("Sensitivity_Clutch")), StringComparison.InvariantCultureIgnoreCase))
                    model.SelectedType = model.SensitivityTypes.FirstOrDefault();

                // The device comes from the application-wide settings, not from the sender's
                // SelectedDevice, so the OBM message follows the device being customized.
                var deviceInstance = DeviceHelper.GetDeviceInstance(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
                if (deviceInstance.IsOBMSupported)
                    InvalidOBMFunctionMsg.Visibility = Visibility.Visible;
            }
        }

        private void MouseModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedFunction")
                EnableCancelSaveButton();
        }
        private void SwitchLightingModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The names are compared ordinally, so "SelectedLightpac" must match this model's
            // exact casing, which differs from "SelectedLightPac" in the other handlers.
            if (e.PropertyName == "SelectedLightpac")
                EnableCancelSaveButton();
        }

        private void MacrosConfigurationModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // "SelectedPlybackOption" is compared as written, so it must match the model's
            // property name letter for letter.
            if (e.PropertyName == "SelectedMacro"
               || e.PropertyName == "SelectedPlybackOption"
               || e.PropertyName == "RepeatCount")
                EnableCancelSaveButton();
        }

        private void SwitchProfileModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This handler follows the interdevice pattern but has no device or sensitivity
            // handling.
            if (e.PropertyName == "SelectedProfile" || e.PropertyName == "SwitchLightpacsProfile")
            {
                EnableCancelSaveButton();
            }
            else if (e.PropertyName == "SelectedLightPac")
            {
                var model = sender as SwitchProfileModel;
                // As in the interdevice handler, a lightpac change that arrives with
                // IsCallBackFromEdit set leaves the buttons unchanged.
                if (!model.IsCallBackFromEdit)
                    EnableCancelSaveButton();
            }
            else if (e.PropertyName == "SelectedProfileAction")
            {
                // A NotMapped action means nothing is assigned, so both buttons go off again.
                if ((sender as SwitchProfileModel).SelectedProfileAction != InterDevice_ProfileNavigationAssignment.NotMapped)
                    EnableCancelSaveButton();
                else
                    DisableCancelSaveButton();
            }

            // Only the OBM message is cleared here; the on-the-fly message is not touched by this
            // handler.
            InvalidOBMFunctionMsg.Visibility = Visibility.Hidden;
        }
        private void MultimediaModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedFunction")
                EnableCancelSaveButton();
        }

        /// <summary>
        /// Enabling save and cancel buttons
        /// </summary>
        private void EnableCancelSaveButton()
        {
            // This method only ever turns the buttons on. Turning them off is left to
            // DisableCancelSaveButton, so once enabled they stay on through later notifications
            // that match no rule.
            btnSave.IsEnabled = true;
            btnButtonAssignmentCancel.IsEnabled = true;
        }

        private void Window8CharmsModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of the selected charm counts as an edit; other notifications from this
            // model are ignored.
            if (e.PropertyName == "SelectedCharm")
                EnableCancelSaveButton();
        }

        private void WindowShortcutsModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedShortcut")
                EnableCancelSaveButton();
        }
    }
}
