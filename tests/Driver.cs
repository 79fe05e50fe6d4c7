using System;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// The profile that points the driver at the controller stand-in, with a site at 35N 135E and
    /// a start position west of the meridian, and the checks the driver tests share.
    /// </summary>
    public static class Driver
    {
        public static string Elements
        {
            get
            {
                return "<PortName>" + Controller.Port + "</PortName><NS5000>true</NS5000>" +
                    "<SiteLatitude>35</SiteLatitude><SiteLongitude>-135</SiteLongitude>" +
                    "<ParkAzi>45</ParkAzi><ParkAlt>45</ParkAlt>";
            }
        }

        /// <summary>Hours apart, across 0h.</summary>
        public static double HoursApart(double a, double b)
        {
            double d = Math.Abs(a - b) % 24;
            return Math.Min(d, 24 - d);
        }

        public static void WaitWhile(Func<bool> moving)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (moving() && DateTime.Now < end) Thread.Sleep(200);
        }
    }
}
