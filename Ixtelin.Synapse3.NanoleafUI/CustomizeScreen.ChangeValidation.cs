/*
 * Part of CustomizeScreen: it decides whether the assignment now being edited differs from what a
 * button already holds, and it refreshes the assignment display. ValidateChangeInAssignment reads
 * the shared getSetObjIBaseModel field and picks a comparison by that model's exact runtime type.
 * Some model types compare their selected value against the button's Assignment and
 * AssignmentValue strings; others report a change unconditionally. UpdateAssignmentBinding only
 * asks the customize view control to rebind its assignment.
 */
namespace Ixtelin.Synapse3.NanoleafUI
{
    using System;
    using Ixtelin.Synapse3.Common;
    using System.Windows.Controls;
    using Ixtelin.Synapse3.Logging;
    using Ixtelin.Synapse3.Model;
    using Contract.Mappings;
    using Ixtelin.Synapse3.NanoLeafCustomizeView;

    /// <summary>
    /// Interaction logic for CustomizeScreen.xaml
    /// </summary>
    public partial class CustomizeScreen : UserControl, IMacro
    {
        /// <summary>
        /// Returns true when the selected model would change the button. Matching uses GetType()
        /// equality rather than is, so a subclass of a listed model, or any unlisted type, matches
        /// no branch and yields false.
        /// </summary>
        private bool ValidateChangeInAssignment(ButtonModel objButton)
        {
            bool isChange = false;
            // When either the button or the selected model is null, no comparison runs and the
            // result stays false.
            if ((objButton == null || this.getSetObjIBaseModel == null) == false)
            {
                if (this.getSetObjIBaseModel.GetType() == typeof(DefaultModel))
                {
                    // Assignment is compared with Type.ToString(), the namespace-qualified type
                    // name, so a button must store that full name to count as unchanged. Either a
                    // differing name or a differing key sets the flag.
                    if (objButton.Assignment != this.getSetObjIBaseModel.GetType().ToString())
                        isChange = true;

                    if (objButton.AssignmentValue != ((DefaultModel)getSetObjIBaseModel).DefaultKey)
                        isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(MouseFunctionModel))
                {
                    // Mouse and keyboard assignments count as changed without consulting the
                    // button's stored values; the disable, text and hypershift branches below do
                    // the same.
                    isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(KeyboardFunctionModel))
                {
                    isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(InterdeviceModel))
                {
                    // With no profile selected, the inter-device case reports no change even if
                    // the button holds a value.
                    if (((InterdeviceModel)this.getSetObjIBaseModel).SelectedProfile != null)
                    {
                        if (objButton.AssignmentValue != ((InterdeviceModel)this.getSetObjIBaseModel).SelectedProfile.Name)
                            isChange = true;
                    }
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(SensitivityModel))
                {
                    if (objButton.Assignment != this.getSetObjIBaseModel.GetType().ToString())
                        isChange = true;

                    if (objButton.AssignmentValue != ((SensitivityModel)this.getSetObjIBaseModel).SelectedType.Type)
                        isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(SwitchProfileModel))
                {
                    // The stored value is compared with the localized text of the selected action,
                    // so it is expected in localized form.
                    if (objButton.AssignmentValue != UtilityFunctions.GetLocalizedValue(((SwitchProfileModel)this.getSetObjIBaseModel).SelectedProfileAction))
                        isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(MacrosConfigrationModel))
                {
                    // Any selected macro counts as a change, with no comparison against the
                    // button; a null selection reports none.
                    if (((MacrosConfigrationModel)this.getSetObjIBaseModel).SelectedMacro != null)
                    {
                        isChange = true;
                    }
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(SwitchLightingModel))
                {
                    // As with profiles, a missing lighting selection leaves the result false.
                    if (((SwitchLightingModel)this.getSetObjIBaseModel).SelectedLightpac != null)
                    {
                        if (objButton.AssignmentValue != ((SwitchLightingModel)this.getSetObjIBaseModel).SelectedLightpac.Name)
                            isChange = true;
                    }
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(LaunchProgramsModel))
                {
                    // SelectedProgram chooses the compared field: when true, ProgramPath is
                    // compared; when false, SiteAddress is.
                    if (objButton.AssignmentValue != (((LaunchProgramsModel)this.getSetObjIBaseModel).SelectedProgram ? ((LaunchProgramsModel)this.getSetObjIBaseModel).ProgramPath : ((LaunchProgramsModel)this.getSetObjIBaseModel).SiteAddress))
                        isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(MultimediaModel))
                {
                    if (objButton.AssignmentValue != ((MultimediaModel)this.getSetObjIBaseModel).SelectedFunction.Function)
                        isChange = true;
                } 
                else if (this.getSetObjIBaseModel.GetType() == typeof(Windows8CharmsModel))
                {
                    if (objButton.AssignmentValue != ((Windows8CharmsModel)this.getSetObjIBaseModel).SelectedCharm.Name)
                        isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(WindowsShortcutsModel))
                {
                    if (objButton.AssignmentValue != ((WindowsShortcutsModel)this.getSetObjIBaseModel).SelectedShortcut.Shourtcut)
                        isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(DisableModel))
                {
                    isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(TextFunctionModel))
                {
                    isChange = true;
                }
                else if (this.getSetObjIBaseModel.GetType() == typeof(HypershiftModel))
                {
                    isChange = true;
                }
            }
            // False also covers a selected model whose type matches none of the branches.
            return isChange;
        }

        /// <summary>
        /// The button argument is not read. The refresh goes entirely through the view's
        /// ICustomizeView implementation.
        /// </summary>
        private void UpdateAssignmentBinding(ButtonModel objButtonModel)
        {
            NanoLeafCustomizeViewControl.AssignmentBinding();
        }
    }
}
