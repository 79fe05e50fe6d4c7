/*
 * Checks that Telescope's setters for target coordinates and site values reject out-of-range
 * numbers with an exception carrying a fixed HResult, while accepting the ends of each range. The
 * tests write no profile and never connect, so only the setters' own checks are reached.
 */
using System;
using ASCOM.Interface;
using ASCOMDriver;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The range checks of Telescope throw before the mount is reached, so no controller is needed.
    /// </summary>
    public class TelescopeRangeTests : IDisposable
    {
        /// <summary>
        /// Every rejection must carry exactly this HResult; an exception with any other code fails
        /// the check.
        /// </summary>
        private const int InvalidValueHResult = -2147220475;
        private ITelescope scope;

        public TelescopeRangeTests()
        {
            Profiles.Write(null);
            this.scope = new Telescope();
        }

        public void Dispose()
        {
            this.scope.Connected = false;
        }

        private static void Rejected(Action set)
        {
            // Record.Exception runs the setter and returns what it threw, or null, so a setter
            // that accepts the value fails at NotNull.
            Exception ex = Record.Exception(set);
            Assert.NotNull(ex);
            Assert.Equal(InvalidValueHResult, ex.HResult);
        }

        [Fact]
        public void TargetsAreCheckedBothWays()
        {
            scope.TargetRightAscension = 0;
            // 24 is accepted as well as 0, so this RA range is closed at both ends, unlike
            // NS5000Ctrl.SetTargetRA.
            scope.TargetRightAscension = 24;
            Assert.Equal(24, scope.TargetRightAscension);
            Rejected(() => scope.TargetRightAscension = -0.01);
            Rejected(() => scope.TargetRightAscension = 24.01);

            scope.TargetDeclination = -90;
            Assert.Equal(-90, scope.TargetDeclination);
            Rejected(() => scope.TargetDeclination = 90.01);
            Rejected(() => scope.TargetDeclination = -90.01);
        }

        [Fact]
        public void SiteValuesOutOfRangeAreRejected()
        {
            Rejected(() => scope.SiteLatitude = 90.5);
            Rejected(() => scope.SiteLatitude = -90.5);
            Rejected(() => scope.SiteLongitude = 180.5);
            Rejected(() => scope.SiteLongitude = -180.5);

            scope.SiteElevation = -300;
            scope.SiteElevation = 1500;
            Assert.Equal(1500, scope.SiteElevation);
            // 10000 is the top of the elevation range and is accepted; 10000.5 and -300.5 lie just
            // outside it.
            scope.SiteElevation = 10000;
            Rejected(() => scope.SiteElevation = 10000.5);
            Rejected(() => scope.SiteElevation = -300.5);
        }
    }
}
