namespace Ixtelin.Synapse3.NanoleafUI
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Whether the bound value reads as the converter parameter (an enum member's or a bool's name): as Visible/Collapsed
    /// for a Visibility target, else as a bool. The detection screen shows the panel of the current status with it.
    /// </summary>
    public class EqualityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isEqual = string.Equals(System.Convert.ToString(value, CultureInfo.InvariantCulture), System.Convert.ToString(parameter, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
            if (targetType == typeof(Visibility))
            {
                return isEqual ? Visibility.Visible : Visibility.Collapsed;
            }

            return isEqual;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only.
            return Binding.DoNothing;
        }
    }
}
