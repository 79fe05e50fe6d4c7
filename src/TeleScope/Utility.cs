/*
 * Converts between equatorial coordinates (RA in hours, Dec in degrees) and horizontal ones
 * (azimuth and altitude in degrees), and formats RA and Dec as text. Each conversion gets local
 * sidereal time by passing the given time to ToJulianDate, then to ToSiderealTime and
 * ToLocalSiderealTime. The site comes from the static Latitude and Longitude, which every caller
 * shares and must set beforehand. Azimuth is measured from south, and the RA and Dec conversions
 * expect the same convention.
 */
using System;


namespace TeleScope {
    public partial class Utility {
        /// <summary>
        /// The hour angle H in degrees is (LST − RA) × 15. z1/z2 equals sinH / (sinφ cosH − cosφ
        /// tanδ). The z2 &gt; 0 branch moves atan's result into the other half of the circle,
        /// giving values from −180 to below 180. Example: with H = 0 and Dec below Latitude, z2 =
        /// sin(Dec − Latitude) &lt; 0, so Az = 0. With Dec above Latitude, z2 &gt; 0 and the result
        /// is −180.
        /// </summary>
        public static double ToAzimuth(ValueType utc, double RA, double Dec)
        {
            double Az;
            double LocalSiderealTime = ToLocalSiderealTime(utc, Longitude);

            RA = LocalSiderealTime - RA;
            RA = 15 * RA;
            double z1, z2;
            z1 = -((Math.Cos(Math.PI * Dec / 180)) * (Math.Sin(Math.PI * RA / 180)));

            z2 = Math.Cos(Math.PI * Latitude / 180) * (Math.Sin(Math.PI * Dec / 180));
            z2 = z2 - Math.Sin(Math.PI * Latitude / 180) * (Math.Cos(Math.PI * Dec / 180)) *
                 (Math.Cos(Math.PI * RA / 180));

            z1 = z1 / z2;

            Az = Math.Atan(z1);
            Az = Az * 180 / Math.PI;

            if (z2 > 0)
            {
                if (z1 < 0)
                {
                    Az = Az + 180;
                }
                else
                {
                    Az = Az - 180;
                }
            }

            return Az;
        }

        public static double ToAltitude(ValueType utc, double RA, double Dec)
        {
            double RA2 = 0;

            double Al;
            double LocalSiderealTime = ToLocalSiderealTime(utc, Longitude);

            RA2 = LocalSiderealTime - RA;
            RA2 = 15 * RA2;
            // Only the cosine of RA2 is used below, so this reduction leaves the result unchanged.
            if (RA2 > 360)
            {
                RA2 = RA2 - ((int)(RA2 / 360)) * 360;
            }

            double z3 = Math.Sin(Math.PI * Latitude / 180) * Math.Sin(Math.PI * Dec / 180);

            z3 = z3 + Math.Cos(Math.PI * Latitude / 180) * Math.Cos(Math.PI * Dec / 180) * Math.Cos(Math.PI * RA2 / 180);
            Al = Math.Asin(z3);
            Al = Al * 180 / Math.PI;

            return Al;
        }

        /// <summary>
        /// Undoes ToAzimuth and ToAltitude. atan(yp / y) gives the hour angle, and the quadrant
        /// steps bring it into [0, 2π) before × 12 / π converts it to hours (π/2 becomes 6 h). RA
        /// is LST minus that, wrapped once into the range 0 to 24.
        /// </summary>
        public static double ToRightAscension(ValueType ut, double Az, double Al)
        {
            double x, y, waku, Ram;

            y = Math.Cos(Math.PI * Latitude / 180) * Math.Sin(Math.PI * Al / 180) +
                Math.Sin(Math.PI * Latitude / 180) * Math.Cos(Math.PI * Al / 180) * Math.Cos(Math.PI * Az / 180);

            double yp = Math.Cos(Math.PI * Al / 180) * Math.Sin(Math.PI * Az / 180);

            x = yp / y;

            waku = Math.Atan(x);

            if (y < 0)
            {
                waku = waku + Math.PI;
            }
            else if (y > 0 && yp < 0)
            {
                waku = waku + 2 * Math.PI;
            }

            waku = waku * 12 / Math.PI;

            Ram = ToLocalSiderealTime(ut, Longitude);

            Ram = Ram - waku;

            if (Ram < 0) Ram = Ram + 24;

            return Ram;
        }

        /// <summary>
        /// Computes sinδ = sin Alt sinφ − cos Alt cosφ cos Az. With Az = 0 and Alt = 90 − Latitude
        /// + Dec, this reduces to sin Dec, which fits the south-zero azimuth.
        /// </summary>
        public static double ToDeclination(ValueType ut, double Az, double Al)
        {
            double x, y, teido;

            y = Math.Sin(Math.PI * Al / 180) * Math.Sin(Math.PI * Latitude / 180) -
                Math.Cos(Math.PI * Al / 180) * Math.Cos(Math.PI * Latitude / 180) * Math.Cos(Math.PI * Az / 180);
            x = Math.Asin(y);
            teido = x * 180 / Math.PI;

            return teido;
        }

