// Stand-in for the host app's Ixtelin.Synapse3.PreviewEffectUtilities: the preview's pace.
namespace Ixtelin.Synapse3.PreviewEffectUtilities
{
    public static class PreviewDelegate
    {
        /// <summary>Milliseconds between two preview frames.</summary>
        public static int FrameTime { get; set; } = 33;
    }
}
