/*
 * Static helpers that pick a round value inside a range and round numbers to a given precision.
 */
namespace EvneNo {
    using System;

    public class NeatValue {
        /// <summary>
        /// The step is 1, 2, 5 or 10 times the power of ten at or below d, chosen from d /
        /// magnitude + 0.5. The result is the first multiple of the step at or above min. For min
        /// 20 and max 35: d is 15, the magnitude is 10, the factor 2.0 becomes 2, the step is 20
        /// and the result is 20.
        /// </summary>
        public static double NeatInRange(double min, double max) {
            double d = max - min;
            // An empty or single-valued range has no step; min is the value in it.
            if (d <= 0)
                return min;
            double power = Math.Floor(Math.Log10(d));
            double magnitude = Math.Pow(10, power);
            double factor = (d / magnitude) + 0.5;
            if (factor > 5.0) {
                factor = 10.0;
            } else if (factor > 2.0) {
                factor = 5.0;
            } else if (factor > 1.0) {
                factor = 2.0;
            }
            double step = factor * magnitude;
            return (Math.Ceiling(min / step) * step);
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
            // Below magnitude 1, digits counts significant digits. For 0.001234 with digits 3,
            // intDigits is -1.91 and decimals is 5, giving 0.00123.
            double intDigits = Math.Log10(Math.Abs(d)) + 1.0;
            int decimals = digits - ((int)Math.Floor(intDigits));
            // Math.Round accepts at most 15 decimals, so smaller values are returned unchanged.
            if (decimals > 15) {
                return d;
            }
            return Math.Round(d, decimals);
        }
    }
}
