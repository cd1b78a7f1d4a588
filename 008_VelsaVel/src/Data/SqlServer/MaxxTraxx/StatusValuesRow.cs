using System;

namespace VelsaVel.Data.SqlServer.MaxxTraxx
{
    /// <summary>
    /// One status row as the status query returns it: the MaxxTraxxStatusKey number, the raw status
    /// text and its count.
    /// </summary>
    public class StatusValuesRow
    {
        public StatusValuesRow(Int32 statusKey, String status, Int32 count) {
            this.StatusKey = statusKey;
            this.Status = status;
            this.Count = count;
        }

        public Int32 StatusKey { get; }

        public String Status { get; }

        public Int32 Count { get; }
    }
}
