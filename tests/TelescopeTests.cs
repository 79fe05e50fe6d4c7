using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ASCOM.Interface;
using ASCOMDriver;
using NS5000;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The driver's jobs through Telescope as a host calls it, against the controller stand-in.
    /// Every target lies east of the meridian, above the horizon and away from transit, so that no
    /// question box comes up.
    /// </summary>
    public class TelescopeTests : IDisposable
    {
        private ITelescope scope;
        /// <summary>
        /// Read once at connect, so every East target within a test is relative to the same
        /// instant.
        /// </summary>
        private double lst;

        public TelescopeTests()
        {
            Profiles.Write(Driver.Elements);
            this.scope = new Telescope();
        }

        public void Dispose()
        {
            this.scope.Connected = false;
            // A poll already running finishes before the next test's driver replaces the timer.
            Thread.Sleep(600);
        }

        /// <summary>RA so many hours east of the meridian at connect time.</summary>
        private double East(double hours)
        {
            // Worked: lst 22.0 plus 3 hours gives 25 % 24 = 1.0h.
            return (this.lst + hours) % 24;
        }

        private void Start()
        {
            this.scope.Connected = true;
            this.lst = this.scope.SiderealTime;
            this.scope.SyncToCoordinates(this.East(3), 30);
        }

        private void AtPosition(double ra, double dec)
        {
            // A target near 0h may read back as 23.9999; HoursApart counts that as close, and
            // 0.001 h is 3.6 seconds of RA.
            Assert.InRange(Driver.HoursApart(ra, this.scope.RightAscension), 0, 0.001);
            Assert.Equal(dec, this.scope.Declination, 2);
        }

        [Fact]
        public void ConnectAndDisconnect()
        {
            this.scope.Connected = true;
            Assert.True(this.scope.Connected);
            // After connecting, the controller reports long format.
            Assert.True(NS5000Ctrl.GetLongFormat());
            this.scope.Connected = false;
            Assert.False(this.scope.Connected);
            // Disconnecting closes the port, so a direct controller query then throws.
            Assert.Throws<ArgumentException>(() => NS5000Ctrl.GetTelescopeRA());
        }

        [Fact]
        public void PortThatCannotOpenWarnsThenThrows()
        {
            // Disconnects the driver built by the constructor before it is replaced by one built
            // on the bad-port profile.
            this.scope.Connected = false;
            Profiles.Write("<PortName>/tmp/ns5000/no-such-port</PortName>");
            this.scope = new Telescope();
            // The helper is started first because the warning window comes up inside the Connected
            // setter.
            Task user = Desktop.ClickOk();
            Assert.Throws<IOException>(() => this.scope.Connected = true);
            // The helper task must end within 10 s.
            Assert.True(user.Wait(10000));
            Assert.False(this.scope.Connected);
        }

        [Fact]
        public void PositionAltAzAndSiderealTime()
        {
            this.Start();
            // Waits 1.2 s before reading, twice the 600 ms allowed for a poll in Dispose.
            Thread.Sleep(1200);
            this.AtPosition(this.East(3), 30);
            Assert.False(this.scope.Slewing);

            // Greenwich mean sidereal time, plus 9 hours for 135E, within the driver's formula drift.
            double days = (DateTime.UtcNow - new DateTime(2000, 1, 1, 12, 0, 0)).TotalDays;
            // Days since the epoch above, times the sidereal hours gained per day, plus the
            // sidereal time at that epoch, taken modulo 24.
            double gmst = (18.697374558 + 24.06570982441908 * days) % 24;
            double lst = this.scope.SiderealTime;
            // A window of 0.05 h is 3 minutes of time.
            Assert.InRange(Driver.HoursApart((gmst + 9) % 24, lst), 0, 0.05);

            // Hour angle is LST minus RA, turned into degrees and then radians; with the sync
            // point 3 hours east, it is about -3 h, or -45 degrees.
            double h = (lst - this.East(3)) * 15 * Math.PI / 180, d = 30 * Math.PI / 180, la = 35 * Math.PI / 180;
            double alt = Math.Asin(Math.Sin(la) * Math.Sin(d) + Math.Cos(la) * Math.Cos(d) * Math.Cos(h)) * 180 / Math.PI;
            // Azimuth from north through east at latitude 35; adding 360 and taking % 360 maps
            // atan2's -180 to 180 range onto 0 to 360.
            double az = Math.Atan2(-Math.Cos(d) * Math.Sin(h), Math.Cos(la) * Math.Sin(d) - Math.Sin(la) * Math.Cos(d) * Math.Cos(h)) * 180 / Math.PI;
            Assert.Equal(alt, this.scope.Altitude, 1);
            Assert.Equal((az + 360) % 360, this.scope.Azimuth, 1);
        }

        [Fact]
        public void SlewsEndAtTheirTargets()
        {
            this.Start();
            this.scope.SlewToCoordinates(this.East(2), 50);
            // SlewToCoordinates returns only once the slew has ended, unlike the async call below.
            Assert.False(this.scope.Slewing);
            this.AtPosition(this.East(2), 50);

            this.scope.SlewToCoordinatesAsync(this.East(2.5), 40);
            // The async call returns with Slewing still true; WaitWhile then polls it for up to 60
            // s.
            Assert.True(this.scope.Slewing);
            Driver.WaitWhile(() => this.scope.Slewing);
            this.AtPosition(this.East(2.5), 40);

            this.scope.TargetRightAscension = this.East(3.5);
            this.scope.TargetDeclination = 20;
            // SlewToTarget uses the two target properties set just before it.
            this.scope.SlewToTarget();
            this.AtPosition(this.East(3.5), 20);
        }

        [Fact]
        public void SyncSetsTheControllerPosition()
        {
            this.Start();
            this.scope.SyncToCoordinates(this.East(4), 10);
            this.AtPosition(this.East(4), 10);
            // Checking NS5000Ctrl as well shows that the sync reached the controller, not only
            // Telescope's readings.
            Assert.InRange(Driver.HoursApart(this.East(4), NS5000Ctrl.GetTelescopeRA()), 0, 0.001);
            Assert.Equal(10, NS5000Ctrl.GetTelescopeDec(), 2);

            this.scope.TargetRightAscension = this.East(3.2);
            this.scope.TargetDeclination = 25;
            this.scope.SyncToTarget();
            Assert.InRange(Driver.HoursApart(this.East(3.2), NS5000Ctrl.GetTelescopeRA()), 0, 0.001);
            Assert.Equal(25, NS5000Ctrl.GetTelescopeDec(), 2);
        }

        [Fact]
        public void AbortStopsASlewHalfWay()
        {
            this.Start();
            this.scope.SlewToCoordinatesAsync(this.East(5), -10);
            Thread.Sleep(400);
            this.scope.AbortSlew();
            Assert.False(this.scope.Slewing);
            double dec = NS5000Ctrl.GetTelescopeDec();
            // Dec lies strictly between the start of 30 and the target of -10, with a degree to
            // spare at each end.
            Assert.InRange(dec, -9, 29);
            Thread.Sleep(800);
            // Dec is the same 800 ms later, so the axes stopped rather than Slewing merely reading
            // false.
            Assert.Equal(dec, NS5000Ctrl.GetTelescopeDec(), 3);
            Assert.False(this.scope.Slewing);
        }

        [Fact]
        public void ParkReturnsToTheParkPositionAndUnparks()
        {
            this.Start();
            double alt = this.scope.Altitude, az = this.scope.Azimuth;
            // The park position is the synced point whose alt-az was just recorded.
            this.scope.SetPark();
            this.scope.SlewToCoordinates(this.East(2), 50);
            Assert.False(this.scope.AtPark);

            this.scope.Park();
            // Park returns with AtPark true and Slewing false.
            Assert.True(this.scope.AtPark);
            Assert.False(this.scope.Slewing);
            // Within 0.05 degrees: the sky turns while the park position is taken.
            Assert.InRange(this.scope.Altitude - alt, -0.05, 0.05);
            Assert.InRange(this.scope.Azimuth - az, -0.05, 0.05);

            this.scope.Unpark();
            Assert.False(this.scope.AtPark);
        }

        [Fact]
        public void PulseGuideMovesAtGuideRate()
        {
            this.Start();
            double dec = NS5000Ctrl.GetTelescopeDec();
            this.scope.PulseGuide(GuideDirections.guideNorth, 2000);
            // Half sidereal rate for 2 s: 15 arcseconds north.
            Assert.InRange(NS5000Ctrl.GetTelescopeDec() - dec, 0.003, 0.0055);

            double ra = NS5000Ctrl.GetTelescopeRA();
            this.scope.PulseGuide(GuideDirections.guideWest, 4000);
            // 30 arcseconds west: 2 seconds of RA less, read to whole seconds.
            Assert.InRange((ra - NS5000Ctrl.GetTelescopeRA()) * 3600, 1, 3);
        }

        [Fact]
        public void MoveAxisMovesUntilRateZero()
        {
            this.Start();
            Assert.True(this.scope.CanMoveAxis(TelescopeAxes.axisPrimary));
            Assert.False(this.scope.CanMoveAxis(TelescopeAxes.axisTertiary));
            // The secondary axis lists 4 rate ranges and the tertiary axis none, matching
            // CanMoveAxis.
            Assert.Equal(4, this.scope.AxisRates(TelescopeAxes.axisSecondary).Count);
            Assert.Equal(0, this.scope.AxisRates(TelescopeAxes.axisTertiary).Count);

            double ra = NS5000Ctrl.GetTelescopeRA();
            // 0.05 deg/s falls in the Middle step, which moves at 8x sidereal; positive is west.
            this.scope.MoveAxis(TelescopeAxes.axisPrimary, 0.05);
            Thread.Sleep(1500);
            this.scope.MoveAxis(TelescopeAxes.axisPrimary, 0);
            double stopped = NS5000Ctrl.GetTelescopeRA();
            // Worked: 1.5 s at 8x sidereal, about 0.0334 degrees a second, is about 0.050 degrees;
            // RA hours times 15 give degrees.
            Assert.InRange((ra - stopped) * 15, 0.04, 0.06);
            Thread.Sleep(600);
            // RA moves less than 0.0003 h in the 600 ms after rate zero, so it has stopped.
            Assert.InRange(Driver.HoursApart(stopped, NS5000Ctrl.GetTelescopeRA()), 0, 0.0003);

            double dec = NS5000Ctrl.GetTelescopeDec();
            this.scope.MoveAxis(TelescopeAxes.axisSecondary, -0.05);
            Thread.Sleep(1000);
            this.scope.MoveAxis(TelescopeAxes.axisSecondary, 0);
            double decStopped = NS5000Ctrl.GetTelescopeDec();
            // Worked: 1 s at about 0.0334 degrees a second is about 0.033 degrees, inside 0.025 to
            // 0.045; only the size of the move is checked, not its direction.
            Assert.InRange(Math.Abs(decStopped - dec), 0.025, 0.045);
            Thread.Sleep(600);
            Assert.Equal(decStopped, NS5000Ctrl.GetTelescopeDec(), 3);
        }

        [Fact]
        public void SiteLongitudeIsEastPositive()
        {
            this.Start();
            this.scope.SiteLongitude = 139.5;
            // The driver reports the east-positive value it was given, while the controller holds
            // the converted one.
            Assert.Equal(139.5, this.scope.SiteLongitude);
            // The controller takes west longitude, 0 to 360.
            Assert.Equal(220.5, NS5000Ctrl.GetLongitude(), 3);
            this.scope.SiteLongitude = -70.25;
            // Worked: -70.25 east is 70.25 west, already inside 0 to 360.
            Assert.Equal(70.25, NS5000Ctrl.GetLongitude(), 3);
        }

        [Fact]
        public void RegistersInTheProfile()
        {
            // Registration writes to a text file under the temporary application data folder set
            // up by Profiles, one line per driver with its id and name separated by a tab.
            string file = Path.Combine(Profiles.Dir, "ASCOM", "Profile", "Telescope.txt");
            Telescope.RegisterASCOM(typeof(Telescope));
            Assert.Contains("NS5000Z.Telescope\tNS5000 Telescope", File.ReadAllLines(file));
            // Unregistering removes that line again.
            Telescope.UnregisterASCOM(typeof(Telescope));
            Assert.DoesNotContain("NS5000Z.Telescope\tNS5000 Telescope", File.ReadAllLines(file));
        }

        [Fact]
        public void SetupDialogWritesBacklash()
        {
            this.Start();
            // Known starting values, so that a change made through the dialog shows.
            NS5000Ctrl.NS_SetRABacklash(300);
            NS5000Ctrl.NS_SetDecBacklash(45);
            // The helper is started first so that it can answer the dialog SetupDialog opens.
            Task user = Desktop.EditBacklash(120, 34);
            this.scope.SetupDialog();
            Assert.True(user.Wait(10000));
            // The first value entered, 120, lands in Dec backlash and the second, 34, in RA.
            Assert.Equal(120, NS5000Ctrl.NS_GetDecBacklash());
            Assert.Equal(34, NS5000Ctrl.NS_GetRABacklash());
        }
    }
}
