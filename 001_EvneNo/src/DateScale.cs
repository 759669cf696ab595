/*
 * Builds time-axis labels for a scale whose values are seconds from ChannelList.Beginning. Create
 * picks a unit (years, months, days or clock steps) from the width of the range and lets the
 * NeatScale base compute neat values in that unit. It then converts the labels back to seconds
 * from the beginning. fromday1 and firstDayOfYearFile, set on each Create, are reused by Format to
 * turn a label back into a date, so Format depends on a prior Create.
 */
namespace EvneNo {
    using System;
    using System.Collections.Generic;

    public class DateScale : NeatScale {
        /// <summary>
        /// Seconds from 1 January of the beginning's year to the beginning. Adding it makes values
        /// count from the start of that year.
        /// </summary>
        private double fromday1;
        private DateTime firstDayOfYearFile;
        private const int day = 24 * 3600;
        private const int hour = 3600;
        private const int minLabelCount = 3;
        private const int maxLabelCount = 8;
        private const int minute = 60;

        public DateScale() {
        }

        public override void Create(double min, double max, bool neatRange) {
            if (this.labels == null) {
                this.labels = new List<double>();
            }
            if (this.graticules == null) {
                this.graticules = new List<double>();
            }
            // Clearing both lists makes each Create start fresh instead of appending to earlier
            // labels.
            this.labels.Clear();
            this.graticules.Clear();
            DateTime beginning = ChannelList.Beginning;
            this.firstDayOfYearFile = beginning.Date.AddDays(-beginning.DayOfYear + 1);
            this.fromday1 = (beginning - this.firstDayOfYearFile).TotalSeconds;
            DateTime minTime = beginning.AddSeconds(min);
            DateTime maxTime = beginning.AddSeconds(max);
            TimeSpan span = maxTime - minTime;
            DateTime firstDayOfYear = minTime.Date.AddDays(-minTime.DayOfYear + 1);
            // Spans over 1068 days get year labels, over 90 days month labels and over 3 days day
            // labels. Shorter spans of at least 3 minutes use fixed clock steps, and anything
            // shorter uses plain neat seconds.
            if (span.TotalDays > 1068.0) {
                int begin = minTime.Year;
                int end = maxTime.Year;
                base.Create(begin, end, neatRange);
                // The labels are year numbers, counted here from the range's first year.
                for (int i = 0; i < this.labels.Count; i++) {
                    DateTime yearStart = firstDayOfYear.AddYears((int)this.labels[i] - begin);
                    this.labels[i] = (yearStart - beginning).TotalSeconds;
                }
                // The stored range is the caller's seconds, not the years passed to the base call.
                this.m_min = min;
                this.m_max = max;
                // Rescales the step from years to seconds with a fixed factor, so that Format
                // compares it against a day in seconds.
                this.m_labelStep *= 30758400.0;
            } else if (span.TotalDays > 90.0) {
                int begin = minTime.Month;
                // Months are counted on from the first year, so March of the following year is 3 +
                // 12 = 15.
                int end = maxTime.Month + ((maxTime.Year - minTime.Year) * 12);
                base.Create(begin, end, neatRange);
                for (int i = 0; i < this.labels.Count; i++) {
                    DateTime monthStart = firstDayOfYear.AddMonths((int)this.labels[i]);
                    this.labels[i] = (monthStart - beginning).TotalSeconds;
                }
                this.m_min = min;
                this.m_max = max;
                // 2592000 is 30 days in seconds.
                this.m_labelStep *= 2592000.0;
            } else if (span.TotalDays > 3.0) {
                // The range is shifted into whole days since 1 January, so neat day values land on
                // midnights. The loop below converts them back to seconds from the start.
                base.Create((min + this.fromday1) / day, (max + this.fromday1) / day, neatRange);
                this.m_min = min;
                this.m_max = max;
                for (int i = 0; i < this.labels.Count; i++) {
                    this.labels[i] = (this.labels[i] * day) - this.fromday1;
                }
                this.m_labelStep *= day;
            } else if (span.TotalMinutes >= 3.0) {
                // Candidates run from 12 hours down to 1 minute. Each count from 3 to 8 overwrites
                // step, so the smallest fitting step wins. A 2-hour span (7200 s) gives counts 2,
                // 4, 8 and 12 for 3600, 1800, 900 and 600, so it ends with 900. If no step fits
                // yet and the count is already above 8, that step is taken at once.
                double[] steps = new double[] { 43200.0, 21600.0, 10800.0, 3600.0, 1800.0, 900.0, 600.0, 300.0, 60.0 };
                double step = 0.0;
                for (int i = 0; i < steps.Length; i++) {
                    int labelCount = (int)(span.TotalSeconds / steps[i]);
                    if ((labelCount >= minLabelCount) && (labelCount <= maxLabelCount)) {
                        step = steps[i];
                    }
                    if ((step == 0.0) && (labelCount > maxLabelCount)) {
                        step = steps[i];
                        break;
                    }
                }
                // The shift by fromday1 makes the step boundaries line up with clock time. It is
                // undone after the call.
                this.CreateWithStep(min + this.fromday1, max + this.fromday1, step, neatRange);
                this.m_min = min;
                this.m_max = max;
                for (int i = 0; i < this.labels.Count; i++) {
                    this.labels[i] -= this.fromday1;
                }
            } else {
                base.Create(min + this.fromday1, max + this.fromday1, neatRange);
                this.m_min = min;
                this.m_max = max;
                for (int i = 0; i < this.labels.Count; i++) {
                    this.labels[i] -= this.fromday1;
                }
            }
            this.format = new NeatScale.FormatArgument(this.Format);
        }

        /// <summary>
        /// The body is empty, so graticules stay as the empty list left by Create.
        /// </summary>
        public override void CreateGraticules(int n) {
        }

        public string Format(double x) {
            DateTime time = this.firstDayOfYearFile.AddSeconds(x + this.fromday1);
            // Steps of a day or more show only the date; finer steps show both date and time.
            if (this.m_labelStep >= day) {
                return time.ToShortDateString();
            }
            return time.ToString();
        }
    }
}
