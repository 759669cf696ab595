/*
 * Wraps an IfcParam and ties its two radii to a maximum radius through stored percentages, so
 * either a radius or its percentage can be set and the other follows. Full, N and the two angles
 * pass straight through to the wrapped value. The radius, percentage and maximum setters each
 * update both the radius and its percentage. preserveRatio decides whether changing the maximum
 * rescales the radii or recomputes the percentages.
 */
namespace QAVIS
{
    /// <summary>
    /// Structure for conversion from IfcParam to IfcParamX.
    /// </summary>
    public struct IfcParamX
    {
        private IfcParam param;
        public bool preserveRatio;
        /// <summary>
        /// Percentages are kept as doubles, so rescaling works from the exact ratio rather than
        /// from an already truncated int radius; the int getters truncate only when read.
        /// </summary>
        private double radius1P, radius2P;
        private double maxR;

        /// <summary>
        /// IfcParam to IfcParamX conversion constructor.
        /// </summary>
        /// <param name="param">IfcParam.</param>
        /// <param name="maxR">Maximum radius.</param>
        public IfcParamX(IfcParam param, int maxR)
	    {
            this.param = param;
            this.preserveRatio = true;
            this.maxR = maxR;
            // Because maxR is a double, this division is floating-point: radius 50 with maximum
            // 200 gives 25.0 rather than an integer quotient of 0.
            this.radius1P = (this.param.radius1 / this.maxR) * 100.0;
            this.radius2P = (this.param.radius2 / this.maxR) * 100.0;
	    }
        public bool Full
        {
            get
            {
                return this.param.full;
            }
            set
            {
                this.param.full = value;
            }
        }
        public int N
        {
            get
            {
                return this.param.N;
            }
            set
            {
                this.param.N = value;
            }
        }
        public int angle1
        {
            get
            {
                return this.param.angle1;
            }
            set
            {
                this.param.angle1 = value;
            }
        }
        public int angle2
        {
            get
            {
                return this.param.angle2;
            }
            set
            {
                this.param.angle2 = value;
            }
        }
        public int Radius1
        {
            get
            {
                return this.param.radius1;
            }
            set
            {
                this.param.radius1 = value;
                // Keeps the percentage in step, so a later MaximumRadius change in preserve mode
                // rescales from this new radius.
                this.radius1P = (this.param.radius1 / this.maxR) * 100.0;
            }
        }
        public int Radius2
        {
            get
            {
                return this.param.radius2;
            }
            set
            {
                this.param.radius2 = value;
                this.radius2P = (this.param.radius2 / this.maxR) * 100.0;
            }
        }
        /// <summary>
        /// Maximum radius value.
        /// </summary>
        public int MaximumRadius
        {
            get
            {
                return (int)this.maxR;
            }
            set
            {
                this.maxR = value;
                // With preserveRatio, the percentages stay fixed and the radii scale: radius 50 of
                // maximum 200 (25%) becomes 25 when the maximum is set to 100.
                if(this.preserveRatio)
                {
                    this.param.radius1 = (int)((this.radius1P / 100.0) * this.maxR);
                    this.param.radius2 = (int)((this.radius2P / 100.0) * this.maxR);
                }
                else
                {
                    // Otherwise the radii stay fixed and only the percentages change: radius 50
                    // against a new maximum of 100 becomes 50%.
                    this.radius1P = (this.param.radius1 / this.maxR) * 100.0;
                    this.radius2P = (this.param.radius2 / this.maxR) * 100.0;
                }
            }
        }
        /// <summary>
        /// Percentage of maximum radius for radius 1.
        /// </summary>
        public int Radius1P
        {
            get
            {
                return (int)this.radius1P;
            }
            set
            {
                this.radius1P = value;
                // The cast truncates toward zero: 33% of maximum 10 gives radius 3, while the
                // stored percentage stays exactly 33.
                this.param.radius1 = (int)((this.radius1P / 100.0) * this.maxR);
            }
        }
        /// <summary>
        /// Percentage of maximum radius for radius 2.
        /// </summary>
        public int Radius2P
        {
            get
            {
                return (int)this.radius2P;
            }
            set
            {
                this.radius2P = value;
                this.param.radius2 = (int)((this.radius2P / 100.0) * this.maxR);
            }
        }
        /// <summary>
        /// IfcParam of IfcParamX.
        /// </summary>
        public IfcParam Param
        {
            get
            {
                // Holds the radii as last written by any of the setters above.
                return this.param;
            }
        }
    }
}
