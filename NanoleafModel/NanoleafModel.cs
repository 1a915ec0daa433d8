/*
 * Holds observable state for a Nanoleaf device screen: a device name, a list of profiles with one
 * selected, and several visibility and mode flags. Each hand-written setter stores a changed value
 * and raises OnPropertyChanged with the property name, the old value and the new value. Each
 * NanoleafProfile bundles a device Profile with gaming-mode, lighting and brightness sub-models
 * and a list of button groups read from a JSON file on disk. Building a NanoleafModel builds one
 * NanoleafProfile, so that file is read then too. NanoleafDetectionStatus lists the stages of
 * finding and pairing a device.
 */
using Ixtelin.Synapse3.Common;
using Contract.Common;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System;
using Newtonsoft.Json;
using Ixtelin.Synapse3.Model;


namespace NanoleafModel
{
    public class NanoleafModel : ObservableObjectModel
    {
        private ObservableCollection<NanoleafProfile> objProfileList;
        private NanoleafProfile selectedProfile;
        private string deviceName;
        private bool isButtonListVisible;
        private bool isButtonActionVisible;
        private string buttonActionName;
        private bool isFromMacro;

        /// <summary>
        /// These two are plain auto-properties, so unlike the rest they raise no change
        /// notification; IsCallFromUI starts true and IsCallFromRemoveProfile starts false.
        /// </summary>
        public bool IsCallFromRemoveProfile { get; set; }
        public bool IsCallFromUI { get; set; } = true;

        public NanoleafModel() {
            objProfileList = new System.Collections.ObjectModel.ObservableCollection<NanoleafProfile>();
            // Constructing this default profile runs NanoleafProfile's constructor, which reads
            // the button-assignment file. The profile is not added to objProfileList, so the
            // selection starts outside the list.
            selectedProfile = new NanoleafProfile();
            // Reads the current device from the application settings when the model is built, so a
            // settings instance with a current device must exist first; otherwise the Name access
            // throws.
            deviceName = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name;
            isButtonListVisible = false;
            isButtonActionVisible = false;
        }

        public string ButtonActionName {
            get { return buttonActionName; }
            set
            {
                // A setter that receives the value already held raises nothing, so assigning the
                // same name twice gives at most one notification.
                if (buttonActionName != value)
                {
                    var oldValue = buttonActionName;
                    buttonActionName = value;
                    OnPropertyChanged("ButtonActionName", oldValue, value);
                }
            }
        }
        public bool IsButtonListVisible
        {
            get { return isButtonListVisible; }
            set
            {
                if (isButtonListVisible != value)
                {
                    var oldValue = isButtonListVisible;
                    isButtonListVisible = value;
                    OnPropertyChanged("IsButtonListVisible", oldValue, value);
                }
            }
        }

