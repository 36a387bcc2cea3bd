/*
 * Shows a bound Contact as its CompanyName in WPF bindings, and shows "<not selected>" when the
 * bound value is null; converting back throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using PowerStudio.Reports;
using System.Linq.Expressions;
using System.Reflection.Emit;

namespace PowerStudio.Converters {
    //----------------------------------------------------------
    [ValueConversion(typeof(Contact), typeof(string))]
    public class ClsContactConverter : IValueConverter {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            string retVal = "<not selected>";

            if (value != null) {
                // A non-null value that is not a Contact makes this cast throw
                // InvalidCastException.
                retVal = ((Contact)value).CompanyName;
            }
            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
