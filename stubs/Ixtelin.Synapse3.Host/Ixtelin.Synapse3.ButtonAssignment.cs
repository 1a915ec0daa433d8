// Stand-in for the host app's button-assignment editors (Ixtelin.Synapse3.ButtonAssignment and its .Common,
// ButtonAssignmentFactory and ButtonAssignmentFunctionHelper namespaces): one small editor per function, each showing
// the assignment model it gets as DataContext, the factory that picks the editor, the key-recording helper, and the
// controls of the mouse-assignment panel.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Contract.MappingsLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.ButtonAssignment.Common
{
    /// <summary>A button on one layer (normal or HyperShift).</summary>
    public class ButtonKeyAssignment
    {
        public string ButtonKey { get; set; }
        public bool IsHyperShift { get; set; }
    }
}

namespace Ixtelin.Synapse3.ButtonAssignment
{
    using Ixtelin.Synapse3.ButtonAssignment.Common;

    /// <summary>An editor the customize screen shows for the chosen function.</summary>
    public interface BtnAssignmentScreenInterface
    {
    }

    /// <summary>Editor built from drop-downs and text boxes bound to paths of the assignment model (its DataContext).</summary>
    public abstract class AssignmentEditor : UserControl, BtnAssignmentScreenInterface
    {
        protected readonly StackPanel Fields = new StackPanel();

        protected AssignmentEditor()
        {
            Content = Fields;
        }

        protected void AddChoice(string itemsPath, string selectedPath, string displayPath)
        {
            var choice = new ComboBox { DisplayMemberPath = displayPath };
            choice.SetBinding(ItemsControl.ItemsSourceProperty, itemsPath);
            choice.SetBinding(Selector.SelectedItemProperty, new Binding(selectedPath) { Mode = BindingMode.TwoWay });
            Fields.Children.Add(choice);
        }

        protected TextBox AddTextBox(string path)
        {
            var text = new TextBox();
            text.SetBinding(TextBox.TextProperty, new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            Fields.Children.Add(text);
            return text;
        }

        protected void AddOption(string content, string path)
        {
            var option = new RadioButton { Content = content };
            option.SetBinding(ToggleButton.IsCheckedProperty, new Binding(path) { Mode = BindingMode.TwoWay });
            Fields.Children.Add(option);
        }
    }

    public class DefaultButtonAssignment : AssignmentEditor
    {
        public DefaultButtonAssignment()
        {
            var key = new TextBlock();
            key.SetBinding(TextBlock.TextProperty, "DefaultKey");
            Fields.Children.Add(key);
        }
    }

    public class DisableControl : AssignmentEditor
    {
    }

    public class HypershiftControl : AssignmentEditor
    {
    }

    /// <summary>Records a key: the recorded key name is shown in the text block named txtKeyCode.</summary>
    public class KeyboardFunction : AssignmentEditor
    {
        internal static KeyboardFunction Shown;
        internal readonly CheckBox RecordKey = new CheckBox { Content = "Record a key", IsChecked = true };

        public KeyboardFunction()
        {
            NameScope.SetNameScope(Fields, new NameScope());
            var txtKeyCode = new TextBlock();
            txtKeyCode.SetBinding(TextBlock.TextProperty, "RebindKeyTo");
            Fields.RegisterName("txtKeyCode", txtKeyCode);
            Fields.Children.Add(RecordKey);
            Fields.Children.Add(txtKeyCode);
            Loaded += (s, e) => Shown = this;
            Unloaded += (s, e) => Shown = Shown == this ? null : Shown;
        }

        public void SetFocus() => RecordKey.Focus();
    }

    public class MouseFunction : AssignmentEditor
    {
        public MouseFunction() => AddChoice("Functions", "SelectedFunction", "Function");
    }

    public class MultiMedia : AssignmentEditor
    {
        public MultiMedia() => AddChoice("MultimediaFunctions", "SelectedFunction", "Function");
    }

    public class Windows8Charms : AssignmentEditor
    {
        public Windows8Charms() => AddChoice("CharmsList", "SelectedCharm", "Name");
    }

    public class WindowsShortCuts : AssignmentEditor
    {
        public WindowsShortCuts() => AddChoice("ShortcutsList", "SelectedShortcut", "Shourtcut");
    }

    public class SensitivityFunction : AssignmentEditor
    {
        public SensitivityFunction() => AddChoice("SensitivityTypes", "SelectedType", "Type");
    }

    public class TextFunction : AssignmentEditor
    {
        private readonly TextBox text;

        public TextFunction() => text = AddTextBox("TextValue");

        public bool IsTextBoxFocused() => text.IsKeyboardFocused;
    }

    public class LaunchProgram : AssignmentEditor
    {
        private readonly TextBox website;

