// Stand-in for the host app's UI models Ixtelin.Synapse3.Model: button groups and buttons of a customize view and the
// assignment, gaming-mode, brightness and lighting models the plug-in keeps per profile.
using System.Collections.Generic;
using Contract.Common;

namespace Ixtelin.Synapse3.Model
{
    /// <summary>What a button is assigned to (one model type per kind of function).</summary>
    public interface IBaseModel
    {
    }

    public class ButtonGroup
    {
        public List<ButtonModel> ButtonList { get; set; } = new List<ButtonModel>();
    }

    public class ButtonModel
    {
        public string ButtonKey { get; set; }
        public string Assignment { get; set; }
        public string AssignmentValue { get; set; }
        public string DefaultValue { get; set; }
        public string MultimediaAssignmentValue { get; set; }
        public string ArrowKeyAssignmentValue { get; set; }
        public bool IsMapped { get; set; }
        public bool IsFocused { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsVisible { get; set; }
        public bool IsInterDeviceNotConnected { get; set; }
        public IBaseModel ButtonAssignmentModel { get; set; }
    }

    /// <summary>A device the inter-device assignment can target.</summary>
    public class ConnectedDevice
    {
        public Device Device { get; set; }
    }

    public class InterdeviceModel : IBaseModel
    {
        public ConnectedDevice SelectedDevice { get; set; }
    }

    public class HypershiftModel : IBaseModel
    {
    }

    public class DisableModel : IBaseModel
    {
    }

    public class GamingModeModel
    {
    }

    public class BrightnessModel
    {
    }

    public class LightingModel
    {
    }
}
