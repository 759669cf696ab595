namespace EvneNo {
    using System;

    public class NeatValue {
        /// <summary>
        /// This returns the smallest multiple of a 1, 2, 5 or 10 step, scaled to the range's
        /// magnitude, that is at least min. For 3 and 17 the step is 20, so the result is 20, which
        /// can exceed max.
        /// </summary>
        public static double NeatInRange(double min, double max) {
            double d = max - min;
            // An empty or single-valued range has no step; min is the value in it.
            if (d <= 0)
                return min;
            double power = Math.Floor(Math.Log10(d));
            double num4 = Math.Pow(10, power);
            double num5 = (d / num4) + 0.5;
            if (num5 > 5.0) {
                num5 = 10.0;
            } else if (num5 > 2.0) {
                num5 = 5.0;
            } else if (num5 > 1.0) {
                num5 = 2.0;
            }
            double num6 = num5 * num4;
            return (Math.Ceiling((double)(min / num6)) * num6);
        }

        public static double Round(double d, int digits) {
            if (d == 0.0) {
                return d;
            }
            if (double.IsNaN(d) || double.IsInfinity(d)) {
                return d;
            }
            if (Math.Abs(d) > 1.0) {
                return Math.Round(d, digits);
            }
            // Values up to 1 in magnitude keep the given number of significant digits. For
            // 0.012345 with 3 digits this rounds to 4 places, giving 0.0123.
            double num = Math.Log10(Math.Abs(d)) + 1.0;
            int num2 = digits - ((int)Math.Floor(num));
            // Math.Round accepts at most 15 decimals, so tiny values are returned unrounded.
            if (num2 > 15) {
                return d;
            }
            return Math.Round(d, num2);
        }
    }
}