        public static double LocalSiderealTime(ValueType ut)
        {
            return ToLocalSiderealTime(ut,Longitude);
        }

        /// <summary>
        /// Setting Star Time
        /// </summary>
        public static double SettingStarTime(ValueType ut, double Dec)
        {
            double teido, y, Ham;
            double Ram = ToLocalSiderealTime(ut,Longitude);
            // y is 90 − Dec, so teido equals tanφ·tanδ. The hour angle 90° + asin(teido) is where
            // cos H = −tanφ tanδ, that is, on the horizon. Values of |teido| ≥ 1 are clamped to
            // ±0.99 so that Asin stays defined. Example: Dec = 0 gives teido ≈ 0 and a result of
            // LST − 6 h.
            y = 90 - Dec;
            if (y==0)
            {
                teido=1;
            }
            else if (y == 180)
            {
                teido = -1;
            }
            else
            {
                teido = Math.Tan(Latitude * Math.PI / 180) / Math.Tan(y * Math.PI / 180);
            }
            if (teido >= 1)
            {
                teido = 0.99;
            }
            else if(teido<=-1)
            {
                teido = -0.99;
            }

            Ham = Ram - 6 - Math.Asin(teido) * 180 / Math.PI / 15;

            if (Ham < 0) Ham = Ham + 24;

            return Ham;
        }

        //----------------factor -----------------
        public static double Latitude;

        /// <summary>
        /// Latitude and Longitude are the site in degrees. ToLocalSiderealTime subtracts Longitude
        /// / 15, so −134 adds 8.93 h.
        /// </summary>
        public static double Longitude;

        //-------------------function---------------
        public static string ConvertRAToString(double RA)
        {
            String rastr = null;

            int hour = (int)RA;
            int seco;
            int hun = (int)((RA - hour) * 60);
            int byo = (int)((RA - hour - hun / 60.0) * 3600);
            
            seco = (int)((RA - hour - hun / 60.0 - byo / 3600.0) * 3600 * 1000);
	        // seco holds the leftover milliseconds; adding 50 and dividing by 100 rounds them to
	        // tenths of a second. A rounded 10 carries upward. Example: a leftover 0.96 s gives
	        // (960 + 50) / 100 = 10, so the seconds go up by one and the tenths become 0. No field
	        // is zero-padded.
	        seco = seco + 50;
	        seco = seco / 100;
	        if (seco >= 10) {
		        seco = seco -10;
		        byo = byo + 1;
		        if (byo >= 60) {
			        byo = byo -60;
			        hun = hun + 1;
			        if (hun >= 60) {
				        hun = hun -60;
				        hour = hour + 1;
				        if (hour >= 24) {
				            hour = hour - 24;
				        }
			        }
		        }
	        }

	        rastr = "";
            rastr += hour.ToString() + "h";
            rastr += hun.ToString() + "m";
            rastr += byo.ToString() + ".";
            rastr += seco.ToString() + "s";

	        return rastr;
        }

        public static string ConvertDecToString(double Dec) {
	        String decstr = null;
            int degree, minute, second, dsecond;
            bool sgn = true;

	        if (Dec < 0) {
		        sgn = false;
		        Dec = Math.Abs(Dec);
	        }

            degree = (int)Dec;
            minute = (int)((Dec - degree) * 60);
            second = (int)((Dec - degree - minute / 60.0) * 3600);
            // Uses the same rounding and carry on the absolute value, with the sign printed
            // separately. Example: −0.5 becomes -0*30'0.0".
            dsecond = (int)((Dec - degree - minute / 60.0 - second / 3600.0) * 3600 * 1000);
	        dsecond = dsecond + 50;
	        dsecond = dsecond / 100;

	        if (dsecond >= 10) {
		        dsecond = dsecond - 10;
		        second = second + 1;
		        if (second >= 60) {
			        second = second - 60;
			        minute = minute + 1;
			        if (minute >= 60) {
				        minute = minute - 60;
				        degree = degree + 1;
				        if (degree >= 90) {
				            degree = 180 - degree;
				        }
			        }
		        }
	        }

	        if (sgn == true) {
		        decstr = "+";
	        } else {
		        decstr = "-";
	        }

            decstr += degree.ToString() + "*";
            decstr += minute.ToString() + "'";
            decstr += second.ToString() + ".";
            decstr += dsecond.ToString() + "\"";

	        return decstr;
        }

        private static double ToSiderealTime(ValueType utc)
        {
            double ret, s2;
            double t = ToJulianDate(utc);
            // s2 counts days from Julian Date 2440000.5. Sidereal hours start at 24 × 0.67239 and
            // advance 24 × 1.00273781 per day, then are reduced below 24.
            s2 = t - 2440000.5;
            ret = 24 * (0.67239 + 1.00273781 * s2);

            while(ret >= 24)
            {
                ret = ret-((int)(ret / 24)) * 24;
            }

            return ret;
        }

        private static double ToLocalSiderealTime(ValueType utc,double longitude)
        {
            double ret = ToSiderealTime(utc) - longitude / 15;
            if (ret < 0) ret = ret + 24;
            if (ret > 24.0) ret = ret - 24;
            return ret;
        }
    }
}
