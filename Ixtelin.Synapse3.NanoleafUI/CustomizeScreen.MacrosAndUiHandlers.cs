/*
 * Builds a macro configuration model from a saved assignment string and installs it as this
 * screen's current button-action model, and handles several UI events on the customize screen.
 * UpdateMacroSettings resolves the saved macro by name, or falls back to the first available
 * macro. It then calls UpdateMacroPlaybackSettings so that the playback option list matches the
 * macro type before an option is selected. It also keeps a copy of the model alongside the live
 * one. The remaining handlers launch the character map, swallow certain keys, drive a storyboard,
 * switch the main tab menu to the macro module, and adjust horizontal scrollbar visibility and a
 * texture grid margin as the view scrolls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Contract.MacroLib;
using Contract.MappingsLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CommonResources.Common;
using Synapse3.Macros.Common.Utilities;
using Ixtelin.Synapse3.DynamicTabMenuControl;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.ViewModel;
using System.Linq.Expressions;
using System.Windows.Threading;

namespace Ixtelin.Synapse3.NanoleafUI
{
    public partial class CustomizeScreen : UserControl, IMacro
    {

        public void UpdateMacroSettings(string assignment)
        {

            // Assignment fields are pipe separated: index 0 is the macro name, index 1 the
            // playback option id, index 3 an optional repeat count. A non-empty assignment must
            // hold at least two fields or index 1 throws. A saved macro that is no longer
            // available is treated like no saved assignment.
            var assignmentMacroValue = assignment.Split('|');
            MacrosConfigrationModel tmpModel = new MacrosConfigrationModel();
            // The model is rebuilt on every call, so the macro list is always read fresh from the
            // macro client.
            tmpModel.AvailableMacros = objMacroClient.GetAllNameAndIdOnly();
            // Matching is by name only, and the first macro with that name wins.
            if (assignment != string.Empty && tmpModel.AvailableMacros.Any(P => P.Name == assignmentMacroValue[0]))
            {
                var availMacros = tmpModel.AvailableMacros.Where(P => P.Name == assignmentMacroValue[0]);
                // This query is deferred, so field 1 is only converted when it is enumerated in
                // the non-advanced branch, after the option list has been adjusted; for advanced
                // macros a non-numeric field 1 is never parsed.
                var poMacros = tmpModel.PlaybackOptions.Where(P => P.Id == Convert.ToInt16(assignmentMacroValue[1]));
                tmpModel.SelectedMacro = availMacros.FirstOrDefault();
                // At least four fields are needed, so "Name|1|x|5" sets a repeat count of 5 while
                // "Name|1" leaves it unchanged.
                if (assignmentMacroValue.Length > 3)
                tmpModel.RepeatCount = Convert.ToInt16(assignmentMacroValue[3]);
                // This must run before an option is picked, because it adds or removes the option
                // with id 4 that the branches below look for.
                UpdateMacroPlaybackSettings(availMacros.FirstOrDefault(), tmpModel.PlaybackOptions);
                // Advanced macros ignore the saved option id and always get the id 4 option.
                if (availMacros.FirstOrDefault().Type != MacroType.Advanced)
                    tmpModel.SelectedPlybackOption = poMacros.FirstOrDefault();
                else
                    tmpModel.SelectedPlybackOption = tmpModel.PlaybackOptions.Where(p => p.Id == 4).FirstOrDefault();
            }
            else if (tmpModel.AvailableMacros.Count > 0)
            {

                // With no usable saved assignment, the first available macro becomes the default
                // selection.
                tmpModel.SelectedMacro = tmpModel.AvailableMacros.FirstOrDefault();
                UpdateMacroPlaybackSettings(tmpModel.SelectedMacro, tmpModel.PlaybackOptions);
                if (tmpModel.SelectedMacro.Type == MacroType.Advanced)
                    tmpModel.SelectedPlybackOption = tmpModel.PlaybackOptions.Where(p => p.Id == 4).FirstOrDefault();
                else
                     tmpModel.SelectedPlybackOption = tmpModel.PlaybackOptions[0];
            }
            // The old model keeps a separate copy, so later edits to the live model can be
            // compared against the state at load.
            GetSetObjIBaseModel = tmpModel;
            oldButtonActionBaseModel = tmpModel.Copy();
            // When no macros exist, no macro is selected and no change handler is attached.
            if (tmpModel.SelectedMacro != null)
                ((MacrosConfigrationModel)GetSetObjIBaseModel).PropertyChanged += MacrosConfigurationModel_PropertyChanged;

        }

        /// <summary>
        /// Keeps the option with id 4 present only for advanced macros, mutating the passed
        /// collection in place.
        /// </summary>
        private void UpdateMacroPlaybackSettings(Macro objMacro, ObservableCollection<PlaybackOption> options)
        {
            if (objMacro.Type == MacroType.Advanced)
            {
                // The existing entry is detected by its text from the application resources, so
                // repeated calls do not add it twice.
                if (options.Where(t => t.Option.Equals(Application.Current.TryFindResource("Play_Sequence").ToString())).Count() > 0)
                {
                    return;
                }
                // The label comes from the English dictionary only for en-US and otherwise from
                // the other dictionary; First throws if the key is absent.
                if (ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
                    options.Add(new PlaybackOption() {
                        Option = ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.Where(x => x.Key == "Play_Sequence").First().Value,
                        Id = 4
                    });
                else
                    options.Add(new PlaybackOption() { Option = ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.Where(x => x.Key == "Play_Sequence").First().Value, Id = 4 });
            }
            else
            {
                // For non-advanced macros any id 4 option is removed, so it cannot stay selectable
                // after switching macro type.
                if (options.Where(p => p.Id == 4).FirstOrDefault() != null)
                    options.Remove(options.Where(p => p.Id == 4).FirstOrDefault());
            }
        }

        #region UI

        private void launchCharacterMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the process fails to start, the error is logged along with the current device
                // name and is not rethrown.
                Process.Start("charmap.exe");
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine +
                    "Exception: " + Environment.NewLine + ex.ToString());
            }
        }

        private void tbPluginSubMenu_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the tunneling phase, so the End key never reaches the plugin submenu's
            // children.
            if(e.Key == Key.End)
                e.Handled = true;
        }

        private void animationIxtelinHypershift_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var beginStoryboard = (System.Windows.Media.Animation.BeginStoryboard)this.TryFindResource("animationIxtelinHypershiftStoryboard");
            // If the storyboard resource is missing, visibility changes do nothing.
            if (beginStoryboard == null)
            {
            }
            else if ((bool)e.NewValue)
            {
                // Begun as controllable, which the Stop call below needs in order to halt it on
                // the same element.
                beginStoryboard.Storyboard.Begin((sender as FrameworkElement), true);
            }
            else
            {
                beginStoryboard.Storyboard.Stop((sender as FrameworkElement));
            }
        }

        private void configureMacros_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            TabMenuVM buttonAssignmentPluginModel = (TabMenuVM)((TabMenu)window.FindName("MainTabMenu")).DataContext;
            buttonAssignmentPluginModel.CurentPlugin = new PluginModel()
            {
                Name = Application.Current.TryFindResource(Constants.IXTELIN_MACRO_MODULE).ToString().ToUpper(),
                PluginCode = Constants.IXTELIN_MACRO_MODULE,
                Type = UtilityFunctions.pluginListDictionary.Where(p => p.Value == (int)EnumPeripheralProduct.KMO).Select(p => p.Key).FirstOrDefault()
            };
        }

        private void pnlButtonAssignments_KeyDown(object sender, KeyEventArgs e)
        {
            // R is left unhandled while a text box in these two assignment views has focus, so the
            // letter can still be typed there.
            if (ButtonAssignmentContent?.Content?.GetType() == typeof(ButtonAssignment.LaunchProgram))
            {
                if (((ButtonAssignment.LaunchProgram)ButtonAssignmentContent.Content).IsWebsiteBoxFocused())
                    return;
            }
            else if (ButtonAssignmentContent?.Content?.GetType() == typeof(ButtonAssignment.TextFunction))
            {
                if (((ButtonAssignment.TextFunction)ButtonAssignmentContent.Content).IsTextBoxFocused())
                    return;
            }
            if (e.Key == Key.R)
                e.Handled = true;
        }
        
        #endregion

        private void MainStack_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview runs before children see the click, so any click in the stack ends profile
            // name editing first.
            if (custProfile.IsEditProfileInFocus())
                custProfile.LostProfileEditFocus();
        }
        private void RzScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrlViewr = sender as ScrollViewer;
            // The first block shows the bar if either panel is visible or the window is narrower
            // than 1280, and hides it only when both panels are hidden and the window is wide
            // enough.
            if (!(!((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonActionVisible &&
                !((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonListVisible) ||
                        Application.Current.MainWindow.ActualWidth < 1280)
            {
                scrlViewr.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
            else if (!((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonListVisible &&
                !((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonActionVisible &&
                        Application.Current.MainWindow.ActualWidth >= 1280)
            {
                scrlViewr.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            // The second block then overrides by subtracting 230 for the list and 460 for the
            // action panel: at width 1800 with only the list, 1570 >= 1280 hides the bar; with
            // both panels, 1110 < 1280 keeps it visible; with only the action panel at 1600, no
            // branch matches and the first block's Visible stands.
            if (((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonActionVisible &&
                ((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonListVisible &&
                        (Application.Current.MainWindow.ActualWidth - 230 - 460) >= 1280)
            {
                scrlViewr.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            else if (((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonActionVisible &&
                ((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonListVisible &&
                        (Application.Current.MainWindow.ActualWidth - 230 - 460) < 1280)
            {
                scrlViewr.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
            else if (((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonListVisible &&
                        (Application.Current.MainWindow.ActualWidth - 230) >= 1280)
            {
                scrlViewr.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
            else if (((Synapse3.NanoleafViewModel.NanoleafViewModel)DataContext).NanoleafModel.IsButtonActionVisible &&
                        (Application.Current.MainWindow.ActualWidth - 460) >= 1280)
            {
                scrlViewr.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }

            // Margin shifting is skipped for one scroll event that is flagged as wheel-driven, and
            // the flag is cleared afterwards.
            if (!isFromWheel)
            {
                if (e.VerticalChange > 0) // Scroll Down
                {
                    // Scrolling down moves the grid up: top 70 with a change of 30 gives top 40
                    // (never below 0), and bottom grows by 30.
                    TextureGrid.Margin = new Thickness(TextureGrid.Margin.Left, TextureGrid.Margin.Top - e.VerticalChange < 0 ? 0 : TextureGrid.Margin.Top - e.VerticalChange
                        , TextureGrid.Margin.Right, TextureGrid.Margin.Bottom + e.VerticalChange);
                }
                else if (e.VerticalChange < 0) // Scroll Up
                {
                    // Scrolling up lowers the grid: top 40 with a change of -50 gives 90, capped
                    // at 70, and bottom 200 becomes 150, floored at 100.
                    TextureGrid.Margin = new Thickness(TextureGrid.Margin.Left, TextureGrid.Margin.Top - e.VerticalChange < 70 ? TextureGrid.Margin.Top - e.VerticalChange : 70
                        , TextureGrid.Margin.Right, TextureGrid.Margin.Bottom + e.VerticalChange < 100 ? 100 : TextureGrid.Margin.Bottom + e.VerticalChange);
                }
            }
            isFromWheel = false;
        }
    }
}