        public LaunchProgram()
        {
            AddOption("Program", "SelectedProgram");
            AddTextBox("FileName");
            AddOption("Website", "SelectedWebsite");
            website = AddTextBox("SiteAddress");
        }

        public bool IsWebsiteBoxFocused() => website.IsKeyboardFocused;
    }

    public class AssignMacro : AssignmentEditor
    {
        public AssignMacro()
        {
            AddChoice("AvailableMacros", "SelectedMacro", "Name");
            AddChoice("PlaybackOptions", "SelectedPlybackOption", "Option");
            AddTextBox("RepeatCount");
        }
    }

    public class SwitchProfile : AssignmentEditor
    {
        public SwitchProfile()
        {
            AddChoice("ProfileActions", "SelectedProfileAction", null);
            AddChoice("AllProfiles", "SelectedProfile", "Name");
        }
    }

    public class SwitchLighting : AssignmentEditor
    {
        public SwitchLighting() => AddChoice("AllLightpacs", "SelectedLightpac", "Name");
    }

    /// <summary>The X/Y sensitivity set for the other device.</summary>
    public class MouseDPIModel
    {
        public bool IsXYSensitivity { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public class InterDevice : AssignmentEditor
    {
        public InterDevice()
        {
            AddChoice("ConnectedDevices", "SelectedDevice", "Device.Name");
            AddChoice("Options", "SelectedOption", "Option");
            AddChoice("ProfileActions", "SelectedProfileAction", null);
            AddChoice("ObjSensitivityModel.SensitivityTypes", "ObjSensitivityModel.SelectedType", "Type");
            AddChoice("DeviceProfiles", "SelectedProfile", "Name");
            AddChoice("KeyMappingProfiles", "SelectedKeyMappingProfile", "Name");
        }

        public MouseDPIModel GetMouseDPIModel
        {
            get
            {
                var stage = (DataContext as InterdeviceModel)?.ObjSensitivityModel.Stage ?? new Stage();
                return new MouseDPIModel { IsXYSensitivity = stage.IsXYSensitivityEnabled, X = stage.XValue, Y = stage.YValue };
            }
        }
    }

    /// <summary>Keeps the key each button was rebound to, per layer, and the key being recorded in the editor.</summary>
    public class KeyboardFunctionCommon
    {
        private static readonly Dictionary<string, string> assignments = new Dictionary<string, string>();
        private readonly Action enableSave;
        private readonly Action disableSave;

        public KeyboardFunctionCommon(Action enableSave, Action disableSave)
        {
            this.enableSave = enableSave;
            this.disableSave = disableSave;
        }

        public string RecordedKey { get; private set; }

        public string GetKeyboardFunctionAssignmentValue(ButtonKeyAssignment button) =>
            assignments.TryGetValue(button.ButtonKey + "|" + button.IsHyperShift, out var key) ? key : string.Empty;

        public void SetKeyboardFunctionAssignmentValue(Mapping mapping, string assignment, string buttonKey) =>
            assignments[buttonKey + "|" + mapping.IsHyperShift] = assignment;

        /// <summary>Whether the shown keyboard editor waits for a key.</summary>
        public bool IsKeyRecordingSelected() => KeyboardFunction.Shown?.RecordKey.IsChecked == true;

        /// <summary>The recorded key goes to the shown editor's model, which the unsaved-changes check compares.</summary>
        public void SetTextBoxKey(string key)
        {
            RecordedKey = key;
            if (KeyboardFunction.Shown?.DataContext is KeyboardFunctionModel model)
                model.RebindKeyTo = key;
            (string.IsNullOrEmpty(key) ? disableSave : enableSave)?.Invoke();
        }

        /// <summary>The recorded key is now in the mapping being saved; recording starts over.</summary>
        public void UpdateKeyboardFunctionMapping(Mapping mapping) => RecordedKey = null;
    }

    // The mouse-assignment panel (turbo, DPI stage, scroll wheel).

    public static class VirtualKey
    {
        public const string DPI_KEY = "DPI_KEY";
        public const string MOUSE_WHEEL_UP_KEY = "MOUSE_WHEEL_UP_KEY";
        public const string MOUSE_WHEEL_DOWN_KEY = "MOUSE_WHEEL_DOWN_KEY";
    }

    /// <summary>State of the mouse-assignment panel: the mapping state it shows; its assign buttons follow State.</summary>
    public class AssignmentController : ObservableObjectModel
    {
        public Contract.Mappings.MappingState State { get; private set; }

        public void SetToState(Contract.Mappings.MappingState state)
        {
            State = state;
            UpdateAssignStates();
        }

        public void UpdateAssignStates() => OnPropertyChanged(nameof(State));
    }

    /// <summary>Title of the function an assignment panel edits.</summary>
    public class ButtonHeader : TextBlock
    {
        public string Description
        {
            get => Text;
            set => Text = value;
        }
    }

    /// <summary>Lists functions as buttons.</summary>
    public class FunctionButtonList : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride() => new Button();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is Button;
    }

