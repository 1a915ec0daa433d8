// Stand-in for the host's older Contract.Mappings: the lighting-carrying mapping and the editor states used by the
// mouse customize panel (CustomizeScreen.MouseAssignmentPanel.cs).
namespace Contract.Mappings
{
    public enum MappingState { defaultState, macroState }

    /// <summary>A lighting function by key and lightpac id (both as text).</summary>
    public class LightingGroups
    {
        public string FunctionKey { get; set; } = string.Empty;
        public string Guid { get; set; } = string.Empty;
    }

    public class Mapping
    {
        public string FunctionKey { get; set; } = string.Empty;
        public string DKMInput { get; set; }
        public LightingGroups LightpacGroup { get; set; } = new LightingGroups();
    }
}
