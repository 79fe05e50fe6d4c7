using System;

namespace TeleScope {
    public partial class Utility {
        /// <summary>
        /// Julian date of a UT given as a boxed DateTime; 1968-05-24 0h UT is JD 2440000.5.
        /// </summary>
        public static double ToJulianDate(ValueType utc)
        {
            DateTime dt = (DateTime)utc;
            double jd = 2440000.5 + (dt - new DateTime(1968, 5, 24, 0, 0, 0)).TotalDays;
            return jd;
        }
    }
}
