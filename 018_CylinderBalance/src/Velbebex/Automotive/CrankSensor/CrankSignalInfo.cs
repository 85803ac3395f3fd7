/*
 * Holds the results GetInfo computes for a crank signal; CrossingTime and ToothIndex are parallel
 * arrays, with one entry per detected crossing.
 */
using BrivaVik.Filters;
using BrivaVik.Signals;
using TorleLia.BrivaVik.Core.Signals;

namespace Velbebex.Automotive.CrankSensor
{
    #region Class CrankSignalInfo
    public class CrankSignalInfo
    {
        private int m_ToothCount;
        public int ToothCount
        {
            get { return m_ToothCount; }
            set { m_ToothCount = value; }
        }

        /// <summary>
        /// Teeth absent at the marker gap; ToothCount includes them, so the real teeth are
        /// ToothCount minus this.
        /// </summary>
        private int m_MissingToothCount;
        public int MissingToothCount
        {
            get { return m_MissingToothCount; }
            set { m_MissingToothCount = value; }
        }

        private double[] m_CrossingTime;
        public double[] CrossingTime
        {
            get { return m_CrossingTime; }
            set { m_CrossingTime = value; }
        }

        /// <summary>
        /// Tooth number per crossing, from 0 to the real tooth count minus 1, with 0 at the
        /// crossing that ends the gap.
        /// </summary>
        private int[] m_ToothIndex;
        public int[] ToothIndex
        {
            get { return m_ToothIndex; }
            set { m_ToothIndex = value; }
        }

        private double m_Rpm;
        public double Rpm
        {
            get { return m_Rpm; }
            set { m_Rpm = value; }
        }

        public CrankSignalInfo() { }
    }
    #endregion
}
