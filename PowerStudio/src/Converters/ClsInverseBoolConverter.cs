/*
 * One-way value converter that binds a control to the negation of a boolean property.
 */
using System;
using System.Windows.Data;

namespace PowerStudio.Converters
{
    public class ClsInverseBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Unboxing throws if value is null or not a bool.
            return !(Boolean)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
