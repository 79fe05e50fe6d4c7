// Stand-in for the NS-5000 goto controller, which cannot be had here (a device is not rebuilt).
// It opens one end of a pseudo-terminal pair (9600 8N1) and answers every command that
// NS5000Ctrl sends, framed by '#' alone, from state that it keeps: position, target, site, clock,
// motion and the NS-5000 settings. Only its identity (product, firmware, pulses per turn, clock)
// is fixed. Written from the commands in src/NS5000/NS5000Ctrl.cs.
//   mono NS5000Sim.exe <port>
namespace NS5000Sim
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO.Ports;
    using System.Text;

    public class Controller
    {
        // Identity. The RA clock is TCLK 1, which the driver takes as 2 MHz; RA05 starts at the
        // clock count per pulse that gives sidereal rate for RoundPulse pulses per turn.
        private const string ProductName = "NS5000";
        private const string ProductVersion = "1.6.10.1";
        private const string LX200Name = "NS-5000";
        private const string LX200Version = "6.10";
        private const int RoundPulse = 2880000;
        private const int TCLK = 1;
        private const double ClockHz = 2000000.0;
        private const double SiderealDay = 86164.09;
        private const double SiderealDegPerSec = 360.0 / SiderealDay;
        private const double GotoDegPerSec = 30.0;

        private double ra, dec;              // hours, degrees
        private double targetRA, targetDec;
        private bool gotoActive;
        private string moving = "";          // the directions of :Mn# :Ms# :Me# :Mw# now running
        private char slewRate = 'C';
        private bool motorOn = true;
        private char alignment = 'P';
        private byte alignSpeed = 0;
        private bool longFormat = false;
        private bool format24 = true;
        private double longitude, latitude;  // degrees, longitude west 0..360 as :Sg gives it
        private string utcOffsetText = "+00.0";
        private double utcOffset;            // hours: UTC = local time - offset
        private TimeSpan localShift = DateTime.Now - DateTime.UtcNow;
        private double siderealShift;        // hours, set by :SS
        private int ra05 = (int)Math.Round(ClockHz * SiderealDay / RoundPulse);
        private char decMotor = '0';
        private int raBacklash, decBacklash;
        private Stopwatch clock = Stopwatch.StartNew();
        private double lastSeconds;

        public static void Main(string[] args)
        {
            SerialPort port = new SerialPort(args[0], 9600, Parity.None, 8, StopBits.One);
            port.Encoding = Encoding.GetEncoding(28591);
            port.Open();
            Console.WriteLine("NS-5000 stand-in answering on " + args[0]);
            new Controller().Serve(port);
        }

        private void Serve(SerialPort port)
        {
            StringBuilder frame = new StringBuilder();
            while (true)
            {
                int b = port.ReadByte();
                if (frame.Length == 0 && b == 0x06)
                {
                    port.Write(alignment.ToString());
                }
                else if (frame.Length == 0 && b != ':')
                {
                    // Between frames: the '#' that opens the halt and NS-5000 commands, stray zeros.
                }
                else if (b == '#')
                {
                    this.Advance();
                    string reply = this.Answer(frame.ToString());
                    frame.Length = 0;
                    if (reply != null) port.Write(reply);
                }
                else
                {
                    frame.Append((char)b);
                }
            }
        }

        public string Answer(string cmd)
        {
            string arg = cmd.Length > 3 ? cmd.Substring(3) : "";
            switch (cmd)
            {
                case ":GR": return this.Hours(this.ra, this.longFormat) + "#";
                case ":GD": return this.Degrees(this.dec, true, 2, this.longFormat) + "#";
                case ":GA": return this.Degrees(this.Altitude(), true, 2, this.longFormat) + "#";
                case ":GZ": return this.Degrees(this.Azimuth(), false, 3, this.longFormat) + "#";
                case ":GS": return this.Hours(this.SiderealTime(), true) + "#";
                case ":Gg": return "+" + this.Degrees(this.longitude, false, 3, false) + "#";
                case ":Gt": return this.Degrees(this.latitude, true, 2, false) + "#";
                case ":GG": return this.utcOffsetText + "#";
                case ":Gc": return (this.format24 ? "24" : "12") + "#";
                case ":GVP": return LX200Name + "#";
                case ":GVN": return LX200Version + "#";
                case ":=GVP": return ProductName + "#";
                case ":=GVN": return ProductVersion + "#";
                case ":U": this.longFormat = !this.longFormat; return null;
                case ":H": this.format24 = !this.format24; return null;
                case ":CM":
                    this.ra = this.targetRA;
                    this.dec = this.targetDec;
                    this.gotoActive = false;
                    return "Coordinates matched#";
                case ":MS": this.gotoActive = true; return "0";
                case ":D": return new string('|', (int)Math.Min(20, Math.Ceiling(this.GotoDistance() / 5))) + "#";
                case ":Q": this.moving = ""; this.gotoActive = false; return null;
                case ":=X1": this.motorOn = true; return null;
                case ":=X0": this.motorOn = false; return null;
                case ":&XSYS": return (char)this.alignSpeed + "#";
                case ":&XRA": return RoundPulse.ToString("X8") + "#";
                case ":&RA05": return this.ra05.ToString("X4") + "#";
                case ":=TCLK": return TCLK + "#";
                case ":/ID": return this.decMotor + "#";
                case ":/BR": return this.raBacklash.ToString("X4") + "#";
                case ":/BD": return this.decBacklash.ToString("X4") + "#";
            }
            if (cmd.Length == 3 && cmd.StartsWith(":M") && "nsew".IndexOf(cmd[2]) >= 0)
            {
                if (this.moving.IndexOf(cmd[2]) < 0) this.moving += cmd[2];
                return null;
            }
            if (cmd.Length == 3 && cmd.StartsWith(":Q"))
            {
                this.moving = this.moving.Replace(cmd.Substring(2), "");
                return null;
            }
            if (cmd.Length == 3 && cmd.StartsWith(":R"))
            {
                // G, C, M, S; any other rate byte is not a rate and leaves the rate as it was.
                if ("GCMS".IndexOf(cmd[2]) >= 0) this.slewRate = cmd[2];
                return null;
            }
            if (cmd.Length == 3 && cmd.StartsWith(":A"))
            {
                // :AL# is land mode, which does not track; :AP# (polar) and :AA# track.
                this.alignment = cmd[2];
                this.motorOn = cmd[2] != 'L';
                return null;
            }
            if (cmd.StartsWith(":&XSYS") && cmd.Length == 7)
            {
                this.alignSpeed = (byte)cmd[6];
                return null;
            }
            if (cmd.StartsWith(":&RA05="))
            {
                this.ra05 = Convert.ToInt32(cmd.Substring(7), 16);
                return null;
            }
            if (cmd == ":/ID0" || cmd == ":/ID1")
            {
                this.decMotor = cmd[4];
                return null;
            }
            if (cmd.StartsWith(":/BR") || cmd.StartsWith(":/BD"))
            {
                int n = Convert.ToInt32(cmd.Substring(4), 16);
                if (cmd[3] == 'R') this.raBacklash = n; else this.decBacklash = n;
                return null;
            }
            return this.Set(cmd.Substring(0, Math.Min(3, cmd.Length)), arg) ? "1" : "0";
        }

        /// <summary>
        /// The setters that answer '1' when the value was taken and '0' when it was refused.
        /// </summary>
        private bool Set(string cmd, string arg)
        {
            double v;
            try
            {
                switch (cmd)
                {
                    case ":Sr":
                        v = Sexagesimal(arg);
                        if (v < 0 || v >= 24) return false;
                        this.targetRA = v;
                        return true;
                    case ":Sd":
                        v = Sexagesimal(arg);
                        if (Math.Abs(v) > 90) return false;
                        this.targetDec = v;
                        return true;
                    case ":Sg":
                        v = Sexagesimal(arg);
                        if (v < 0 || v > 360) return false;
                        this.longitude = v;
                        return true;
                    case ":St":
                        v = Sexagesimal(arg);
                        if (Math.Abs(v) > 90) return false;
                        this.latitude = v;
                        return true;
                    case ":SG":
                        v = double.Parse(arg, CultureInfo.InvariantCulture);
                        if (Math.Abs(v) > 24) return false;
                        this.utcOffset = v;
                        this.utcOffsetText = arg;
                        return true;
                    case ":SL":
                        v = Sexagesimal(arg);
                        if (v < 0 || v >= 24) return false;
                        this.SetLocal(this.LocalNow().Date.AddHours(v));
                        return true;
                    case ":SC":
                        string[] mdy = arg.Split('/');
                        DateTime date = new DateTime(2000 + int.Parse(mdy[2]), int.Parse(mdy[0]), int.Parse(mdy[1]));
                        this.SetLocal(date + this.LocalNow().TimeOfDay);
                        return true;
                    case ":SS":
                        v = Sexagesimal(arg);
                        if (v < 0 || v >= 24) return false;
                        this.siderealShift += v - this.SiderealTime();
                        return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (ArgumentException)
            {
            }
            return false;
        }

        /// <summary>
        /// Moves the position on by the time since the last command: tracking that differs from
        /// sidereal (none with the motor off) lets the sky drift by, the manual moves run at the
        /// slew rate, and a goto closes on its target at GotoDegPerSec on each axis.
        /// </summary>
        private void Advance()
        {
            double now = this.clock.Elapsed.TotalSeconds;
            double dt = now - this.lastSeconds;
            this.lastSeconds = now;

            double tracking = 0;
            if (this.motorOn && this.ra05 > 0) tracking = ClockHz / this.ra05 / RoundPulse * SiderealDay;
            this.ra += (1 - tracking) * dt * SiderealDegPerSec / 15;

            double step = dt * SiderealDegPerSec * RateFactor(this.slewRate);
            if (this.moving.IndexOf('n') >= 0) this.dec += step;
            if (this.moving.IndexOf('s') >= 0) this.dec -= step;
            if (this.moving.IndexOf('e') >= 0) this.ra += step / 15;
            if (this.moving.IndexOf('w') >= 0) this.ra -= step / 15;

            if (this.gotoActive)
            {
                double dra = Wrap12(this.targetRA - this.ra);
                double rstep = GotoDegPerSec * dt / 15;
                double dstep = GotoDegPerSec * dt;
                this.ra = Math.Abs(dra) <= rstep ? this.targetRA : this.ra + Math.Sign(dra) * rstep;
                double ddec = this.targetDec - this.dec;
                this.dec = Math.Abs(ddec) <= dstep ? this.targetDec : this.dec + Math.Sign(ddec) * dstep;
                if (this.ra == this.targetRA && this.dec == this.targetDec) this.gotoActive = false;
            }
            this.ra = (this.ra % 24 + 24) % 24;
            this.dec = Math.Max(-90, Math.Min(90, this.dec));
        }

        /// <summary>
        /// Slew rates as multiples of sidereal rate.
        /// </summary>
        private static double RateFactor(char rate)
        {
            switch (rate)
            {
                case 'G': return 0.5;
                case 'C': return 8;
                case 'M': return 16;
                default: return 64;
            }
        }

        private static double Wrap12(double h)
        {
            h = (h % 24 + 24) % 24;
            return h > 12 ? h - 24 : h;
        }

        private double GotoDistance()
        {
            if (!this.gotoActive) return 0;
            return Math.Max(Math.Abs(Wrap12(this.targetRA - this.ra)) * 15, Math.Abs(this.targetDec - this.dec));
        }

        private DateTime LocalNow()
        {
            return DateTime.UtcNow + this.localShift;
        }

        private void SetLocal(DateTime local)
        {
            this.localShift = local - DateTime.UtcNow;
        }

        /// <summary>
        /// Local sidereal time in hours from the clock, the UTC offset and the west longitude.
        /// </summary>
        private double SiderealTime()
        {
            DateTime utc = this.LocalNow().AddHours(-this.utcOffset);
            double days = (utc - new DateTime(2000, 1, 1, 12, 0, 0)).TotalDays;
            double gmst = 18.697374558 + 24.06570982441908 * days;
            return ((gmst - this.longitude / 15 + this.siderealShift) % 24 + 24) % 24;
        }

        private double HourAngleRad()
        {
            return (this.SiderealTime() - this.ra) * 15 * Math.PI / 180;
        }

        private double Altitude()
        {
            double lat = this.latitude * Math.PI / 180, d = this.dec * Math.PI / 180;
            double s = Math.Sin(lat) * Math.Sin(d) + Math.Cos(lat) * Math.Cos(d) * Math.Cos(this.HourAngleRad());
            return Math.Asin(s) * 180 / Math.PI;
        }

        /// <summary>
        /// Azimuth from north through east, 0..360.
        /// </summary>
        private double Azimuth()
        {
            double lat = this.latitude * Math.PI / 180, d = this.dec * Math.PI / 180, h = this.HourAngleRad();
            double az = Math.Atan2(-Math.Cos(d) * Math.Sin(h), Math.Cos(lat) * Math.Sin(d) - Math.Sin(lat) * Math.Cos(d) * Math.Cos(h));
            return (az * 180 / Math.PI + 360) % 360;
        }

        /// <summary>
        /// "HH:MM:SS" in the long format, "HH:MM.T" in the short one.
        /// </summary>
        private string Hours(double h, bool longForm)
        {
            if (longForm)
            {
                int s = (int)Math.Round(h * 3600) % 86400;
                return string.Format("{0:00}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60);
            }
            int t = (int)Math.Round(h * 600) % 14400;
            return string.Format("{0:00}:{1:00}.{2}", t / 600, t / 10 % 60, t % 10);
        }

        /// <summary>
        /// "sDD*MM:SS" (or "DDD*MM:SS" unsigned) in the long format, "sDD*MM" in the short one.
        /// </summary>
        private string Degrees(double v, bool signed, int digits, bool longForm)
        {
            string sign = signed ? (v < 0 ? "-" : "+") : "";
            int s = (int)Math.Round(Math.Abs(v) * (longForm ? 3600 : 60));
            if (!longForm) return sign + (s / 60).ToString(new string('0', digits)) + "*" + (s % 60).ToString("00");
            return sign + (s / 3600).ToString(new string('0', digits)) + "*" + (s / 60 % 60).ToString("00") + ":" + (s % 60).ToString("00");
        }

        /// <summary>
        /// Reads "sDD*MM:SS", "HH:MM:SS" or "HH:MM.T": fields split by any separator, a leading
        /// sign, and minutes that may carry a decimal.
        /// </summary>
        private static double Sexagesimal(string s)
        {
            bool negative = s.StartsWith("-");
            string[] parts = s.TrimStart('+', '-').Split(new char[] { ':', '*', '\u00df', '\'' });
            double v = 0, unit = 1;
            foreach (string part in parts)
            {
                v += double.Parse(part, CultureInfo.InvariantCulture) * unit;
                unit /= 60;
            }
            return negative ? -v : v;
        }
    }
}
