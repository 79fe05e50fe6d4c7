// Stand-in for the ASCOM platform's ASCOM.Interface (the platform cannot be had here): the
// telescope interface that ASCOMDriver.Telescope implements, as a host program calls it, and the
// types that it uses. Written from the driver's own calls.
namespace ASCOM.Interface
{
    using System;
    using System.Collections;

    public enum TelescopeAxes
    {
        axisPrimary,
        axisSecondary,
        axisTertiary
    }

    /// <summary>
    /// Only sidereal is defined in this stub, while the ASCOM platform's DriveRates also has lunar,
    /// solar and King rates.
    /// </summary>
    public enum DriveRates
    {
        driveSidereal
    }

    public enum PierSide
    {
        pierEast,
        pierWest
    }

    public enum GuideDirections
    {
        guideNorth,
        guideSouth,
        guideEast,
        guideWest
    }

    public interface IRate
    {
        double Maximum { get; set; }
        double Minimum { get; set; }
    }

    /// <summary>
    /// The rate ranges of one axis. Like a COM collection, the index runs from 1 to Count.
    /// </summary>
    public interface IAxisRates : IEnumerable
    {
        int Count { get; }
        IRate this[int index] { get; }
    }

    /// <summary>
    /// The tracking rates the driver offers, indexed from 1 to Count.
    /// </summary>
    public interface ITrackingRates : IEnumerable
    {
        int Count { get; }
        DriveRates this[int index] { get; }
    }

    public interface ITelescope
    {
        void AbortSlew();
        IAxisRates AxisRates(TelescopeAxes Axis);
        bool CanMoveAxis(TelescopeAxes Axis);
        void CommandBlind(string Command, bool Raw);
        bool CommandBool(string Command, bool Raw);
        string CommandString(string Command, bool Raw);
        PierSide DestinationSideOfPier(double RightAscension, double Declination);
        void FindHome();
        void MoveAxis(TelescopeAxes Axis, double Rate);
        void Park();
        void PulseGuide(GuideDirections Direction, int Duration);
        void SetPark();
        void SetupDialog();
        void SlewToAltAz(double Azimuth, double Altitude);
        void SlewToAltAzAsync(double Azimuth, double Altitude);
        void SlewToCoordinates(double RightAscension, double Declination);
        void SlewToCoordinatesAsync(double RightAscension, double Declination);
        void SlewToTarget();
        void SlewToTargetAsync();
        void SyncToAltAz(double Azimuth, double Altitude);
        void SyncToCoordinates(double RightAscension, double Declination);
        void SyncToTarget();
        void Unpark();

        double Altitude { get; }
        double ApertureArea { get; }
        double ApertureDiameter { get; }
        bool AtHome { get; }
        bool AtPark { get; }
        double Azimuth { get; }
        bool CanFindHome { get; }
        bool CanPark { get; }
        bool CanPulseGuide { get; }
        bool CanSetDeclinationRate { get; }
        bool CanSetGuideRates { get; }
        bool CanSetPark { get; }
        bool CanSetPierSide { get; }
        bool CanSetRightAscensionRate { get; }
        bool CanSetTracking { get; }
        bool CanSlew { get; }
        bool CanSlewAltAz { get; }
        bool CanSlewAltAzAsync { get; }
        bool CanSlewAsync { get; }
        bool CanSync { get; }
        bool CanSyncAltAz { get; }
        bool CanUnpark { get; }
        bool Connected { get; set; }
        double Declination { get; }
        double DeclinationRate { get; set; }
        string Description { get; }
        bool DoesRefraction { get; set; }
        string DriverInfo { get; }
        string DriverVersion { get; }
        double FocalLength { get; }
        double GuideRateDeclination { get; set; }
        double GuideRateRightAscension { get; set; }
        short InterfaceVersion { get; }
        bool IsPulseGuiding { get; }
        string Name { get; }
        double RightAscension { get; }
        double RightAscensionRate { get; set; }
        /// <summary>
        /// Set-only in this stub, whereas the platform's ITelescope also lets SideOfPier be read.
        /// </summary>
        PierSide SideOfPier { set; }
        double SiderealTime { get; }
        double SiteElevation { get; set; }
        double SiteLatitude { get; set; }
        double SiteLongitude { get; set; }
        bool Slewing { get; }
        short SlewSettleTime { get; set; }
        double TargetDeclination { get; set; }
        double TargetRightAscension { get; set; }
        bool Tracking { get; set; }
        DriveRates TrackingRate { get; set; }
        ITrackingRates TrackingRates { get; }
        DateTime UTCDate { get; set; }
    }
}
