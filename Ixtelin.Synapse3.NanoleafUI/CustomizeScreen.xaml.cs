/*
 * Keeps the customize screen in step with its view model and with outside events: gaming-mode key
 * settings, devices being plugged or unplugged, profile switches reported by a device, global
 * keyboard hooks and model property changes. Key recording uses two hook handlers and a 70 ms
 * timer that share the pressedKeyName, scanCode, virtualKey, modifier, extendedKey and _timer
 * fields. Key-down builds the label, and whichever of key-up or the timer tick comes first writes
 * it into the keyboard-function view and tears the timer down. Profile and button-selection
 * changes arrive through the model's PropertyChanged handler, which queues UI work on the
 * dispatcher and builds the assignment string passed to DisplayUI.
 */
using Contract.Common;
using Contract.Mappings;
using Ixtelin.Synapse3.ButtonAssignment;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CommonResources.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.NanoLeafCustomizeView;
using Ixtelin.Synapse3.NanoleafViewModel;
using Ixtelin.Synapse3.ProfileControl;
using Ixtelin.Synapse3.SaveRemappedButton;
using Ixtelin.Synapse3.ViewModel;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Keyboard = System.Windows.Input.Keyboard;
using Application = System.Windows.Application;

namespace Ixtelin.Synapse3.NanoleafUI
{
    public partial class CustomizeScreen : System.Windows.Controls.UserControl, IMacro
    {
        /// <summary>
        /// Copies four gaming-mode settings from the gaming mode control into the selected
        /// profile's gaming-mode object, then rebinds the customize view.
        /// </summary>
        private void GamingModeControl_UpdateDisableKeys(int state, bool windowsKey, bool isAltTabKey, bool isAltF4Key, bool isGameRunning)
        {
            objNanoLeafVM.SelectedProfile.GetGamingMode.GamingModeState = state;
            objNanoLeafVM.SelectedProfile.GetGamingMode.IsDisableWindowsKey = windowsKey;
            objNanoLeafVM.SelectedProfile.GetGamingMode.IsDisableAltTab = isAltTabKey;
            objNanoLeafVM.SelectedProfile.GetGamingMode.IsDisableAltF4 = isAltF4Key;
            // AssignmentBinding runs only after all four fields are written, so the view reads the
            // complete new state rather than a partial one.
            NanoLeafCustomizeViewControl.AssignmentBinding(); 
        }

