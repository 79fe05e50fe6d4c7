/*
 * Controls a telescope mount through the static NS5000.NS5000Ctrl controller and exposes its
 * position, pointing side and settings as members of a MarshalByRefObject. Nearly all mount state
 * is held in static fields shared by every instance, and is loaded from and saved to a MyProfile
 * by GetProfile and SetProfile. Connect opens the port, sends site, time, position and tracking
 * rates, then starts a thread-pool timer. On each tick, TimerProc calls GetPosition, which
 * refreshes RA/Dec and Alt/Az, ends slews after a settle time and notices when the azimuth sign
 * changes. Goto and Sync stop that timer and hold its monitor while they reprogram the controller,
 * and for some slews Goto shifts the controller's longitude, which Moving or AbortMove later
 * restores. DecMotor matches the Dec motor polarity to m_Noninverted, and ResetDecMotor puts back
 * the polarity read at connect.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace TeleScope
{
    public partial class DriverLib:MarshalByRefObject
    {
        /// <summary>
        /// TeleScope's status
        /// </summary>
        static private bool m_Connected;

        /// <summary>
        /// On source pointing state
        /// </summary>
        static private TelescopeSide m_Side;

        /// <summary>
        /// Parking status
        /// </summary>
        static private bool m_Park;

        /// <summary>
        /// Pulse-Guide mode status
        /// </summary>
        static private bool m_Guide;

        /// <summary>
        /// tick of return to Pulse-Guide mode
        /// </summary>
        static private int m_TickTime;

        /// <summary>
        /// Pulse-Guide mode time
        /// </summary>
        static private int m_GuideInterval;

        /// <summary>
        /// Via COM?
        /// </summary>
        static private bool m_COM;

        /// <summary>
        /// For NS5000
        /// </summary>
        static private bool m_NS5000;

        /// <summary>
        /// Command set under 6.2.7.
        /// </summary>
        static private bool m_Under627;

        /// <summary>
        /// The local's time zone
        /// </summary>
        static private double m_Timezone;

        /// <summary>
        /// use another clock in PC?
        /// </summary>
        static private bool m_UseExtraClock;

        /// <summary>
        /// RA
        /// </summary>
        static private double m_RA;

        /// <summary>
        /// Dec
        /// </summary>
        static private double m_Dec;

        /// <summary>
        /// Altitude
        /// </summary>
        static private double m_Altitude;

        /// <summary>
        /// Azimuth
        /// </summary>
        static private double m_Azimuth;

        /// <summary>
        /// Override the East of Pier information.
        /// </summary>
        static private bool m_East;

        /// <summary>
        /// Override East switch
        /// </summary>
        static private bool m_EastEnable;

        /// <summary>
        /// Override the CameraAngle information.
        /// </summary>
        static private bool m_CameraAngleEnable;

        /// <summary>
        /// Override East switch (Safety version)
        /// </summary>
        static private bool m_EastPending;

        /// <summary>
        /// Use Alt-Azi derivation Goto
        /// </summary>
        static private bool m_Noninverted;

        /// <summary>
        /// Command of Dec axis polarity inverting
        /// </summary>
        static private bool m_InvertCheck;

        /// <summary>
        /// Time range around the meridian transit
        /// </summary>
        static private double m_TimeRange;

        /// <summary>
        /// ReSync RA,Dec was enable
        /// </summary>
        static private bool m_ReSyncEnable;

        /// <summary>
        /// ReSync RA
        /// </summary>
        static private double m_ReSyncRA;

        /// <summary>
        /// ReSync Dec
        /// </summary>
        static private double m_ReSyncDec;

        /// <summary>
        /// Use Force pointing on source
        /// </summary>
        static private int m_ForceSOP;

        //for Force pointing on source
        static private int m_ForceSide;
        /// <summary>
        /// Target coordinates used by SyncTarget and GotoTarget; the constructor sets both to 999.0
        /// and only SetTargetRA and SetTargetDec change them afterwards.
        /// </summary>
        static private double m_TargetRA;
        static private double m_TargetDec;
        /// <summary>
        /// Unit RA center-moving speed
        /// </summary>
        static private double GuideRateRA;

        /// <summary>
        /// Unit Dec center-moving speed
        /// </summary>
        static private double GuideRateDec;

        /// <summary>
        /// Correct time of RA
        /// </summary>
        static private int m_CorrectRA;

        /// <summary>
        /// Correct time of Dec
        /// </summary>
        static private int m_CorrectDec;

        /// <summary>
        /// Move RA axis speed's table
        /// </summary>
        static private double WRA;

        /// <summary>
        /// Move Dec axis speed's table
        /// </summary>
        static private double WDec;

        /// <summary>
        /// Slewing Status
        /// </summary>
        static private bool m_Slewing;

        /// <summary>
        /// Confirm and re-confirmation of the end of the slewing
        /// </summary>
        static private double m_AsyncEndTick;

        /// <summary>
        /// Settling time after slewing
        /// </summary>
        static private double m_SettleTime;

        /// <summary>
        /// Previous RA and Dec, for checking of the tracking error
        /// </summary>
        static private double m_PrevRA;
        static private double m_PrevDec;

        /// <summary>
        /// RA's axis requests a minimum resolution position for
        /// </summary>
        static private double m_RARes;

        /// <summary>
        /// Dec's axis requests a minimum resolution position for
        /// </summary>
        static private double m_DecRes;

        /// <summary>
        /// Magnification for the minimum resolution position
        /// </summary>
        static private double m_ResMlt;

        /// <summary>
        /// The controller holds a shifted longitude for a slew; the real one is still to be restored.
        /// </summary>
        static private bool m_LongitudeShifted;

        /// <summary>
        /// Dec reverse motor when Dec position reversing
        /// </summary>
        static private bool m_ReverseDecMotor;

        /// <summary>
        /// Dec motor polarity storage parameter
        /// </summary>
        static private bool m_DecMotor;

        /// <summary>
        /// NS5000 setting Sidereal, Lunar, Solar, King rate
        /// </summary>
        private int m_Tracking_Mode;

        //for Sideral, Lunar, Solar, King rate
        static private int m_XRA;
        /// <summary>
        /// Raw rate values read from the controller by SetTrackingRate. m_SiderealSpeed keeps the
        /// controller's starting RA05 value so that TrackingMode 0 and the disconnect methods can
        /// send it back, while the moon, sun and king values are computed from m_XRA and m_FRQ by
        /// SetMoonRate, SetSunRate and SetKingRate.
        /// </summary>
        static private int m_XDEC;
        static private int m_RA05;
        static private int m_DEC05;
        static private int m_TCLK;
        static private int m_FRQ;
        static private int m_SiderealSpeed;
        static private int m_MoonSpeed;
        static private int m_SunSpeed;
        static private int m_KingSpeed;

        /// <summary>
        /// Continue Goto
        /// </summary>
        static private double GotoRA;
        static private double GotoDec;

        /// <summary>
        /// FORK mount
        /// </summary>
        static private bool m_ForkMount;

        //Profile all data
        static private double m_Aperturearea;
        static private double m_Aperturediameter;
        static private double m_Focallength;
        static private double m_SiteLatitude;
        static private double m_SiteLongitude;
        static private double m_SiteElevation;

        /// <summary>
        /// shoud not use ""
        /// </summary>
        static private string[] direction;

        /// <summary>
        /// Inhibit Messagebox re-display when out of shooting space
        /// </summary>
        static private bool inhibitMsg;

        /// <summary>
        /// Hide Message?
        /// </summary>
        static private bool MsgOpt;

        /// <summary>
        /// stores various parameters
        /// </summary>
        static private MyProfile Mypro;

        /// <summary>
        /// for multi-tasking control
        /// </summary>
        static private System.Threading.TimerCallback timerDelegate;
        /// <summary>
        /// The timer object doubles as the lock: Sync and Goto call Monitor.Enter on it and stop it
        /// while they talk to the controller, and TimerProc uses Monitor.TryEnter, so a tick that
        /// finds it held is skipped rather than queued.
        /// </summary>
        static private System.Threading.Timer timer;
        /// <summary>
        /// Polling period in milliseconds, taken from the profile in the constructor and passed to
        /// timer.Change each time polling restarts.
        /// </summary>
        static private int timerPeriod;

        static double[] LLST = new double[4];
        static int[] LL = new int[4];

        /// <summary>
        /// This is definition of Connect Event.
        /// </summary>
        static public event ConnectEventHandler ConnectHandler;
        public delegate void ConnectEventHandler(object sender, bool connect, bool com);
        protected static void raise_ConnectHandler(object sender,bool connect,bool com)
        {
            // Copying the event to a local before the null test means a handler removed on another
            // thread between the test and the call cannot leave a null delegate to invoke; the
            // other raise_ methods follow the same pattern.
            ConnectEventHandler handler = ConnectHandler;
            if (handler != null)
                handler(sender, connect, com);
        }

        /// <summary>
        /// This is definition of Setup Event.
        /// </summary>
        static public event SetupEventHandler SetupHandler;
        public delegate void SetupEventHandler(object sender, EventArgs e);
        protected static void raise_SetupHandler(object sender, EventArgs value1)
        {
            SetupEventHandler handler = SetupHandler;
            if (handler != null)
                handler(sender, value1);
        }

        /// <summary>
        /// This is definition of Setup-motor parameters Event.
        /// </summary>
        static public event EzeusSetupEventHandler EzeusSetupHandler;
        public delegate void EzeusSetupEventHandler(object sender, MyProfile Mypro);
        protected static void raise_EzeusSetupHandler(object sender, MyProfile value1)
        {
            EzeusSetupEventHandler handler = EzeusSetupHandler;
            if (handler != null)
                handler(sender, value1);
        }

        /// <summary>
        /// This is definition of Message Event
        /// </summary>
        static public event MessageDialogEventHandler MessageDialogHandler;
        public delegate DialogResult MessageDialogEventHandler(object sender, string msg, bool side);
        protected static DialogResult raise_MessageDialogHandler(object sender, string str, bool side)
        {
            DialogResult res;
            // With no subscriber the result is DialogResult.None, so a caller has to treat None as
            // no answer.
            MessageDialogEventHandler handler = MessageDialogHandler;
            if (handler != null)
                res = handler(sender, str, side);
            else
                res = DialogResult.None;
            return res;
        }

        /// <summary>
        /// generation for COM
        /// </summary>
        /// <param name="com"></param>
        public DriverLib(bool com) : this()
        {
            m_COM = com;

        }

        /// <summary>
        /// Initialize for COM, and to fetch determine the setup values.
        /// </summary>
        public DriverLib()
        {
            // A DriverLib(true) instance runs this setup, then sets m_COM. Every later default construction then
            // keeps the existing static state instead of reinitialising it.
            if (m_COM == true) return;
            // Defaults for the whole driver. GetProfile, called a few lines below, overwrites
            // several of them (time range, park state, side flags, message option), and the
            // profile values read after it replace others.
            m_Connected = false;
            m_Slewing = false;
            m_Park = false;
            m_Guide = true;
            m_COM = false;
            m_EastEnable = false;
            m_CameraAngleEnable = false;
            m_EastPending = false;
            m_ReSyncEnable = false;
            m_ForceSide = 0;
            inhibitMsg = false;
            MsgOpt = true;
            m_TimeRange = 0.6;
            m_UseExtraClock = false;
            m_Timezone = 9;
            m_NS5000 = true;
            m_RARes = 0;
            m_DecRes = 0;
            m_ResMlt = 2;
            m_SettleTime = 2;
            m_Noninverted = false;
            m_InvertCheck = false;
            m_LongitudeShifted = false;
            m_ReverseDecMotor = false;
            Mypro = new MyProfile();
            // GetProfile passes the freshly created MyProfile to ReadProfile, stores the result in
            // Mypro and copies site, optics, park position and side-of-pier flags into the static
            // fields.
            Mypro = GetProfile();

            NS5000.NS5000Ctrl.NS5000CtrlInit();

            //call time for reflesh, set up during frequency
            timerDelegate = new System.Threading.TimerCallback(TimerProc);
            // A System.Threading.Timer built with only a callback stays idle, with infinite due
            // time and period. Connect starts it with a 500 ms first tick and the disconnect
            // methods stop it again.
            timer = new System.Threading.Timer(timerDelegate);
            timerPeriod = Mypro.timerPeriod;
            m_NS5000 = Mypro.NS5000;
            m_Under627 = Mypro.Under627;
            m_Timezone = Mypro.TimeZone;

            // Zero profile values are replaced with defaults and written back into Mypro. RARes
            // and DecRes are arcseconds and become degrees below, e.g. 15 / 3600 = 0.0041667
            // degrees. Goto refuses moves under twice this, and GetPosition uses the plain value
            // to decide whether a slew is still moving.
            if (Mypro.RARes == 0) Mypro.RARes = 15;
            if (Mypro.DecRes == 0) Mypro.DecRes = 15;
            if (Mypro.SettleTime == 0) Mypro.SettleTime = 2;
            if (Mypro.ResMlt == 0) Mypro.ResMlt = 2;

            m_SettleTime = Mypro.SettleTime;
            m_RARes = Mypro.RARes / 3600.0;
            m_DecRes = Mypro.DecRes / 3600.0;
            m_ResMlt = Mypro.ResMlt;
            m_UseExtraClock = Mypro.UseExtraClock;
            GuideRateRA = Mypro.GuideRateRA;
            GuideRateDec = Mypro.GuideRateDec;
            m_CorrectRA = Mypro.CorrectRA;
            m_CorrectDec = Mypro.CorrectDec;
            m_TargetRA = 999.0;
            m_TargetDec = 999.0;

            // Twelve direction labels, all empty except the four set here. ButtonUp, ButtonRight,
            // ButtonDown and ButtonLeft read and write indexes 0, 3, 6 and 9, and NorthDirection
            // and EastDirection return the first index holding N or E.
            direction = new string[12];
            for (int i = 0; i < direction.Length; i++) direction[i] = "";
            direction[0] = "N";
            direction[3] = "E";
            direction[6] = "S";
            direction[9] = "W";

        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual bool Connected
        {
            get
            {
                return m_Connected;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual bool Moving
        {
            get
            {
                // Returns false whenever disconnected and true while a Goto is still settling.
                // Otherwise it carries out the post-slew housekeeping below and returns false.
                if (m_Connected == false) return false;
                if (m_Slewing == true)
                {
                    return true;
                }
                // After a Reversing or NotReversing longitude shift has been used for a slew, the
                // real site longitude and clock are restored and the mount is re-synced to the
                // last polled RA/Dec. This happens on the first Moving poll that finds m_Slewing
                // false. Errors are swallowed, and the flag is cleared only once the restore has
                // gone through, so a failed restore is tried again on the next poll.
                if (m_LongitudeShifted == true)
                {
                    try
                    {
                        NS5000.NS5000Ctrl.SetLongitude(m_SiteLongitude);
                        DateTime dt = System.DateTime.Now;
                        SetTime(dt);
                        NS5000.NS5000Ctrl.SetTargetRA(m_RA);
                        NS5000.NS5000Ctrl.SetTargetDec(m_Dec);
                        NS5000.NS5000Ctrl.Sync();
                        m_LongitudeShifted = false;
                    }
                    catch (Exception err)
                    {
                        string msg = err.Message;
                    }
                }
                // Runs on every poll that finds the mount stopped, so a polarity choice recorded
                // in m_Noninverted by Sync, Goto or GetPosition reaches the controller here.
                // DecMotor writes only when the controller's polarity differs from the wanted one.
                DecMotor();
                // A flip slew started by Goto sets m_EastPending. Once that slew has ended, the
                // flag is turned into m_EastEnable, which clients read through EastEnable.
                if (m_EastPending)
                {
                    m_EastPending = false;
                    m_EastEnable = true;
                }
                if (m_Slewing == false) return false;
                return true;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual bool Park
        {
            get
            {
                return m_Park;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual double Declination
        {
            get
            {
                return m_Dec;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual double RightAscension
        {
            get
            {
                return m_RA;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual double Azimuth
        {
            get
            {
                return m_Azimuth;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual double Altitude
        {
            get
            {
                return m_Altitude;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual bool IsPulseGuiding
        {
            // Always false; PulseGuide returns only after its pulse has ended.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual double GuideRateRightAscension
        {
            get
            {
                // The rate is kept in multiples of the sidereal rate, which turns one degree in
                // 239.34469444444446 seconds; the getter gives degrees a second and the setter
                // takes them.
                return GuideRateRA / 239.34469444444446;
            }
            set
            {
                GuideRateRA = value * 239.34469444444446;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual double GuideRateDeclination
        {
            get
            {
                return GuideRateDec / 239.34469444444446;
            }
            set
            {
                GuideRateDec = value * 239.34469444444446;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual int CorrectRA
        {
            get
            {
                return m_CorrectRA;
            }
            set
            {
                m_CorrectRA = value;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual int CorrectDec
        {
            get
            {
                return m_CorrectDec;
            }
            set
            {
                m_CorrectDec = value;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual bool East
        {
            get
            {
                bool ret;
                // When m_Noninverted is set, the reported side is the opposite of the
                // azimuth-derived m_East. GetSideOfPier applies the same rule.
                if (m_Noninverted == false)
                    ret = m_East;
                else
                    ret = (!m_East);
                return ret;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual bool EastEnable
        {
            get
            {

                return m_EastEnable;
            }
            set
            {
                m_EastEnable = value;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual bool ReSyncEnable
        {
            get
            {
                // While a Goto is in progress, the re-sync coordinates hold the slew target, so
                // clients get false until GetPosition has cleared m_Slewing.
                if (m_Slewing == true) return false;
                return m_ReSyncEnable;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual double ReSyncRA
        {
            get
            {
                return m_ReSyncRA;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual double ReSyncDec
        {
            get
            {
                return m_ReSyncDec;
            }
        }

        /// <summary>
        /// for COM
        /// </summary>
        public virtual int ForceSOP
        {
            get
            {
                return m_ForceSOP;
            }
            set
            {
                // Bit 1 of ForceSOP makes Sync ask which side of the pier the tube is on. Bit 2
                // makes Goto skip the meridian prompts and always try NotReversing. Clearing
                // m_ForceSide makes Sync ask its question again after any change.
                m_ForceSOP = value;
                m_ForceSide = 0;
            }
        }

        /// <summary>
        /// Determines the angle of the camera The same as Ezeus.
        /// </summary>
        public virtual int CameraAngle
        {
            get
            {
                return Mypro.main_ST2K;
            }
            set
            {
                // The main_ value always changes, and the plain ST2K copy follows only when
                // main_sub is false. Setting m_CameraAngleEnable lets the next CameraAngleEnable
                // read report the change once.
                Mypro.main_ST2K = value;
                if (Mypro.main_sub == false) 
                    Mypro.ST2K = value;
                m_CameraAngleEnable = true;
             }
        }

        /// <summary>
        /// true if TeleScope type , else shutter type.
        /// </summary>
        public virtual bool TeleType
        {
            get
            {
                return Mypro.main_TeleType;
            }
            set
            {
                Mypro.main_TeleType = value;
                if (Mypro.main_sub == false) 
                    Mypro.TeleType = value;
            }
        }

        /// <summary>
        /// position of the camera.
        /// </summary>
        public virtual int CameraPosition
        {
            get
            {
                return Mypro.main_CameraVH;
            }
            set
            {
                Mypro.main_CameraVH = value;
                if (Mypro.main_sub == false) Mypro.CameraVH = value;
            }
        }

        /// <summary>
        /// Override CameraAngle Invalidation
        /// </summary>
        public virtual bool CameraAngleEnable
        {
            get
            {
                // Reading clears the flag, so each CameraAngle change is reported only to the
                // first reader.
                bool ret = m_CameraAngleEnable;
                m_CameraAngleEnable = false;
                return ret;
            }
            set
            {
                m_CameraAngleEnable = value;
            }
        }

        /// <summary>
        /// Various setting such as connection initialization and refresh timer control.
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // When already connected, nothing is reopened, but ConnectHandler is still raised and
            // true is returned.
            if (m_Connected == false)
            {
                try
                {
                    if (NS5000.NS5000Ctrl.Open(Mypro.PortName) == false)
                    {
                        // A port failure is reported by message box only in COM mode; otherwise
                        // the false return is the only sign of it.
                        if (m_COM == true) MessageWarning("ポートをオープンできません。");
                        return false;
                    }
                    NS5000.NS5000Ctrl.ClearBuffers();
                    // Tracking is stopped before any settings are sent. SetInitialPosition starts
                    // it again unless the profile says the mount is parked.
                    SiderealDrive(false);
                    // The long coordinate format is toggled at most once. If the controller still
                    // reports short format afterwards, the port is closed and the connection
                    // refused.
                    if (NS5000.NS5000Ctrl.GetLongFormat() == false)
                        NS5000.NS5000Ctrl.TogLongFormat();
                    if (NS5000.NS5000Ctrl.GetLongFormat() == false)
                    {
                        MessageWarning("LongFormatをサポートしていません。");
                        NS5000.NS5000Ctrl.Close();
                        return false;
                    }
                    // The order matters. Site and time must reach both Utility and the controller
                    // before SetInitialPosition converts the saved Alt/Az to RA/Dec and syncs.
                    // SetTrackingRate must run before the moon, sun and king rates, which are
                    // computed from the m_XRA and m_FRQ it reads.
                    SetSiteLongitude(m_SiteLongitude);
                    SetSiteLatitude(m_SiteLatitude);
                    DateTime time = System.DateTime.Now;
                    SetTime(time);
                    SetInitialPosition();
                    SetTrackingRate();  //NS5000
                    SetMoonRate(Mypro.MoonRate);   //NS5000
                    SetSunRate(Mypro.SunRate);     //NS5000
                    SetKingRate(Mypro.KingRate);   //NS5000
                }
                catch (Exception err)
                {
                    // Any failure closes the port and shows the exception text. The timer is not
                    // started and m_Connected stays false.
                    NS5000.NS5000Ctrl.Close();
                    MessageWarning(err.Message);
                    return false;
                }
                // Polling starts only after the controller has been configured, and the first
                // TimerProc runs 500 ms later.
                timer.Change(500, timerPeriod);
                m_Connected = true;
            }
            raise_ConnectHandler(this, true, m_COM);
            return true;
        }

        /// <summary>
        /// handler for process when quit for pc
        /// </summary>
        public void DisconnectEnd()
        {
            // Motion is halted and the Dec motor polarity read at connect is restored, even when
            // m_Connected is already false.
            ToSiderealDrive();
            ResetDecMotor();
            if (m_Connected == true)
            {
                try
                {
                    // Moon and sun tracking (modes 1 and 2) are switched back to the saved
                    // sidereal RA05 value before the port closes. The port is closed whether or
                    // not this succeeds.
                    if (m_Tracking_Mode == 1 || m_Tracking_Mode == 2) NS5000.NS5000Ctrl.NS_SetRA05(m_SiderealSpeed);
                    NS5000.NS5000Ctrl.Close();
                }
                catch (Exception err)
                {
                    string msg = err.Message;
                    NS5000.NS5000Ctrl.Close();
                }
                m_Connected = false;
            }
            // This also clears m_COM, so the next parameterless construction reinitialises the
            // static state, and it tells ConnectHandler listeners the link is down.
            timer.Change(Timeout.Infinite, Timeout.Infinite);
            m_COM = false;
            raise_ConnectHandler(this, false, true);
        }

         /// <summary>
        /// handler for process when stop for pc
        /// </summary>
         public void Disconnect()
        {
            // Same shutdown as DisconnectEnd, except that m_COM is kept and no ConnectHandler
            // event is raised.
            ToSiderealDrive();
            ResetDecMotor();
            if (m_Connected == true)
            {
                try
                {
                    if (m_Tracking_Mode == 1 || m_Tracking_Mode == 2) NS5000.NS5000Ctrl.NS_SetRA05(m_SiderealSpeed);
                    NS5000.NS5000Ctrl.Close();
                }
                catch (Exception err)
                {
                    string msg = err.Message;
                    NS5000.NS5000Ctrl.Close();
                }
                m_Connected = false;
            }
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// slewing stop process
        /// </summary>
        public void AbortMove()
        {
            if (m_Connected == false)
            {
                MessageWarning("接続していません。");
                return;
            }
            try
            {
                // HaltAllSlewing is sent twice. A failure is ignored, and the local state below is
                // cleared regardless.
                NS5000.NS5000Ctrl.HaltAllSlewing();
                NS5000.NS5000Ctrl.HaltAllSlewing();
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
            m_Slewing = false;
            m_ReSyncEnable = false;
            m_Guide = false;
            // With m_Guide false, stamping m_TickTime makes SetGuideMode wait a full
            // m_GuideInterval before returning to the guide rate. TickCount is masked with
            // int.MaxValue, so the stamp is never negative.
            m_TickTime = System.Environment.TickCount & int.MaxValue;
            // The re-sync here reads RA/Dec back from the controller rather than using m_RA/m_Dec,
            // which can be up to one polling period old after a halt.
            if (m_LongitudeShifted == true)
            {
                try
                {
                    double tdec;
                    double tra;
                    NS5000.NS5000Ctrl.SetLongitude(m_SiteLongitude);
                    DateTime dt = System.DateTime.Now;
                    SetTime(dt);
                    tra = NS5000.NS5000Ctrl.GetTelescopeRA();
                    tdec = NS5000.NS5000Ctrl.GetTelescopeDec();
                    NS5000.NS5000Ctrl.SetTargetRA(tra);
                    NS5000.NS5000Ctrl.SetTargetDec(tdec);
                    NS5000.NS5000Ctrl.Sync();
                    m_LongitudeShifted = false;
                }
                catch (Exception err)
                {
                    string msg = err.Message;
                }
            }
            DecMotor();
        }

        /// <summary>
        /// process for when sync RA,Dec (absolute coordinates)
        /// </summary>
        /// <param name="RA"></param>
        /// <param name="Dec"></param>
        public void Sync(double RA, double Dec)
        {
            if (m_Connected == false)
            {
                MessageWarning("接続していません。");
                return;
            }
            // A sync while parked unparks the mount and restarts tracking before anything else is
            // checked, even when the sync is then refused.
            if (m_Park)
            {
                m_Park = false;
                SiderealDrive(true);
            }
            if (m_Slewing == true)
            {
                MessageWarning("導入中です。");
                return;
            }
            // Only a target below the horizon is refused; MeridianOver is accepted here because a
            // sync does not move the mount.
            if (CheckTarget(RA, Dec) == TargetPos.BelowHorizon)
            {
                MessageWarning("地平線下です。");
                return;
            }
            // SwitchSide becomes m_Noninverted after the sync, marking the tube as on the opposite
            // side of the pier from what the target's azimuth sign alone gives.
            bool SwitchSide = false;
            int transit = TransitCheck(RA);
            // With ForceSOP bit 1 the user is asked once which side the tube is on. The answer is
            // cached in m_ForceSide as 1 (yes, east) or 2 (no), and later syncs reuse it until the
            // ForceSOP setter or GetProfile resets it to 0.
            if ((m_ForceSOP & 1) != 0)
            {
                if (m_ForceSide == 0)
                {
                    DialogResult returnValue;
                    if (SideOfSky(RA, Dec))
                    {
                        returnValue = MessageChecking("東空ですが、望遠鏡は東側ですか？", "確認",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);
                    }
                    else
                    {
                        returnValue = MessageChecking("西空です、望遠鏡は東側ですか？", "確認",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    }
                    if (returnValue == DialogResult.Yes)
                        m_ForceSide = 1;
                    else
                        m_ForceSide = 2;
                }
                // SwitchSide is true for answer 1 with SideOfSky true (negative azimuth), or for
                // answer 2 with SideOfSky false. For example, answer 2 and a target at azimuth 40
                // give SwitchSide true.
                bool tmp = SideOfSky(RA, Dec);
                if (m_ForceSide == 1)
                {
                    if (tmp == true)
                        SwitchSide = true;
                    else
                        SwitchSide = false;
                }
                else
                {
                    if (tmp == true)
                        SwitchSide = false;
                    else
                        SwitchSide = true;
                }
            }
            else
            {
                // Without a forced side, a question is asked only when the target lies within
                // m_TimeRange hours of the meridian by TransitCheck; outside that band SwitchSide
                // stays false.
                if (transit != 0)
                {
                    DialogResult chk;
                    if (transit == -1)
                    {
                        chk = MessageChecking("南中前ですが、望遠鏡は東側ですか？", "確認",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);
                        if (chk == DialogResult.Yes)
                            if (TransitCheck(RA) == -1) SwitchSide = true;
                    }
                    else
                    {
                        chk = MessageChecking("南中後ですが、望遠鏡は西側ですか？", "確認",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button2);
                        if (chk == DialogResult.Yes)
                            SwitchSide = true;
                    }
                }
            }
            // Holding the timer's monitor and stopping the timer keeps TimerProc from polling, and
            // from overwriting m_RA/m_Dec, while the controller is re-synced. Both exits below
            // restart the timer and release the monitor.
            Monitor.Enter(timer);
            timer.Change(Timeout.Infinite, Timeout.Infinite);
            // Any side-change check left pending by GetPosition is dropped, because the side is
            // set explicitly below.
            m_InvertCheck = false;
            try
            {
                NS5000.NS5000Ctrl.SetTargetRA(RA);
                NS5000.NS5000Ctrl.SetTargetDec(Dec);
                NS5000.NS5000Ctrl.Sync();
            }
            catch (Exception err)
            {
                string msg = err.Message;
                // The local state is left as the controller has it, and the user is told.
                timer.Change(500, timerPeriod);
                Monitor.Exit(timer);
                MessageWarning(msg);
                return;
            }
            // Local state changes only after the controller has accepted the sync. The synced
            // point also becomes the re-sync point offered through ReSyncRA and ReSyncDec.
            m_RA = RA;
            m_Dec = Dec;
            m_ReSyncRA = RA;
            m_ReSyncDec = Dec;
            m_ReSyncEnable = true;
            int transit2 = TransitCheck(m_RA);
            ValueType ut = GetCurrentUT();
            m_Azimuth = Utility.ToAzimuth(ut, m_RA, m_Dec);
            m_Altitude = Utility.ToAltitude(ut, m_RA, m_Dec);
            // DecMotor has to follow the new m_Noninverted so the controller's Dec polarity
            // matches the chosen side before polling resumes.
            if (SwitchSide == true)
                m_Noninverted = true;
            else
                m_Noninverted = false;
            DecMotor();
            // m_East follows the azimuth sign, with zero counting as east; the East property then
            // inverts it when m_Noninverted is set.
            if (m_Azimuth >= 0)
                m_East = true;
            else
                m_East = false;
            m_EastEnable = true;
            timer.Change(500, timerPeriod);
            Monitor.Exit(timer);
        }

        /// <summary>
        /// for COM
        /// </summary>
        public void SyncTarget()
        {
            Sync(m_TargetRA, m_TargetDec);
        }

        /// <summary>
        /// Processing when you slewing(relative coordinates)
        /// </summary>
        /// <param name="RA"></param>
        /// <param name="Dec"></param>
        public void Goto(double RA, double Dec)
        {
            //inhibitMsg = when out of the shooting space
            if (m_Connected == false)
            {
                // Each refusal below is silent while inhibitMsg is set by GotoHome or GotoHomeA.
                if (inhibitMsg == false) MessageWarning("接続していません。");
                return;
            }
            if (m_Park)
            {
                if (inhibitMsg == false) MessageWarning("パーキング中です。");
                return;
            }
            if (m_Slewing == true)
            {
                if (inhibitMsg == false) MessageWarning("導入中です。");
                return;
            }
            // A move is refused unless RA or Dec changes by more than twice the axis resolution;
            // with the default 15 arcsec, that limit is 30 arcsec, or 0.00833 degrees. TestSlew
            // converts the RA hour difference to degrees before comparing.
            if (TestSlew(m_RA, m_Dec, RA, Dec, m_RARes * 2, m_DecRes * 2) == false)
            {
                if (inhibitMsg == false) MessageWarning("移動量が小さすぎます。");
                return;
            }
            TargetPos tpos = CheckTarget(RA, Dec);
            // With inhibitMsg set, a below-horizon target is slewed to without asking; otherwise
            // Cancel aborts the Goto.
            if (tpos == TargetPos.BelowHorizon && inhibitMsg == false)
            {
                DialogResult returnValue = MessageChecking("地平線下です。続けますか？", "警告",
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                if (returnValue == DialogResult.Cancel) return;
            }
            // If GetPosition saw the azimuth sign change while the mount was stopped, the Dec
            // polarity is brought into line with the current m_Noninverted before slewing.
            if (m_InvertCheck == true)
            {
                m_InvertCheck = false;
                DecMotor();
            }
            // The meridian dialogs apply only to a non-fork mount without ForceSOP bit 2 whose
            // target CheckTarget marks as MeridianOver. With inhibitMsg set, the answer is OK,
            // which takes the flipping path.
            if ((m_ForceSOP & 2) == 0 && m_ForkMount == false && tpos == TargetPos.MeridianOver)
            {
                DialogResult returnValue;
                int transit = TransitCheck(RA);
                if (inhibitMsg == true) //suggest, message
                    returnValue = DialogResult.OK;
                else
                {
                    // Near transit (TransitCheck non-zero), Yes slews without a flip, No flips and
                    // Cancel aborts. Otherwise only OK, which flips, or Cancel is offered.
                    if (transit == 0) /// Slewing if you do not get out of the shooting space by, let's Never mind.
                        returnValue = MessageChecking("子午線を越えます。続けますか？", "警告",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                    else
                        returnValue = MessageChecking("子午線を越えます。反転しないで導入しますか？", "警告",
                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);
                }
                if (returnValue == DialogResult.Yes) //Non-Inverting
                {
                    // Non-flip path. NotReversing shifts the controller longitude when the target
                    // and the current position lie on opposite sides of the meridian. When it does
                    // not, the controller is simply re-synced to the polled position before the
                    // slew.
                    Monitor.Enter(timer);
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                    bool ret1 = NotReversing(RA);
                    if (ret1 == false) SetCurrentCo();
                    SlewTo(RA, Dec);
                    ResetReversing(ret1);
                }
                else
                    if (returnValue == DialogResult.OK || returnValue == DialogResult.No) /// No-Inverting
                    {
                        Monitor.Enter(timer);
                        timer.Change(Timeout.Infinite, Timeout.Infinite);
                        // Flip path. For an inverted mount, Reversing shifts the longitude when
                        // target and current position are on the same side, and the Dec polarity
                        // is reset to the baseline; otherwise the current position is re-synced.
                        // m_EastPending makes GetPosition clear m_Noninverted, rather than toggle
                        // it, when the azimuth sign changes during this slew.
                        if (m_Noninverted == true)
                        {
                            if (Reversing(RA) == false)
                                SetCurrentCo();
                            else
                                ResetDecMotor();
                        }
                        else
                            SetCurrentCo();
                        m_EastPending = true;
                        SlewTo(RA, Dec);
                    }
                    else return; /// Cancel
            }
            else
                /// The following is only if the fork or is not later passes through the meridian.
                if ((m_ForceSOP & 2) != 0 || m_ForkMount == true)  /// ForceSOP
                {
                    Monitor.Enter(timer);
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                    bool ret1 = NotReversing(RA);
                    if (ret1 == false) SetCurrentCo();
                    SlewTo(RA, Dec);
                    ResetReversing(ret1);
                }
                else 
                    if (m_Noninverted == true)  ///Non-Inverted   //opt
                    {
                        Monitor.Enter(timer);
                        timer.Change(Timeout.Infinite, Timeout.Infinite);
                        bool ret1 = NotReversing(RA);
                        if (ret1 == false) SetCurrentCo();
                        SlewTo(RA, Dec);
                        ResetReversing(ret1);
                    }
                    else                        /// NonInverted off
                    {
                        Monitor.Enter(timer);
                        timer.Change(Timeout.Infinite, Timeout.Infinite);
                        SetCurrentCo();
                        SlewTo(RA, Dec);
                    }
            // Each path that reaches here holds the monitor and has stopped the timer.
            // m_PrevRA/m_PrevDec seed GetPosition's movement test, and m_AsyncEndTick gives the
            // slew at least m_SettleTime seconds before it can end: a settle time of 2 gives now +
            // 2000 ms.
            m_Slewing = true;
            m_PrevRA = m_RA; //RA check
            m_PrevDec = m_Dec; //Dec check
            m_AsyncEndTick = (System.Environment.TickCount & int.MaxValue) + (int)(m_SettleTime * 1000);
            GotoRA = RA;
            GotoDec = Dec;
            // The target becomes the re-sync point, but ReSyncEnable reports false until the slew
            // ends.
            m_ReSyncRA = RA;
            m_ReSyncDec = Dec;
            m_ReSyncEnable = true;
            timer.Change(500, timerPeriod);
            Monitor.Exit(timer);
        }

        public void GotoTarget()
        {
            Goto(m_TargetRA, m_TargetDec);
        }

        /// <summary>
        /// move RA
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="speed"></param>
        public void MoveRA(TelescopeDirection dir, TelescopeSpeed speed)
        {
            if (m_Connected == false)
            {
                MessageWarning("接続していません。");
                return;
            }
            if (m_Park)
            {
                MessageWarning("パーキング中です。");
                return;
            }
            // A pending side change is applied to the Dec polarity, and the controller is
            // re-synced to the polled position before moving.
            if (m_InvertCheck == true)
            {
                m_InvertCheck = false;
                DecMotor();
                SetCurrentCo();
            }
            byte btdir;
            if (dir == TelescopeDirection.East)
                btdir = (byte)'e';
            else
                btdir = (byte)'w';
            byte btspd = 0;
            // The switch compares the speed's numeric value minus one with the TelescopeSpeed
            // values, so each speed maps to the letter of the member numbered one below it.
            switch ((int)speed - 1)
            {
                case (int)TelescopeSpeed.Guide: btspd = (byte)'G'; break;
                case (int)TelescopeSpeed.Low: btspd = (byte)'C'; break;
                case (int)TelescopeSpeed.Middle: btspd = (byte)'M'; break;
                case (int)TelescopeSpeed.Fast: btspd = (byte)'S'; break;
            }
            try
            {
                // The fastest letter does not move the axis: it halts all slewing and restarts the
                // guide-interval wait. Other letters set the slew rate and then start motion
                // toward btdir.
                if (btspd == (byte)'S')
                {
                    NS5000.NS5000Ctrl.HaltAllSlewing();
                    m_Guide = false;
                    m_TickTime = System.Environment.TickCount & int.MaxValue;
                }
                else
                {
                    NS5000.NS5000Ctrl.SetSlewRate(btspd);
                    NS5000.NS5000Ctrl.MoveTo(btdir);
                }
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        /// <summary>
        /// Move to Dec
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="speed"></param>
        public void MoveDec(TelescopeDirection dir, TelescopeSpeed speed)
        {
            if (m_Connected == false)
            {
                MessageWarning("接続していません。");
                return;
            }
            if (m_Park)
            {
                MessageWarning("パーキング中です。");
                return;
            }
            if (m_InvertCheck == true)
            {
                m_InvertCheck = false;
                DecMotor();
                SetCurrentCo();
            }
            byte btdir;
            // The n/s letters are swapped when m_East is false; MoveTo applies the same rule to
            // its Dec offset.
            if (m_East == true)
            {
                if (dir == TelescopeDirection.North)
                    btdir = (byte)'n';
                else
                    btdir = (byte)'s';
            }
            else
            {
                if (dir == TelescopeDirection.North)
                    btdir = (byte)'s';
                else
                    btdir = (byte)'n';
            }
            byte btspd = 0;
            switch ((int)speed - 1)
            {
                case (int)TelescopeSpeed.Guide: btspd = (byte)'G'; break;
                case (int)TelescopeSpeed.Low: btspd = (byte)'C'; break;
                case (int)TelescopeSpeed.Middle: btspd = (byte)'M'; break;
                case (int)TelescopeSpeed.Fast: btspd = (byte)'S'; break;
            }
            try
            {
                if (btspd == (byte)'S')
                {
                    NS5000.NS5000Ctrl.HaltAllSlewing();
                    m_Guide = false;
                    m_TickTime = System.Environment.TickCount & int.MaxValue;
                }
                else
                {
                    NS5000.NS5000Ctrl.SetSlewRate(btspd);
                    NS5000.NS5000Ctrl.MoveTo(btdir);
                }
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        /// <summary>
        /// handler for open dialog
        /// </summary>
        public void Setup()
        {
            EventArgs eve = null;
            raise_SetupHandler(this, eve);

            // SetupHandler subscribers run synchronously in the call above. Clearing m_COM
            // afterwards lets the next parameterless constructor reinitialise the static state.
            m_COM = false;	//avoid by com
        }

        /// <summary>
        /// for COM
        /// </summary>
        /// <param name="mode"></param>
        public void Parking(bool mode)
        {
            if (m_Connected == false)
            {
                MessageWarning("接続していません。");
                return;
            }
            try
            {
                // Parking only stops the drive and sets m_Park; it does not move the mount. While
                // m_Park is set, GetPosition holds Alt/Az fixed and derives RA/Dec from them.
                if (mode == false)
                {
                    m_Park = false;
                    SiderealDrive(true);
                }
                else
                {
                    m_Park = true;
                    SiderealDrive(false);
                }
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }
        public void SetParkPos()
        {
            // Stores the current Alt/Az as the home position used by GoToPark, GotoHome and the
            // HomeAlt/HomeAzm properties. The ParkAlt/ParkAzi fields are written separately by
            // SetProfile.
            Mypro.HomeAlt = m_Altitude;
            Mypro.HomeAzi = m_Azimuth;
        }
        public void GoToPark()
        {
            ValueType ut = null;
            double dec, ra;
            try
            {
            // The stored Alt/Az is converted to RA/Dec at the current time. If the conversion
            // throws, nothing is slewed. Unlike GotoHome, Goto may show its prompts here.
            ut = GetCurrentUT();
            ra = Utility.ToRightAscension(ut, Mypro.HomeAzi, Mypro.HomeAlt);
            dec = Utility.ToDeclination(ut, Mypro.HomeAzi, Mypro.HomeAlt);
            }
            catch (Exception err)
            {
                string msg = err.Message;
                return;
            }
            Goto(ra, dec);
        }

        /// <summary>
        /// Surface of the stars towards the east on the screen, determine the west side of pier.
        /// </summary>
        /// <param name="RA"></param>
        /// <param name="Dec"></param>
        /// <returns></returns>
        public TelescopeSide SideOfDestinationStar(double RA, double Dec)
        {
            TelescopeSide side;
            ValueType ut;
            ut = GetCurrentUT();
            // Non-negative azimuth counts as east, the same sign rule GetPosition uses for m_East;
            // SideOfSky uses the opposite test.
            double az = Utility.ToAzimuth(ut, RA, Dec);
            if (az >= 0)
                side = TelescopeSide.TeleEast;
            else
                side = TelescopeSide.TeleWest;
            return side;
        }

        /// <summary>
        /// process when call the pulse guide from pc.
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="time"></param>
        public void PulseGuide(TelescopeDirection dir, int time)
        {
            // Durations of zero or less are ignored before the connection is even checked.
            if (time <= 0) return;
            if (m_Connected == false)
            {
                MessageWarning("接続していません。");
                return;
            }
            if (m_Park)
            {
                MessageWarning("パーキング中です。");
                return;
            }
            byte btdir = 0;
            int ctime = 0;
            switch (dir)
            {
                case TelescopeDirection.North:
                    btdir = (byte)'n';
                    // The correction times in milliseconds are added to the requested pulse. A
                    // negative correction can make ctime negative, which gives a pulse of 0 ms.
                    ctime = time + m_CorrectDec;
                    break;
                case TelescopeDirection.South:
                    btdir = (byte)'s';
                    ctime = time + m_CorrectDec;
                    break;
                case TelescopeDirection.East:
                    btdir = (byte)'e';
                    ctime = time + m_CorrectRA;
                    break;
                case TelescopeDirection.West:
                    btdir = (byte)'w';
                    ctime = time + m_CorrectRA;
                    break;
            }
            // The pulse runs on the calling thread: it sets the guide rate, starts one direction,
            // sleeps for the corrected duration and halts that direction. For example, time 500
            // with m_CorrectDec -100 gives a 400 ms north or south pulse.
            try
            {
                NS5000.NS5000Ctrl.SetSlewRate((byte)'G');
                NS5000.NS5000Ctrl.MoveTo(btdir);
                System.Threading.Thread.Sleep(Math.Max(ctime, 0));
                NS5000.NS5000Ctrl.HaltSlewing(btdir);
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        public double GetCurrentRA()
        {
            return m_RA;
        }

        public double GetCurrentDec()
        {
            return m_Dec;
        }


        public double GetAzimuth()
        {
            return m_Azimuth;
        }

        public double GetAltitude()
        {
            return m_Altitude;
        }

        public void SetTargetRA(double RA)
        {
            m_TargetRA = RA;
        }

        public double GetTargetRA()
        {
            return m_TargetRA;
        }

        public void SetTargetDec(double Dec)
        {
            m_TargetDec = Dec;
        }

        public double GetTargetDec()
        {
            return m_TargetDec;

        }

        /// <summary>
        /// Computed from the PC clock through Utility, not read from the controller; SideRealNS
        /// returns the controller's own value.
        /// </summary>
        public double LocalSiderealTime()
        {
            double lst;
            ValueType ut;
            ut = GetCurrentUT();
            lst = Utility.LocalSiderealTime(ut);
            return lst;
        }

        public void SetSiteLongitude(double Lo)
        {
            try
            {
                m_SiteLongitude = Lo;
                // Utility's static site is updated together with the controller, so later Alt/Az
                // conversions use the same longitude.
                Utility.Longitude = Lo;
                NS5000.NS5000Ctrl.SetLongitude(Lo);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        public double GetSiteLongitude()
        {
            return m_SiteLongitude;
        }

        public void SetSiteLatitude(double La)
        {
            try
            {
                m_SiteLatitude = La;
                Utility.Latitude = La;
                NS5000.NS5000Ctrl.SetLatitude(La);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        public double GetSiteLatitude()
        {
            return m_SiteLatitude;
        }

        public void SetSiteElevation(double El)
        {
            m_SiteElevation = El;
        }

        public double GetSiteElevation()
        {
            return m_SiteElevation;
        }

        public double GetApertureArea()
        {
            return m_Aperturearea;
        }

        public double GetApertureDiameter()
        {
            return m_Aperturediameter;
        }

        public double GetFocalLength()
        {
            return m_Focallength;
        }

        public void SetApertureArea(double value)
        {
            m_Aperturearea = value;
        }

        public void SetApertureDiameter(double value)
        {
            m_Aperturediameter = value;
        }

        public void SetFocalLength(double value)
        {
            m_Focallength = value;
        }

        public void SetSideOfPier(TelescopeSide value)
        {
            m_Side = value;
        }

        public TelescopeSide GetSideOfPier()
        {
            // The computed side overwrites m_Side, so a value from SetSideOfPier or the profile
            // lasts only until this is called.
            if (m_Noninverted == false)
            {
                if (m_East == true) m_Side = TelescopeSide.TeleEast;
                else m_Side = TelescopeSide.TeleWest;
            }
            else
            {
                if (m_East == false) m_Side = TelescopeSide.TeleEast;
                else m_Side = TelescopeSide.TeleWest;
            }
            return m_Side;
        }

        /// <summary>
        /// read profile
        /// </summary>
        /// <returns></returns>
        public MyProfile GetProfile()
        {
            MyProfile m = Mypro;
            // ReadProfile is called on the current Mypro, and its result replaces Mypro.
            Mypro = m.ReadProfile(m);
            m_SiteLatitude = Mypro.SiteLatitude;
            m_SiteLongitude = Mypro.SiteLongitude;
            m_SiteElevation = 1;
            m_ForkMount = Mypro.ForkMount;
            // Profile lengths are divided by 1000, and the area is π(d/2)²; for example, a
            // diameter of 200 becomes 0.2, giving an area of about 0.0314.
            m_Focallength = Mypro.FocusLength / 1000.0;
            m_Aperturediameter = Mypro.ApertureDiameter / 1000.0;
            m_Aperturearea = m_Aperturediameter / 2 * (m_Aperturediameter / 2) * Math.PI;
            if (Mypro.TeleScope == 0) m_Side = TelescopeSide.TeleEast;
            else m_Side = TelescopeSide.TeleWest;
            Utility.Latitude = m_SiteLatitude;
            Utility.Longitude = m_SiteLongitude;

            // The park state and position saved by SetProfile are restored here.
            // SetInitialPosition later converts ParkAzi/ParkAlt into RA/Dec at the connect time.
            m_Park = Mypro.IsPark;
            m_Azimuth = Mypro.ParkAzi;
            m_Altitude = Mypro.ParkAlt;
            // m_East is first derived from the saved azimuth, then replaced by the saved East flag
            // a few lines below.
            if (m_Azimuth >= 0)
                m_East = true;
            else
                m_East = false;
            m_RA = Mypro.ParkRA;
            m_Dec = Mypro.ParkDec;

            m_TimeRange = Mypro.TimeRange;
            m_ForceSOP = Mypro.ForceSOP;            //Force pointing on source
            m_ForceSide = 0;
            m_Noninverted = Mypro.Noninverted;      //Alt-Azi mode sign
            m_East = Mypro.East;                    //Alt-Azi mode sign
            MsgOpt = Mypro.MsgOption;               //Message Output?

            return Mypro;
        }

        /// <summary>
        /// write profile
        /// </summary>
        /// <param name="mp"></param>
        public void SetProfile(MyProfile mp)
        {
            // The passed profile becomes Mypro. The live park state, position and side flags are
            // copied into it before WriteProfile, so the stored profile carries the mount's
            // present state.
            Mypro = mp;             //for Profile general parameter
            Mypro.IsPark = m_Park;
            Mypro.ParkAzi = m_Azimuth;
            Mypro.ParkAlt = m_Altitude;
            Mypro.ParkRA = m_RA;
            Mypro.ParkDec = m_Dec;
            Mypro.ForceSOP = m_ForceSOP;
            Mypro.Noninverted = m_Noninverted;
            Mypro.East = m_East;

            mp.WriteProfile(mp);

            m_SiteLatitude = mp.SiteLatitude;
            m_SiteLongitude = mp.SiteLongitude;
            m_ForkMount = mp.ForkMount;
            m_Focallength = mp.FocusLength / 1000.0;
            m_Aperturediameter = mp.ApertureDiameter / 1000.0;
            m_Aperturearea = m_Aperturediameter / 2 * (m_Aperturediameter / 2) * Math.PI;

            if (Mypro.TeleScope == 0) m_Side = TelescopeSide.TeleEast;
            else m_Side = TelescopeSide.TeleWest;
            Utility.Latitude = m_SiteLatitude;
            Utility.Longitude = m_SiteLongitude;

            // Only a connected controller receives the new site; otherwise the next Connect sends
            // it.
            if (m_Connected == true)
            {
                SetSiteLongitude(m_SiteLongitude);
                SetSiteLatitude(m_SiteLatitude);
            }
            // GuideInterval is in seconds, so 60 gives 60000 ms; zero or less falls back to 180 s.
            if (Mypro.GuideInterval > 0)
                m_GuideInterval = Mypro.GuideInterval * 1000;
            else
                m_GuideInterval = 180 * 1000;
        }

        public virtual string ButtonUp
        {
            get
            {
                return direction[0];
            }
            set
            {
                direction[0] = value;
            }
        }

        public virtual string ButtonLeft
        {
            get
            {
                return direction[9];
            }
            set
            {
                direction[9] = value;
            }
        }

        public virtual string ButtonDown
        {
            get
            {
                return direction[6];
            }
            set
            {
                direction[6] = value;
            }
        }

        public virtual string ButtonRight
        {
            get
            {
                return direction[3];
            }
            set
            {
                direction[3] = value;
            }
        }

        /// <summary>
        /// Movement process for Altitude-Azimuth mode
        /// </summary>
        /// <param name="RA"></param>
        /// <param name="Dec"></param>
        public void MoveTo(double RA, double Dec)
        {
            if (m_Connected == false)
            {
                MessageWarning("接続していません。");
                return;
            }
            if (m_Park)
            {
                MessageWarning("パーキング中です。");
                return;
            }
            if (m_Slewing == true)
            {
                MessageWarning("導入中です。");
                return;
            }
            if (m_InvertCheck == true)
            {
                m_InvertCheck = false;
                DecMotor();
                SetCurrentCo();
            }
            byte bdir_max;
            byte bdir_min;

            byte bdir_ra;
            // RA and Dec are signed offsets. The sign picks the direction letter, and the
            // magnitude divided by WRA or WDec gives the run time in seconds.
            if (RA >= 0)
                bdir_ra = (byte)'e';
            else
            {
                bdir_ra = (byte)'w';
                RA = Math.Abs(RA);
            }

            byte bdir_dec;
            if (m_East == true)
            {
                if (Dec > 0)
                    bdir_dec = (byte)'n';
                else
                    bdir_dec = (byte)'s';
            }
            else
            {
                if (Dec > 0)
                    bdir_dec = (byte)'s';
                else
                    bdir_dec = (byte)'n';
            }

            Dec = Math.Abs(Dec);
            double Time_RA = RA / WRA;
            double Time_Dec = Dec / WDec;

            int iRA = (int)(Time_RA * 1000);        //RA time [msec]
            int iDec = (int)(Time_Dec * 1000);      //Dec time [msec]

            int iResid;
            int isht;
            // Both axes start together at rate C. The axis with the shorter time is halted first
            // and the other after the remaining difference. For example, RA 30 and Dec 15 with WRA
            // = WDec = 15 give 2000 and 1000 ms, so Dec stops after 1000 ms and RA 1000 ms later.
            if (Time_RA > Time_Dec)
            {
                bdir_min = bdir_dec;
                bdir_max = bdir_ra;

                isht = iDec;
                iResid = iRA - iDec;
            }
            else
            {
                bdir_min = bdir_ra;
                bdir_max = bdir_dec;

                isht = iRA;
                iResid = iDec - iRA;
            }
            try
            {
                NS5000.NS5000Ctrl.SetSlewRate((byte)'C');
                NS5000.NS5000Ctrl.MoveTo(bdir_min);
                NS5000.NS5000Ctrl.MoveTo(bdir_max);
                System.Threading.Thread.Sleep(isht);
                NS5000.NS5000Ctrl.HaltSlewing(bdir_min);
                if (iResid > 0) System.Threading.Thread.Sleep(iResid);
                NS5000.NS5000Ctrl.HaltSlewing(bdir_max);
                // HaltAllSlewing stops any motion still running; on failure it is sent again from
                // the catch block.
                NS5000.NS5000Ctrl.HaltAllSlewing();
            }
            catch (Exception err)
            {
                NS5000.NS5000Ctrl.HaltAllSlewing();
                string msg = err.Message;
            }
            // As after a fast move, the guide rate returns only after m_GuideInterval has passed
            // from this stamp.
            m_Guide = false;
            m_TickTime = System.Environment.TickCount & int.MaxValue;
        }

        public int NorthDirection()
        {
            int n = 0;
            while (n < direction.Length)
            {
                if (String.Compare(direction[n], "N") == 0) return n;
                else n++;
            }
            return -1;
        }

        public int EastDirection()
        {
            int n = 0;
            while (n < direction.Length)
            {
                if (String.Compare(direction[n], "E") == 0) return n;
                else n++;
            }
            return -1;
        }

        public virtual double AVRA
        {
            set
            {
                // The same scaling as SetInitialPosition: 15.041068732925748 equals 3600 divided
                // by the 239.34469444444446 used by the guide-rate properties.
                WRA = 15.041068732925748 * value;
            }
        }

        public virtual double AVDec
        {
            set
            {
                WDec = 15.041068732925748 * value;
            }
        }

        public virtual double HomeAlt
        {
            get
            {
                return Mypro.HomeAlt;
            }
            set
            {
                Mypro.HomeAlt = value;
            }
        }

        public virtual double HomeAzm
        {
            get
            {
                return Mypro.HomeAzi;
            }
            set
            {
                Mypro.HomeAzi = value;
            }
        }
        public void GotoHome()
        {
            if (m_Connected == false) return;
            // inhibitMsg silences Goto's warnings and dialogs for this call. A below-horizon home
            // is slewed to, and a meridian crossing takes the flip path; the flag is cleared after
            // Goto returns.
            inhibitMsg = true;
            ValueType ut = GetCurrentUT();
            double ra = Utility.ToRightAscension(ut, Mypro.HomeAzi, Mypro.HomeAlt);
            double dec = Utility.ToDeclination(ut, Mypro.HomeAzi, Mypro.HomeAlt);
            Goto(ra, dec);
            inhibitMsg = false;
        }

        public void GotoHomeA(double HomeAz, double HomeAlt)
        {
            if (m_Connected == false) return;
            inhibitMsg = true;
            ValueType ut = GetCurrentUT();
            double ra = Utility.ToRightAscension(ut, HomeAz, HomeAlt);
            double dec = Utility.ToDeclination(ut, HomeAz, HomeAlt);
            Goto(ra, dec);
            inhibitMsg = false;
        }
        public virtual double RARes
        {
            set
            {
                // Arcseconds in, degrees stored: 18 becomes 0.005.
                m_RARes = value / 3600;
            }
        }

        public virtual double DecRes
        {
            set
            {
                m_DecRes = value / 3600;
            }
        }

        public virtual double SettleTime
        {
            get
            {
                return m_SettleTime;
            }
            set
            {
                m_SettleTime = value;
            }
        }

        public virtual double ResMlt
        {
            get
            {
                return m_ResMlt;
            }
            set
            {
                m_ResMlt = value;
            }
        }

        public virtual double TimeZone
        {
            get
            {
                return m_Timezone;
            }
            set
            {
                m_Timezone = value;
            }
        }
        public virtual double TimeRange
        {
            get
            {
                return m_TimeRange;
            }
            set
            {
                m_TimeRange = value;
            }
        }

        public virtual bool MessageOpt
        {
            set
            {
                MsgOpt = value;
            }
        }

        public virtual int TrackingMode
        {
            get
            {
                // -1 means the mode is unavailable: either the controller is not an NS5000, or
                // SetTrackingRate did not recognise the clock setting.
                if (m_NS5000 == false) return -1;     //only with NS5000+
                return m_Tracking_Mode;
            }
            set
            {
                if (m_NS5000 == false) return;    //only with NS5000+
                if (m_Tracking_Mode == -1) return;
                int rn;
                int mode;
                // Values 0 to 3 select sidereal, moon, sun or king; anything else is ignored.
                // m_Tracking_Mode changes only after the controller has accepted the new RA05
                // value.
                switch (value)
                {
                    case 0:
                        rn = m_SiderealSpeed;
                        mode = 0;
                        break;
                    case 1:
                        rn = m_MoonSpeed;
                        mode = 1;
                        break;
                    case 2:
                        rn = m_SunSpeed;
                        mode = 2;
                        break;
                    case 3:
                        rn = m_KingSpeed;
                        mode = 3;
                        break;
                    default:
                        return;
                }
                try
                {
                    NS5000.NS5000Ctrl.NS_SetRA05(rn);
                    m_Tracking_Mode = mode;
                }
                catch (Exception err)
                {
                    string msg = err.Message;
                }
            }
        }
        public void SetMoonRate(double xrate)
        {
            // The result is m_FRQ / (m_XRA * xrate / 86164.09000000001), truncated. For example,
            // m_XRA 1000 and xrate 86164.09 give 1000, and with m_FRQ 250000 the result is 250.
            // m_XRA and m_FRQ come from SetTrackingRate, so these setters belong after it.
            double a = m_XRA * (xrate / 86164.09000000001);
            m_MoonSpeed = (int)(m_FRQ / a);
        }
        public void SetSunRate(double xrate)
        {
            double a = m_XRA * (xrate / 86164.09000000001);
            m_SunSpeed = (int)(m_FRQ / a);
        }
        public void SetKingRate(double xrate)
        {
            double a = m_XRA * (xrate / 86164.09000000001);
            m_KingSpeed = (int)(m_FRQ / a);
        }

        public void SetSpeed(TelescopeSpeed speed)
        {
            if (m_Connected == false) return;
            if (m_Slewing == true) return;
            byte btspd = 0;
            // Uses the same speed-minus-one mapping as MoveRA, with unmatched values falling back
            // to G. The call is ignored while disconnected or slewing.
            switch ((int)speed - 1)
            {
                case (int)TelescopeSpeed.Guide: btspd = (byte)'G'; break;
                case (int)TelescopeSpeed.Low: btspd = (byte)'C'; break;
                case (int)TelescopeSpeed.Middle: btspd = (byte)'M'; break;
                case (int)TelescopeSpeed.Fast: btspd = (byte)'S'; break;
                default: btspd = (byte)'G'; break;
            }
            try
            {
                NS5000.NS5000Ctrl.SetSlewRate(btspd);
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        /// <summary>
        /// Pulse-Guide mode change
        /// </summary>
        public void SetGuideMode()
        {
            int mt;
            // Returns to the guide rate only once m_GuideInterval ms have passed since m_TickTime.
            // With an interval of 180000 and a stamp of 1000000, a call at 1100000 waits (100000),
            // while one at 1200000 switches (200000).
            if (m_Connected == false) return;
            if (m_Slewing == true) return;
            if (m_Guide == true) return;
            mt = System.Environment.TickCount & int.MaxValue;
            mt = mt - m_TickTime;
            // A negative difference means the masked TickCount wrapped after the stamp. It is
            // treated as the longest wait, so the guide rate is restored.
            if (mt < 0) mt = int.MaxValue;
            if (mt < m_GuideInterval) return;  //wait for the guide interval

            m_Guide = true;
            try
            {
                NS5000.NS5000Ctrl.SetSlewRate((byte)'G');
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        /// <summary>
        /// Controller errors are rethrown to the caller here, as in the other three backlash
        /// methods.
        /// </summary>
        public int GetRABacklash()
        {
            int n;
            try
            {
                n = NS5000.NS5000Ctrl.NS_GetRABacklash();
            }
            catch (Exception err)
            {
                string msg = err.Message;
                throw;
            }
            return n;
        }

        public int GetDecBacklash()
        {
            int n;
            try
            {
                n = NS5000.NS5000Ctrl.NS_GetDecBacklash();
            }
            catch (Exception err)
            {
                string msg = err.Message;
                throw;
            }
            return n;
        }

        public void SetRABacklash(int n)
        {
            try
            {
                NS5000.NS5000Ctrl.NS_SetRABacklash(n);
            }
            catch (Exception err)
            {
                string msg = err.Message;
                throw;
            }
        }

        public void SetDecBacklash(int n)
        {
            try
            {
                NS5000.NS5000Ctrl.NS_SetDecBacklash(n);
            }
            catch (Exception err)
            {
                string msg = err.Message;
                throw;
            }
        }

        public void MessageWarning(string str)
        {
            // DefaultDesktopOnly is always passed on this path; MsgOpt is not consulted.
            MessageBox.Show(str, "警告",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        }
        public DialogResult MessageChecking(string str, string title,
            MessageBoxButtons BoxButtons, MessageBoxIcon BoxIcon, MessageBoxDefaultButton DefaultButton)
        {
            DialogResult returnValue;
            // When MsgOpt is true an ordinary box is shown; when false, DefaultDesktopOnly is
            // added.
            if (MsgOpt == true)
                returnValue = MessageBox.Show(str, title, BoxButtons, BoxIcon, DefaultButton);
            else
                returnValue = MessageBox.Show(str, title, BoxButtons, BoxIcon, DefaultButton, MessageBoxOptions.DefaultDesktopOnly);
            return returnValue;
        }

        /// <summary>
        /// for Check
        /// </summary>
        /// <returns></returns>
        public int GetTest()
        {
            if (m_Noninverted == true) return 1;
            else return 0;
        }

        /// <summary>
        /// Command sidereal time acquisition
        /// </summary>
        /// <returns></returns>
        public double SideRealNS()
        {
            double ret;
            try
            {
                // A failed read returns 0.0, which is indistinguishable from a real sidereal time
                // of 0h.
                ret = NS5000.NS5000Ctrl.GetLocalSidereal();
            }
            catch (Exception err)
            {
                string msg = err.Message;
                ret = 0.0;
            }
            return ret;
        }

        /// <summary>
        /// From the time on the PC acquisition sidereal time
        /// </summary>
        /// <returns></returns>
        public double SideRealPC()
        {
            double ret;
            ValueType ct;
            try
            {
                ct = GetCurrentUT();
                ret = Utility.LocalSiderealTime(ct);
            }
            catch (Exception err)
            {
                string msg = err.Message;
                ret = 0.0;
            }
            return ret;
        }

        /// <summary>
        /// Sidereal stop
        /// </summary>
        private void ToSiderealDrive()
        {
            try
            {
                // Halts slewing twice and clears m_Slewing without changing the tracking drive.
                NS5000.NS5000Ctrl.HaltAllSlewing();
                NS5000.NS5000Ctrl.HaltAllSlewing();
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
            m_Slewing = false;
        }

        /// <summary>
        /// start-stop Sidereal
        /// </summary>
        /// <param name="st"></param>
        private void SiderealDrive(bool st)
        {
            try
            {
                // Slewing is halted first. NS5000 controllers without the Under627 flag get
                // NS_MotorDrive, and all others get MotorDrive. Callers pass true to start the
                // drive and false to stop it, as Parking shows.
                NS5000.NS5000Ctrl.HaltAllSlewing();
                if (m_NS5000 == true)
                    if (m_Under627 == true)
                        NS5000.NS5000Ctrl.MotorDrive(st);
                    else
                        NS5000.NS5000Ctrl.NS_MotorDrive(st);	//NS5000+ enhancements
                else
                    NS5000.NS5000Ctrl.MotorDrive(st);
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        /// <summary>
        /// Whether the target is below the horizon checking
        /// </summary>
        /// <param name="RA"></param>
        /// <param name="Dec"></param>
        /// <returns></returns>
        private TargetPos CheckTarget(double RA, double Dec)
        {
            TargetPos tgpos;
            ValueType ct = null;
            ct = GetCurrentUT();
            double taz = Utility.ToAzimuth(ct, RA, Dec);
            double talt = Utility.ToAltitude(ct, RA, Dec);
            // Altitude 0 or below is BelowHorizon. Otherwise the product of the current and target
            // azimuths tests their signs: current 30 and target -40 give -1200, which is
            // MeridianOver for a normal mount. For an inverted mount, a product of 0 or more
            // counts as MeridianOver instead.
            if (talt <= 0)
                tgpos = TargetPos.BelowHorizon;
            else
                if (m_Noninverted == false)
                {
                    if (m_Azimuth * taz < 0)
                        tgpos = TargetPos.MeridianOver;
                    else
                        tgpos = TargetPos.CanMove;
                }
                else
                {
                    if (m_Azimuth * taz >= 0)
                        tgpos = TargetPos.MeridianOver;
                    else
                        tgpos = TargetPos.CanMove;
                }
            return tgpos;
        }

        /// <summary>
        /// Is the target celestial meridian nearby determination
        /// </summary>
        /// <param name="RA"></param>
        /// <returns></returns>
        private int TransitCheck(double RA)
        {
            double lst;
            double lsto = 0;
            ValueType ut = null;
            ut = GetCurrentUT();
            lst = Utility.LocalSiderealTime(ut);
            // Returns -1 when RA lies in the m_TimeRange hours after local sidereal time, 1 when
            // it lies in the m_TimeRange hours before it, and 0 otherwise, with each window
            // wrapped across 24h. For LST 23.8 and range 0.6, RA 0.2 falls in 23.8..0.4 and gives
            // -1, while RA 23.5 falls in 23.2..23.8 and gives 1. RA equal to LST gives -1.
            lsto = lst + m_TimeRange;
            if (lsto >= 24)
            {
                lsto = lsto - 24;
                if (RA >= lst || RA <= lsto)
                    return -1;
            }
            else
                if (RA >= lst && RA <= lsto)
                    return -1;
            lsto = lst - m_TimeRange;
            if (lsto < 0)
            {
                lsto = lsto + 24;
                if (RA <= lst || RA >= lsto)
                    return 1;
            }
            else
                if (RA <= lst && RA >= lsto)
                    return 1;
            return 0;
        }

        /// <summary>
        /// Surface of the stars toward which in the sky, the west side of pier discrimination
        /// </summary>
        /// <param name="RA"></param>
        /// <param name="Dec"></param>
        /// <returns></returns>
        private bool SideOfSky(double RA, double Dec)
        {
            ValueType ut;
            ut = GetCurrentUT();
            double az = Utility.ToAzimuth(ut, RA, Dec);
            // True for negative azimuth, the reverse of the sign rule used for m_East; Sync's side
            // questions depend on this polarity.
            if (az >= 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// setting the time zone and acquisition time
        /// </summary>
        /// <param name="dt"></param>
        private void SetTime(DateTime dt)
        {
            try
            {
                // The UTC offset is sent before the local time. Errors are rethrown, so Connect
                // aborts, NotReversing and Reversing return false, and Moving and AbortMove leave
                // m_LongitudeShifted set for another try.
                NS5000.NS5000Ctrl.SetUTCOffset(m_Timezone);
                NS5000.NS5000Ctrl.SetLocalTime(dt);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// initial setting when startup
        /// </summary>
        private void SetInitialPosition()
        {
            ValueType dt = null;
            m_Slewing = false;
            // Clearing m_Guide and stamping m_TickTime makes SetGuideMode wait a full
            // m_GuideInterval after connecting.
            m_Guide = false;
            m_TickTime = System.Environment.TickCount & int.MaxValue;
            if (Mypro.GuideInterval > 0)
                m_GuideInterval = Mypro.GuideInterval * 1000;
            else
                m_GuideInterval = 180 * 1000;
            m_ReSyncEnable = false;
            m_EastPending = false;
            GuideRateRA = Mypro.GuideRateRA;
            GuideRateDec = Mypro.GuideRateDec;
            WRA = 15.041068732925748 * Mypro.RACenteringRate;
            WDec = 15.041068732925748 * Mypro.DecCenteringRate;
            //Acquisition of Dec motor polarity
            try
            {
                // The polarity read here becomes the baseline m_DecMotor: DecMotor sets the
                // controller to it or to its opposite, and ResetDecMotor restores it. On failure
                // the previous value is kept.
                m_DecMotor = NS5000.NS5000Ctrl.NS_GetDecMotor();
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
            try
            {
                dt = GetCurrentUT();
                // The Alt/Az restored by GetProfile is converted to RA/Dec at the current time and
                // synced into the controller, so the mount resumes from its saved position.
                m_RA = Utility.ToRightAscension(dt, m_Azimuth, m_Altitude);
                m_Dec = Utility.ToDeclination(dt, m_Azimuth, m_Altitude);
                NS5000.NS5000Ctrl.SetTargetRA(m_RA);
                NS5000.NS5000Ctrl.SetTargetDec(m_Dec);
                NS5000.NS5000Ctrl.Sync();
                DecMotor();
                //Sideral control
                if (m_Park == true)
                    SiderealDrive(false);
                else
                    SiderealDrive(true);
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        /// <summary>
        /// Obtain status
        /// </summary>
        private void GetPosition()
        {
            ValueType dt = null;
            bool ret1;
            bool bAfterSlewing;
            dt = GetCurrentUT();
            try
            {
                // A failed read keeps the previous RA/Dec for this poll.
                m_RA = NS5000.NS5000Ctrl.GetTelescopeRA();
                m_Dec = NS5000.NS5000Ctrl.GetTelescopeDec();
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
            if (m_Slewing == true)          // Movement detection when the slewing
            {
                try
                {
                    // While slewing, each poll compares the position with the previous poll using
                    // the plain resolution. Any movement pushes m_AsyncEndTick to now plus the
                    // settle time, and the slew ends on the first still poll past that deadline.
                    // With a 2 s settle time and a 1 s period, that is about 2 s after motion is
                    // last seen.
                    ret1 = TestSlew(m_PrevRA, m_PrevDec, m_RA, m_Dec, m_RARes, m_DecRes);
                }
                catch (Exception err)
                {
                    string msg = err.Message;
                    ret1 = false;
                }
                m_PrevRA = m_RA;
                m_PrevDec = m_Dec;
                if (ret1 == true)           //If it is stopped, the confirmation time of setup
                {
                    m_AsyncEndTick = (System.Environment.TickCount & int.MaxValue) + (int)(m_SettleTime * 1000);
                    bAfterSlewing = true;
                }
                else                        //Confirm and confirm the end
                    if ((System.Environment.TickCount & int.MaxValue) < m_AsyncEndTick)
                        bAfterSlewing = true;
                    else
                        bAfterSlewing = false;
                // When the slew ends, the guide-interval wait restarts from now.
                if (bAfterSlewing == false)
                {
                    m_Guide = false;
                    m_TickTime = System.Environment.TickCount & int.MaxValue;
                }
                m_Slewing = bAfterSlewing;
            }
            if (m_Park == false)
            {
                // The previous azimuth's sign is captured before m_Azimuth is recomputed, so a
                // sign change between two polls can be detected.
                bool East = true;
                if (m_Azimuth < 0) East = false;
                m_Azimuth = Utility.ToAzimuth(dt, m_RA, m_Dec);
                m_Altitude = Utility.ToAltitude(dt, m_RA, m_Dec);
                if (m_Azimuth >= 0)
                    m_East = true;
                else
                    m_East = false;
                if ((East == true && m_East == false) || (East == false && m_East == true))
                {
                    // During a flip slew started by Goto (m_EastPending), a sign change clears
                    // m_Noninverted; any other sign change toggles it. A change while stopped also
                    // sets m_InvertCheck, which Goto, MoveRA, MoveDec and MoveTo consume to fix
                    // the Dec polarity.
                    if (m_EastPending == true)
                    {
                        if (m_Noninverted == true)
                            m_Noninverted = false;
                    }
                    else
                        m_Noninverted = !m_Noninverted;
                    if (m_Slewing == false)	//When you stop cancel the target
                        m_InvertCheck = true;
                }
            }
            else
            {
                // While parked, Alt/Az are held fixed and RA/Dec are recomputed from them on each
                // poll, replacing the values just read from the controller.
                m_RA = Utility.ToRightAscension(dt, m_Azimuth, m_Altitude);
                m_Dec = Utility.ToDeclination(dt, m_Azimuth, m_Altitude);
            }
        }

        /// <summary>
        /// for call back process
        /// </summary>
        /// <param name="state"></param>
        private void TimerProc(Object state)
        {
            // Exceptions from GetPosition are swallowed, and the monitor is released on both
            // paths.
            if (Monitor.TryEnter(timer) == false) return;
            try
            {
                GetPosition();
            }
            catch (Exception err)
            {
                Monitor.Exit(timer);
                return;
            }
            Monitor.Exit(timer);
        }

        private bool CheckNS5000()
        {
            bool ret;
            uint ver;
            string rret = null;
            ret = false;
            try
            {
                rret = NS5000.NS5000Ctrl.NS_GetProductName();
                if (rret == "NS5000")
                {
                    ver = (uint)NS5000.NS5000Ctrl.NS_GetProductVersion();
                    if (((ver / 256) >= 6) && ((ver & 15) >= 27))
                        ret = true;
                }
            }
            catch (Exception err)
            {
                ret = false;
                string msg = err.Message;
            }
            m_NS5000 = ret;
            return ret;
        }

        private bool TestSlew(double sRa, double sDec, double eRa, double eDec, double ResRa, double ResDec)
        {
            // The RA difference in hours is folded into ±12 and multiplied by 15 to compare in
            // degrees with ResRa, while Dec is compared directly. From 23.9h to 0.1h, -23.8
            // becomes 0.2, which is 3 degrees. Returns true when either axis exceeds its limit.
            double a;
            a = eRa - sRa;
            if (a > 12) a = 24 - a;
            if (a < -12) a = 24 + a;
            if (Math.Abs(a) * 15 > ResRa)
                return true;
            a = eDec - sDec;
            if (Math.Abs(a) > ResDec)
                return true;
            return false;
        }

        private bool NotReversing(double ra)
        {
            double cur, dsi, rad, a;
            double lon = 0;
            ValueType ut = null;
            ut = GetCurrentUT();
            cur = Utility.LocalSiderealTime(ut);
            // dsi and rad are the hour offsets of the target and of the current RA from local
            // sidereal time, each folded into ±12. Nothing is done, and false is returned, when
            // the target is exactly at LST or both lie on the same side (product 0 or more).
            dsi = ra - cur;
            if (dsi > 12) dsi = dsi - 24;
            if (dsi < -12) dsi = dsi + 24;
            rad = m_RA - cur;
            if (rad > 12) rad = rad - 24;
            if (rad < -12) rad = rad + 24;
            if (dsi == 0) return false;
            if (dsi * rad >= 0) return false;
            // The shift a is the target offset pushed a further 1/6 hour away from zero when the
            // two offsets add up to 12 hours or more, and 2/3 hour otherwise. For example, LST 10,
            // target 11 and current 9.5 give dsi 1 and rad -0.5, so a = 1.667 and a site longitude
            // of 135 becomes 110.
            if (Math.Abs(dsi) + Math.Abs(rad) >= 12)
            {
                if (dsi > 0) a = dsi + 0.16666666666666666;
                else a = dsi - 0.166666666666666666;
            }
            else
                if (dsi > 0) a = dsi + 0.666666666666666666666;
                else a = dsi - 0.666666666666666666666;
            try
            {
                // The longitude sent to the controller is shifted by a*15 and wrapped into
                // -180..180, then the current RA/Dec is re-synced under that shifted longitude.
                // For example, site 135, a=1.5 gives 112.5; site -170, a=1 gives -185, which wraps
                // to 175. Setting m_LongitudeShifted makes Moving or AbortMove restore the real
                // longitude and re-sync afterwards.
                lon = m_SiteLongitude - a * 15; if (lon < -180) lon = lon + 360; if (lon > 180) lon = lon - 360;
                NS5000.NS5000Ctrl.SetLongitude(lon);
                DateTime dt = System.DateTime.Now;
                SetTime(dt);
                NS5000.NS5000Ctrl.SetTargetRA(m_RA);
                NS5000.NS5000Ctrl.SetTargetDec(m_Dec);
                NS5000.NS5000Ctrl.Sync();
                m_LongitudeShifted = true;
            }
            catch (Exception err)
            {
                string msg = err.Message;
                // On failure false is returned, and Goto re-syncs the current position and slews
                // without a shift.
                return false;
            }
            return true;
        }

        private void ResetReversing(bool rev)
        {
        }

        private void SlewTo(double ra, double dec)
        {
            try
            {
                NS5000.NS5000Ctrl.SetTargetRA(ra);
                NS5000.NS5000Ctrl.SetTargetDec(dec);
                NS5000.NS5000Ctrl.SlewingTo();
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        private bool Reversing(double ra)
        {
            // This acts only when target and current position lie strictly on the same side of
            // local sidereal time (product greater than 0), and the shift a is the mean of the two
            // offsets. For example, dsi -3 and rad -1 give a = -2, and a site longitude of 135
            // becomes 165.
            double cur, dsi, rad, a;
            double lon = 0;
            ValueType ut = null;
            ut = GetCurrentUT();
            cur = Utility.LocalSiderealTime(ut);
            dsi = ra - cur;
            if (dsi > 12) dsi = dsi - 24;
            if (dsi < -12) dsi = dsi + 24;
            rad = m_RA - cur;
            if (rad > 12) rad = rad - 24;
            if (rad < -12) rad = rad + 24;
            if (dsi == 0) return false;
            if (dsi * rad <= 0) return false;
            a = (dsi + rad) / 2;
            try
            {
                lon = m_SiteLongitude - a * 15; if (lon < -180) lon = lon + 360; if (lon > 180) lon = lon - 360;
                NS5000.NS5000Ctrl.SetLongitude(lon);
                DateTime dt = System.DateTime.Now;
                SetTime(dt);
                NS5000.NS5000Ctrl.SetTargetRA(m_RA);
                NS5000.NS5000Ctrl.SetTargetDec(m_Dec);
                NS5000.NS5000Ctrl.Sync();
                m_LongitudeShifted = true;
            }
            catch (Exception err)
            {
                string msg = err.Message;
                return false;
            }
            return true;
        }

        private void SetCurrentCo()
        {
            // Tells the controller the mount is at the last polled m_RA/m_Dec. Callers use it
            // before slewing, after a polarity change or in place of a longitude shift.
            try
            {
                NS5000.NS5000Ctrl.SetTargetRA(m_RA);
                NS5000.NS5000Ctrl.SetTargetDec(m_Dec);
                NS5000.NS5000Ctrl.Sync();
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        private void DecMotor()
        {
            bool dm;
            try
            {
                dm = NS5000.NS5000Ctrl.NS_GetDecMotor();
                // On the normal side, the controller polarity is made equal to the baseline
                // m_DecMotor; on the inverted side, it is made the opposite. A write happens only
                // when the current polarity does not already match, so repeated calls send nothing
                // further.
                if (m_Noninverted == false)
                {
                    if (dm != m_DecMotor) NS5000.NS5000Ctrl.NS_SetDecMotor(m_DecMotor);
                }
                else
                {
                    if (dm == m_DecMotor)
                        if (m_DecMotor == false)
                            NS5000.NS5000Ctrl.NS_SetDecMotor(true);
                        else
                            NS5000.NS5000Ctrl.NS_SetDecMotor(false);
                }
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        private void ResetDecMotor()
        {
            try
            {
                // Restores the baseline polarity read at connect, whatever m_Noninverted says.
                NS5000.NS5000Ctrl.NS_SetDecMotor(m_DecMotor);
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        /// <summary>
        /// Obtain and setting of the tracking speed (Sideral / Moon / Sun / King model)
        /// </summary>
        private void SetTrackingRate()
        {
            int tp;
            // m_Tracking_Mode starts at -1 and becomes 0 only after all three reads succeed and
            // TCLK is 1, 2 or 3, which select m_FRQ 2000000, 250000 or 62500. A failed read leaves
            // it at -1, and the TrackingMode setter then does nothing.
            m_Tracking_Mode = -1;
            if (m_NS5000 == false) return;
            try
            {
                m_XRA = NS5000.NS5000Ctrl.NS_GetRARoundPulse();
                m_RA05 = NS5000.NS5000Ctrl.NS_GetRA05();
                m_SiderealSpeed = m_RA05;
                m_TCLK = NS5000.NS5000Ctrl.NS_GetTCLK();
                m_Tracking_Mode = 0;
                tp = m_TCLK;
                switch (tp)
                {
                    case  1: m_FRQ = 2000000; break;
                    case  2: m_FRQ = 250000; break;
                    case  3: m_FRQ = 62500; break; 
                    default: m_Tracking_Mode = -1; break;
                }
            }
            catch (Exception err)
            {
                string msg = err.Message;
            }
        }

        /// <summary>
        /// retrun the value with rounded RA to milliseconds
        /// </summary>
        /// <param name="ra"></param>
        /// <returns></returns>
        private double RaRound(double ra)
        {
            double w, w1;
            int a = (int)((ra + 5 / 60000.0) * 3600);
            w1 = a;
            w = w1 / 3600;
            return w;
        }
    }
}
