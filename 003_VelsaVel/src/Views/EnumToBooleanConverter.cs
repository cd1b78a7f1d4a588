/*
 * Converts an enum value to true when it equals the member named by the converter parameter, and
 * converts back by parsing that named member. A missing or non-string parameter gives UnsetValue
 * in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace VelsaVel.Views
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string enumValue = parameter as string;

            if (enumValue is null)
                return DependencyProperty.UnsetValue;

            // An undeclared enum number gives UnsetValue instead of a comparison result.
            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            var parameterValue = Enum.Parse(value.GetType(), enumValue);
            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string enumValue = parameter as string;
            if (enumValue is null)
                return DependencyProperty.UnsetValue;

            return Enum.Parse(targetType, enumValue);
        }
    }
}
