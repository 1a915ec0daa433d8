// Stand-in for the host app's Ixtelin.Synapse3.ChromaStudio.ChromaUtilities: the studio's settings.
namespace Ixtelin.Synapse3.ChromaStudio.ChromaUtilities
{
    public static class ChromaSettings
    {
        /// <summary>True while the studio shows the live preview instead of the assigned colours.</summary>
        public static bool IsPreviewEnabled { get; set; }
    }
}