        public bool IsButtonActionVisible
        {
            get { return isButtonActionVisible; }
            set
            {
                if (isButtonActionVisible != value)
                {
                    var oldValue = isButtonActionVisible;
                    isButtonActionVisible = value;
                    OnPropertyChanged("IsButtonActionVisible", oldValue, value);
                }
            }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                if (deviceName != value)
                {
                    var oldValue = deviceName;
                    deviceName = value;
                    OnPropertyChanged("DeviceName", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Only replacing the whole collection raises GetProfileList; items added to or removed
        /// from it are reported by the ObservableCollection's own events.
        /// </summary>
        public ObservableCollection<NanoleafProfile> GetProfileList
        {
            get { return this.objProfileList; }
            set {
                if (this.objProfileList != value)
                {
                    var oldValue = this.objProfileList;
                    this.objProfileList = value;
                    OnPropertyChanged("GetProfileList", oldValue, value);
                }
            }
        }

        public NanoleafProfile SelectedProfile
        {
            get { return this.selectedProfile; }
            set
            {
                if (this.selectedProfile != value)
                {
                    var oldValue = this.selectedProfile;
                    this.selectedProfile = value;
                    OnPropertyChanged("SelectedProfile", oldValue, value);
                }
            }
        }

        public bool IsFromMacro
        {
            get { return isFromMacro; }
            set
            {
                if (isFromMacro != value)
                {
                    var oldValue = isFromMacro;
                    isFromMacro = value;
                    OnPropertyChanged("IsFromMacro", oldValue, value);
                }
            }
        }
    }

    public class NanoleafProfile : ObservableObjectModel {
        private ButtonGroup objButtonGroup;
        private ObservableCollection<ButtonGroup> objButtonGroupList;
        private Profile objProfile;
        private string profileNameLocal;
        private bool isDualMode;
        private bool isTopViewActive;
        private GamingModeModel objGamingModeModel;
        private BrightnessModel brightnessModel;
        private LightingModel objLightingModel;

        public NanoleafProfile ()
        {
            // These defaults exist before the file read below, so the profile is usable even when
            // that read fails.
            objButtonGroup = new ButtonGroup();
            objButtonGroupList = new ObservableCollection<ButtonGroup>();
            objGamingModeModel = new GamingModeModel();
            isDualMode = false;
            objProfile = new Profile();
            // A new profile starts with the top view active and dual mode off.
            isTopViewActive = true;
            objLightingModel = new LightingModel();
            brightnessModel = new BrightnessModel();

            try
            {
                // Assembly.Location is the path of the assembly file itself, so the first ".."
                // drops the file name and the second drops its folder. For example,
                // C:\App\bin\Model.dll becomes C:\App\ after GetFullPath, then C:\App after
                // TrimEnd, and the file opened is C:\App/ButtonAssignmentList_NanoLeaf.txt.
                using (StreamReader sr = new StreamReader(Path.GetFullPath(Path.Combine(Assembly.GetExecutingAssembly().Location, @"..\..\"))
                    .TrimEnd('\\') + "/ButtonAssignmentList_NanoLeaf.txt"))
                {

                    string json = sr.ReadToEnd();
                    // The deserialized collection replaces the empty one created above; for an
                    // empty file Json.NET returns null, which leaves GetSetButtonGroup null.
                    this.objButtonGroupList = JsonConvert.DeserializeObject<ObservableCollection<ButtonGroup>>(json);

                }
            }
            catch (Exception ex)
            {
                // Any failure to find, read or parse the file ends up here and leaves
                // objButtonGroupList as it was before the failing step.
                ex.ToString();
            }

        }

        public string ProfileNameLocal
        {
            get { return this.profileNameLocal; }
            set {
                if (this.profileNameLocal != value)
                {
                    var oldValue = this.profileNameLocal;
                    this.profileNameLocal = value;
                    OnPropertyChanged("ProfileNameLocal", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Replacing the list raises GetSetButtonGroup, but changes to its items or to a
        /// ButtonGroup's contents are not reported through this property.
        /// </summary>
        public ObservableCollection<ButtonGroup> GetSetButtonGroup
        {
            get { return this.objButtonGroupList; }
            set {
                if (this.objButtonGroupList != value)
                {
                    var oldValue = objButtonGroupList;
                    this.objButtonGroupList = value;
                    OnPropertyChanged("GetSetButtonGroup", oldValue, value);
                }
            }
        }

        public bool IsDualMode {
            get { return isDualMode; }
            set {
                if (isDualMode != value)
                {
                    var oldValue = isDualMode;
                    isDualMode = value;
                    OnPropertyChanged("IsDualMode", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Setting this also keeps ProfileNameLocal in step with the profile's Name; a null profile
        /// sets the local name to null.
        /// </summary>
        public Profile DeviceProfile {
            get { return this.objProfile; }
            set {
                if (this.objProfile != value)
                {
                    var oldValue = this.objProfile;
                    // ProfileNameLocal takes the new profile's name and raises its own change.
                    this.ProfileNameLocal = value?.Name;
                    // The field is assigned only after ProfileNameLocal has raised its change, so
                    // handlers of that event still read the previous DeviceProfile.
                    this.objProfile = value;
                    OnPropertyChanged("DeviceProfile", oldValue, value);
                }
            }
        }

        public bool IsTopViewActive
        {
            get { return isTopViewActive; }
            set
            {
                if (isTopViewActive != value)
                {
                    var oldValue = isTopViewActive;
                    isTopViewActive = value;
                    OnPropertyChanged("IsTopViewActive", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Replacing the sub-model raises GetGamingMode; edits made inside the existing
        /// GamingModeModel raise nothing here.
        /// </summary>
        public GamingModeModel GetGamingMode
        {
            get { return this.objGamingModeModel; }

            set
            {
                if (this.objGamingModeModel != value)
                {
                    var oldValue = this.objGamingModeModel;
                    this.objGamingModeModel = value;
                    OnPropertyChanged("GetGamingMode", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Like GetGamingMode, only swapping in another LightingModel instance raises GetLighting.
        /// </summary>
        public LightingModel GetLighting
        {
            get { return this.objLightingModel; }
            set
            {
                if (this.objLightingModel != value)
                {
                    var oldValue = this.objLightingModel;
                    this.objLightingModel = value;
                    OnPropertyChanged("GetLighting", oldValue, value);
                }
            }
        }

        public BrightnessModel GetBrightness
        {
            get { return this.brightnessModel; }
            set
            {
                if (this.brightnessModel!= value)
                {
                    var oldValue = this.brightnessModel;
                    this.brightnessModel = value;
                    OnPropertyChanged("GetBrightness", oldValue, value);
                }
            }
        }
    }

    /// <summary>
    /// Declared in the order a device is found and then paired.
    /// </summary>
    public enum NanoleafDetectionStatus
    {
        /// <summary>
        /// INVALID is set to -1 explicitly, so the values that follow count up from 0: SCAN_NEEDED
        /// is 0, SCANNING 1, NOT_FOUND 2, BRIDGE_FOUND 3, PAIRING 4, UNABLE_TO_PAIR 5 and PAIRED 6.
        /// </summary>
        INVALID = -1,
        SCAN_NEEDED,
        SCANNING,
        NOT_FOUND,
        BRIDGE_FOUND,
        PAIRING,
        UNABLE_TO_PAIR,
        PAIRED
    }
}
