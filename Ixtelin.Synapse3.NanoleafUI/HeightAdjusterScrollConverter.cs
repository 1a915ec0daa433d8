namespace Ixtelin.Synapse3.NanoleafUI
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Height adjuster scroll converter.
    /// </summary>
    public class HeightAdjusterScrollConverter : IValueConverter
    {        
        /// <summary>
        /// Convert BindValue.
        /// </summary>
        /// <param name="value">Bind value.</param>
        /// <param name="targetType">Convert typeof value.</param>
        /// <param name="parameter">Use first item for parameter Binding Only if array.</param>
        /// <param name="culture">Culture type.</param>
        /// <returns>Convert object value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Bound value minus a fixed 28, e.g. 500 gives 472; a non-numeric value makes
                // Parse throw.
                return (double.Parse(value.ToString()) - 28);
            }

            // Returns int 0 when the value is null.
            return 0;
        }

        /// <summary>
        /// Convert back.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Convert typeof value.</param>
        /// <param name="parameter">Use first item for parameter Binding Only if array.</param>
        /// <param name="culture">Culture type.</param>
        /// <returns>Return nulll.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; ConvertBack always returns null.
            return null;
        }
    }
}
