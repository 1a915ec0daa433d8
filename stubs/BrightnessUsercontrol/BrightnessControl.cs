// Stand-in for the host's brightness control (assembly BrightnessUsercontrol): a brightness slider that the plug-in
// switches on or off and loads or unloads with its tab.
using System.Windows;
using System.Windows.Controls;

namespace BrightnessUsercontrol
{
    public class BrightnessControl : UserControl
    {
        private readonly Slider slider = new Slider { Minimum = 0, Maximum = 100, MinWidth = 150 };

        public BrightnessControl()
        {
            Content = slider;
        }

        /// <summary>The slider is usable only while the controller shows the host's lighting.</summary>
        public void SetBrightness(bool isBrightnessOn) => slider.IsEnabled = isBrightnessOn;

        public void OnLoad() => Visibility = Visibility.Visible;

        public void Unload() => Visibility = Visibility.Collapsed;
    }
}
