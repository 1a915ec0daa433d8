namespace Ixtelin.Synapse3.NanoleafUI
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Height Adjuster
    /// </summary>
    public class HeightAdjusterConverter : IValueConverter
    {        
        /// <summary>
        /// Convert BindValue.
        /// </summary>
        /// <param name="value">Bind value.</param>
        /// <param name="targetType">Convert typeof value.</param>
        /// <param name="parameter">Use first item for parameter Binding Only if array.</param>
        /// <param name="culture">Culture type.</param>
        /// <returns>Convert stringValue.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {          
            // Subtracts the panel's height less 13 from the bound value, e.g. 300 with a 100-high
            // panel gives 300 - 87 = 213.
            if (value != null && parameter != null && parameter is StackPanel)
            {                
                // double.Parse uses the current culture and throws if the value's text is not a
                // number.
                return (double.Parse(value.ToString()) - ((parameter as StackPanel).ActualHeight - 13));
            }

            // Returns the int 0, not a double, when the value is missing or the parameter is not a
            // StackPanel.
            return 0;
        }

        /// <summary>
        /// Convert back.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Convert typeof value.</param>
        /// <param name="parameter">Use first item for parameter Binding Only if array.</param>
        /// <param name="culture">Culture type.</param>
        /// <returns>Return null.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
