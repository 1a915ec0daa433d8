// Stand-in for the host's hardware key enum (namespace Ixtelin.Synapse3.Common): the type of Mapping.DKMInput, so it
// ships with the mapping contract and the UI reads it under the same namespace as its other enums.
namespace Ixtelin.Synapse3.Common
{
    /// <summary>Hardware inputs that are not numbered keys (None for a numbered key or panel). Synonyms (one name per UI piece) share a value.</summary>
    public enum HardwareKeyType
    {
        None = 0,
        Pad = 1,
        ScrollUp = 2, SCROLLWHEEL_UP = 2,
        ScrollDown = 3, SCROLLWHEEL_DOWN = 3,
        ScrollLeft = 4, SCROLLWHEEL_LEFT = 4, WHEEL_LEFT = 4,
        ScrollRight = 5, SCROLLWHEEL_RIGHT = 5, WHEEL_RIGHT = 5,
        TOPRIGHT = 6,
        MW_Unassigned_1 = 7,
        MW_Unassigned_2 = 8,
        DPI_UP = 9,
        DPI_DOWN = 10,
        THUMB_TOP = 11,
        Backlight_KB = 12,
    }
}
