using System;
using System.Globalization;
using Xamarin.Forms;

namespace 语文学习助手.Views
{
    /// <summary>
    /// Turns a value into IsVisible. The parameter "Collapsed,Visible" names what a null value and a
    /// non-null value give; only Visible is true.
    /// </summary>
    public class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] names = (parameter as string ?? "Collapsed,Visible").Split(',');
            string name = value == null ? names[0] : names[names.Length - 1];
            return name.Trim() == "Visible";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
