/*
 * A data binding that sets its converter culture to the current culture when it is created, with
 * or without a path.
 */
using System.Globalization;
using System.Windows.Data;

namespace VelsaVel.Views
{
    public class CultureAwareBinding : Binding
    {
        public CultureAwareBinding() : base()
        {
            ConverterCulture = CultureInfo.CurrentCulture;
        }

        public CultureAwareBinding(string path) : base(path)
        {
            ConverterCulture = CultureInfo.CurrentCulture;
        }
    }
}
