/*
 * Exposes a telescope mount to COM clients through the ASCOM ITelescope interface, forwarding most
 * calls to one TeleScope.DriverLib instance created in the constructor. The slew, sync and park
 * methods and the site and target properties read or drive that handle. Unsupported members throw
 * MethodNotImplementedException, and a few members return fixed values. Blocking operations start
 * a move and then poll the driver's Moving flag every 500 ms on the calling thread, while the
 * Async variants return as soon as the move starts. The static register and unregister hooks write
 * or remove the driver's ASCOM profile entry during COM registration, and four exception types at
 * the end carry the HResult codes that COM callers receive.
 */
namespace ASCOMDriver
{
    using ASCOM.Helper;
    using ASCOM.Interface;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("664D94A6-A3D3-409e-B9C7-B7C9AB71C4F0")]
    public partial class Telescope : ITelescope, IDisposable
    {
        /// <summary>
        /// Driver handle used by the instance members; it is set once per Telescope and never
        /// replaced, so connection and park state are read from it rather than kept in this class.
        /// </summary>
        private TeleScope.DriverLib DrvH;
        /// <summary>
        /// These static strings are returned as they stand by Description, DriverInfo,
        /// DriverVersion and Name. m_DriverInfo is also the key used for profile registration, so
        /// changing it means unregistering no longer removes an entry made under the old value.
        /// </summary>
        private static string m_Description = "NS5000 Telescope";
        private static string m_DriverInfo = "NS5000Z.Telescope";
        private static string m_DriverVersion = "1.0.0";
        private static string m_Name = "ASCOM Telescope for NS5000";

        /// <summary>
        /// One AxisRates entry is made for each of the three axes, and the array index matches the
        /// TelescopeAxes order. ReleaseRates depends on exactly three entries.
        /// </summary>
        public Telescope()
        {
            this.m_AxisRates = new AxisRates[3];
            this.m_AxisRates[0] = new AxisRates(TelescopeAxes.axisPrimary);
            this.m_AxisRates[1] = new AxisRates(TelescopeAxes.axisSecondary);
            this.m_AxisRates[2] = new AxisRates(TelescopeAxes.axisTertiary);
            this.m_TrackingRates = new TrackingRates();
            // The handle is built here rather than on connect, so every delegating member has a
            // non-null handle from construction onward, even before Connected is set to true.
            this.DrvH = new TeleScope.DriverLib(true);
        }

        public virtual void AbortSlew()
        {
            // Forwards to the driver and returns at once; it does not wait for Moving to clear.
            this.DrvH.AbortMove();
        }

        public virtual void CommandBlind(string command, bool Raw)
        {
            // All three Command methods throw, so clients cannot send raw commands through this
            // driver.
            throw new MethodNotImplementedException("CommandBlind");
        }

        public virtual bool CommandBool(string command, bool Raw)
        {
            throw new MethodNotImplementedException("CommandBool");
        }

        public virtual string CommandString(string command, bool Raw)
        {
            throw new MethodNotImplementedException("CommandString");
        }

        /// <summary>
        /// Disposes the tracking-rate object and the three axis-rate objects when they implement
        /// IDisposable, then drops the axis-rate array. Indexes 0 to 2 are hard-coded to match the
        /// constructor, so adding an axis there needs a matching change here.
        /// </summary>
        private void ReleaseRates()
        {
            IDisposable disposable = this.m_TrackingRates as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            IDisposable disposable1 = this.m_AxisRates[0] as IDisposable;
            if (disposable1 != null)
            {
                disposable1.Dispose();
            }
            IDisposable disposable2 = this.m_AxisRates[1] as IDisposable;
            if (disposable2 != null)
            {
                disposable2.Dispose();
            }
            IDisposable disposable3 = this.m_AxisRates[2] as IDisposable;
            if (disposable3 != null)
            {
                disposable3.Dispose();
            }
            this.m_AxisRates = null;
        }

        /// <summary>
        /// Maps the sign of a rate to a declination direction: -0.01 gives South, while 0.0 or any
        /// positive rate gives North.
        /// </summary>
        private TeleScope.TelescopeDirection DirDecTBL(double Rate)
        {
            if (Rate < 0.0)
            {
                return TeleScope.TelescopeDirection.South;
            }
            return TeleScope.TelescopeDirection.North;
        }

        /// <summary>
        /// Uses the same sign rule for right ascension: a negative rate gives East, and zero or
        /// positive gives West.
        /// </summary>
        private TeleScope.TelescopeDirection DirRATBL(double Rate)
        {
            if (Rate < 0.0)
            {
                return TeleScope.TelescopeDirection.East;
            }
            return TeleScope.TelescopeDirection.West;
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the managed dispose path releases the rate objects; when disposing is false
            // nothing is done.
            if (disposing)
            {
                this.ReleaseRates();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void FindHome()
        {
            throw new MethodNotImplementedException("FindHome");
        }

        public virtual void Park()
        {
            // If the mount is already parked, nothing moves. Otherwise it is sent to the park
            // position, this thread blocks in 500 ms steps with no time limit until Moving clears,
            // and only then is the park flag set, so AtPark stays false for the whole move.
            if (!this.DrvH.Park)
            {
                this.DrvH.GoToPark();
                while (this.DrvH.Moving)
                {
                    Thread.Sleep(500);
                }
                this.DrvH.Parking(true);
            }
        }

        /// <summary>
        /// Both COM hooks share this helper. A ProfileClass COM object is set to the Telescope
        /// device type, then the driver is registered under m_DriverInfo with m_Description, or
        /// unregistered. Any failure is shown in a message box instead of being rethrown, so COM
        /// registration itself carries on. The COM object is released afterwards, and an error from
        /// that release is swallowed.
        /// </summary>
        private static void RegUnregASCOM(bool bRegister)
        {
            Profile profile1 = new ProfileClass();
            profile1.DeviceTypeV = "Telescope";
            try
            {
                if (bRegister)
                {
                    profile1.Register(m_DriverInfo, m_Description);
                }
                else
                {
                    profile1.Unregister(m_DriverInfo);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
            }
            try
            {
                Marshal.ReleaseComObject(profile1);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Registration tools call methods marked ComRegisterFunction while registering the
        /// assembly for COM, which is when the ASCOM profile entry gets written; the Type argument
        /// is ignored.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterASCOM(Type t)
        {
            RegUnregASCOM(true);
        }

        /// <summary>
        /// Turns a signed rate into one of five speed steps by its magnitude. Exactly zero means
        /// Stop, and each bound is inclusive. For example, 0.004169 gives Guide, -0.02 becomes 0.02
        /// and gives Low, 0.05 gives Middle and 0.1 gives Fast.
        /// </summary>
        private TeleScope.TelescopeSpeed SpeedDecTBL(double Rate)
        {
            if (Rate == 0.0)
            {
                return TeleScope.TelescopeSpeed.Stop;
            }
            if (Rate < 0.0)
            {
                Rate = -Rate;
            }
            if (Rate <= 0.004169)
            {
                return TeleScope.TelescopeSpeed.Guide;
            }
            if (Rate <= 0.033354999999999998)
            {
                return TeleScope.TelescopeSpeed.Low;
            }
            if (Rate <= 0.066710000000000003)
            {
                return TeleScope.TelescopeSpeed.Middle;
            }
            return TeleScope.TelescopeSpeed.Fast;
        }

        /// <summary>
        /// Uses the same zero test and inclusive bounds as SpeedDecTBL, so both axes map a given
        /// rate to the same step.
        /// </summary>
        private TeleScope.TelescopeSpeed SpeedRATBL(double Rate)
        {
            if (Rate == 0.0)
            {
                return TeleScope.TelescopeSpeed.Stop;
            }
            if (Rate < 0.0)
            {
                Rate = -Rate;
            }
            if (Rate <= 0.004169)
            {
                return TeleScope.TelescopeSpeed.Guide;
            }
            if (Rate <= 0.033354999999999998)
            {
                return TeleScope.TelescopeSpeed.Low;
            }
            if (Rate <= 0.066710000000000003)
            {
                return TeleScope.TelescopeSpeed.Middle;
            }
            return TeleScope.TelescopeSpeed.Fast;
        }

        public virtual void SetPark()
        {
            // Stores the current position as the driver's park position.
            this.DrvH.SetParkPos();
        }

        public virtual void SetupDialog()
        {
            // The setup dialog comes from the driver library, not from this class.
            this.DrvH.Setup();
        }

        public virtual void SlewToAltAz(double Azimuth, double Altitude)
        {
            throw new MethodNotImplementedException("SlewToAltAz");
        }

        public virtual void SlewToAltAzAsync(double Azimuth, double Altitude)
        {
            throw new MethodNotImplementedException("SlewToAltAzAsync");
        }

        public virtual void SlewToCoordinates(double RightAscension, double Declination)
        {
            // Starts the goto and then polls Moving every 500 ms with no timeout, in the same way
            // as Park. The coordinates go to the driver without the range checks that the Target
            // properties apply.
            this.DrvH.Goto(RightAscension, Declination);
            while (this.DrvH.Moving)
            {
                Thread.Sleep(500);
            }
        }

        public virtual void SlewToCoordinatesAsync(double RightAscension, double Declination)
        {
            // Returns right after starting the goto. Clients then poll Slewing, which reads the
            // same Moving flag that the blocking versions wait on.
            this.DrvH.Goto(RightAscension, Declination);
        }

        public virtual void SlewToTarget()
        {
            // Slews to the target the driver holds, as set through TargetRightAscension and
            // TargetDeclination, and waits in the same way as SlewToCoordinates.
            this.DrvH.GotoTarget();
            while (this.DrvH.Moving)
            {
                Thread.Sleep(500);
            }
        }

        public virtual void SlewToTargetAsync()
        {
            this.DrvH.GotoTarget();
        }

        public virtual void SyncToAltAz(double Azimuth, double Altitude)
        {
            throw new MethodNotImplementedException("SyncToAltAz");
        }

        public virtual void SyncToCoordinates(double RightAscension, double Declination)
        {
            // Forwarded as is; unlike the slew methods, no Moving poll follows.
            this.DrvH.Sync(RightAscension, Declination);
        }

        public virtual void SyncToTarget()
        {
            this.DrvH.SyncTarget();
        }

        [ComUnregisterFunction]
        public static void UnregisterASCOM(Type t)
        {
            // Runs when the assembly is unregistered from COM and removes the profile entry kept
            // under m_DriverInfo.
            RegUnregASCOM(false);
        }

        public virtual void Unpark()
        {
            // Clears the park flag only when it is set. No motion is started, and a mount that is
            // not parked is left as it is.
            if (this.DrvH.Park)
            {
                this.DrvH.Parking(false);
            }
        }

        public virtual double Altitude
        {
            get
            {
                return this.DrvH.GetAltitude();
            }
        }

        public virtual double ApertureArea
        {
            get
            {
                return this.DrvH.GetApertureArea();
            }
        }

        public virtual double ApertureDiameter
        {
            get
            {
                return this.DrvH.GetApertureDiameter();
            }
        }

        public virtual bool AtHome
        {
            get
            {
                // A fixed false that matches CanFindHome being false and FindHome throwing.
                return false;
            }
        }

        public virtual bool AtPark
        {
            get
            {
                return this.DrvH.Park;
            }
        }

        public virtual double Azimuth
        {
            get
            {
                // Adds 180 degrees to the driver's azimuth, so a driver value of 10 is reported as
                // 190.
                return this.DrvH.GetAzimuth() + 180.0;
            }
        }

        public virtual bool CanFindHome
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanPark
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanPulseGuide
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanSetDeclinationRate
        {
            get
            {
                // False because the DeclinationRate setter throws; in the same way, CanSetTracking
                // is false because the Tracking setter throws.
                return false;
            }
        }

        public virtual bool CanSetGuideRates
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanSetPark
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanSetPierSide
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanSetRightAscensionRate
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanSetTracking
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanSlew
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanSlewAltAz
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanSlewAltAzAsync
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanSlewAsync
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanSync
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanSyncAltAz
        {
            get
            {
                return false;
            }
        }

        public virtual bool CanUnpark
        {
            get
            {
                return true;
            }
        }

        public virtual bool Connected
        {
            get
            {
                return this.DrvH.Connected;
            }
            set
            {
                // Setting true asks the driver to connect and turns a false result into an
                // IOException for the client. Setting false ends the connection through
                // DisconnectEnd. Setting true while already connected still calls Connect again.
                if (value)
                {
                    if (!this.DrvH.Connect())
                    {
                        throw new IOException("can't connect to telescope");
                    }
                }
                else
                {
                    this.DrvH.DisconnectEnd();
                }
            }
        }

        public virtual double Declination
        {
            get
            {
                return this.DrvH.Declination;
            }
        }

        public virtual double DeclinationRate
        {
            get
            {
                // A fixed 0.0, while the setter throws.
                return 0.0;
            }
            set
            {
                throw new MethodNotImplementedException("DeclinationRate");
            }
        }

        public virtual string Description
        {
            get
            {
                return m_Description;
            }
        }

        public virtual bool DoesRefraction
        {
            get
            {
                throw new MethodNotImplementedException("DoesRefraction");
            }
            set
            {
                throw new MethodNotImplementedException("DoesRefraction");
            }
        }

        public virtual string DriverInfo
        {
            get
            {
                return m_DriverInfo;
            }
        }

        public virtual string DriverVersion
        {
            get
            {
                return m_DriverVersion;
            }
        }

        public virtual double FocalLength
        {
            get
            {
                return this.DrvH.GetFocalLength();
            }
        }

        public virtual double GuideRateDeclination
        {
            get
            {
                return this.DrvH.GuideRateDeclination;
            }
            set
            {
                throw new MethodNotImplementedException("GuideRateDeclination");
            }
        }

        public virtual double GuideRateRightAscension
        {
            get
            {
                return this.DrvH.GuideRateRightAscension;
            }
            set
            {
                throw new MethodNotImplementedException("GuideRateRightAscension");
            }
        }

        public virtual short InterfaceVersion
        {
            get
            {
                // Reports version 2 of the ASCOM telescope interface.
                return 2;
            }
        }

        public virtual bool IsPulseGuiding
        {
            get
            {
                return this.DrvH.IsPulseGuiding;
            }
        }

        public virtual string Name
        {
            get
            {
                return m_Name;
            }
        }

        public virtual double RightAscension
        {
            get
            {
                return this.DrvH.RightAscension;
            }
        }

        public virtual double RightAscensionRate
        {
            get
            {
                return 0.0;
            }
            set
            {
                throw new MethodNotImplementedException("RightAscensionRate");
            }
        }

        public virtual PierSide SideOfPier
        {
            set
            {
                // Only pierEast selects the east side; every other PierSide value selects the west
                // side. The property has no getter.
                if (value == PierSide.pierEast)
                {
                    this.DrvH.SetSideOfPier(TeleScope.TelescopeSide.TeleEast);
                }
                else
                {
                    this.DrvH.SetSideOfPier(TeleScope.TelescopeSide.TeleWest);
                }
            }
        }

        public virtual double SiderealTime
        {
            get
            {
                return this.DrvH.LocalSiderealTime();
            }
        }

        public virtual double SiteElevation
        {
            get
            {
                return this.DrvH.GetSiteElevation();
            }
            set
            {
                // Elevation is accepted in metres from -300 to 10000 inclusive. Values outside that
                // range throw InvalidValueException, not OutOfRangeException.
                if ((value >= -300.0) && (value <= 10000.0))
                {
                    this.DrvH.SetSiteElevation(value);
                }
                else
                {
                    throw new InvalidValueException("SiteElevation");
                }
            }
        }

        public virtual double SiteLatitude
        {
            get
            {
                return this.DrvH.GetSiteLatitude();
            }
            set
            {
                // The range is inclusive, so exactly -90 and 90 are accepted.
                if ((value < -90.0) || (value > 90.0))
                {
                    throw new InvalidValueException("SiteLatitude");
                }
                this.DrvH.SetSiteLatitude(value);
            }
        }

        public virtual double SiteLongitude
        {
            get
            {
                // The driver keeps longitude with the opposite sign, so the value is negated on
                // both read and write and the round trip holds. Setting 139.5 stores -139.5, and
                // reading it back returns 139.5.
                return -this.DrvH.GetSiteLongitude();
            }
            set
            {
                // The range check runs on the client's value before negation, so -180 to 180
                // inclusive is accepted.
                if ((value < -180.0) || (value > 180.0))
                {
                    throw new InvalidValueException("SiteLongitude");
                }
                this.DrvH.SetSiteLongitude(-value);
            }
        }

        public virtual bool Slewing
        {
            get
            {
                return this.DrvH.Moving;
            }
        }

        public virtual short SlewSettleTime
        {
            get
            {
                return 0;
            }
            set
            {
                throw new MethodNotImplementedException("SlewSettleTime");
            }
        }

        public virtual double TargetDeclination
        {
            get
            {
                double num1 = this.DrvH.GetTargetDec();
                // The stored target is checked on read as well as on write, so if the driver holds
                // a value outside -90 to 90, the client gets InvalidValueException instead of a
                // number.
                if ((num1 < -90.0) || (num1 > 90.0))
                {
                    throw new InvalidValueException("TargetDeclination");
                }
                return num1;
            }
            set
            {
                if ((value < -90.0) || (value > 90.0))
                {
                    throw new InvalidValueException("TargetDeclination");
                }
                this.DrvH.SetTargetDec(value);
            }
        }

        public virtual double TargetRightAscension
        {
            get
            {
                double num2 = this.DrvH.GetTargetRA();
                // Hours run from 0 to 24 with both ends inclusive, so 24.0 passes and 24.01
                // throws. The setter uses the same bounds.
                if ((num2 < 0.0) || (num2 > 24.0))
                {
                    throw new InvalidValueException("TargetRightAscension");
                }
                return num2;
            }
            set
            {
                if ((value < 0.0) || (value > 24.0))
                {
                    throw new InvalidValueException("TargetRightAscension");
                }
                this.DrvH.SetTargetRA(value);
            }
        }

        public virtual bool Tracking
        {
            get
            {
                // Tracking is always reported as on, and any attempt to set it throws.
                return true;
            }
            set
            {
                throw new MethodNotImplementedException("Tracking");
            }
        }

        public virtual ASCOM.Interface.DriveRates TrackingRate
        {
            get
            {
                return DriveRates.driveSidereal;
            }
            // Any rate assigned here is discarded, and the getter keeps returning sidereal.
            set
            {
            }
        }

        public virtual ITrackingRates TrackingRates
        {
            get
            {
                // Returns the collection built in the constructor; every caller gets the same
                // instance.
                return this.m_TrackingRates;
            }
        }

        public virtual DateTime UTCDate
        {
            get
            {
                // Taken from the computer's clock, not from the mount.
                return DateTime.UtcNow;
            }
            set
            {
                throw new MethodNotImplementedException("UTCDate::set");
            }
        }
    }

    internal class MethodNotImplementedException : Exception
    {
        private static int NotImplementedHResult = -2147220480;

        /// <summary>
        /// The message gets a fixed suffix, so FindHome yields "FindHome is not implemented in this
        /// driver". HResult is set so that COM callers see the code from the static field.
        /// </summary>
        public MethodNotImplementedException(string message) : base(message + " is not implemented in this driver")
        {
            base.HResult = NotImplementedHResult;
        }
    }

    internal class ValueNotSetException : Exception
    {
        private static int ValueNotSetHResult = -2147220477;

        public ValueNotSetException(string message) : base(message + " is not Set in this driver")
        {
            base.HResult = ValueNotSetHResult;
        }
    }

    internal class InvalidValueException : Exception
    {
        private static int InvalidValueHResult = -2147220475;

        /// <summary>
        /// Used by the site and target range checks with the property name as argument, which
        /// yields for example "SiteLatitude is Invalid Value".
        /// </summary>
        public InvalidValueException(string message) : base(message + " is Invalid Value")
        {
            base.HResult = InvalidValueHResult;
        }
    }

    internal class OutOfRangeException : Exception
    {
        private static int OutOfRangeHResult = -2147220474;

        /// <summary>
        /// The message argument is ignored, so every instance carries the same fixed text.
        /// </summary>
        public OutOfRangeException(string message) : base("The property value is out of range")
        {
            base.HResult = OutOfRangeHResult;
        }
    }
}
