namespace ASCOMDriver
{
    using ASCOM.Interface;
    using System;

    public partial class Telescope
    {
        private AxisRates[] m_AxisRates;
        private TrackingRates m_TrackingRates;

        /// <summary>
        /// Runs once per process: SetupDialog raises DriverLib's SetupHandler, and this opens the
        /// Backlash dialog for the driver that raised it.
        /// </summary>
        static Telescope()
        {
            TeleScope.DriverLib.SetupHandler += new TeleScope.DriverLib.SetupEventHandler(ShowBacklash);
        }

        /// <summary>
        /// The profile is read from its file as it stands; DriverLib.GetProfile is not used, since
        /// it would reset the position and park state of a connected driver.
        /// </summary>
        private static void ShowBacklash(object sender, EventArgs e)
        {
            TeleScope.MyProfile mp = new TeleScope.MyProfile();
            mp = mp.ReadProfile(mp);
            using (NS5000Z.Backlash dialog = new NS5000Z.Backlash(mp, (TeleScope.DriverLib)sender))
            {
                dialog.ShowDialog();
            }
        }

        public virtual IAxisRates AxisRates(TelescopeAxes Axis)
        {
            return this.m_AxisRates[(int)Axis];
        }

        public virtual bool CanMoveAxis(TelescopeAxes Axis)
        {
            return (Axis == TelescopeAxes.axisPrimary) || (Axis == TelescopeAxes.axisSecondary);
        }

        /// <summary>
        /// The rate picks the direction and the speed step; a rate of 0 stops the axis.
        /// </summary>
        public virtual void MoveAxis(TelescopeAxes Axis, double Rate)
        {
            if (Axis == TelescopeAxes.axisPrimary)
            {
                this.DrvH.MoveRA(this.DirRATBL(Rate), this.SpeedRATBL(Rate));
            }
            else if (Axis == TelescopeAxes.axisSecondary)
            {
                this.DrvH.MoveDec(this.DirDecTBL(Rate), this.SpeedDecTBL(Rate));
            }
        }

        public virtual void PulseGuide(GuideDirections Direction, int Duration)
        {
            this.DrvH.PulseGuide((TeleScope.TelescopeDirection)Direction, Duration);
        }

        public virtual PierSide DestinationSideOfPier(double RightAscension, double Declination)
        {
            return (PierSide)this.DrvH.SideOfDestinationStar(RightAscension, Declination);
        }
    }
}
