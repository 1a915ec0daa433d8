// Stand-in for the host app's Ixtelin.Synapse3.CustomProperties: the attached properties its studio controls keep on
// each LED shape and on the device canvas.
using System;
using System.Windows;

namespace Ixtelin.Synapse3.CustomProperties
{
    public static class LED
    {
        public static readonly DependencyProperty ProductId = Attached("ProductId", typeof(uint), 0u);
        public static readonly DependencyProperty EditionID = Attached("EditionID", typeof(uint), 0u);
        public static readonly DependencyProperty ProductType = Attached("ProductType", typeof(uint), 0u);
        public static readonly DependencyProperty ProductName = Attached("ProductName", typeof(string), string.Empty);
        public static readonly DependencyProperty ProductHandle = Attached("ProductHandle", typeof(long), 0L);
        public static readonly DependencyProperty Row = Attached("Row", typeof(int), 0);
        public static readonly DependencyProperty Column = Attached("Column", typeof(int), 0);
        public static readonly DependencyProperty TagNumber = Attached("TagNumber", typeof(int), 0);
        public static readonly DependencyProperty CurrentEffect = Attached("CurrentEffect", typeof(object), string.Empty);
        public static readonly DependencyProperty IsLEDProperty = Attached("IsLED", typeof(bool), false);
        public static readonly DependencyProperty IsSelectedProperty = Attached("IsSelected", typeof(bool), false);
        public static readonly DependencyProperty IsMapped = Attached("IsMapped", typeof(bool), false);
        public static readonly DependencyProperty IsPartofSelection = Attached("IsPartofSelection", typeof(bool), false);
        public static readonly DependencyProperty DefaultLEDMask = Attached("DefaultLEDMask", typeof(bool), false);
        public static readonly DependencyProperty IsControlPressed = Attached("IsControlPressed", typeof(bool), false);
        public static readonly DependencyProperty CTRl_Selected = Attached("CTRl_Selected", typeof(bool), false);

        /// <summary>XAML sets LED.IsLED on the shapes that stand for LEDs and styles them by LED.IsSelected.</summary>
        public static bool GetIsLED(DependencyObject element) => (bool)element.GetValue(IsLEDProperty);
        public static void SetIsLED(DependencyObject element, bool value) => element.SetValue(IsLEDProperty, value);
        public static bool GetIsSelected(DependencyObject element) => (bool)element.GetValue(IsSelectedProperty);
        public static void SetIsSelected(DependencyObject element, bool value) => element.SetValue(IsSelectedProperty, value);

        private static DependencyProperty Attached(string name, Type type, object defaultValue) =>
            DependencyProperty.RegisterAttached(name, type, typeof(LED), new PropertyMetadata(defaultValue));
    }
}
