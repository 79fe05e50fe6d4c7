namespace ASCOMDriver
{
    using ASCOM.Interface;
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM-visible list of the rate ranges an axis can be moved at, indexed from 1 like a COM
    /// collection. The ranges follow the speed steps of SpeedRATBL/SpeedDecTBL (1x, 8x and 16x
    /// sidereal as Guide, Low and Middle, then Fast up to 32x). The tertiary axis does not move
    /// and has none.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("5D3E680A-70EB-4F87-AA3B-BA54274E8DB1")]
    public class AxisRates : IAxisRates, IDisposable
    {
        private Rate[] m_Rates;

        public AxisRates(TelescopeAxes Axis)
        {
            if (Axis == TelescopeAxes.axisTertiary)
            {
                this.m_Rates = new Rate[0];
                return;
            }
            this.m_Rates = new Rate[4];
            this.m_Rates[0] = new Rate(0.0, 0.004169);
            this.m_Rates[1] = new Rate(0.004169, 0.033354999999999998);
            this.m_Rates[2] = new Rate(0.033354999999999998, 0.066710000000000003);
            this.m_Rates[3] = new Rate(0.066710000000000003, 0.13342000000000001);
        }

        public void Dispose()
        {
            this.m_Rates = null;
        }

        public IEnumerator GetEnumerator()
        {
            return this.m_Rates.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return this.m_Rates.Length;
            }
        }

        public IRate this[int index]
        {
            get
            {
                return this.m_Rates[index - 1];
            }
        }
    }
}