    /// <summary>The scroll-wheel remap control; its grid holds one button per wheel function, by name.</summary>
    public class RemapScrollWheel : UserControl
    {
        public Grid GrdMWControl { get; } = new Grid();

        public RemapScrollWheel()
        {
            NameScope.SetNameScope(GrdMWControl, new NameScope());
            Content = GrdMWControl;
        }
    }

    /// <summary>The assignment view shown when a function has no assignment; it shows the button's default value.</summary>
    public class DefaultAssignmentUserControl : UserControl
    {
        public DefaultAssignmentUserControl()
        {
            Name = "DefaultAssignmentView";
        }

        public void UpdateAssignmentControl(ButtonModel button) => Content = button?.DefaultValue;
    }

    /// <summary>The empty panel of a hardware key without assignment.</summary>
    public class AssignmentHardWare4 : StackPanel
    {
    }

    public interface IMappingsControllerAbstract
    {
        void UpdateCurrentMappings(IMappingsControllerAbstract source);
    }

    public interface IModePlugin
    {
        void RefreshPanel(string panelName);
    }

    /// <summary>The device plug-in of the mouse panel and the lighting it has selected.</summary>
    public class DevicePlugin
    {
        private static readonly DevicePlugin instance = new DevicePlugin();

        public static DevicePlugin GetInstance() => instance;

        public DeviceChroma GetSelectedDeviceChroma() => Chroma;

        public DeviceChroma Chroma { get; } = new DeviceChroma();
    }

    public class DeviceChroma
    {
        public Contract.Mappings.LightingGroups SelectedCBLightingEffect { get; set; } = new Contract.Mappings.LightingGroups();
    }
}

namespace Ixtelin.Synapse3.ButtonAssignmentFactory
{
    using Ixtelin.Synapse3.ButtonAssignment;

    public static class ButtonAssignmentFactory
    {
        /// <summary>Editor per function, by the resource key of the function's name.</summary>
        private static readonly Dictionary<string, Func<BtnAssignmentScreenInterface>> editors = new Dictionary<string, Func<BtnAssignmentScreenInterface>>
        {
            { "Function_DEFAULT", () => new DefaultButtonAssignment() },
            { "Function_MOUSE_FUNCTION", () => new MouseFunction() },
            { "Function_KEYBOARD_FUNCTION", () => new KeyboardFunction() },
            { "Function_Text", () => new TextFunction() },
            { "Function_SENSITIVITY", () => new SensitivityFunction() },
            { "Function_INTERDEVICE", () => new InterDevice() },
            { "Function_MACRO", () => new AssignMacro() },
            { "Function_SWITCH_PROFILE", () => new SwitchProfile() },
            { "Function_Switch", () => new SwitchLighting() },
            { "Function_LAUNCH_PROGRAM", () => new LaunchProgram() },
            { "Function_MULTIMEDIA", () => new MultiMedia() },
            { "Function_WINDOWS_8_CHARMS", () => new Windows8Charms() },
            { "Function_WINDOWS_SHORTCUTS", () => new WindowsShortCuts() },
            { "Function_DISABLE", () => new DisableControl() },
            { "Function_IXTELIN_HYPERSHIFT", () => new HypershiftControl() },
        };

        /// <summary>A new editor for the function with this (localized) name, or null for an unknown name.</summary>
        public static BtnAssignmentScreenInterface CreateandReturnObj(string functionName)
        {
            var key = editors.Keys.FirstOrDefault(k => string.Equals(Convert.ToString(Application.Current?.TryFindResource(k)), functionName, StringComparison.OrdinalIgnoreCase));
            return key == null ? null : editors[key]();
        }
    }
}

namespace Ixtelin.Synapse3.ButtonAssignmentFunctionHelper
{
    public static class ButtonAssignmentFunctionHelper
    {
        /// <summary>A change can be saved when a button is focused and an edited assignment exists.</summary>
        public static bool ValidateChangeInAssignment(ButtonModel button, IBaseModel assignment) => button != null && assignment != null;

        /// <summary>Drops the macro function from every button when the host has no macro module.</summary>
        public static void HideFunctionBasedOnModulesInstalled(ObservableCollection<ButtonGroup> groups)
        {
            if (UtilityFunctions.pluginListDictionary.ContainsKey(Constants.IXTELIN_MACRO_MODULE))
                return;
            foreach (var button in groups.SelectMany(g => g.ButtonList))
                button.FunctionList?.RemoveAll(f => f.FunctionKey == "MACRO");
        }
    }
}
