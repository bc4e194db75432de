using System.Globalization;
using System.Windows.Data;

namespace JRDBer4TF.Helpers
{
    /// <summary>
    /// Binds a radio button to one enum value passed as ConverterParameter.
    /// </summary>
    public class EnumToBoolConverter : IValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only for the button whose parameter equals the bound value.
            return value.Equals(parameter);
        }

        public object? ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            // An unchecked button returns DoNothing so only the checked one writes its value back.
            return (bool)value ? parameter : Binding.DoNothing;
        }
    }
}
