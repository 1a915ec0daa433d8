// Stand-in for the host app's Ixtelin.Synapse3.CS.Common: studio region names and a device's place on the studio grid.
namespace Ixtelin.Synapse3.CS.Common
{
    public enum MouseRegionsTypes { All }

    public class DevPos
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int Angle { get; set; }
    }
}
