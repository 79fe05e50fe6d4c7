// What an astronomy program (the ASCOM host) does with the driver, and nothing more:
//   mono Example.exe <RA hours> <Dec degrees> [setup|about]
namespace Example
{
    using System;
    using System.Globalization;
    using ASCOM.Interface;
    using ASCOMDriver;

    public static class Program
    {
        public static void Main(string[] args)
        {
            // args[0] and args[1] must both be given; the invariant culture reads "5.5" as 5.5
            // whatever the machine's locale, and a missing or malformed value throws before the
            // driver is touched.
            double ra = double.Parse(args[0], CultureInfo.InvariantCulture);
            double dec = double.Parse(args[1], CultureInfo.InvariantCulture);

            // What COM registration of the driver does.
            Telescope.RegisterASCOM(typeof(Telescope));

            ITelescope scope = new Telescope();
            Console.WriteLine(scope.Description + ", " + scope.DriverInfo);
            scope.Connected = true;
            Print(scope);
            Console.WriteLine("Slewing to RA {0} Dec {1}", ra, dec);
            scope.SlewToCoordinates(ra, dec);
            Print(scope);
            // Syncing on the coordinates just slewed to tells the driver it points exactly there,
            // so the next Print shows how the reported position moves after the sync.
            scope.SyncToCoordinates(ra, dec);
            Console.WriteLine("Synced on RA {0} Dec {1}", ra, dec);
            Print(scope);
            // The third argument is matched exactly and case-sensitively, so any other word opens
            // no dialog.
            if (args.Length > 2 && args[2] == "setup") scope.SetupDialog();
            if (args.Length > 2 && args[2] == "about") new NS5000Z.AboutPanel().ShowDialog();
            scope.Connected = false;
        }

        private static void Print(ITelescope scope)
        {
            // RA and sidereal time are in hours, Dec, Alt and Az in degrees; F4 and F3 fix the
            // decimals printed.
            Console.WriteLine("RA {0:F4} h  Dec {1:F3}  Alt {2:F3}  Az {3:F3}  LST {4:F4} h  Slewing {5}",
                scope.RightAscension, scope.Declination, scope.Altitude, scope.Azimuth, scope.SiderealTime, scope.Slewing);
        }
    }
}
