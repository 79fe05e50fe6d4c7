/*
 * Holds a minimum and maximum rate pair for COM clients through the ASCOM IRate interface. The
 * parameterless constructor yields 0 to 0, and the two-argument constructor takes the minimum
 * first. The setters store any value without checking that the minimum stays at or below the
 * maximum.
 */
namespace ASCOMDriver
{
    using ASCOM.Interface;
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("12DF979A-6531-4824-A06B-0822FDD23185")]
    public class Rate : IRate
    {
        private double m_dMaximum;
        private double m_dMinimum;

        public Rate()
        {
            this.m_dMaximum = 0.0;
            this.m_dMinimum = 0.0;
        }

        public Rate(double Minimum, double Maximum)
        {
            this.m_dMaximum = Maximum;
            this.m_dMinimum = Minimum;
        }

        public virtual double Maximum
        {
            get
            {
                return this.m_dMaximum;
            }
            set
            {
                this.m_dMaximum = value;
            }
        }

        public virtual double Minimum
        {
            get
            {
                return this.m_dMinimum;
            }
            set
            {
                this.m_dMinimum = value;
            }
        }
    }
}
