/*
 * Checks how MyProfile reads and writes the profile file that Profiles keeps in a temporary
 * folder. It covers the defaults when the file is missing, the fallbacks for elements that are
 * absent or zero, and a write followed by a read into a new instance. Each test rewrites or
 * removes the file first, so no result depends on the test run before it.
 */
using TeleScope;
using Xunit;

namespace Tests
{
    public class MyProfileTests
    {
        [Fact]
        public void MissingFileGivesDefaults()
        {
            Profiles.Write(null);
            MyProfile mp = new MyProfile();
            mp = mp.ReadProfile(mp);
            Assert.Equal("COM1", mp.PortName);
            Assert.True(mp.NS5000);
            Assert.Equal(9.0, mp.TimeZone);
            Assert.Equal(35, mp.SiteLatitude);
            Assert.Equal(-134, mp.SiteLongitude);
            Assert.Equal(180, mp.GuideInterval);
            // The defaults path sets ResMlt 1; the zero fallbacks fill what it leaves unset.
            Assert.Equal(1, mp.ResMlt);
            Assert.Equal(0.5, mp.GuideRateRA);
            Assert.Equal(0.6, mp.TimeRange);
        }

        [Fact]
        public void AbsentOrZeroElementsFallBack()
        {
            // RARes 0 counts as unset and becomes 15, while DecRes 30 is kept; NS5000 and TimeZone
            // are absent here and come back false and 0, not the missing-file defaults.
            Profiles.Write("<PortName>/dev/ttyX</PortName><RARes>0</RARes><DecRes>30</DecRes>");
            MyProfile mp = new MyProfile();
            mp = mp.ReadProfile(mp);
            Assert.Equal("/dev/ttyX", mp.PortName);
            Assert.False(mp.NS5000);
            Assert.Equal(0, mp.TimeZone);
            Assert.Equal(15, mp.RARes);
            Assert.Equal(30, mp.DecRes);
            Assert.Equal(2, mp.ResMlt);
            Assert.Equal(8.003, mp.RACenteringRate);
            Assert.Equal(0.96349885, mp.MoonRate);
            Assert.Equal(500, mp.timerPeriod);
        }

        [Fact]
        public void WrittenProfileReadsBack()
        {
            Profiles.Write(null);
            MyProfile mp = new MyProfile();
            mp.PortName = "/tmp/port";
            mp.SiteLatitude = -33.5;
            mp.ParkAzi = 12.25;
            mp.IsPark = true;
            mp.RARes = 20;
            // WriteProfile takes the object to save as its argument; the fresh instance read back
            // shows each value went through the file.
            mp.WriteProfile(mp);

            MyProfile back = new MyProfile();
            back = back.ReadProfile(back);
            Assert.Equal("/tmp/port", back.PortName);
            Assert.Equal(-33.5, back.SiteLatitude);
            Assert.Equal(12.25, back.ParkAzi);
            Assert.True(back.IsPark);
            Assert.Equal(20, back.RARes);
        }
    }
}
