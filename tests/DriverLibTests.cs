using System;
using System.Threading;
using NS5000;
using TeleScope;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DriverLib's own jobs that Telescope does not reach, against the controller stand-in.
    /// </summary>
    public class DriverLibTests : IDisposable
    {
        private DriverLib drv;

        public DriverLibTests()
        {
            Profiles.Write(Driver.Elements);
            this.drv = new DriverLib();
        }

        public void Dispose()
        {
            this.drv.DisconnectEnd();
            // A poll already running finishes before the next test's driver replaces the timer.
            Thread.Sleep(600);
        }

        private void Start()
        {
            Assert.True(this.drv.Connect());
            // Adding 3 hours to local sidereal time puts the sync point east of the meridian, and
            // % 24 wraps it: LST 22.5 gives 1.5h.
            this.drv.Sync((this.drv.LocalSiderealTime() + 3) % 24, 30);
        }

        [Fact]
        public void TrackingModeSetsRA05()
        {
            this.Start();
            // Saved so the test can show that switching back to mode 0 restores exactly the
            // sidereal divisor.
            int sidereal = NS5000Ctrl.NS_GetRA05();
            this.drv.TrackingMode = 1;
            Assert.Equal(1, this.drv.TrackingMode);
            // The 2 MHz clock divided by the pulses a second at the lunar rate.
            Assert.Equal((int)(2000000 / (2880000 * (0.96349885 / 86164.09000000001))), NS5000Ctrl.NS_GetRA05());
            this.drv.TrackingMode = 0;
            Assert.Equal(sidereal, NS5000Ctrl.NS_GetRA05());
        }

        [Fact]
        public void MoveToRunsBothAxesForTheirOffsets()
        {
            this.Start();
            double ra = NS5000Ctrl.GetTelescopeRA(), dec = NS5000Ctrl.GetTelescopeDec();
            // Arcseconds at the centering rate (8x sidereal): 1 s east in RA, 0.5 s in Dec.
            this.drv.MoveTo(120, 60);
            // The RA difference in hours times 15 times 3600 is arcseconds; 120 are expected, with
            // a 90 to 150 window for timing.
            Assert.InRange((NS5000Ctrl.GetTelescopeRA() - ra) * 15 * 3600, 90, 150);
            Assert.InRange(Math.Abs(NS5000Ctrl.GetTelescopeDec() - dec) * 3600, 50, 70);
        }

        [Fact]
        public void PulseShorterThanANegativeCorrectionStillHalts()
        {
            this.Start();
            // A correction of -3000 is larger in size than the 1000 pulse that follows; the test
            // checks that Dec stops anyway.
            this.drv.CorrectDec = -3000;
            this.drv.PulseGuide(TelescopeDirection.North, 1000);
            double dec = NS5000Ctrl.GetTelescopeDec();
            Thread.Sleep(1000);
            // Dec is unchanged to 4 decimal places a second after PulseGuide returns, so neither
            // axis is left running.
            Assert.Equal(dec, NS5000Ctrl.GetTelescopeDec(), 4);
        }

        [Fact]
        public void GotoHomeEndsAtTheHomeAltAz()
        {
            this.Start();
            this.drv.HomeAzm = -60;
            this.drv.HomeAlt = 45;
            this.drv.GotoHome();
            // Polls Moving for at most 60 s before the alt-az is read.
            Driver.WaitWhile(() => this.drv.Moving);
            Assert.Equal(45, this.drv.GetAltitude(), 1);
            Assert.Equal(-60, this.drv.GetAzimuth(), 1);
        }

        [Fact]
        public void SetProfileWritesWhatGetProfileReads()
        {
            MyProfile mp = this.drv.GetProfile();
            mp.FocusLength = 1200;
            mp.SiteLatitude = 36.5;
            this.drv.SetProfile(mp);

            MyProfile file = new MyProfile();
            // Reading into a fresh instance shows the values came from the file, not from the
            // driver's object.
            file = file.ReadProfile(file);
            Assert.Equal(1200, file.FocusLength);
            // ParkAzi and PortName were not touched, so SetProfile keeps the elements the test
            // left alone.
            Assert.Equal(45, file.ParkAzi);
            Assert.Equal(Controller.Port, file.PortName);

            // Called again before the getters, which then report FocusLength 1200 as 1.2.
            this.drv.GetProfile();
            Assert.Equal(1.2, this.drv.GetFocalLength());
            Assert.Equal(36.5, this.drv.GetSiteLatitude());
        }
    }
}
