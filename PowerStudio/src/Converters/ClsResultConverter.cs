using System;
using System.Windows.Data;
using PowerStudio.UserData;

namespace PowerStudio.Converters
{
    /// <summary>
    /// Shows a result with its unit and SI prefix, as the worksheet does, e.g. 0.5 with "W" gives
    /// "500.00 mW". The parameter is the unit; null gives a plain number.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class ClsResultConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double result = System.Convert.ToDouble(value, culture);
            return ClsPMConnection.UnitCheck(result, parameter as string ?? "").TrimEnd();
        }

        /// <summary>
        /// One-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
