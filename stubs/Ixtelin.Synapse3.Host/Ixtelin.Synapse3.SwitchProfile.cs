// Stand-in for the host app's Ixtelin.Synapse3.SwitchProfile: turns a button's switch-profile assignment into the text
// the customize screen's editor reads back.
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.SwitchProfile
{
    public static class SwitchProfileHelper
    {
        /// <summary>A navigation action as its text; a switch as "shown value|profile id[|lightpac id]"; nothing when no action is chosen.</summary>
        public static string GetAssignmentFromSwitchProfileButtonModel(ButtonModel button)
        {
            if (!(button.ButtonAssignmentModel is SwitchProfileModel model) || model.SelectedProfileAction == InterDevice_ProfileNavigationAssignment.NotMapped)
                return string.Empty;
            if (model.SelectedProfileAction != InterDevice_ProfileNavigationAssignment.ProfileSwitching)
                return model.SelectedProfileAction.GetLocalizedValue();
            string assignment = button.AssignmentValue + "|" + model.SelectedProfile?.ProfileId;
            return model.SwitchLightpacsProfile && model.SelectedLightPac != null ? assignment + "|" + model.SelectedLightPac.Guid : assignment;
        }
    }
}
