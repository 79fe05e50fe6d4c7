/*
 * Drives a telescope mount controller over one serial port using short ASCII commands, most framed
 * as ':' ... '#' and some extended ones led by an extra '#'. NS5000CtrlInit must run first: it
 * creates the shared SerialPort and fixes 9600 baud, 8 data bits, no parity and one stop bit. Open
 * then opens the port and sets OpenFlag, which every low-level send and receive helper checks,
 * throwing ArgumentException when it is false. Each public command fills a fresh byte buffer,
 * holds Monitor on Sprt only while writing and reading, and releases it on both the normal and the
 * exception path before parsing the reply in that same buffer. Replies are read one byte at a time
 * up to '#', and paired helpers convert doubles or integers to and from fixed-width decimal,
 * sexagesimal and hex text fields.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Text;

namespace NS5000
{
    public class NS5000Ctrl
    {
        /// <summary>
        /// True only between a successful Open and the next Close; the send and receive helpers
        /// refuse to touch the port while it is false.
        /// </summary>
        private static bool OpenFlag;
        /// <summary>
        /// The single port shared by all commands and also the object every public command locks
        /// on, so exchanges from several threads run one at a time; it is null until NS5000CtrlInit
        /// runs, and Monitor.Enter on null throws.
        /// </summary>
        private static SerialPort Sprt;

        /// <summary>
        /// Name of the port currently open; Open compares a second request against it instead of
        /// reopening.
        /// </summary>
        private static String PortName;
        /// <summary>
        /// Line settings applied to the port by Open; NS5000CtrlInit is their only writer.
        /// </summary>
        private static int BaudRate;
        private static int DataBits;
        private static Parity Parity;
        private static StopBits StopBits;



        /// <summary>
        /// Writes the first length bytes of szCmd while the caller holds the Sprt lock. Port
        /// errors, such as a TimeoutException after the 10 s WriteTimeout, pass through to the
        /// caller, which releases the lock and rethrows. The ref modifier does not change what is
        /// sent.
        /// </summary>
        private static void SendCommand(ref byte[] szCmd, int length)
        {
            if (!OpenFlag)
            {
                throw new ArgumentException("not connect");
            }

            try
            {
                Sprt.Write(szCmd, 0, length);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Reads one byte at a time into szpInfo from index 0 until a '#' (0x23) arrives, and
        /// returns the index where it landed, which is the count of reply bytes before it; the '#'
        /// stays in the buffer. If 256 bytes come without a '#', it returns 256, so the buffer must
        /// hold at least 256 bytes. Each Read blocks up to the ReadTimeout set by Open, and a
        /// timeout ends the call with an exception.
        /// </summary>
        private static int ReceiveInfo(ref byte[] szpInfo)
        {
            int cc;

            if (!OpenFlag)
            {
                throw new ArgumentException("not connect");
            }

            // Clears the first byte, which still holds the first command byte until the first
            // reply byte overwrites it.
            szpInfo[0] = 0;
            for (cc = 0; cc < 256; cc++)
            {
                try
                {
                    Sprt.Read(szpInfo, cc, 1);
                }
                catch (Exception err)
                {
                    throw err;
                }
                if (szpInfo[cc] == 0x23)
                    break;
            }
            return (cc);
        }

        /// <summary>
        /// Same write as SendCommand without the ref parameter; most commands use this pair.
        /// </summary>
        private static void SendCommandX(byte[] szCmd, int length)
        {
            if (!OpenFlag)
            {
                throw new ArgumentException("not connect");
            }

            try
            {
                Sprt.Write(szCmd, 0, length);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Same read loop as ReceiveInfo: the result is the number of bytes before '#', for example
        /// 8 for "12:34:56#", and the reply overwrites the command bytes in the caller's buffer.
        /// </summary>
        private static int ReceiveInfoX(byte[] szpInfo)
        {
            int cc;

            if (!OpenFlag)
            {
                throw new ArgumentException("not connect");
            }

            szpInfo[0] = 0;
            for (cc = 0; cc < 256; cc++)
            {
                try
                {
                    Sprt.Read(szpInfo, cc, 1);
                }
                catch (Exception err)
                {
                    throw err;
                }
                if (szpInfo[cc] == 0x23)
                    break;
            }
            return (cc);
        }

        /// <summary>
        /// Sends the text through the port's own Encoding rather than as a byte array.
        /// </summary>
        private static void SendString(string str)
        {
            if (!OpenFlag)
            {
                throw new ArgumentException("not connect");
            }

            try
            {
                Sprt.Write(str);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Reads characters until '#' and returns only the text before it; a reply of "#" alone
        /// gives an empty string.
        /// </summary>
        private static string ReceiveString()
        {
            int cc;
            char[] buf;
            buf = new char[256];
            if (!OpenFlag)
            {
                throw new ArgumentException("not connect");
            }

            for (cc = 0; cc < 256; cc++)
            {
                try
                {
                    Sprt.Read(buf, cc, 1);
                }
                catch (Exception err)
                {
                    throw err;
                }
                if (buf[cc] == '#')
                    break;
            }
            // Overwrites the '#' so the buffer holds a terminated string; the returned string is
            // cut at cc in any case.
            buf[cc] = '\0';
            return new string(buf, 0, cc);
        }

        /// <summary>
        /// Reads one character, decoded by the port's Encoding, and returns its code as a byte;
        /// used where the reply is taken as a single character with no '#' to wait for.
        /// </summary>
        private static byte ReceiveOne()
        {
            if (!OpenFlag)
            {
                throw new ArgumentException("not connect");
            }

            byte value = 0;
            try
            {
                value = (byte)Sprt.ReadChar();
            }
            catch (Exception err)
            {
                throw err;
            }

            return value;
        }

        /// <summary>
        /// Classifies one reply byte for decimal parsing: digits return 0 to 9, '.' returns -2 so
        /// DMSToDouble can treat what follows as tenths, and anything else returns -1 as a field
        /// separator.
        /// </summary>
        private static int checknum(byte cc)
        {
            if (cc == 0x2e)
            {
                return (-2);
            }
            else if (cc >= 0x30 && cc <= 0x39)
            {
                return cc - 0x30;
            }
            else
            {
                return (-1);
            }
        }

        /// <summary>
        /// Like checknum, but '-' rather than '.' is the -2 marker.
        /// </summary>
        private static int checknumS(byte cc)
        {
            if (cc == 0x2d)
            {
                return (-2);
            }
            else if (cc >= 0x30 && cc <= 0x39)
            {
                return cc - 0x30;
            }
            else
            {
                return (-1);
            }
        }

        /// <summary>
        /// Maps '0'-'9', 'A'-'F' and 'a'-'f' to 0 to 15 and everything else to -1; it never returns
        /// -2.
        /// </summary>
        private static int checkhex(byte cc)
        {
            if (cc >= 0x30 && cc <= 0x39)
            {
                return cc - 0x30;
            }
            else if (cc >= 0x41 && cc <= 0x46)
            {
                return cc - 0x41 + 10;
            }
            else if (cc >= 0x61 && cc <= 0x66)
            {
                return cc - 0x61 + 10;
            }
            else
            {
                return (-1);
            }
        }

        /// <summary>
        /// Writes the lowest k decimal digits of a non-negative nn into buf[pos] to buf[pos+k-1],
        /// most significant first, dropping higher digits and zero-padding short values. Example:
        /// nn=2024, k=2 writes '4' at pos+1 and then '2' at pos, giving "24"; nn=5, k=2 gives "05".
        /// Callers prefill the template with '0', so the digits replace those placeholders.
        /// </summary>
        private static void ToDecimal(Byte[] buf, int pos, int nn, int k)
        {
            int cc, cy;

            cy = nn;

            for (cc = 0; cc < k; cc++)
            {
                nn = cy / 10;
                buf[pos + k - cc - 1] = (Byte)(cy - nn * 10 + 0x30);
                cy = nn;
            }
        }

        /// <summary>
        /// Writes nn as k two-digit fields (whole part, then minutes, then seconds of the fraction)
        /// into a command template whose fields sit three bytes apart from index 3, or from index 4
        /// when sign is true to leave room for the sign. Example: nn=12.5, k=3, unsigned: the first
        /// field is 12, the remaining 0.5000847 times 60 gives 30, and the rest gives 0, so indices
        /// 3-4, 6-7 and 9-10 become "12", "30" and "00". Only two digits per field are written, so
        /// a whole part of 100 or more loses its hundreds.
        /// </summary>
        private static void ToDMS(Byte[] buf, double nn, int k, bool sign)
        {
            // Each later field gets 0.005 added before truncation so that values such as 29.9999
            // minutes become 30 and not 29. The additions are made to the whole value first, so a
            // field that rounds up to 60 carries into the field before it.
            double twod = nn;
            int cc;
            int i, j;
            int p = 0;

            // With sign, a negative value puts '-' at index 3 over the template's '+' and is then
            // formatted as a magnitude.
            if (sign)
            {
                p = 1;
                if (nn < 0.0)
                {
                    buf[3] = 0x2d;
                    nn = -nn;
                }
                else
                    buf[4] = 0x2b;
            }

            twod = nn;
            for (i = 1; i < k; i++)
                twod += 0.005 / Math.Pow(60.0, i);
            for (i = 0; i < k; i++)
            {
                // The integer part becomes this field, and the fraction, scaled by 60, feeds the
                // next one.
                cc = (int)twod;
                double d = twod - cc;

                // Writes the ones digit and then the tens digit, right to left, into the field's
                // two bytes.
                for (j = 0; j < 2; j++)
                {
                    int n = cc / 10;
                    buf[p + 4 + (i * 3) - j] = (Byte)(cc - n * 10 + 0x30);
                    cc = n;
                }
                twod = d * 60.0;
            }

        }

        /// <summary>
        /// Writes the lowest k hex digits of a non-negative nn, in upper case, into buf[pos] to
        /// buf[pos+k-1], most significant first. Example: nn=300, k=4 gives 300 % 16 = 12 'C', 18 %
        /// 16 = 2 '2', 1 '1' and then '0', so "012C"; values above 0xFFFF lose their upper digits.
        /// </summary>
        private static void ToHEX(byte[] buf, int pos, int nn, int k)
        {
            int i;
            int cc = nn;
            int right;

            for (i = 0; i < k; i++)
            {
                int left = cc / 16;
                right = cc % 16;

                if (right >= 0 && right <= 9)
                {
                    buf[pos + (k - 1) - i] = (byte)(right + 0x30);
                }
                else
                {
                    right -= 10;
                    buf[pos + (k - 1) - i] = (byte)(right + 0x41);
                }

                cc = left;
            }
        }

        /// <summary>
        /// Parses up to k numeric fields from buf[0] to buf[leng-1] and combines them into a value
        /// in hours or degrees. With sign, buf[0] is taken as the sign and skipped, and only '-'
        /// makes the result negative. Any non-digit ends the current field, but a '.' also marks
        /// the next field as a single tenths digit; plain fields keep up to three digits. Examples:
        /// "12:34:56" gives 12 + 34/60 + 56/3600 = 12.5822; "12:34.5" gives 12 + 34/60 + 5/600 =
        /// 12.575; "+45*30:15" with sign gives 45.5042; "+05.5" with k=2 gives 5.5.
        /// </summary>
        private static double DMSToDouble(Byte[] buf, int leng, int k, bool sign)
        {
            int[] nn = null;
            int cc, dd, enn, j;
            bool[] dddf = null;

            nn = new int[3];
            dddf = new bool[3];

            for (j = 0; j < 3; j++)
            {
                nn[j] = 0;
                dddf[j] = false;
            }

            cc = 0;
            double total;
            int chv;
            bool ff;
            bool sign_value = true;
            ff = false;
            if (sign)
            {
                cc = 1;
                if (buf[0] == 0x2d)
                    sign_value = false;
                else
                    sign_value = true;
            }

            // ff carries the marker set by the previous field's terminator into this field, so a
            // '.' switches only the field after it.
            for (dd = 0; dd < k; dd++)
            {
                nn[dd] = 0;
                dddf[dd] = ff;
				enn = 0;
				// When the input runs out early, the remaining fields stay 0, so "12:34" gives
				// 12.5667.
				while (cc < leng)
                {
                    chv = checknum(buf[cc]);
                    if (chv == -1)
                    {
                        ff = false;
                        cc++;
                        break;
                    }
                    else if (chv == -2)
                    {
                        ff = true;
                        cc++;
                        break;
                    }
                    else
                    {
						if (dddf[dd] == true)
                        {
                            if (enn < 1)
                            {
                                nn[dd] = chv;
                                enn++;
                            }
                        }
                        else
                        {
                            if (enn < 3)
                            {
                                nn[dd] = nn[dd] * 10 + chv;
                                enn++;
                            }
                        }
                        cc++;
                    }
                }
            }
            // A third field after '.' holds tenths of a minute, hence /600; a second field after
            // '.' holds tenths of a unit, hence /10; otherwise the fields are minutes and seconds.
            if (dddf[2])
                total = nn[0] + nn[1] / 60.0 + nn[2] / 600.0;
            else if (dddf[1])
                total = nn[0] + nn[1] / 10.0;
            else
                total = nn[0] + nn[1] / 60.0 + nn[2] / 3600.0;

            if (!sign_value)
                total = -total;

            return total;
        }

        /// <summary>
        /// Reads up to s decimal digits from e[k] and stops at the first other byte, so "123#" with
        /// s=8 gives 123, and no digits give 0.
        /// </summary>
        private static int ToInt(byte[] e, int k, int s)
        {
            int cc, n;
            int val = 0;
            for (cc = 0; cc < s; cc++)
            {
                n = checknum(e[k + cc]);
                if (n == -1 || n == -2)
                    break;
                val = val * 10 + n;
            }
            return (val);
        }

        /// <summary>
        /// Same as ToInt in base 16: "012C#" with s=4 gives 300, and a '#' ends a shorter value
        /// early.
        /// </summary>
        private static int HEXToInt(byte[] e, int k, int s)
        {
            int cc, n;
            int val = 0;
            for (cc = 0; cc < s; cc++)
            {
                n = checkhex(e[k + cc]);
                if (n == -1 || n == -2)
                    break;
                val = val * 16 + n;
            }
            return (val);
        }

        /// <summary>
        /// Must run before any other member: it marks the link closed, stores the default port name
        /// and line settings, and creates the unopened SerialPort that every command locks on.
        /// </summary>
        public static void NS5000CtrlInit()
        {
            OpenFlag = false;
            PortName = "COM1";
            BaudRate = 9600;
            Parity = Parity.None;
            DataBits = 8;
            StopBits = StopBits.One;
            Sprt = new SerialPort();
        }

        /// <summary>
        /// Opens the named port with the stored settings and returns whether the link is usable.
        /// When a port is already open, nothing is reopened: the result is true only when pname
        /// matches the current name under String.Compare, and otherwise false while the existing
        /// port stays open. On any exception from Open the flag stays false and false is returned.
        /// </summary>
        public static bool Open(string pname)
        {
            if (OpenFlag)
            {
                if (String.Compare(pname, PortName) == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                PortName = pname;
                Sprt.PortName = PortName;
                Sprt.BaudRate = BaudRate;
                Sprt.Parity = Parity;
                Sprt.DataBits = DataBits;
                Sprt.StopBits = StopBits;

                try
                {
                    Sprt.Open();
                }
                catch (Exception)
                {
                    return false;
                }

                // Each read and each write may wait up to 10 seconds before a TimeoutException;
                // because the receive helpers read byte by byte, a slow reply can wait this long
                // for each byte.
                Sprt.ReadTimeout = 10000;
                Sprt.WriteTimeout = 10000;

                OpenFlag = true;
                return true;
            }

        }


        /// <summary>
        /// Closes under the lock so no command is mid-exchange, ignores any error from Close, and
        /// clears OpenFlag so later commands fail with ArgumentException; it does nothing when the
        /// link is not open.
        /// </summary>
        public static void Close()
        {
            if (OpenFlag)
            {
                Monitor.Enter(Sprt);
                try
                {
                    Sprt.Close();
                }
                catch (Exception)
                {
                }
                OpenFlag = false;
                Monitor.Exit(Sprt);
            }
        }


        /// <summary>
        /// Drops any bytes waiting in both directions while holding the lock. Unlike the command
        /// helpers it does not check OpenFlag, so on a closed port the SerialPort error is passed
        /// on after the lock is released.
        /// </summary>
        public static void ClearBuffers()
        {
            Monitor.Enter(Sprt);
            try
            {
                Sprt.DiscardInBuffer();
                Sprt.DiscardOutBuffer();
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
        }


        /// <summary>
        /// Sends the single byte 0x06 with no ':' or '#' framing and returns the first reply
        /// character's code unchanged, so a reply of '0' yields 48 rather than a parsed digit.
        /// </summary>
        public static int AlignmentQuery()
        {
            byte[] SendCmd = null;

            SendCmd = new byte[256];
            SendCmd[0] = 0x06;

            int val;
            // From here on every command follows the same pattern: the lock is taken before
            // writing and held through the read, so replies cannot mix with another thread's
            // exchange, and it is released before a rethrow or before the reply is parsed.
            Monitor.Enter(Sprt);
            try
            {

                SendCommandX(SendCmd, 1);
                val = ReceiveOne();
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            return (val);
        }

        /// <summary>
        /// Sends ":A" plus the given byte and '#' and reads no reply, then waits one second after
        /// releasing the lock, so the call takes at least a second while other threads may already
        /// use the port.
        /// </summary>
        public static void AlignmentSet(byte cc)
        {
            byte[] SendCmd = null;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'A';
            SendCmd[2] = cc;
            SendCmd[3] = (byte)'#';
            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Asks for the right ascension and judges the display format by reply length: more than 7
        /// bytes before '#', as in "12:34:56", returns true, while 7 or fewer, as in "12:34.5",
        /// returns false.
        /// </summary>
        public static bool GetLongFormat()
        {
            byte[] SendCmd = null;
            int length;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'R';
            SendCmd[3] = (byte)'#';
            Monitor.Enter(Sprt);
            try
            {
                SendCommand(ref SendCmd, 4);
                length = ReceiveInfo(ref SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            if (length <= 7)
                return false;
            else
                return true;
        }
        // 切换经度显示的格式
        public static void TogLongFormat()
        {
            // No reply is read; GetLongFormat can be called afterwards to see which format is in
            // effect.
            byte[] SendCmd = null;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'U';
            SendCmd[2] = (byte)'#';
            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 3);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
        }
        // 获取时间显示的格式
        public static bool GetTimeFormat()
        {
            // Returns false only when the reply's first two characters, each turned into a number
            // by subtracting '0', read as the decimal number 12; any other pair returns true.
            byte[] SendCmd = null;
            int length;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'c';
            SendCmd[3] = (byte)'#';
            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            // Example: a reply of "12#" gives (49-48)*10 + (50-48) = 12, so false; "24#" gives 24,
            // so true.
            length = (SendCmd[0] - 48) * 10 + (SendCmd[1] - 48);
            if (length == 12)
                return false;
            else
                return true;
        }
        // 切换时间显示的格式
        public static void TogTimeFormat()
        {
            // Sends ":H#" with no reply read; GetTimeFormat reports the resulting format.
            byte[] SendCmd = null;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'H';
            SendCmd[2] = (byte)'#';
            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 3);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
        }

        public static void Sync()
        {
            // Sends ":CM#", then reads the reply through its '#' and discards it, so that text
            // does not stay in the input buffer and get taken as the next command's reply.
            byte[] SendCmd = null;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'C';
            SendCmd[2] = (byte)'M';
            SendCmd[3] = (byte)'#';
            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
                ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
        }
        // 获取是否在运动， true 表示是
        public static bool SlewingTo()
        {
            // Sends ":MS#" and reads one character: '0' returns true at once, while any other
            // character returns false after the rest of the reply up to '#' is read and dropped,
            // so no leftover bytes remain for the next command. The lock is released on every
            // return path.
            byte[] SendCmd = null;
            byte cc;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'M';
            SendCmd[2] = (byte)'S';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);

                cc = ReceiveOne();

                if (cc == '0')
                {
                    Monitor.Exit(Sprt);
                    return true;
                }
                else
                {
                    ReceiveInfoX(SendCmd);
                    Monitor.Exit(Sprt);
                    return false;
                }
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
        }
        // 获取距离下颗亮星的距离
        public static int DistanceBars()
        {
            // Sends ":D#" and returns how many reply bytes lie between the first and the last byte
            // above 0x20, so surrounding spaces and control bytes are not counted. Example: for
            // the reply "  xxx " (length 6) the forward scan skips two bytes (sp=4) and the
            // backward scan stops at index 4, dropping one trailing byte, so 3 is returned; an
            // empty or all-blank reply returns 0.
            int cc;
            byte[] SendCmd = null;
            int length, sp;

            SendCmd = new Byte[2048];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'D';
            SendCmd[2] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 3);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            sp = length;
            for (cc = 0; cc < length; cc++)
            {
                if (SendCmd[cc] > 0x20)
                    break;
            }
            sp -= cc;
            if (sp == 0)
                return (0);
            else
            {
                // The backward scan stops at index 1 at the latest, which is enough because the
                // forward scan has already found a byte above 0x20.
                for (cc = length - 1; cc > 0; cc--)
                {
                    if (SendCmd[cc] > 0x20)
                        break;
                }
                sp -= length - 1 - cc;
                if (sp <= 0)
                    return (0);
                return (sp);
            }
        }
        // 停止运动
        public static void HaltAllSlewing()
        {
            // Empties both port buffers under the lock before sending, so queued output is dropped
            // rather than sent ahead of the stop and stale input is gone; the stop goes out as
            // "#:Q#" and no reply is read.
            byte[] SendCmd = null;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'Q';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                Sprt.DiscardInBuffer();
                Sprt.DiscardOutBuffer();
                SendCommandX(SendCmd, 4);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
        }
        // 停止东西/南北运动
        public static void HaltSlewing(byte cc)
        {
            // Sends "#:Q" with the given byte and '#' and reads no reply; unlike HaltAllSlewing it
            // leaves the port buffers untouched.
            byte[] SendCmd = null;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'Q';
            SendCmd[3] = cc;
            SendCmd[4] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 5);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
        }
        // 设置运动速率
        public static void SetSlewRate(byte cc)
        {
            // Sends ":R" plus the given rate byte and '#', without checking the byte or reading a
            // reply.
            byte[] SendCmd = null;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'R';
            SendCmd[2] = cc;
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
        }
        // 开始运动，按 cc 指示的方向
        public static void MoveTo(byte cc)
        {
            // Sends ":M" plus the direction byte and '#', passing the byte through unchecked and
            // reading no reply.
            byte[] SendCmd = null;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'M';
            SendCmd[2] = cc;
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
        }

        // 获取赤经坐标
        public static double GetTelescopeRA()
        {
            // Sends ":GR#" and parses the first 8 reply bytes as three unsigned fields, so
            // "12:34:56" gives 12.5822 hours and "12:34.5" gives 12.575.
            byte[] SendCmd = null;
            int length;
            double d;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'R';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommand(ref SendCmd, 4);
                length = ReceiveInfo(ref SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            d = DMSToDouble(SendCmd, 8, 3, false);
            return d;
        }
        // 获取赤道坐标
        public static double GetTelescopeDec()
        {
            // Sends ":GD#" and parses the first 9 bytes as a signed value: byte 0 is the sign, and
            // "-45*30:00" gives -45.5. A separator such as '*' ends a field like any other
            // non-digit.
            byte[] SendCmd = null;
            int length;
            double d;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'D';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            d = DMSToDouble(SendCmd, 9, 3, true);
            return d;
        }


        /// <summary>
        /// Sends ":GA#" and parses the reply the same way as GetTelescopeDec, signed over 9 bytes.
        /// </summary>
        public static double GetTelescopeAltitude()
        {
            byte[] SendCmd = null;
            int length;
            double d;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'A';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            d = DMSToDouble(SendCmd, 9, 3, true);
            return d;
        }

        /// <summary>
        /// Sends ":GZ#" and parses 9 unsigned bytes; the first field may hold three digits, so
        /// "123*45:00" gives 123.75.
        /// </summary>
        public static double GetTelescopeAzimuth()
        {
            byte[] SendCmd = null;
            int length;
            double d;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'Z';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            d = DMSToDouble(SendCmd, 9, 3, false);
            return d;
        }

        /// <summary>
        /// Sends ":GS#" and parses 8 unsigned bytes like GetTelescopeRA, so "06:15:00" gives 6.25.
        /// </summary>
        public static double GetLocalSidereal()
        {
            byte[] SendCmd = null;
            int length;
            double d;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'S';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            d = DMSToDouble(SendCmd, 8, 3, false);
            return d;
        }


        // 设置 UTC和当地恒星时的时差
        //用-0.5表--0时半. 
        //0.2 表--0时12分 

        // 功能：设置UTC和本地恒星时间差
        // 输入：-24 < num < 24
        // 返回：设置成功返回 true;设置失败，返回 false
        public static bool SetUTCOffset(double nn)
        {

            // Example: nn=-5.5 sets '-' at index 3 and writes "05" from the whole part and 5 from
            // 0.5*10+0.005, sending ":SG-05.5#". A value outside -24 to 24 returns false with
            // nothing sent; otherwise the result is true only when the single reply character is
            // '1'. Only one digit after the point is sent, so 0.25 goes out as .2.
            byte[] SendCmd = null;
            int n0;
            double n1;
            byte cc;

            if (nn < -24.0 || nn > 24.0)
                return false;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'S';
            SendCmd[2] = (byte)'G';
            SendCmd[3] = (byte)'+';
            SendCmd[4] = (byte)'0';
            SendCmd[5] = (byte)'0';
            SendCmd[6] = (byte)'.';
            SendCmd[7] = (byte)'0';
            SendCmd[8] = (byte)'#';
            if (nn < 0.0)
            {
                SendCmd[3] = (byte)'-';
                nn = -nn;
            }

            n0 = (int)nn;
            n1 = nn - n0;
            ToDecimal(SendCmd, 4, n0, 2);
            // A fraction such as 0.3 is stored as slightly under 0.3, so 0.005 is added before
            // truncation to keep the tenth at 3 and not 2.
            n1 = n1 * 10 + 0.005;

            n0 = (int)n1;
            ToDecimal(SendCmd, 7, n0, 1);

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 9);
                cc = ReceiveOne();
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            if (cc == '1')
                return true;
            else
                return false;

        }

        // 功能：设置本地恒星时间
        // 输入：0 <= nn < 24
        // 返回：设置成功返回 true;设置失败，返回 false
        //newSiderealTime From (00:00:00) To (24:00:00)
        public static bool SetLocalSidereal(double nn)
        {
            // Formats nn hours as "HH:MM:SS" into ":SS00:00:00#" with ToDMS and sends it, so 6.25
            // becomes ":SS06:15:00#". Values outside 0 to below 24 return false without sending,
            // and a reply of '1' gives true.
            byte[] SendCmd = null;
            byte cc;

            if (nn < 0.0 || nn >= 24.0)
                return (false);

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'S';
            SendCmd[2] = (byte)'S';
            SendCmd[3] = (byte)'0';
            SendCmd[4] = (byte)'0';
            SendCmd[5] = (byte)':';
            SendCmd[6] = (byte)'0';
            SendCmd[7] = (byte)'0';
            SendCmd[8] = (byte)':';
            SendCmd[9] = (byte)'0';
            SendCmd[10] = (byte)'0';
            SendCmd[11] = (byte)'#';
            ToDMS(SendCmd, nn, 3, false);

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 12);
                cc = ReceiveOne();
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            if (cc == '1')
                return true;
            else
                return false;

        }

        // 功能：设置本地时间和日期 (:SLHH:MM:SS# 与 :SCMM/DD/YY#)
        // 返回：两条命令都回答 '1' 返回 true;否则返回 false
        public static bool SetLocalTime(DateTime dt)
        {
            // Sends ":SLHH:MM:SS#" and then ":SCMM/DD/YY#" inside one hold of the lock, so no
            // other command can fall between them, and reads one reply character after each. For
            // 14:05:09 the time command is ":SL14:05:09#". True needs both replies to be '1'; the
            // second command is sent even when the first is refused.
            byte[] SendCmd = null;
            byte[] SendDate = null;
            byte cc, cd;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'S';
            SendCmd[2] = (byte)'L';
            SendCmd[3] = (byte)'0';
            SendCmd[4] = (byte)'0';
            SendCmd[5] = (byte)':';
            SendCmd[6] = (byte)'0';
            SendCmd[7] = (byte)'0';
            SendCmd[8] = (byte)':';
            SendCmd[9] = (byte)'0';
            SendCmd[10] = (byte)'0';
            SendCmd[11] = (byte)'#';
            ToDecimal(SendCmd, 3, dt.Hour, 2);
            ToDecimal(SendCmd, 6, dt.Minute, 2);
            ToDecimal(SendCmd, 9, dt.Second, 2);

            SendDate = new byte[256];

            SendDate[0] = (byte)':';
            SendDate[1] = (byte)'S';
            SendDate[2] = (byte)'C';
            SendDate[3] = (byte)'0';
            SendDate[4] = (byte)'0';
            SendDate[5] = (byte)'/';
            SendDate[6] = (byte)'0';
            SendDate[7] = (byte)'0';
            SendDate[8] = (byte)'/';
            SendDate[9] = (byte)'0';
            SendDate[10] = (byte)'0';
            SendDate[11] = (byte)'#';
            // ToDecimal keeps the two lowest digits, so the year goes out as YY.
            ToDecimal(SendDate, 3, dt.Month, 2);
            ToDecimal(SendDate, 6, dt.Day, 2);
            ToDecimal(SendDate, 9, dt.Year, 2);

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 12);
                cc = ReceiveOne();
                SendCommandX(SendDate, 12);
                cd = ReceiveOne();
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            if (cc == '1' && cd == '1')
                return true;
            else
                return false;

        }

        // 功能：设置地理经度
        // 输入：-180<= num <= 180
        // 返回：设置成功返回 true;设置失败，返回 false
        public static bool SetLongitude(double nn)
        {
            // Maps negative longitudes into 0 to 360 by adding 360, then sends three degree digits
            // and two minute digits: -75.5 becomes 284.5 and ":Sg284*30#", while 10.25 becomes
            // ":Sg010*15#". Minutes are truncated, not rounded. Out-of-range input returns false
            // without sending; a '1' reply returns true.
            byte[] SendCmd = null;
            double d;
            int n0;
            byte cc;

            if (nn < -180.0 || nn > 180.0)
                return (false);

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'S';
            SendCmd[2] = (byte)'g';
            SendCmd[3] = (byte)'0';
            SendCmd[4] = (byte)'0';
            SendCmd[5] = (byte)'0';
            SendCmd[6] = (byte)'*';
            SendCmd[7] = (byte)'0';
            SendCmd[8] = (byte)'0';
            SendCmd[9] = (byte)'#';

            d = nn;

            if (d < 0.0)
                d = 360.0 + d;

            n0 = (int)d;
            double d2 = d - n0;
            ToDecimal(SendCmd, 3, n0, 3);
            d = d2 * 60.0;
            n0 = (int)d;
            ToDecimal(SendCmd, 7, n0, 2);


            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 10);
                cc = ReceiveOne();
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            if (cc == '1')
                return true;
            else
                return false;

        }
        // 功能：设置当地纬度
        // 输入： -90  <= nn <= 90
        // 返回：设置成功返回 true;设置失败，返回 false
        public static bool SetLatitude(double nn)
        {
            // Fills ":St+DD*MM#" through ToDMS in signed two-field form; -33.75 puts '-' at index
            // 3 and gives ":St-33*45#". Out-of-range input returns false without sending, and true
            // means the reply character was '1'.
            byte[] SendCmd = null;
            byte cc;

            if ((nn < -90.0) || (nn > 90.0))
                return (false);

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'S';
            SendCmd[2] = (byte)'t';
            SendCmd[3] = (byte)'+';
            SendCmd[4] = (byte)'0';
            SendCmd[5] = (byte)'0';
            SendCmd[6] = (byte)'*';
            SendCmd[7] = (byte)'0';
            SendCmd[8] = (byte)'0';
            SendCmd[9] = (byte)'#';
            ToDMS(SendCmd, nn, 2, true);


            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 10);
                cc = ReceiveOne();
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            if (cc == '1')
                return true;
            else
                return false;

        }

        // 功能：设置目的天体赤纬
        // 输入： -90  <= nn <= 90
        // 返回：设置成功返回 true;设置失败，返回 false
        public static bool SetTargetDec(double nn)
        {
            // Fills ":Sd+DD*MM:SS#" with signed degrees, minutes and seconds, so 45.5042 gives
            // ":Sd+45*30:15#". Range and reply rules are the same as in SetLatitude.
            byte[] SendCmd = null;
            byte cc;

            if ((nn < -90.0) || (nn > 90.0))
                return (false);

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'S';
            SendCmd[2] = (byte)'d';
            SendCmd[3] = (byte)'+';
            SendCmd[4] = (byte)'0';
            SendCmd[5] = (byte)'0';
            SendCmd[6] = (byte)'*';
            SendCmd[7] = (byte)'0';
            SendCmd[8] = (byte)'0';
            SendCmd[9] = (byte)':';
            SendCmd[10] = (byte)'0';
            SendCmd[11] = (byte)'0';
            SendCmd[12] = (byte)'#';
            ToDMS(SendCmd, nn, 3, true);

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 13);
                cc = ReceiveOne();
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            if (cc == '1')
                return true;
            else
                return false;

        }
        // 功能：设置目的天体的赤经
        // 输入：0 <= nn < 24
        // 返回：设置成功返回 true;设置失败，返回 false
        public static bool SetTargetRA(double nn)
        {
            // Fills ":SrHH:MM:SS#" through ToDMS from hours in 0 up to 24, so 12.5 gives
            // ":Sr12:30:00#"; the result is true only for a '1' reply.
            byte[] SendCmd = null;
            byte cc;

            if ((nn < 0) || (nn >= 24))
                return (false);

            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'S';
            SendCmd[2] = (byte)'r';
            SendCmd[3] = (byte)'0';
            SendCmd[4] = (byte)'0';
            SendCmd[5] = (byte)':';
            SendCmd[6] = (byte)'0';
            SendCmd[7] = (byte)'0';
            SendCmd[8] = (byte)':';
            SendCmd[9] = (byte)'0';
            SendCmd[10] = (byte)'0';
            SendCmd[11] = (byte)'#';
            ToDMS(SendCmd, nn, 3, false);

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 12);
                cc = ReceiveOne();
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            if (cc == '1')
                return true;
            else
                return false;

        }

        // 功能：启停马达驱动器
        // 输入：true 表示启动， false 表示暂停
        // 返回： true 表示启动， false 表示暂停
        public static bool MotorDrive(bool st)
        {
            // Sends ":AP#" when st is true and ":AL#" otherwise; no reply is read, so the returned
            // value is st echoed back, not a device status.
            byte[] SendCmd = null;

            SendCmd = new byte[256];
            if (st == true)
            {
                SendCmd[0] = (byte)':';
                SendCmd[1] = (byte)'A';
                SendCmd[2] = (byte)'P';
                SendCmd[3] = (byte)'#';
            }
            else
            {
                SendCmd[0] = (byte)':';
                SendCmd[1] = (byte)'A';
                SendCmd[2] = (byte)'L';
                SendCmd[3] = (byte)'#';
            }
            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            return (st);
        }
        // 功能：获取地理经度
        public static double GetLongitude()
        {
            // Sends ":Gg#" and parses 7 bytes as a sign byte followed by degrees and minutes, so
            // "+075*30" gives 75.5.
            byte[] SendCmd = null;
            int length;
            double d;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'g';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            d = DMSToDouble(SendCmd, 7, 2, true);
            return d;
        }

        public static double GetLatitude()
        {
            // Sends ":Gt#" and parses 6 bytes as a sign, two degree digits and minutes, so
            // "-33*45" gives -33.75.
            byte[] SendCmd = null;
            int length;
            double d;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'t';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            d = DMSToDouble(SendCmd, 6, 2, true);
            return d;
        }

        public static double GetUTCOffset()
        {
            byte[] SendCmd = null;
            int length;
            double d;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'G';
            SendCmd[3] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 4);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            // The full reply length is parsed, with the hours and a tenths field, so "+05.5" or
            // "-05" gives the offset in hours; only the first three integer digits are used.
            d = DMSToDouble(SendCmd, length, 2, true);
            return d;
        }

        public static string GetProductName()
        {
            // Sends ":GVP#" and returns the reply text before '#' as ASCII.
            byte[] SendCmd = null;
            int length;
            string s = null;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'V';
            SendCmd[3] = (byte)'P';
            SendCmd[4] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 5);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            // Only the reply before the '#' is decoded.
            SendCmd[length] = 0;
            s = Encoding.ASCII.GetString(SendCmd, 0, length);
            return s;
        }

        public static string GetProductVersion()
        {
            // Sends ":GVN#" and returns the reply text before '#' decoded as ASCII, in which any
            // byte above 0x7F becomes '?'.
            byte[] SendCmd = null;
            int length;
            string s = null;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'G';
            SendCmd[2] = (byte)'V';
            SendCmd[3] = (byte)'N';
            SendCmd[4] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 5);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            SendCmd[length] = 0;
            s = Encoding.ASCII.GetString(SendCmd, 0, length);
            return s;
        }

        /*======================以下是NS5000的扩展命令=========================*/
        // 功能： NS5000的名字
        public static string NS_GetProductName()
        {
            // Extended form of GetProductName using ":=GVP#", with the same ASCII decoding of the
            // text before '#'.
            byte[] SendCmd = null;
            int length;
            string s = null;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'=';
            SendCmd[2] = (byte)'G';
            SendCmd[3] = (byte)'V';
            SendCmd[4] = (byte)'P';
            SendCmd[5] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 6);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            SendCmd[length] = 0;
            s = Encoding.ASCII.GetString(SendCmd, 0, length);
            return s;
        }

        //* 功能： NS5000软件版本
        // 返回：软件版本号,#define VERSION	(1<<24|6<<16|10<<8|1)
        public static int NS_GetProductVersion()
        {
            byte[] SendCmd = null;
            int length;
            int n, m;
            byte sch;
            int[] c = null;
            int j, k;

            c = null;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'=';
            SendCmd[2] = (byte)'G';
            SendCmd[3] = (byte)'V';
            SendCmd[4] = (byte)'N';
            SendCmd[5] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 6);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            // A '.' placed over the '#' closes the last part, so the loop below stores it like the
            // others.
            SendCmd[length] = 0x2e;
            c = new int[4];
            n = 0;
            m = 0;
            for (j = 0; j < (length + 1); j++)
            {
                sch = SendCmd[j];
                if (sch == 0x2e)
                {
                    // At most four parts are kept; a fifth '.' ends parsing.
                    if (n < c.Length)
                    {
                        c[n] = m;
                        m = 0;
                        n++;
                        continue;
                    }
                    break;
                }
                else if (sch < 0x30 || sch > 0x39)
                    continue;
                m = m * 10 + (sch - 0x30);
            }

            m = 0;
            // Each stored part is shifted left 8 bits as the next is added, so a part above 255
            // spills into the byte above it.
            for (j = 0; j < n; j++)
                m = m * 256 + c[j];

            return m;
        }

        // 功能：获取对准速度
        // 输入： 0X09-凝视; 0X08-找星; 0X07-定位; 0X06-粗调; 0X05-微调; 0X04-精调;	
        //   0X03-高速恒星; 0X02-中速恒星; 0X01-中速太阳; 0X00-低速恒星
        public static int NS_AlignmentQuery()
        {
            // Sends ":&XSYS#" and returns the raw code of the reply's first byte, not a parsed
            // digit; an empty reply returns 0x23, the '#' itself.
            byte[] SendCmd = null;
            int length;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'&';
            SendCmd[2] = (byte)'X';
            SendCmd[3] = (byte)'S';
            SendCmd[4] = (byte)'Y';
            SendCmd[5] = (byte)'S';
            SendCmd[6] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 7);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            length = SendCmd[0];
            return length;
        }

        // 功能：设置设备的对准方式
        // 输入：字符 0x09--0x00	
        public static void NS_AlignmentSet(byte cc)
        {
            // Sends ":&XSYS" plus the given byte and '#', reads no reply, and, like AlignmentSet,
            // waits one second after releasing the lock.
            byte[] SendCmd = null;
            SendCmd = new byte[256];

            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'&';
            SendCmd[2] = (byte)'X';
            SendCmd[3] = (byte)'S';
            SendCmd[4] = (byte)'Y';
            SendCmd[5] = (byte)'S';
            SendCmd[6] = cc;
            SendCmd[7] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 9);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            Thread.Sleep(1000);
        }


        // 功能：启、停马达驱动器
        // 输入：true 表示启动， false 表示暂停
        // 返回：true 表示启动， false 表示暂停
        public static bool NS_MotorDrive(bool st)
        {
            // Sends ":=X1#" for true and ":=X0#" for false; no reply is read, and st is returned
            // unchanged.
            byte[] SendCmd = null;
            byte p;
            SendCmd = new byte[256];
            if (st == true)
            {
                p = (byte)'1';
            }
            else
            {
                p = (byte)'0';
            }
            SendCmd[0] = (byte)':';
            SendCmd[1] = (byte)'=';
            SendCmd[2] = (byte)'X';
            SendCmd[3] = p;
            SendCmd[4] = (byte)'#';
            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 5);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }
            Monitor.Exit(Sprt);
            return (st);
        }


        // 功能：赤经马达驱动器走一圈的脉冲数
        // 返回：赤经马达驱动器走一圈的脉冲数
        public static int NS_GetRARoundPulse()
        {
            // Sends "#:&XRA#" and reads up to 8 hex digits from the reply, stopping early at '#'
            // or any non-hex byte, so "0003E800#" gives 256000.
            byte[] SendCmd = null;
            int length;
            int rt;
            SendCmd = new byte[256];

            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'&';
            SendCmd[3] = (byte)'X';
            SendCmd[4] = (byte)'R';
            SendCmd[5] = (byte)'A';
            SendCmd[6] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 7);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            rt = HEXToInt(SendCmd, 0, 8);
            return rt;
        }



        // 功能：获取数字电势器开度
        // 返回：数字电势器开度
        public static int NS_GetRA05()
        {
            // Sends "#:&RA05#" and reads up to 4 hex digits, so the result lies between 0 and
            // 65535; "00FF" gives 255.
            byte[] SendCmd = null;
            int length;
            int rt;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'&';
            SendCmd[3] = (byte)'R';
            SendCmd[4] = (byte)'A';
            SendCmd[5] = (byte)'0';
            SendCmd[6] = (byte)'5';
            SendCmd[7] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 8);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            rt = HEXToInt(SendCmd, 0, 4);
            return rt;
        }

        // 功能：设置数字电势器开度
        // 输入：数字电势器开度
        public static void NS_SetRA05(int e)
        {
            // Writes e as four hex digits into "#:&RA05=0000#" and sends it without reading a
            // reply; e=300 sends "#:&RA05=012C#", and only the low 16 bits of e are kept.
            byte[] SendCmd = null;
            Exception err = null;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'&';
            SendCmd[3] = (byte)'R';
            SendCmd[4] = (byte)'A';
            SendCmd[5] = (byte)'0';
            SendCmd[6] = (byte)'5';
            SendCmd[7] = (byte)'=';
            SendCmd[8] = (byte)'0';
            SendCmd[9] = (byte)'0';
            SendCmd[10] = (byte)'0';
            SendCmd[11] = (byte)'0';
            SendCmd[12] = (byte)'#';
            ToHEX(SendCmd, 8, e, 4);

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 13);
            }
            catch (Exception e1)
            {
                err = e1;
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
        }


        // 功能：获取赤纬追星的时钟频率
        // 返回：1 6Hz,2 8Hz,3 10Hz
        public static int NS_GetTCLK()
        {
            // Sends "#:=TCLK#" and returns the first reply character as a digit when it is 1, 2 or
            // 3; any other first byte, such as '0' or '7', returns 0.
            byte[] SendCmd = null;
            int length, value;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'=';
            SendCmd[3] = (byte)'T';
            SendCmd[4] = (byte)'C';
            SendCmd[5] = (byte)'L';
            SendCmd[6] = (byte)'K';
            SendCmd[7] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 8);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }


            Monitor.Exit(Sprt);
            value = SendCmd[0] - 0x30;
            if (value < 1 || value > 3)
                value = 0;
            return value;
        }

        // 功能：方位/EW方向追星是否分开
        // 返回：方位/EW方向追星是否分开, true 表示分开

        public static bool NS_GetDecMotor()
        {
            // Sends "#:/ID#" and returns true only when the first reply byte is '0';
            // NS_SetDecMotor uses the same mapping, sending '0' for true.
            byte[] SendCmd = null;
            int length;

            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'/';
            SendCmd[3] = (byte)'I';
            SendCmd[4] = (byte)'D';
            SendCmd[5] = (byte)'#';

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 6);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
            if (SendCmd[0] == 0x30)
                return true;
            else
                return false;

        }

        // 功能：方位/EW方向追星分开或用一个控制
        // 输入：true 表示分开

        public static void NS_SetDecMotor(bool e)
        {
            // Sends "#:/ID0#" for true and "#:/ID1#" for false, matching the reading in
            // NS_GetDecMotor, and reads no reply.
            byte[] SendCmd = null;
            Exception err = null;

            SendCmd = new byte[256];

            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'/';
            SendCmd[3] = (byte)'I';
            SendCmd[4] = (byte)'D';
            SendCmd[5] = (byte)'0';
            SendCmd[6] = (byte)'#';
            if (e == true)
            {
                SendCmd[5] = (byte)'0';
            }
            else
            {
                SendCmd[5] = (byte)'1';
            }

            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 7);
            }
            catch (Exception err1)
            {
                err = err1;
                Monitor.Exit(Sprt);
                throw err;
            }

            Monitor.Exit(Sprt);
        }


        // 功能：赤经向西回差
        // 返回：赤经向西回差
        public static int NS_GetRABacklash()
        {
            // Sends "#:/BR#" and reads up to four hex digits from the reply, giving 0 to 65535.
            byte[] SendCmd = null;
            int length;
            int rt;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'/';
            SendCmd[3] = (byte)'B';
            SendCmd[4] = (byte)'R';
            SendCmd[5] = (byte)'#';


            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 6);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }


            Monitor.Exit(Sprt);
            rt = HEXToInt(SendCmd, 0, 4);
            return rt;
        }

        // 功能：设置赤经向西回差
        // 输入：回差大小

        public static void NS_SetRABacklash(int e)
        {
            // Writes e as four upper-case hex digits at index 5 of "#:/BR0000#" and sends it
            // without a reply; e=4096 sends "#:/BR1000#".
            byte[] SendCmd = null;
            Exception err = null;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'/';
            SendCmd[3] = (byte)'B';
            SendCmd[4] = (byte)'R';
            SendCmd[5] = (byte)'0';
            SendCmd[6] = (byte)'0';
            SendCmd[7] = (byte)'0';
            SendCmd[8] = (byte)'0';
            SendCmd[9] = (byte)'#';
            ToHEX(SendCmd, 5, e, 4);


            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 10);
            }
            catch (Exception err1)
            {
                err = err1;
                Monitor.Exit(Sprt);
                throw err;
            }


            Monitor.Exit(Sprt);
        }

        // 功能：赤纬向北/赤经南北回差
        // 返回：赤纬向北/赤经南北回差

        public static int NS_GetDecBacklash()
        {
            // Same as NS_GetRABacklash, but with "#:/BD#".
            byte[] SendCmd = null;
            int length;
            int rt;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'/';
            SendCmd[3] = (byte)'B';
            SendCmd[4] = (byte)'D';
            SendCmd[5] = (byte)'#';


            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 6);
                length = ReceiveInfoX(SendCmd);
            }
            catch (Exception err)
            {
                Monitor.Exit(Sprt);
                throw err;
            }


            Monitor.Exit(Sprt);
            rt = HEXToInt(SendCmd, 0, 4);
            return rt;
        }

        // 功能：设置赤纬向北
        // 输入：回差大小		

        public static void NS_SetDecBacklash(int e)
        {
            // Same as NS_SetRABacklash, but with "#:/BD" as the prefix; values above 0xFFFF keep
            // only their low four hex digits.
            byte[] SendCmd = null;
            Exception err = null;
            SendCmd = new byte[256];
            SendCmd[0] = (byte)'#';
            SendCmd[1] = (byte)':';
            SendCmd[2] = (byte)'/';
            SendCmd[3] = (byte)'B';
            SendCmd[4] = (byte)'D';
            SendCmd[5] = (byte)'0';
            SendCmd[6] = (byte)'0';
            SendCmd[7] = (byte)'0';
            SendCmd[8] = (byte)'0';
            SendCmd[9] = (byte)'#';
            ToHEX(SendCmd, 5, e, 4);


            Monitor.Enter(Sprt);
            try
            {
                SendCommandX(SendCmd, 10);
            }
            catch (Exception err1)
            {
                err = err1;
                Monitor.Exit(Sprt);
                throw err;
            }


            Monitor.Exit(Sprt);
        }
    }
}
