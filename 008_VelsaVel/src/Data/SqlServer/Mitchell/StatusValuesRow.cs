/*
 * Holds one phase name and the number of repair orders in it, as StatusValuesQuery reads them.
 */
using System;

namespace VelsaVel.Data.SqlServer.Mitchell
{
    public class StatusValuesRow
    {
        public StatusValuesRow(String phase, Int32 count) {
            this.Phase = phase;
            this.Count = count;
        }

        public Int32 Count { get; }

        public String Phase { get; }
    }
}
