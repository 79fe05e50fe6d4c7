using System;
using System.Threading;
using NS5000;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NS5000Ctrl's jobs against the controller stand-in, each from an opened port.
    /// </summary>
    public class NS5000CtrlTests : IDisposable
    {
        public NS5000CtrlTests()
        {
            NS5000Ctrl.NS5000CtrlInit();
            Assert.True(NS5000Ctrl.Open(Controller.Port));
            NS5000Ctrl.ClearBuffers();
            // TogLongFormat flips the format rather than setting it, so it is called only when the
            // format is short; calling it every time would turn long format off when it was
            // already on.
            if (!NS5000Ctrl.GetLongFormat()) NS5000Ctrl.TogLongFormat();
        }

        public void Dispose()
        {
            NS5000Ctrl.HaltAllSlewing();
            NS5000Ctrl.Close();
        }

        [Fact]
        public void OpenKeepsItsPortUntilClosed()
        {
            // Opening the port already held succeeds again, but any other name is refused while
            // one is held.
            Assert.True(NS5000Ctrl.Open(Controller.Port));
            Assert.False(NS5000Ctrl.Open("/dev/null-other"));
            NS5000Ctrl.Close();
            // After Close, a position query throws ArgumentException instead of returning a value.
            Assert.Throws<ArgumentException>(() => NS5000Ctrl.GetTelescopeRA());
            Assert.False(NS5000Ctrl.Open("/dev/no-such-port"));
            Assert.True(NS5000Ctrl.Open(Controller.Port));
            NS5000Ctrl.ClearBuffers();
            // Long format is still reported after reopening, without a toggle.
            Assert.True(NS5000Ctrl.GetLongFormat());
        }

        [Fact]
        public void FormatToggleChangesThePositionReply()
        {
            NS5000Ctrl.SetTargetRA(5 + 30.0 / 60 + 17.0 / 3600);
            NS5000Ctrl.SetTargetDec(-(20 + 15.0 / 60 + 33.0 / 3600));
            NS5000Ctrl.Sync();
            Assert.Equal(5 + 30.0 / 60 + 17.0 / 3600, NS5000Ctrl.GetTelescopeRA(), 3);
            Assert.Equal(-(20 + 15.0 / 60 + 33.0 / 3600), NS5000Ctrl.GetTelescopeDec(), 3);
            NS5000Ctrl.TogLongFormat();
            Assert.False(NS5000Ctrl.GetLongFormat());
            // The short format keeps tenths of a minute of RA and whole minutes of Dec.
            Assert.Equal(5 + 30.3 / 60, NS5000Ctrl.GetTelescopeRA(), 3);
            Assert.Equal(-(20 + 16.0 / 60), NS5000Ctrl.GetTelescopeDec(), 3);
            NS5000Ctrl.TogLongFormat();
            Assert.True(NS5000Ctrl.GetLongFormat());
        }

        [Fact]
        public void SyncMovesThePositionToTheTarget()
        {
            Assert.True(NS5000Ctrl.SetTargetRA(12.25));
            Assert.True(NS5000Ctrl.SetTargetDec(45.5));
            NS5000Ctrl.Sync();
            Assert.Equal(12.25, NS5000Ctrl.GetTelescopeRA(), 3);
            Assert.Equal(45.5, NS5000Ctrl.GetTelescopeDec(), 3);
            // RA 24 and Dec -90.5 are refused and the setters return false.
            Assert.False(NS5000Ctrl.SetTargetRA(24));
            Assert.False(NS5000Ctrl.SetTargetDec(-90.5));
        }

        [Fact]
        public void SlewMovesUntilHalted()
        {
            NS5000Ctrl.SetTargetRA(1);
            NS5000Ctrl.SetTargetDec(0);
            NS5000Ctrl.Sync();
            NS5000Ctrl.SetTargetRA(9);
            NS5000Ctrl.SetTargetDec(80);
            Assert.True(NS5000Ctrl.SlewingTo());
            // One bar for each 5 degrees still to go, at most 20.
            Assert.Equal(20, NS5000Ctrl.DistanceBars());
            Thread.Sleep(600);
            double dec = NS5000Ctrl.GetTelescopeDec();
            // After 600 ms, Dec lies strictly between the start and the target: the slew is under
            // way but not finished.
            Assert.InRange(dec, 1, 79);
            NS5000Ctrl.HaltAllSlewing();
            Assert.Equal(0, NS5000Ctrl.DistanceBars());
            double halted = NS5000Ctrl.GetTelescopeDec();
            Thread.Sleep(600);
            // Dec is unchanged 600 ms after the halt, so the axes stopped, not just the bar count.
            Assert.Equal(halted, NS5000Ctrl.GetTelescopeDec(), 3);
            // RA also stopped short of 9h, with 0.05 h to spare at each end.
            Assert.InRange(NS5000Ctrl.GetTelescopeRA(), 1.05, 8.95);
        }

        [Fact]
        public void SiteAndTimeSettersAndTheirRanges()
        {
            Assert.True(NS5000Ctrl.SetLongitude(-134.5));
            // Worked: -134.5 reads back as 360 - 134.5 = 225.5.
            Assert.Equal(225.5, NS5000Ctrl.GetLongitude(), 3);
            Assert.True(NS5000Ctrl.SetLatitude(-35.25));
            Assert.Equal(-35.25, NS5000Ctrl.GetLatitude(), 3);
            Assert.True(NS5000Ctrl.SetUTCOffset(-5.5));
            Assert.Equal(-5.5, NS5000Ctrl.GetUTCOffset(), 3);
            // Only the success of setting local time is checked; nothing is read back for it.
            Assert.True(NS5000Ctrl.SetLocalTime(new DateTime(2024, 3, 20, 22, 30, 0)));
            Assert.True(NS5000Ctrl.SetLocalSidereal(7.5));
            // Compared to 2 decimals only, a looser check than the one used for the site values.
            Assert.Equal(7.5, NS5000Ctrl.GetLocalSidereal(), 2);

            // Refused before anything is sent: the controller keeps the values it had.
            Assert.False(NS5000Ctrl.SetLongitude(200));
            Assert.False(NS5000Ctrl.SetLatitude(90.5));
            Assert.False(NS5000Ctrl.SetUTCOffset(24.5));
            // Sidereal time 24 is refused like RA 24: the range ends below 24.
            Assert.False(NS5000Ctrl.SetLocalSidereal(24));
            Assert.Equal(225.5, NS5000Ctrl.GetLongitude(), 3);
            Assert.Equal(-35.25, NS5000Ctrl.GetLatitude(), 3);
        }

        [Fact]
        public void NS5000Extensions()
        {
            // The name comes back padded with NUL characters, which are trimmed before comparing.
            Assert.Equal("NS5000", NS5000Ctrl.NS_GetProductName().TrimEnd('\0'));
            // "1.6.10.1" packs one byte a field.
            Assert.Equal((1 << 24) | (6 << 16) | (10 << 8) | 1, NS5000Ctrl.NS_GetProductVersion());
            // This is the same pulse count the DriverLib lunar-rate check divides by.
            Assert.Equal(2880000, NS5000Ctrl.NS_GetRARoundPulse());
            Assert.Equal(1, NS5000Ctrl.NS_GetTCLK());

            int ra05 = NS5000Ctrl.NS_GetRA05();
            // RA05 is saved and restored so that later tests see the controller's own value.
            NS5000Ctrl.NS_SetRA05(0x1234);
            Assert.Equal(0x1234, NS5000Ctrl.NS_GetRA05());
            NS5000Ctrl.NS_SetRA05(ra05);

            NS5000Ctrl.NS_SetRABacklash(300);
            NS5000Ctrl.NS_SetDecBacklash(45);
            Assert.Equal(300, NS5000Ctrl.NS_GetRABacklash());
            Assert.Equal(45, NS5000Ctrl.NS_GetDecBacklash());

            NS5000Ctrl.NS_SetDecMotor(false);
            Assert.False(NS5000Ctrl.NS_GetDecMotor());
            // The Dec motor is switched back on so that later tests can move in declination.
            NS5000Ctrl.NS_SetDecMotor(true);
            Assert.True(NS5000Ctrl.NS_GetDecMotor());
        }
    }
}
