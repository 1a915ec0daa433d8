// Stand-in for the host app's studio device-control interfaces (Ixtelin.Synapse3.ChromaStudio.ControlInterface):
// the calls the studio canvas makes on a device control.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Contract.Common;
using Contract.LightingEffectsLib;
using Ixtelin.Synapse3.ButtonPresets;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CS.Common;
using Ixtelin.Synapse3.PresetGroups;

namespace Ixtelin.Synapse3.ChromaStudio.ControlInterface
{
    public interface ControlInterface
    {
        void IntializeDevice<T>(int counter, T strip);
        void AssignEffectToLED(KeyValuePair<Device, List<DeviceCell>> objSingleDevice, EffectRegion objRegion, EffectType objEffectType, Color defaultColor, object effectToBeApplied);
        bool checkAllSelected(uint productId, Presets objPreset);
        Path CheckClickedLED(double left, double top, Rect selectedArea);
        void CheckEverything(bool isChecked);
        void CheckPreset(Presets selectedPreset, PresetGroup selectedGroup, string presetName, bool isChecked);
        void ClearEffects();
        List<DeviceLED> GetAllLEDs(DeviceInfo objDevice);
        EffectPropertiesBase.EffectPropertiesBase getSelectedLEDEffect();
        DeviceInfo getSelectedLightZones(object appliedEffect);
        void HighlightSameEffectLED(Path selectedLED);
        void RemoveSelection();
        void ResetCanvas();
        void ResetCnavasDevicesOnChangeEffect(object effectToBeApplied, SolidColorBrush objBrush);
        DeviceInfo ResetKeyboardControl();
        void SelectLED(double left, double top, Rect selectedArea);
        void toggleHoverStyle(bool addStyle);
        void UpdateEffectOnLightZone(SolidColorBrush effectColor, object appliedEffect);
        PresetGroup getQuickSelection(DeviceInfo objDeviceInfo, List<int> ConnectedStrips);
        void Rotate();
        DevPos GetPositioning();
        void SetPositioning(DevPos objPosition);
        List<object> GetProperties();
        void SelectLEDForPenTool(double left, double top, Point selectedPoint);
        void SelectLEDForPaintTool(double left, double top, Point selectedPoint);
        void HighlightSameEffectLEDForPaintTool(Path selectedLED);
        void UndoRedoSelection(DeviceInfo objDevice, bool applySelection);
        DeviceInfo GetSelectedLEDs();
        void UpdateEffectOnLightZone_UndoRedo(DeviceInfo objDevice, SolidColorBrush effectColor, object appliedEffect);
        void updateStateOfLEDs_UndoRedo(DeviceInfo objDevice);
    }

    public interface IControlInterface2
    {
        void UpdateDeviceDetails(DeviceInfo deviceInfo);
    }
}