        /// <summary>
        /// Refreshes key status and view bindings when the plugged-device collection changes and
        /// some button's assignment depends on another device. Nothing happens while DataContext is
        /// null. On Add, the refresh needs a button flagged IsInterDeviceNotConnected; on any other
        /// action (Remove, Replace, Move, Reset) it needs a button holding an InterdeviceModel
        /// assignment. The refresh runs at most once per event, because the first match returns.
        /// </summary>
        private void PlugedDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (DataContext != null)
            {
                    if (e.Action == NotifyCollectionChangedAction.Add)
                    {
                        // DataContext is cast to NanoleafViewModel, so any other DataContext type
                        // throws InvalidCastException here; every button of every group in the
                        // selected profile is scanned until the first match.
                        foreach (Ixtelin.Synapse3.Model.ButtonGroup objgroup in ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.SelectedProfile.GetSetButtonGroup)
                        {
                            foreach (Ixtelin.Synapse3.Model.ButtonModel objButtonModel in objgroup.ButtonList)
                            {
                                if (objButtonModel.IsInterDeviceNotConnected)
                                {
                                    // The dual-mode flag is read through the objNanoLeafVM field,
                                    // not through the DataContext that was searched.
                                    LoadKeysStatus(objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode);
                                    this.NanoLeafCustomizeViewControl.AssignmentBinding();
                                    // Returning leaves both loops at once, so a single refresh
                                    // covers every affected button.
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Here the test is the assignment type rather than the not-connected flag,
                        // so any button mapped through InterdeviceModel triggers the refresh
                        // whatever its connection flag says.
                        foreach (Ixtelin.Synapse3.Model.ButtonGroup objgroup in ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.SelectedProfile.GetSetButtonGroup)
                        {
                            foreach (Ixtelin.Synapse3.Model.ButtonModel objButtonModel in objgroup.ButtonList)
                            {
                                if (objButtonModel.ButtonAssignmentModel is Ixtelin.Synapse3.Model.InterdeviceModel)
                                {
                                    LoadKeysStatus(objNanoLeafVM.NanoleafModel.SelectedProfile.IsDualMode);
                                    this.NanoLeafCustomizeViewControl.AssignmentBinding();
                                    return;
                                }
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Handles a profile change reported for a device by selecting the profile whose ProfileId
        /// equals guid, in both the model and the profile control. Dispatcher.Invoke runs the body
        /// synchronously on the application's UI thread, so the calling thread waits until it
        /// finishes.
        /// </summary>
        private void Dec_OnProfileChanged(Device device, Guid guid)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Nothing changes while the sub-menu tab control has no selected item.
                if (tbPluginSubMenu.SelectedItem != null)
                {
                    // FirstOrDefault yields null for a guid with no matching profile, and the
                    // event is then ignored.
                    var selectedProfile = ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.GetProfileList.FirstOrDefault(p => p.DeviceProfile.ProfileId == guid);
                    // IsCallFromUI is false while SelectedProfile is assigned, so the
                    // SelectedProfile branch of GetNanoLeaf_PropertyChanged skips
                    // objProfileControllerClient.Set through its !IsCallFromUI short-circuit; that
                    // test comes before the branch's first await. The flag is then set back to
                    // true for later UI-driven selections.
                    if (selectedProfile != null)
                    {
                        ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsCallFromUI = false;
                        ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.SelectedProfile = selectedProfile;
                        ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsCallFromUI = true;
                        // The profile control shows the new profile's name, matching the model.
                        this.custProfile.SetProfile(selectedProfile.DeviceProfile.Name);
                    }
                }
            });
        }
        /// <summary>
        /// Reports whether keyboard input currently belongs to this application: the foreground
        /// window must be owned by the current process and the profile window must not have focus.
        /// GetWindowThreadProcessId fills activeProcId with the id of the process owning that
        /// window.
        /// </summary>
        public bool ApplicationIsActivated()
        {
            //Gets an hwnd that represents the last-active window that receives keyboard input in 
            var activeHwnd = GetForegroundWindow();
            if (activeHwnd == IntPtr.Zero)
            {
                // No window is currently activated
                return false;
            }
            else
            {
                var procId = Process.GetCurrentProcess().Id;
                Int32 activeProcId;
                GetWindowThreadProcessId(activeHwnd, out activeProcId);
                // Both hook handlers call this first, so keys typed while another program is in
                // front, or while the profile window has focus, are not recorded.
                return activeProcId == procId && !custProfile.IsProfileWindowFocused();
            }
        }

        /// <summary>
        /// Global key-up hook. When this application is active and the event passes ValidateKeyUp,
        /// it writes the label that key-down built and stops the pending timer. If release comes
        /// within 70 ms, the label shown is the combination held at release.
        /// </summary>
        private void GlobalHook_KeyUpExt(object sender, Gma.System.MouseKeyHook.KeyEventArgsExt e)
        {
          
                if (ApplicationIsActivated()) 
                {

                    if (UtilityFunctions.ValidateKeyUp(e))
                    {
                        // The ?. guard means an empty assignment panel (Content null) skips
                        // everything, and the timer is then left for its own tick to stop.
                        if (!string.IsNullOrEmpty(ButtonAssignmentContent.Content?.ToString()))
                        {
                            // Only the keyboard-function view records keys; for any other
                            // assignment content the key-up is ignored and the timer stops at
                            // its first tick.
                            if (ButtonAssignmentContent.Content.GetType() ==
                                typeof(Ixtelin.Synapse3.ButtonAssignment.KeyboardFunction))
                            {
                                // An empty label means no key name was built, and nothing is
                                // written.
                                if (!string.IsNullOrEmpty(pressedKeyName))
                                {
                                    // Writing also needs
                                    // _keyboardFunctionCommon.IsKeyRecordingSelected() to return
                                    // true.
                                    if (_keyboardFunctionCommon.IsKeyRecordingSelected())
                                    {
                                        // SetKeyCodeVal updates both the visible text block and
                                        // _keyboardFunctionCommon; EnableCancelSaveButton then
                                        // runs for the changed key.
                                        SetKeyCodeVal(pressedKeyName);
                                        EnableCancelSaveButton();
                                    }
                                }

                                // Stopping here clears _timer, so a tick that fires or is already
                                // queued afterwards does nothing and the label is not written
                                // twice for one press.
                                StopKeyDownTimer();
                            }
                        }
                    }
                
                }

        }
        /// <summary>
        /// Global key-down hook. While this application is active, it moves keyboard focus to the
        /// cancel button. For a non-special key it stores the scan code, virtual key, modifier and
        /// extended-key state, rebuilds pressedKeyName from the key name and the modifiers held,
        /// and starts the 70 ms timer if none is running. Special keys are swallowed by setting
        /// Handled.
        /// </summary>
        private void GlobalHook_KeyDownExt(object sender, Gma.System.MouseKeyHook.KeyEventArgsExt e)
        {
            if (ApplicationIsActivated())
            {
                
                // IsHandleKeyDown decides whether this event is suppressed for other applications;
                // the rest of the handler runs either way.
                if (UtilityFunctions.IsHandleKeyDown(e))
                { e.Handled = true; }

                // Keyboard focus moves to btnButtonAssignmentCancel on every key-down, special or
                // not.
                Keyboard.Focus(btnButtonAssignmentCancel);
                if (!UtilityFunctions.CheckSpecialKeyPress(e.KeyCode))
                {
                // The label is reset on every non-special key press, so each press builds it from
                // scratch from the modifiers held right now.
                pressedKeyName = string.Empty;

                    // These fields hold the last non-special key pressed and are overwritten on
                    // each such press.
                    scanCode = (ushort)e.ScanCode;
                    virtualKey = (ushort)e.KeyCode;
                    // The same int from GetRzModifierForMappings becomes the modifier value here
                    // and is used again below to look up the modifier name.
                    int val = global::Synapse3.Macros.Common.Utilities.RzKeyConverter.GetRzModifierForMappings((int)e.KeyCode);
                    modifier = (Contract.MappingsLib.Modifier)val;
                    // The hook's IsExtended flag adds the Extended modifier bit, and the key-name
                    // lookup below receives that bit, since one scan code can name different keys
                    // with and without it. extendedKey is KeyPadDivide for every extended key.
                    if (e.IsExtended)
                    {
                        extendedKey = Contract.MappingsLib.ExtendedKey.KeyPadDivide;
                        modifier |= Contract.MappingsLib.Modifier.Extended;
                    }
                    else
                    {
                        extendedKey = Contract.MappingsLib.ExtendedKey.Not4Ext;
                    }
                    var scanModName = string.Empty;
                    var keyName = string.Empty;
                // F22 and F24 get no name, so keyName stays empty for them; Left Ctrl is also left
                // out of their label below.
                if (e.KeyCode != System.Windows.Forms.Keys.F22 && e.KeyCode != System.Windows.Forms.Keys.F24)
                {
                    // When GetRzModifierName returns a non-empty name, the label is later replaced
                    // by keyName alone.
                    scanModName = global::Synapse3.Macros.Common.Utilities.RzKeyConverter.GetRzModifierName(val);
                    // keyName is the modifier name followed by the key name from _keyLib for the
                    // current device's Layout, so another layout can give the same scan code a
                    // different name.
                    keyName = scanModName + _keyLib.GetKeyName(scanCode, modifier.HasFlag(Contract.MappingsLib.Modifier.Extended), ApplicationSetting._instance.CurrentDevice.Layout);
                }

                // Modifiers are appended in a fixed order (Shift, Right Shift, Ctrl, Right Ctrl,
                // Alt, Right Alt), read from live WPF keyboard state rather than from the hook
                // event. For example, with Left Shift and Left Ctrl held, a key named K and an
                // empty scanModName, the label becomes "Shift + Ctrl + K".
                if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                    if (!pressedKeyName.Contains("Shift"))
                    {
                        pressedKeyName += "Shift + ";
                    }
                }
                    if (Keyboard.IsKeyDown(Key.RightShift))
                    {
                    if (!pressedKeyName.Contains("Right Shift"))
                    {
                        pressedKeyName += "Right Shift + ";
                    }
                }

                if (Keyboard.IsKeyDown(Key.LeftCtrl))
                {
                    // Left Ctrl is left out of the label when the key itself is F22 or F24.
                    if (e.KeyCode != System.Windows.Forms.Keys.F22 && e.KeyCode != System.Windows.Forms.Keys.F24)
                    {
                        if (!pressedKeyName.Contains("Ctrl"))
                        {
                            pressedKeyName += "Ctrl + ";
                        }
                    }
                }
                    if (Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                    if (!pressedKeyName.Contains("Right Ctrl"))
                    {
                        pressedKeyName += "Right Ctrl + ";
                    }
                }

                    if (Keyboard.IsKeyDown(Key.LeftAlt))
                    {
                    if (!pressedKeyName.Contains("Alt"))
                    {
                        pressedKeyName += "Alt + ";
                    }
                }

                    if (Keyboard.IsKeyDown(Key.RightAlt))
                    {
                    if (!pressedKeyName.Contains("Right Alt"))
                    {
                        pressedKeyName += "Right Alt + ";
                    }
                }

                // The key name is appended only if the label does not already contain it, compared
                // case-insensitively. An empty keyName (F22, F24) always counts as contained, so
                // nothing is added.
                if (!pressedKeyName.ToLower().Contains(keyName.ToLower()))
                {
                    pressedKeyName = pressedKeyName + keyName;
                }

                // When the pressed key maps to a modifier name, the label becomes keyName, which
                // already starts with that name, and the held-modifier text built above is
                // dropped.
                if (scanModName != string.Empty)
                    {
                    pressedKeyName = keyName;
                }
                    // Key-up and the timer both write pressedKeyName: the key with the modifiers
                    // held.
                    // The 70 ms timer is created only once per key sequence. Repeated key-down
                    // events while a key is held do not restart it, so the combination shown is
                    // the one present when it fires, unless key-up stops it first.
                    if (_timer == null)
                    {
                        // This is a System.Timers.Timer, so Elapsed runs on a thread-pool thread.
                        // Setting Enabled to true already starts it, and the Start call leaves it
                        // running. AutoReset keeps its default, so the timer would tick every 70
                        // ms until StopKeyDownTimer runs.
                        _timer = new System.Timers.Timer() { Enabled = true, Interval = 70 };
                        _timer.Elapsed += _timer_Elapsed;
                        _timer.Start();
                    }
                }

                else
                    e.Handled = true;
            }
        }      

        /// <summary>
        /// Timer tick. It queues its work to the UI dispatcher with BeginInvoke, then writes the
        /// current label under the same content-type, non-empty-label and recording checks as
        /// key-up, and stops the timer.
        /// </summary>
        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // _timer is checked again on the UI thread, because key-up may have stopped and
                // cleared it after this tick was queued; the queued call then does nothing.
                if (_timer != null)
                {
                    if (!string.IsNullOrEmpty(ButtonAssignmentContent.Content?.ToString()))
                    {
                        if (ButtonAssignmentContent.Content.GetType() ==
                            typeof(Ixtelin.Synapse3.ButtonAssignment.KeyboardFunction))
                        {
                            if (!string.IsNullOrEmpty(pressedKeyName))
                            {
                                if (_keyboardFunctionCommon.IsKeyRecordingSelected())
                                {
                                    SetKeyCodeVal(pressedKeyName);
                                    EnableCancelSaveButton();
                                }
                            }
                        }
                    }

                    // The timer fires at most once, whatever view the assignment panel shows.
                    StopKeyDownTimer();
                }
            }));
        }

