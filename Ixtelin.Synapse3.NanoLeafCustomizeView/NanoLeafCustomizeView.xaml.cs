/*
 * Builds the key-customization surface for a device and ties it to the selected profile. At
 * construction, CanvasLoader builds a canvas of key shapes, which is centered inside mainCanvas.
 * Once the control has loaded, each shape is restyled from the selected profile's button groups.
 * The tooltip and mouse handlers match the hovered or clicked element's Name against those
 * buttons. They fill a shared tooltip panel with the key and assignment text, and send clicks to
 * the main window's assignment panel by setting ButtonActionName. Nearly every member casts
 * DataContext, or a passed context, to NanoleafViewModel, so such a context must be in place
 * before Loaded fires or any handler runs.
 */
using Contract.Common;
using NanoleafModel;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Ixtelin.Synapse3.NanoLeafCustomizeView
{
    using NanoleafViewModel = global::Ixtelin.Synapse3.NanoleafViewModel.NanoleafViewModel;

    /// <summary>
    /// Interaction logic for NanoLeafCustomizeView.xaml
    /// </summary>
    public partial class NanoLeafCustomizeView : UserControl, INanoLeafCustomizeView
    {
        private NanoleafHttpClient _nanoleafHttpClient;
        /// <summary>
        /// Created once in LoadCanvas during construction and kept so that GetButtonGroup can hand
        /// JSON parsing to the same loader that built the canvas.
        /// </summary>
        private CanvasLoader _canvasLoader;
        private BrushConverter converter;

        public NanoLeafCustomizeView()
        {
            // InitializeComponent must run first so that mainCanvas exists and FindResource can
            // see this control's resources when LoadCanvas reads them below.
            InitializeComponent();
            converter = new BrushConverter();
            // Styling is deferred to Loaded because AssignmentBinding searches the canvas's child
            // elements and reads DataContext, and neither is ready inside the constructor.
            Loaded += NanoLeafCustomizeView_Loaded;
            _nanoleafHttpClient = new NanoleafHttpClient();
            LoadCanvas();
        }

        /// <summary>
        /// Passes this control's styles and mainCanvas size to CanvasLoader, which returns a canvas
        /// of key shapes to be placed inside mainCanvas.
        /// </summary>
        private void LoadCanvas()
        {
            // FindResource throws if any of the three style keys is missing. Height and Width are
            // the values set on mainCanvas, and they are NaN if it has none, which would spoil the
            // centering in AddCanvas.
            TopViewModel topViewModel = new TopViewModel()
            {
                BorderStyle = (Style)this.FindResource("BlockView"),
                RectangleStyle = (Style)this.FindResource("CustomizeDualRectangle"),
                GridStyle = (Style)this.FindResource("CustomizeGrid"),
                CanvasHeight = mainCanvas.Height,
                CanvasWidth = mainCanvas.Width
            };

            _canvasLoader = new CanvasLoader(topViewModel);
            var canvas = _canvasLoader.GetCanvas();
            AddCanvas(canvas);
        }

        /// <summary>
        /// Centers the child canvas by offsetting it by half the leftover space on each axis. For
        /// example, a 600-wide child in an 800-wide mainCanvas gets Left = (800 - 600) / 2 = 100.
        /// </summary>
        private void AddCanvas(Canvas canvas)
        {
            Canvas.SetTop(canvas, (mainCanvas.Height - canvas.Height) / 2);
            Canvas.SetLeft(canvas, (mainCanvas.Width - canvas.Width) / 2);
            mainCanvas.Children.Add(canvas);
        }

        /// <summary>
        /// Runs AssignmentBinding once the control is in the tree, so the first restyle happens
        /// after DataContext has been inherited or set.
        /// </summary>
        private void NanoLeafCustomizeView_Loaded(object sender, RoutedEventArgs e)
        {
            AssignmentBinding();
        }

        /// <summary>
        /// Assignment Binding
        /// </summary>
        public void AssignmentBinding()
        {
            // With no selected profile nothing is restyled; a DataContext that is null or not a
            // NanoleafViewModel makes this access throw.
            if (((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile != null)
            {
                // Dual mode is read from the view model's SelectedProfile while the buttons come
                // from NanoleafModel.SelectedProfile; SetSelectedProfile assigns the same instance
                // to both, so they normally agree.
                var isDualMode = ((NanoleafViewModel)this.DataContext).SelectedProfile.IsDualMode;

                foreach (var objgrp in ((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile.GetSetButtonGroup)
                {
                    foreach (ButtonModel btnDetails in objgrp.ButtonList)
                    {
                        // Elements are matched by Name against ButtonKey. FirstOrDefault gives
                        // null when nothing carries that name, and the Border is passed on as is
                        // even then.
                        var borderElement = this.mainCanvas
                                    .FindVisualChildren<Border>()
                                     .FirstOrDefault(b => b.Name == btnDetails.ButtonKey);

                        var rectElement = this.mainCanvas
                                    .FindVisualChildren<Rectangle>()
                                     .FirstOrDefault(b => b.Name == btnDetails.ButtonKey);

                        // Only Rectangle shapes get the style swap; a button with no matching
                        // Rectangle keeps whatever style it has and is styled only through its
                        // Border.
                        if (rectElement != null)
                        {
                            rectElement.Style = btnDetails.IsMapped ? (Style)this.FindResource("CustomizeMappedRectangle") : (Style)this.FindResource("CustomizeDualRectangle");
                        }

                        // The three literal false arguments are fixed for this view, while the
                        // multimedia and arrow-key flags are true only when the matching
                        // assignment value is non-empty.
                        UtilityFunctions.UpdateMappedKeyStyleForSystem(
                                borderElement,
                                isDualMode,
                                btnDetails.IsMapped,
                                btnDetails.IsFocused,
                                btnDetails.IsDisabled,
                                false,
                                false,
                                false,
                                !String.IsNullOrEmpty(btnDetails.MultimediaAssignmentValue),
                                !String.IsNullOrEmpty(btnDetails.ArrowKeyAssignmentValue),
                                btnDetails.IsInterDeviceNotConnected
                           );
                    }
                }
            }
        }

        /// <summary>
        /// Open Tooltip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenTooltip(object sender, ToolTipEventArgs e)
        {
            if (((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile != null)
            {
                // The sender's Name is the ButtonKey to look for; every group is scanned, and the
                // loop does not stop at the first match, so if two buttons share a key the last
                // one written wins.
                FrameworkElement button = (FrameworkElement)sender;
                foreach (var groups in ((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile.GetSetButtonGroup)
                {
                    foreach (var btn in groups.ButtonList)
                    {
                        if (btn.ButtonKey == button.Name)
                        {
                            // The panel comes from resources and is changed in place, so each
                            // hover first hides every block and then turns on only the ones its
                            // case needs.
                            StackPanel myStackPanelObject = (StackPanel)this.FindResource("KeyToolTipPanel");
                            if (myStackPanelObject != null)
                            {
                                // Enabled buttons take this branch, and disabled buttons take the
                                // else branch below, which shows only Hypershift and Disable
                                // assignments.
                                if (!btn.IsDisabled)
                                {
                                    TextBlock KeyValue = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "KeyValue");
                                    TextBlock KeyAssignment = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "KeyAssignment");
                                    TextBlock KeyAssignmentValue = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "KeyAssignmentValue");
                                    TextBlock InfoMsg = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "InfoMsg");
                                    TextBlock InterDeviceName = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "InterDeviceName");
                                    TextBlock ErrorMsg = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "ErrorMsg");

                                    // Hiding all six blocks first clears leftovers from a previous
                                    // hover, such as an error or info line, before the blocks for
                                    // this button are shown.
                                    KeyValue.Visibility = Visibility.Hidden;
                                    KeyAssignment.Visibility = Visibility.Hidden;
                                    KeyAssignmentValue.Visibility = Visibility.Hidden;
                                    InfoMsg.Visibility = Visibility.Hidden;
                                    InterDeviceName.Visibility = Visibility.Hidden;
                                    ErrorMsg.Visibility = Visibility.Hidden;
                                    // An interdevice assignment also shows the name of the target
                                    // device, which is looked up as a resource keyed by product
                                    // and edition IDs joined with an underscore; for example,
                                    // product 12 and edition 3 give the key "12_3".
                                    if (btn.ButtonAssignmentModel is InterdeviceModel)
                                    {
                                        InterDeviceName.Visibility = Visibility.Visible;
                                        var device = ((InterdeviceModel)btn.ButtonAssignmentModel).SelectedDevice.Device;
                                        string deviceName = Application.Current.TryFindResource(device.Product_ID + "_" + device.Edition_ID)?.ToString();
                                        // When no name resource exists yet and the product ID is
                                        // non-zero, the device's resources are added and the
                                        // lookup is run again; if it is still empty the
                                        // DeviceNotFound text is used instead.
                                        if (deviceName == null && device.Product_ID != 0)
                                        {
                                            UtilityFunctions.AddDeviceResources(device);
                                        }
                                        if (!string.IsNullOrEmpty(Application.Current.TryFindResource(device.Product_ID + "_" + device.Edition_ID)?.ToString()))
                                        {
                                            InterDeviceName.Text = Application.Current.TryFindResource(device.Product_ID + "_" + device.Edition_ID)?.ToString();
                                        }
                                        else
                                        {
                                            InterDeviceName.Text = Application.Current.FindResource("DeviceNotFound").ToString();
                                        }
                                        // Moves the tooltip up by 60 units so the extra
                                        // device-name line fits; the disconnected case below uses
                                        // 70.
                                        ToolTipService.SetVerticalOffset(button, -60);
                                    }
                                    // Shows the three key blocks only when all four blocks were
                                    // found, so a panel missing any of them stays fully hidden.
                                    if (KeyValue != null && KeyAssignment != null && KeyAssignmentValue != null && InfoMsg != null)
                                    {
                                        KeyValue.Visibility = Visibility.Visible;
                                        KeyAssignment.Visibility = Visibility.Visible;
                                        KeyAssignmentValue.Visibility = Visibility.Visible;

                                        // The Windows key shows its default value as both the key
                                        // and the value, and it gets the cannotRemapped info line.
                                        if (btn?.ButtonKey == "Key_Window")
                                        {
                                            InfoMsg.Visibility = Visibility.Visible;
                                            KeyValue.Text = btn?.DefaultValue?.ToUpper();
                                            KeyAssignment.Text = btn.Assignment;
                                            KeyAssignmentValue.Text = btn.DefaultValue;
                                            InfoMsg.Text = Application.Current.FindResource("cannotRemapped")?.ToString();
                                        }
                                        else if (btn?.ButtonKey == "Key_Function")
                                        {
                                            InfoMsg.Visibility = Visibility.Visible;
                                            KeyValue.Text = btn?.DefaultValue?.ToUpper();
                                            KeyAssignment.Text = Application.Current.FindResource("IXTELIN_HYPERSHIFT")?.ToString();
                                            KeyAssignmentValue.Text = Application.Current.FindResource("IXTELIN_HYPERSHIFT")?.ToString();
                                            InfoMsg.Text = Application.Current.FindResource("cannotRemapped")?.ToString();
                                        }
                                        else if (!btn.IsVisible)
                                        {
                                            InfoMsg.Visibility = Visibility.Visible;
                                            KeyValue.Text = btn?.DefaultValue?.ToUpper();
                                            KeyAssignment.Text = btn.Assignment.ToUpper();

                                            if (btn.Assignment.ToUpper() == "DEFAULT")
                                            {
                                                KeyAssignmentValue.Text = btn.AssignmentValue;
                                            }
                                            else
                                            {
                                                KeyAssignmentValue.Text = btn.DefaultValue;
                                            }
                                            InfoMsg.Text = Application.Current.FindResource("cannotRemapped")?.ToString();
                                        }
                                        else if (btn.IsInterDeviceNotConnected)
                                        {
                                            ErrorMsg.Visibility = Visibility.Visible;
                                            KeyValue.Text = btn?.DefaultValue?.ToUpper();
                                            KeyAssignment.Text = btn.Assignment;
                                            KeyAssignmentValue.Text = btn.AssignmentValue;
                                            ErrorMsg.Text = Application.Current.FindResource("DeviceNotConnected")?.ToString();
                                            ToolTipService.SetVerticalOffset(button, -70);
                                        }
                                        else
                                        {
                                            // A "Panel_" prefix in the key becomes the localized
                                            // Panel word plus a space. For example, "Panel_3"
                                            // becomes "PANEL 3" if the resource reads "Panel", or
                                            // " 3" if it is missing, since Convert.ToString of
                                            // null gives an empty string.
                                            var result = btn.ButtonKey;
                                            result = result?.Replace("Panel_", string.Format("{0} ", Convert.ToString(Application.Current.TryFindResource("Panel"))));
                                            KeyValue.Text = result?.ToUpper();
                                            // For a mapped button, the assignment is uppercased
                                            // only when it differs from the value, compared
                                            // without regard to case; either way AssignmentValue
                                            // is shown as the value.
                                            if (btn.IsMapped)
                                            {
                                                if (btn.AssignmentValue.ToLower() == btn.Assignment.ToLower())
                                                {
                                                    KeyAssignment.Text = btn.Assignment;
                                                    KeyAssignmentValue.Text = btn.AssignmentValue;
                                                }
                                                else
                                                {
                                                    KeyAssignment.Text = btn.Assignment.ToUpper();
                                                    KeyAssignmentValue.Text = btn.AssignmentValue;

                                                }
                                            }
                                            else
                                            {
                                                KeyAssignment.Text = btn.Assignment.ToUpper();
                                                if (btn.Assignment.ToUpper() == "DEFAULT")
                                                {
                                                    KeyAssignmentValue.Text = btn.AssignmentValue;
                                                }
                                                else
                                                {
                                                    KeyAssignmentValue.Text = btn.DefaultValue;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Only four blocks are looked up here, so the InterDeviceName
                                    // and ErrorMsg visibility left by an earlier hover is not
                                    // reset on this path.
                                    TextBlock KeyValue = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "KeyValue");
                                    TextBlock KeyAssignment = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "KeyAssignment");
                                    TextBlock KeyAssignmentValue = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "KeyAssignmentValue");
                                    TextBlock InfoMsg = (TextBlock)UtilityFunctions.FindChild(myStackPanelObject, "InfoMsg");
                                    KeyValue.Visibility = Visibility.Hidden;
                                    KeyAssignment.Visibility = Visibility.Hidden;
                                    KeyAssignmentValue.Visibility = Visibility.Hidden;
                                    InfoMsg.Visibility = Visibility.Hidden;
                                    if (KeyValue != null && KeyAssignment != null && KeyAssignmentValue != null && InfoMsg != null)
                                    {
                                        KeyValue.Visibility = Visibility.Visible;
                                        KeyAssignment.Visibility = Visibility.Visible;
                                        KeyAssignmentValue.Visibility = Visibility.Visible;
                                        // For a disabled button, text is written only when it
                                        // holds a Hypershift or Disable assignment. For any other
                                        // model the blocks are hidden again and the loop moves on.
                                        if (!((btn.ButtonAssignmentModel is HypershiftModel) || (btn.ButtonAssignmentModel is DisableModel)))
                                        {
                                            KeyValue.Visibility = KeyAssignment.Visibility = KeyAssignmentValue.Visibility = Visibility.Hidden;
                                            continue;
                                        }

                                        // For Hypershift or Disable, the raw ButtonKey is shown
                                        // uppercased, and the assignment text follows the same
                                        // case comparison used for mapped buttons.
                                        KeyValue.Text = btn.ButtonKey?.ToUpper();

                                        if (btn.AssignmentValue.ToLower() == btn.Assignment.ToLower())
                                        {
                                            KeyAssignment.Text = btn.Assignment;
                                            KeyAssignmentValue.Text = btn.AssignmentValue;
                                        }
                                        else
                                        {
                                            KeyAssignment.Text = btn.Assignment.ToUpper();
                                            KeyAssignmentValue.Text = btn.AssignmentValue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a click on a key Border to the main window's assignment panel by updating
        /// NanoleafModel.ButtonActionName and, when needed, IsButtonActionVisible; the sender must
        /// be a Border.
        /// </summary>
        private void MouseClick(object sender, MouseButtonEventArgs e)
        {
            if (((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile != null && ((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile.GetSetButtonGroup.Count > 0)
            {
                Border ButtonAction = (Border)sender;
                // Windows and Function keys cannot be remapped, so their clicks are marked handled
                // and go no further, matching their cannotRemapped tooltip.
                if (ButtonAction.Name == "Key_Window" || ButtonAction.Name == "Key_Function")
                {
                    e.Handled = true;
                    return;
                }
                else
                {
                    if (((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile.GetSetButtonGroup.Count > 0)
                    {
                        // These controls are found by name in the main window, and each may be
                        // null; only the button list is checked before use here.
                        StackPanel pnlButtonAssignments = UtilityFunctions.FindElementByName<StackPanel>(Application.Current.MainWindow, "pnlButtonAssignments");
                        ListBox ButtonAssignmentFunctions = UtilityFunctions.FindElementByName<ListBox>(Application.Current.MainWindow, "ButtonAssignmentFunctions");
                        ListBox lstButtonList = UtilityFunctions.FindElementByName<ListBox>(Application.Current.MainWindow, "lstButtonList");
                        // Only the first group's ButtonList is searched, matching the Name against
                        // ButtonKey without regard to case; the guard above ensures that at least
                        // one group exists.
                        ButtonModel btnDetails = ((NanoleafViewModel)this.DataContext)
                                                        .NanoleafModel.SelectedProfile.GetSetButtonGroup
                                                        .FirstOrDefault()
                                                        .ButtonList.Where(u => u.ButtonKey.ToLower() == ButtonAction.Name.ToLower())
                                                        .FirstOrDefault();
                        var objSelectedProfile = ((NanoleafViewModel)this.DataContext)?.NanoleafModel?.SelectedProfile;
                        if (objSelectedProfile == null)
                        {
                            return;
                        }
                        // In dual mode, or when opened from a macro, clicks on hidden buttons are
                        // ignored.
                        if (objSelectedProfile.IsDualMode || ((NanoleafViewModel)this.DataContext).NanoleafModel.IsFromMacro)
                        {
                            if (btnDetails != null && !btnDetails.IsVisible)
                            {
                                return;
                            }
                        }

                        if (btnDetails != null)
                        {
                            // A Hypershift key in dual mode swallows the click so its assignment
                            // cannot be opened.
                            if (btnDetails.ButtonAssignmentModel is HypershiftModel
                                     && ((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile.IsDualMode)
                            {
                                e.Handled = true;
                                return;
                            }

                            if (lstButtonList != null)
                            {
                                lstButtonList.ScrollIntoView(btnDetails);
                            }

                            // The branch opens the mapping panel unless the button is disabled and
                            // also has the key "Key_Left_ALt"; that one case takes the else path,
                            // which closes the panel.
                            if (!btnDetails.IsDisabled || btnDetails.ButtonKey != "Key_Left_ALt")
                            {
                                // ShowHideButtonMapping runs only when visibility actually
                                // changes, so repeated clicks do not reopen an open panel.
                                if (!((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible)
                                {
                                    ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible = true;
                                    UtilityFunctions.ShowHideButtonMapping(pnlButtonAssignments, true, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, null, 227);
                                }
                                ((NanoleafViewModel)this.DataContext).NanoleafModel.ButtonActionName = "dummy";
                                ((NanoleafViewModel)this.DataContext).NanoleafModel.ButtonActionName = ButtonAction.Name;
                            }
                            else
                            {
                                if (((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible)
                                {
                                    ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible = false;
                                    UtilityFunctions.ShowHideButtonMapping(pnlButtonAssignments, false, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel)this.DataContext).NanoleafModel.IsButtonActionVisible, null, 227);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the flag to the context passed in, not to this control's DataContext.
        /// </summary>
        public void SetIsFromMacro(Boolean isFromMacro, Object datacontext)
        {
            ((NanoleafViewModel)datacontext).NanoleafModel.IsFromMacro = isFromMacro;
        }

        public void SetMacroName(string macroName)
        { }
        /// <summary>
        /// Returns this control so callers that hold only the interface can place it in their
        /// layout.
        /// </summary>
        public UserControl GetUserContrl()
        {
            return this;
        }

        /// <summary>
        /// Clears the view model's own GetProfileList.
        /// </summary>
        public void ClearProfileList()
        {
            ((NanoleafViewModel)this.DataContext).GetProfileList.Clear();
        }

        /// <summary>
        /// Wraps the Profile in a new NanoleafProfile with its name copied and assigns that one
        /// instance to both selected-profile slots, so AssignmentBinding reads dual mode and
        /// buttons from the same object.
        /// </summary>
        public void SetSelectedProfile(Profile objProfile, Object datacontext)
        {
            var selectedProfile = new NanoleafProfile() { DeviceProfile = objProfile, ProfileNameLocal = objProfile.Name };
            ((NanoleafViewModel)datacontext).NanoleafModel.SelectedProfile = selectedProfile;
            ((NanoleafViewModel)datacontext).SelectedProfile = selectedProfile;
        }

        public void SetDataContext(object objDataContext)
        {
            this.DataContext = objDataContext;
        }

        /// <summary>
        /// Throws when no profile is selected, because SelectedProfile is dereferenced without a
        /// check.
        /// </summary>
        public Profile GetSelectedProfile()
        {
            return ((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile.DeviceProfile;
        }

        public object GetDeviceObject()
        {
            return (((NanoleafViewModel)this.DataContext).NanoleafModel);
        }

        /// <summary>
        /// Adds a new wrapper to NanoleafModel.GetProfileList; the same Profile added twice gives
        /// two entries.
        /// </summary>
        public void AddProfileInProfileList(Profile objProfile, object datacontext)
        {
            var objSelectedProfile = new NanoleafProfile() { DeviceProfile = objProfile, ProfileNameLocal = objProfile.Name };
            ((NanoleafViewModel)datacontext).NanoleafModel.GetProfileList.Add(objSelectedProfile);
        }

        public bool GetIsFromMacro(object datacontext)
        {
            return ((NanoleafViewModel)datacontext).NanoleafModel.IsFromMacro;
        }

        /// <summary>
        /// Adopts the passed context as DataContext only if none is set yet, then reads
        /// ButtonActionName from the passed context.
        /// </summary>
        public string GetButtonActionName(object datacontext)
        {
            if (this.DataContext == null)
            {
                this.DataContext = datacontext;
            }
            return ((NanoleafViewModel)datacontext).NanoleafModel.ButtonActionName;
        }

        /// <summary>
        /// Reads the groups through this control's DataContext and its selected profile, which must
        /// both be set.
        /// </summary>
        public object GetSetButtonGroup(object datacontext)
        {
            return ((NanoleafViewModel)this.DataContext).NanoleafModel.SelectedProfile.GetSetButtonGroup;
        }

        public void SetIsDual(bool isDual, object datacontext)
        {
            ((NanoleafViewModel)datacontext).SelectedProfile.IsDualMode = isDual;
        }

        private void GetKeyMappings(ObservableCollection<ButtonGroup> objGroups, bool isHyperShift)
        {
        }

        /// <summary>
        /// Runs synchronously on the UI thread through Dispatcher.Invoke, since it replaces the
        /// selected profile that the bound UI reads.
        /// </summary>
        public void SetProfileOnProfileChangeMapping(Guid profileID,object datacontext)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The profile must already be in NanoleafModel.GetProfileList; if no entry has
                // this ProfileId, FirstOrDefault returns null and the next statement throws.
                var objTempSelectedProfile = ((NanoleafViewModel)this.DataContext).NanoleafModel.GetProfileList
                                                    .FirstOrDefault(p => p.DeviceProfile.ProfileId == profileID);

                // A fresh wrapper is built around the found DeviceProfile, as in
                // SetSelectedProfile, so both selected-profile slots again share one instance.
                var selectedProfile = new NanoleafProfile()
                {
                    DeviceProfile = objTempSelectedProfile.DeviceProfile,
                    ProfileNameLocal = objTempSelectedProfile.DeviceProfile.Name
                };

                ((NanoleafViewModel)datacontext).NanoleafModel.SelectedProfile = selectedProfile;
                ((NanoleafViewModel)datacontext).SelectedProfile = selectedProfile;
            });
        }

        /// <summary>
        /// Hands JSON parsing to the CanvasLoader made in the constructor, so it can be called as
        /// soon as the control exists.
        /// </summary>
        public ObservableCollection<ButtonGroup> GetButtonGroup(string btnGroupListJson)
        {
            return _canvasLoader.GetButtonGroup(btnGroupListJson);
        }
    }

    /// <summary>
    /// Extends ICustomizeView with GetButtonGroup, which turns a JSON string into the button groups
    /// used by the profiles.
    /// </summary>
    public interface INanoLeafCustomizeView : ICustomizeView
    {
        ObservableCollection<ButtonGroup> GetButtonGroup(string btnGroupListJson);
    }
}
