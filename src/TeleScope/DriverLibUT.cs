using System;

namespace TeleScope
{
    public partial class DriverLib
    {
        /// <summary>
        /// The current universal time, boxed as the Utility conversions take it.
        /// </summary>
        public static ValueType GetCurrentUT()
        {
            ValueType ut = DateTime.UtcNow;
            return ut;
        }
    }
}
