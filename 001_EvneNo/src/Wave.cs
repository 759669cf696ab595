/*
 * Holds a wave's height and period; the two static methods compare waves by one of these values
 * and fit Comparison<Wave> for sorting.
 */
using System;

namespace EvneNo
{
    class Wave
    {
        public float Height;
        public float Period;

        public static int HeightComparison(Wave w1, Wave w2)
        {
            return w1.Height.CompareTo(w2.Height);
        }

        public static int PeriodComparison(Wave w1, Wave w2)
        {
            return w1.Period.CompareTo(w2.Period);
        }
    }
}
