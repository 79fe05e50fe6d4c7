/*
 * Checks Utility's static astronomy helpers at fixed instants: local sidereal time, conversion
 * between RA-Dec and altitude-azimuth, and the text forms of RA and Dec. Utility.Longitude and
 * Utility.Latitude are shared static state, so each test sets the values it needs before calling.
 */
using System;
using TeleScope;
using Xunit;

namespace Tests
{
    public class UtilityTests
    {
        private static readonly ValueType Noon2020 = new DateTime(2020, 1, 1, 12, 0, 0);

        [Fact]
        public void SiderealTimeAtFixedInstants()
        {
            Utility.Longitude = 0;
            // JD 2440000.5, the formula's epoch.
            Assert.Equal(16.13736, Utility.LocalSiderealTime(new DateTime(1968, 5, 24, 0, 0, 0)), 5);
            // Greenwich mean sidereal time 6h40m29s, within the formula's drift.
            Assert.Equal(6.6748, Utility.LocalSiderealTime(new DateTime(2020, 1, 1, 0, 0, 0)), 1);
            // West-positive longitude: 135 east adds 9 hours, wrapping below 24.
            Utility.Longitude = -135;
            Assert.Equal(3.68975, Utility.LocalSiderealTime(Noon2020), 4);
        }

        [Fact]
        public void AltitudeAzimuthAndBack()
        {
            Utility.Latitude = 35;
            Utility.Longitude = -135;
            // East of the meridian (hour angle -1.81 h) and west of it (+2.69 h).
            Assert.Equal(61.77386, Utility.ToAltitude(Noon2020, 5.5, 20.0), 3);
            // The expected values are azimuths from north less 180, so ToAzimuth's zero lies 180
            // degrees from north.
            Assert.Equal(114.93804 - 180, Utility.ToAzimuth(Noon2020, 5.5, 20.0), 2);
            Assert.Equal(53.98747, Utility.ToAltitude(Noon2020, 1.0, 60.0), 3);
            Assert.Equal(326.59524 - 180, Utility.ToAzimuth(Noon2020, 1.0, 60.0), 2);

            double az = Utility.ToAzimuth(Noon2020, 1.0, 60.0);
            double alt = Utility.ToAltitude(Noon2020, 1.0, 60.0);
            // Converting the computed alt-az back must return the starting RA and Dec to 6
            // decimals.
            Assert.Equal(1.0, Utility.ToRightAscension(Noon2020, az, alt), 6);
            Assert.Equal(60.0, Utility.ToDeclination(Noon2020, az, alt), 6);
        }

        [Theory]
        [InlineData(1.25, "1h15m0.0s")]
        [InlineData(5.5 + 0.99996 / 3600, "5h30m1.0s")]
        [InlineData(23 + 59.0 / 60 + 59.96 / 3600, "0h0m0.0s")]
        public void RAStringRoundsToTenthsAndCarries(double ra, string text)
        {
            // Worked for the third case: 59.96 s rounds to 60.0, carries into 24h0m and wraps to
            // 0h0m0.0s; the second case shows 0.99996 s rounding to tenths.
            Assert.Equal(text, Utility.ConvertRAToString(ra));
        }

        [Theory]
        [InlineData(-12.5, "-12*30'0.0\"")]
        [InlineData(45 + 59.0 / 60 + 59.97 / 3600, "+46*0'0.0\"")]
        [InlineData(10.0 + 1.04 / 3600, "+10*0'1.0\"")]
        public void DecStringKeepsSignRoundsAndCarries(double dec, string text)
        {
            // Positive values keep an explicit plus sign; worked: 59.97" rounds to 60, which
            // carries through 59' into 46 degrees.
            Assert.Equal(text, Utility.ConvertDecToString(dec));
        }
    }
}
