/*
 * Two one-way WPF value converters that produce display text. A Product becomes its Description,
 * or "<not selected>" when the bound value is null. A bool becomes "PASS" or "FAIL", and any
 * non-null ConverterParameter swaps the two. Both ConvertBack methods throw
 * NotImplementedException, so they suit only bindings that never write back.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using PowerStudio.Reports;

namespace PowerStudio.Converters
{
    [ValueConversion(typeof(Product), typeof(string))]
    public class ClsProductConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string NoProd = "<not selected>";
            if (value != null)
            {
                Product item = (Product)value;
                NoProd = item.Description;
            }
            return NoProd;

        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(bool), typeof(string))]
    public class ClsBoolPassFailConverter : IValueConverter
    {
        /// <summary>
        /// The parameter's value is never read, so even a parameter of "false" inverts the result.
        /// value is unboxed as bool and so must be a bool.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
            {
                if ((bool)value)
                    return "PASS";
                else
                    return "FAIL";
            } 
            else
            {
                if ((bool)value)
                    return "FAIL";
                else
                    return "PASS";

             }
                

        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
