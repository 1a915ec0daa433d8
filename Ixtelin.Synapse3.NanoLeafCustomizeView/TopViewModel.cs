/*
 * Holds the canvas size limits and the styles that CanvasLoader reads when sizing the canvas and
 * styling each panel.
 */
using System.Windows;

namespace Ixtelin.Synapse3.NanoLeafCustomizeView
{
    public class TopViewModel
    {
        public double CanvasWidth { get; set; }
        public double CanvasHeight { get; set; }
        public Style BorderStyle { get; set; }
        public Style RectangleStyle { get; set; }
        public Style GridStyle { get; set; }
    }
}
