// Stands in for Meldanor.Utility's double extensions: the members this project's files call.
namespace Meldanor.Utility
{
    public static class DoubleExtensions
    {
        /// <summary>The largest whole number not greater than the value, as an Int32 (checked).</summary>
        public static int ToInt32Floor(this double value) => checked((int)Math.Floor(value));
    }
}
