/*
 * Holds the driver's settings as public fields and stores them as XML through XmlSerializer. The
 * file sits in an "Aries" folder under the user's application-data folder and is named after the
 * executing assembly, with an .ini extension. ReadProfile loads this file or, on any failure,
 * fills defaults into the instance passed in. It then replaces zero-valued rates and timings with
 * defaults. WriteProfile overwrites the file. Both methods build the path from the same parts, so
 * a change to one must be copied to the other.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace TeleScope {
    public class MyProfile {
        /// <summary>
        /// mp must not be null: mp.GetType() runs first, and the catch block also writes into mp.
        /// </summary>
        public MyProfile ReadProfile(MyProfile mp)
        {
            try
            {
                string AppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string iniDir = Path.Combine(AppDataDir, "Aries");
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string iniFile = Path.GetFileNameWithoutExtension(myAssembly.Location);
                iniDir = Path.Combine(iniDir, iniFile + ".ini");
                XmlSerializer serializer = new XmlSerializer(mp.GetType());
                using (FileStream filestream = new FileStream(iniDir, FileMode.Open))
                {
                    // Deserialize returns a new object, so mp is replaced only when reading
                    // succeeds; if it fails, the catch block works on the caller's instance.
                    mp = serializer.Deserialize(filestream) as MyProfile;
                }
            }
            catch (Exception)
            {
                // Any failure lands here and sets defaults on the object passed in, such as a
                // missing file, unreadable XML or denied access. Fields not listed keep the values
                // they already had.
                mp.PortName = "COM1";
                mp.NS5000 = true;
                mp.Under627 = false;
                mp.TimeZone = 9.0;
                mp.RARes = 15;
                mp.DecRes = 15;
                mp.SettleTime = 2;
                mp.ResMlt = 1;
                mp.UseExtraClock = false;
                mp.IsPark = false;
                mp.ToGuideSpeed = true;
                mp.GuideInterval = 180;
                mp.TeleScope = 1;
                mp.ST2K = 0;
                mp.SiteLatitude = 35;
                mp.SiteLongitude = -134;
                mp.SiteElevation = 1.0;
                mp.ForkMount = false;
                mp.FocusLength = 1000;
                mp.ApertureDiameter = 100;
                mp.RAmotor = false;
                mp.Decmotor = false;
                mp.timerPeriod = 500;
                mp.MsgOption = true;
            }

            // XmlSerializer leaves fields that are absent from the file at 0, so a zero is treated
            // as unset and replaced; a value actually stored as 0 does not survive a read. ResMlt
            // depends on the path: the catch block sets it to 1, which passes this check, while a
            // file holding 0 yields 2. Guide, centering and sun/moon rates are set only here, so
            // the default path gets 0.5, 8.003 and so on.
            if (mp.RARes == 0)        mp.RARes = 15;
            if (mp.DecRes == 0)       mp.DecRes = 15;
            if (mp.SettleTime == 0)   mp.SettleTime = 2;
            if (mp.ResMlt == 0)       mp.ResMlt = 2;
            if (mp.GuideRateRA == 0)  mp.GuideRateRA = 0.5;
            if (mp.GuideRateDec == 0) mp.GuideRateDec = 0.5;
            if (mp.RACenteringRate == 0)  mp.RACenteringRate = 8.003;
            if (mp.DecCenteringRate == 0) mp.DecCenteringRate  = 8.003;
            if (mp.MoonRate == 0)     mp.MoonRate = 0.96349885;
            if (mp.SunRate == 0)      mp.SunRate  = 0.99726971;
            if (mp.KingRate == 0)     mp.KingRate = 0.9995834222737819;
            if (mp.timerPeriod == 0)  mp.timerPeriod = 500;
            if (mp.TimeRange == 0)    mp.TimeRange = 0.6;
            return mp;
        }

        /// <summary>
        /// Creates the folder if needed and creates or truncates the file with FileMode.Create. All
        /// exceptions are discarded, so the caller gets no signal when saving fails.
        /// </summary>
        public void WriteProfile(MyProfile mp)
        {
            try
            {
                string AppDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string iniDir = Path.Combine(AppDataDir, "Aries");
                Directory.CreateDirectory(iniDir);
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string iniFile = Path.GetFileNameWithoutExtension(myAssembly.Location);
                iniDir = Path.Combine(iniDir, iniFile + ".ini");
                XmlSerializer serializer = new XmlSerializer(mp.GetType());
                using (FileStream filestream = new FileStream(iniDir, FileMode.Create))
                {
                    serializer.Serialize(filestream, mp);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each public field becomes an XML element named after it. After a rename, older files
        /// read that field back as 0, false or null.
        /// </summary>
        public string PortName;
        public bool NS5000;
        public bool Under627;
        public double TimeZone;
        public double SettleTime;
        public double RARes;
        public double DecRes;
        public double ResMlt;
        public bool UseExtraClock;
        public double GuideRateRA;
        public double GuideRateDec;
        public int    CorrectRA;
        public int    CorrectDec;
        public double RACenteringRate;
        public double DecCenteringRate;
        public double RAFindRate;
        public double DecFindRate;
        public double RAMaxRate;
        public double DecMaxRate;
        public bool   ToGuideSpeed;
        public int    GuideInterval;
        public bool   NoCamera;
        public int    ST2K;
        public bool   FlipHorizontal;
        public bool   FilpVertical;
        public bool   main_sub;
        public bool TeleType;
        public int CameraVH;
        public int    main_ST2K;
        public bool   main_TeleType;
        public int    main_CameraVH;
        public int    sub_ST2K;
        public bool   sub_TeleType;
        public int    sub_CameraVH;
        public double CameraAngle;
        public double SiteLatitude;
        public double SiteLongitude;
        public double SiteElevation;
        public int    TeleScope;
        public int    FocusLength;
        public int    ApertureDiameter;
        public bool   ForkMount;
        public bool   StarChart;
        public bool   IsPark;
        public double ParkAzi;
        public double ParkAlt;
        public double ParkRA;
        public double ParkDec;
        public double HomeAzi;
        public double HomeAlt;
        public bool   AlarmOn;
        public int    AlarmPeriod;
        public bool RAmotor;
        public bool Decmotor;
        public int timerPeriod;
        public double TimeRange;
        public int ForceSOP;
        public bool Noninverted;
        public bool East;
        public int Tracking_Mode;
        public double MoonRate;
        public double SunRate;
        public double KingRate;
        public bool emulator;
        public bool MsgOption;
    }
}
