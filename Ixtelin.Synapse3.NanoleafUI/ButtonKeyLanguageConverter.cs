namespace Ixtelin.Synapse3.NanoleafUI
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Button key language converter.
    /// </summary>
    public class ButtonKeyLanguageConverter : IValueConverter
    {       
        /// <summary>
        /// Convert BindValue.
        /// </summary>
        /// <param name="value">Bind value.</param>
        /// <param name="targetType">Convert typeof value.</param>
        /// <param name="parameter">Use first item for parameter Binding Only if array.</param>
        /// <param name="culture">Culture type.</param>
        /// <returns>Convert stringValue.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert.ToString turns null into an empty string, so null and empty values come back
            // unchanged.
            string localeValue = System.Convert.ToString(value);    
            if (string.IsNullOrEmpty(localeValue))
            {
                return value;
            }

            // Every "Panel_" becomes the localised "Panel" resource plus a space, e.g. "Panel_3"
            // becomes "Panel 3"; a missing resource leaves just the space.
            return localeValue.Replace("Panel_", string.Format("{0} ", System.Convert.ToString(Application.Current.TryFindResource("Panel"))));
        }
        
        /// <summary>
        /// Convert back.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Convert typeof value.</param>
        /// <param name="parameter">Use first item for parameter Binding Only if array.</param>
        /// <param name="culture">Culture type.</param>
        /// <returns>Convert back value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; edits are never written back to the source.
            return null;
        }
    }
}
