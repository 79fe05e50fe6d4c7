/*
 * Holds the driver's tracking rates as a COM-visible collection, built once in the constructor
 * with sidereal as its single entry. Count, the enumerator and the 1-based indexer all read that
 * one array, and Dispose drops it.
 */
namespace ASCOMDriver
{
    using ASCOM.Interface;
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM-visible list of the tracking rates, indexed from 1. Sidereal is the only one, as
    /// TrackingRate always reports it.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("8E30A66B-5365-43A5-8BDD-67C6C7A45AFE")]
    public class TrackingRates : ITrackingRates, IDisposable
    {
        private DriveRates[] m_TrackingRates;

        public TrackingRates()
        {
            this.m_TrackingRates = new DriveRates[] { DriveRates.driveSidereal };
        }

        public void Dispose()
        {
            this.m_TrackingRates = null;
        }

        public IEnumerator GetEnumerator()
        {
            return this.m_TrackingRates.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return this.m_TrackingRates.Length;
            }
        }

        public DriveRates this[int index]
        {
            get
            {
                // Index 1 maps to element 0, so this[1] is driveSidereal, while 0 or 2 throws
                // IndexOutOfRangeException.
                return this.m_TrackingRates[index - 1];
            }
        }
    }
}