        /// <summary>
        /// Detaches, stops and disposes the timer and nulls the field, which lets the next key-down
        /// create a fresh one. With no timer it does nothing, so key-up and the tick can both call
        /// it.
        /// </summary>
        private void StopKeyDownTimer()
        {
            if (_timer != null)
            {
                // Unsubscribing first removes the timer's reference to this control before it is
                // disposed.
                _timer.Elapsed -= _timer_Elapsed;
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Writes the recorded label into the visible txtKeyCode text block and passes the same
        /// label to _keyboardFunctionCommon through SetTextBoxKey.
        /// </summary>
        private void SetKeyCodeVal(string val)
        {
            var txtKeyCode = GetKeyCodeControl();
            txtKeyCode.Text = val;
            _keyboardFunctionCommon.SetTextBoxKey(val);
        }

        /// <summary>
        /// Finds the txtKeyCode text block inside the keyboard-function view. The first
        /// ContentPresenter below ButtonAssignmentContent must hold a KeyboardFunction whose
        /// Content is a StackPanel, and FindName resolves the name in that panel's name scope.
        /// Callers reach it only after checking that the content type is KeyboardFunction; any
        /// other shape makes the casts throw.
        /// </summary>
        private TextBlock GetKeyCodeControl()
        {
            var contentPresenter =
                UtilityFunctions.FindVisualChild<ContentPresenter>(ButtonAssignmentContent);
            var keyboardFunction = (Ixtelin.Synapse3.ButtonAssignment.KeyboardFunction) contentPresenter.Content;
            var txtKeyCode = (TextBlock)((StackPanel)keyboardFunction.Content).FindName("txtKeyCode");
            return txtKeyCode;
        }

        /// <summary>
        /// Reacts to model property changes unless IsFromMacro is set. For SelectedProfile it
        /// pushes the profile to the profile controller, records it as active and refreshes the
        /// open tab; for ButtonActionName it focuses the matching button, fills its function list
        /// and shows its assignment. As async void it must catch everything itself, and each await
        /// waits for a dispatcher operation, so UI steps run in order.
        /// </summary>
        private async void GetNanoLeaf_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // sender must be a NanoleafModel; it is cast again on every access.
                if (((NanoleafModel.NanoleafModel)sender).IsFromMacro == false)
                {
                    if (e.PropertyName == "SelectedProfile")
                    {
                        // Selection changes made while a profile is being removed are skipped by
                        // this branch.
                        if (((NanoleafModel.NanoleafModel)sender).IsCallFromRemoveProfile == false)
                        {
                            // A null selection sends the user back to the profile combo box: the
                            // combo is shown, the name editor is hidden and focus moves to the
                            // combo.
                            if (((NanoleafModel.NanoleafModel)sender).SelectedProfile == null)
                            {
                                await this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    var obj = Application.Current;
                                    var cmbProfile = UtilityFunctions.FindElementByName<System.Windows.Controls.ComboBox>(obj.MainWindow, "cmbProfile");
                                    cmbProfile.Visibility = Visibility.Visible;
                                    var txtEditProfile = UtilityFunctions.FindElementByName<System.Windows.Controls.TextBox>(obj.MainWindow, "txtEditProfile");
                                    txtEditProfile.Visibility = Visibility.Collapsed;
                                    cmbProfile.Focus();
                                }));
                                // LoadProfiles runs only after the dispatcher has finished that UI
                                // switch, because the BeginInvoke operation is awaited.
                                this.LoadProfiles();
                            }

                        // objCurrentSelectedProfile holds the last profile handled here, so
                        // selecting the same DeviceProfile again does nothing; the test is by
                        // reference unless Profile defines its own != operator.
                        if (((NanoleafModel.NanoleafModel)sender).SelectedProfile != null && objCurrentSelectedProfile != ((NanoleafModel.NanoleafModel)sender).SelectedProfile.DeviceProfile)
                            {
                                Profile objProfile = new Profile();
                                objProfile.Device = UtilityFunctions.ConvertDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
                                objProfile = ((NanoleafModel.NanoleafModel)sender).SelectedProfile.DeviceProfile;
                                // The active profile is recorded before the controller call, so it
                                // changes even when Set returns false.
                                ApplicationSetting._instance.ActiveProfile = ((NanoleafModel.NanoleafModel)sender).SelectedProfile.DeviceProfile;
                            // For UI-driven changes the controller's Set must succeed before
                            // anything below runs. When IsCallFromUI is false, as in
                            // Dec_OnProfileChanged, the short-circuit skips Set and the block
                            // always runs.
                            if (!((NanoleafModel.NanoleafModel)sender).IsCallFromUI || this.objProfileControllerClient.Set(objProfile))
                                {
                                    objCurrentSelectedProfile = objProfile;
                                    string name = string.Empty;
                                    await this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        // The selected tab's Name is read on the UI thread, and
                                        // awaiting the operation makes name ready before the
                                        // switch below.
                                        name = ((System.Windows.Controls.TabItem)tbPluginSubMenu.SelectedItem).Name;
                                    }));
                                    ApplicationSetting._instance.ActiveProfile = ((NanoleafModel.NanoleafModel)sender).SelectedProfile.DeviceProfile;
                                    // getSetObjIBaseModel is replaced with
                                    // oldButtonActionBaseModel.Copy(), the object the
                                    // ButtonActionName branch compares with
                                    // oldButtonActionBaseModel before offering to save.
                                    getSetObjIBaseModel = oldButtonActionBaseModel.Copy();
                                    switch (name)
                                    {
                                        // On the customize tab the flags become bCustomizeTab
                                        // false and bLightingTab true, and the customize view is
                                        // refreshed for the new profile. The lighting tab only
                                        // sets the flags the other way round, and any other tab
                                        // changes neither.
                                        case "tabCustomize":
                                            bCustomizeTab = false;
                                            bLightingTab = true;
                                            await this.Dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                CustomizeScreenActionOnProfileChanged(sender);
                                            }));
                                            break;
                                        case "tabLighting":
                                            bCustomizeTab = true;
                                            bLightingTab = false;
                                            break;
                                        default:
                                            break;
                                    }
                                    await this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        // Off the customize tab the bottom product cover's margin
                                        // is set to zero; on it, the product name is placed from
                                        // the current list and action-panel visibility. The busy
                                        // animation is hidden in both cases.
                                        if (name != "tabCustomize")
                                        {
                                            var obj = Application.Current;
                                            var productCover = UtilityFunctions.FindElementByName<System.Windows.Controls.Grid>(obj.MainWindow, "bottomProductCover");
                                            productCover.Margin = new Thickness(0, 0, 0, 0);
                                        }
                                        else
                                        {
                                            UtilityFunctions.UpdateProductNamePosition(((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonActionVisible);


                                        }
                                        customizeTabBusyAnimation.Visibility = Visibility.Hidden;
                                    }));
                                }
                            }
                        }
                    }
                    else if (e.PropertyName == "ButtonActionName")
                    {
                        // onthefly starts collapsed and is shown again only for a sensitivity
                        // assignment set to stage cycling.
                        onthefly.Visibility = Visibility.Collapsed;
                        string ButtonActionName = ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.ButtonActionName;
                        // An empty or "dummy" action name selects no button and leaves the
                        // placeholder rectangle as it is.
                        if(ButtonActionName != "" && ButtonActionName != "dummy")
                        {
                            foreach (Ixtelin.Synapse3.Model.ButtonGroup group in ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.SelectedProfile.GetSetButtonGroup)
                            {
                                foreach (var objButtonModel in group.ButtonList)
                                {
                                    // Buttons are matched by ButtonKey. The break statements leave
                                    // only this inner loop, so the outer loop goes on through the
                                    // remaining groups.
                                    if (objButtonModel.ButtonKey == ButtonActionName)
                                    {
                                        bool saveMappedResult = false;
                                        // When Compare reports a difference between the edited and
                                        // the stored assignment, the save-remapped dialog is
                                        // shown. Choosing Cancel keeps the current button and
                                        // abandons the switch; any other result continues.
                                        if (getSetObjIBaseModel != null && !getSetObjIBaseModel.Compare(oldButtonActionBaseModel))
                                        {
                                            saveMappedResult = ShowSaveRemappedWindow() == "Cancel" ? true : false;
                                        }
                                        if (saveMappedResult == true)
                                        {
                                            // This break leaves only the button loop; the
                                            // placeholder rectangle below is still collapsed.
                                            break;
                                        }
                                        else
                                        {
                                            //start-remove blue highlight
                                            foreach (Ixtelin.Synapse3.Model.ButtonGroup objgroup in objNanoLeafVM.SelectedProfile.GetSetButtonGroup)
                                            {
                                                // In every group, exactly the buttons whose
                                                // ButtonKey equals the chosen key get IsFocused
                                                // true, and all others are cleared.
                                                objgroup.ButtonList.ToList().ForEach(c => c.IsFocused = (c.ButtonKey == objButtonModel.ButtonKey ? true : false));
                                            }
                                            objButtonModel.IsFocused = true;
                                            NanoLeafCustomizeViewControl.AssignmentBinding();
                                            //end -remove blue highlight

                                            ButtonAssignmentFunctions.ItemsSource = objButtonModel.FunctionList;
                                            // Marks the button's current function as selected. An
                                            // exact FunctionName match selects an entry; for a
                                            // keyboard assignment, the entry whose name equals the
                                            // DEFAULT resource, ignoring spaces and case, is
                                            // selected too. Every other entry is deselected, and
                                            // if several match, the last one remains SelectedItem.
                                            foreach (var objFunction in ButtonAssignmentFunctions.Items)
                                            {
                                                if (((AssignmentFunctions)(objFunction)).FunctionName == objButtonModel.Assignment)
                                                {
                                                    ((AssignmentFunctions)(objFunction)).IsSelected = true;
                                                    ButtonAssignmentFunctions.SelectedItem = objFunction;
                                                }
                                                else if (objButtonModel.Assignment.ToUpper() == Application.Current.TryFindResource("assignmentTypeKeyboard").ToString().ToUpper() && ((AssignmentFunctions)(objFunction)).FunctionName.Replace(" ", "").ToUpper() == Application.Current.TryFindResource("DEFAULT").ToString().Replace(" ", "").ToUpper())
                                                {
                                                    ((AssignmentFunctions)(objFunction)).IsSelected = true;
                                                    ButtonAssignmentFunctions.SelectedItem = objFunction;

                                                }
                                                else
                                                {
                                                    ((AssignmentFunctions)(objFunction)).IsSelected = false;
                                                }

                                            }
                                            // The action panel is shown only if it is hidden;
                                            // ShowHideButtonMapping receives the updated
                                            // visibility flags and 227 as its last argument.
                                            if (((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonActionVisible == false)
                                            {
                                                ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonActionVisible = true;
                                                UtilityFunctions.ShowHideButtonMapping(pnlButtonAssignments, true, ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonListVisible, ((NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonActionVisible, null, 227);
                                            }

                                            // The second DisplayUI argument is a pipe-separated
                                            // string whose fields depend on the assignment model's
                                            // type. A null model or an unlisted type passes
                                            // AssignmentValue alone.
                                            if (objButtonModel.ButtonAssignmentModel != null)
                                            {
                                                // These are exact type tests (GetType() ==), so a
                                                // subclass of any of these models falls through to
                                                // the final else.
                                                if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(Ixtelin.Synapse3.Model.SensitivityModel))
                                                {
                                                    if (objButtonModel.AssignmentValue == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.SENSITIVITY_ASSIGNEMENTTYPE_STAGE_CYCLING))
                                                    {
                                                        onthefly.Visibility = Visibility.Visible;
                                                    }
                                                    else
                                                    {
                                                        onthefly.Visibility = Visibility.Collapsed;
                                                    }
                                                    // Single-stage sensitivity, matched
                                                    // case-insensitively, adds the XY flag and the X and
                                                    // Y values; for example AssignmentValue V with XY
                                                    // enabled, X 800 and Y 800 gives "V|True|800|800".
                                                    if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(Ixtelin.Synapse3.Model.SensitivityModel) && objButtonModel.AssignmentValue.ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.SENSITIVITY_ASSIGNEMENTTYPE_SINGLE_STAGE).ToUpper())
                                                    {
                                                        string Assignemt = objButtonModel.AssignmentValue;
                                                        Assignemt = Assignemt + "|" + (((Ixtelin.Synapse3.Model.SensitivityModel)objButtonModel.ButtonAssignmentModel).Stage.IsXYSensitivityEnabled).ToString();
                                                        Assignemt = Assignemt + "|" + (((Ixtelin.Synapse3.Model.SensitivityModel)objButtonModel.ButtonAssignmentModel).Stage.XValue).ToString();
                                                        Assignemt = Assignemt + "|" + (((Ixtelin.Synapse3.Model.SensitivityModel)objButtonModel.ButtonAssignmentModel).Stage.YValue).ToString();
                                                        DisplayUI(objButtonModel.Assignment, Assignemt);

                                                    }
                                                    else
                                                    {
                                                        DisplayUI(objButtonModel.Assignment, objButtonModel.AssignmentValue);

                                                    }

                                                }
                                                else if(objButtonModel.ButtonAssignmentModel.GetType() == typeof(Ixtelin.Synapse3.Model.MacrosConfigrationModel))
                                                {
                                                    // Macro assignments give AssignmentValue|playback
                                                    // option Id|playback Option|RepeatCount.
                                                    string Assignemt = objButtonModel.AssignmentValue;
                                                    Assignemt = Assignemt + "|" + ((MacrosConfigrationModel)objButtonModel.ButtonAssignmentModel).SelectedPlybackOption.Id;
                                                    Assignemt = Assignemt + "|" + ((MacrosConfigrationModel)objButtonModel.ButtonAssignmentModel).SelectedPlybackOption.Option;
                                                    Assignemt = Assignemt + "|" + ((MacrosConfigrationModel)objButtonModel.ButtonAssignmentModel).RepeatCount;
                                                    DisplayUI(objButtonModel.Assignment, Assignemt);
                                                }
                                                
                                                else if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(Ixtelin.Synapse3.Model.SwitchProfileModel))
                                                {
                                                    // SwitchProfileHelper builds the switch-profile
                                                    // string from the whole button model.
                                                    string Assignemt = Ixtelin.Synapse3.SwitchProfile.SwitchProfileHelper.GetAssignmentFromSwitchProfileButtonModel(objButtonModel);
                                                    DisplayUI(objButtonModel.Assignment, Assignemt);

                                                }
                                                
                                                else if (objButtonModel.ButtonAssignmentModel.GetType() == typeof(InterdeviceModel))
                                                {
                                                    // Interdevice strings start with the target device's
                                                    // Product_ID, Edition_ID and selected Option. Later
                                                    // fields depend on which localized option resource
                                                    // the Option equals, so the comparison follows the
                                                    // loaded resource strings.
                                                    string Assignemt = ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedDevice.Device.Product_ID.ToString();
                                                    Assignemt = Assignemt + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedDevice.Device.Edition_ID.ToString();
                                                    Assignemt = Assignemt + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedOption.Option;
                                                    if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SENSITIVITY").ToString())
                                                    {
                                                        Assignemt = Assignemt + "|" + objButtonModel.AssignmentValue;
                                                        // Sensitivity adds AssignmentValue and, for single
                                                        // stage, the XY flag, X and Y of the nested
                                                        // ObjSensitivityModel, in the same order as a direct
                                                        // sensitivity assignment.
                                                        if (objButtonModel.AssignmentValue.ToUpper() == UtilityFunctions.GetLocalizedValue(SensitivityAssignmentType.SENSITIVITY_ASSIGNEMENTTYPE_SINGLE_STAGE).ToUpper())
                                                        {
                                                            Assignemt = Assignemt + "|" + (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).ObjSensitivityModel.Stage.IsXYSensitivityEnabled).ToString();
                                                            Assignemt = Assignemt + "|" + (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).ObjSensitivityModel.Stage.XValue).ToString();
                                                            Assignemt = Assignemt + "|" + (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).ObjSensitivityModel.Stage.YValue).ToString();
                                                        }
                                                    }
                                                    else if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHKEYMAP").ToString())
                                                    {
                                                        // For key-map switching, CYCLE_KEYMAP_PROFILES adds
                                                        // SWITCHKEYMAP and the key-mapping profile Id, plus
                                                        // the light pack Guid when a light pack is set and
                                                        // its Guid is not Guid.Empty. The forward, backward,
                                                        // disable and enable actions add KEYMAPNAVIGATION
                                                        // and AssignmentValue, and any other action adds
                                                        // nothing.
                                                        switch (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedProfileAction)
                                                        {
                                                            case InterDevice_ProfileNavigationAssignment.CYCLE_KEYMAP_PROFILES:
                                                               if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac != null)
                                                               {

                                                                    if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac.Guid != Guid.Empty)
                                                                        Assignemt = Assignemt + "|" + "SWITCHKEYMAP" + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedKeyMappingProfile.Id + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac.Guid;
                                                                    else
                                                                        Assignemt = Assignemt + "|" + "SWITCHKEYMAP" + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedKeyMappingProfile.Id;
                                                               }
                                                               else
                                                                   Assignemt = Assignemt + "|" + "SWITCHKEYMAP" + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedKeyMappingProfile.Id;

                                                               break;
                                                            case InterDevice_ProfileNavigationAssignment.CYCLE_KEYMAP_FORWARD:
                                                            case InterDevice_ProfileNavigationAssignment.CYCLE_KEYMAP_BACKWARD:
                                                            case InterDevice_ProfileNavigationAssignment.DISABLE_KEYMAP_CYCLING:
                                                            case InterDevice_ProfileNavigationAssignment.ENABLE_KEYMAP_CYCLING:
                                                                Assignemt = Assignemt + "|" + "KEYMAPNAVIGATION" + "|" + objButtonModel.AssignmentValue;
                                                                break;
                                                            default:
                                                                break;
                                                        }
                                                    }
                                                    else if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedOption.Option == Application.Current.TryFindResource("INTERDEVICE_OPTION_SWITCHPROFILE").ToString())
                                                    {
                                                        // Profile switching follows the key-map pattern:
                                                        // CYCLE_ALL_PROFILES gives
                                                        // "…|SWITCHPROFILE|ProfileId" with "|Guid" appended
                                                        // for a set, non-empty light pack. The next,
                                                        // previous, disable and enable actions add
                                                        // PROFILENAVIGATION and AssignmentValue.
                                                        switch (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedProfileAction)
                                                        {

                                                            case InterDevice_ProfileNavigationAssignment.CYCLE_ALL_PROFILES:
                                                                if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac != null)
                                                                {

                                                                    if (((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac.Guid != Guid.Empty)
                                                                        Assignemt = Assignemt + "|" + "SWITCHPROFILE" + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedProfile.ProfileId + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedLightPac.Guid;
                                                                    else
                                                                        Assignemt = Assignemt + "|" + "SWITCHPROFILE" + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedProfile.ProfileId;
                                                                }
                                                                else
                                                                    Assignemt = Assignemt + "|" + "SWITCHPROFILE" + "|" + ((InterdeviceModel)objButtonModel.ButtonAssignmentModel).SelectedProfile.ProfileId;

                                                                break;
                                                            case InterDevice_ProfileNavigationAssignment.SELECT_NEXT_PROFILE:
                                                            case InterDevice_ProfileNavigationAssignment.SELECT_PREVIOUS_PROFILE:
                                                            case InterDevice_ProfileNavigationAssignment.DISABLE_PROFILE_CYCLING:
                                                            case InterDevice_ProfileNavigationAssignment.ENABLE_PROFILE_CYCLING:
                                                                Assignemt = Assignemt + "|" + "PROFILENAVIGATION" + "|" + objButtonModel.AssignmentValue;
                                                                break;

                                                        }

                                                    }
                                                    // An Option matching none of the three resources
                                                    // passes only product, edition and option to
                                                    // DisplayUI.
                                                    DisplayUI(objButtonModel.Assignment, Assignemt);
                                                }
                                                else
                                                {
                                                    DisplayUI(objButtonModel.Assignment, objButtonModel.AssignmentValue);

                                                }

                                            }
                                            else
                                            {

                                                DisplayUI(objButtonModel.Assignment, objButtonModel.AssignmentValue);
                                            }

                                            // Once the matching button is shown, the inner loop
                                            // ends.
                                            break;
                                        }

                                    }
                                }
                            }
                          
                            // The placeholder rectangle is collapsed for every real action name,
                            // whether or not a button matched or the dialog was cancelled.
                            rectDummyButtonList.Visibility = Visibility.Collapsed;
                        }
                        
                    }
                }
            }

            catch (Exception ex)
            {
                // Any exception from either branch, including those raised by the awaited
                // dispatcher calls, is logged and swallowed here; UI changes made before it stay
                // in place.
                RzLogger.WriteLine("Exception:" + ex);
            }
        }
    }
}
