namespace EvneNo
{
    public static class Maths
    {
        public static class ChiSqr
        {
            /// <summary>
            /// The p-quantile of the chi-square distribution with dof degrees of freedom.
            /// </summary>
            public static double InvCDF(int dof, double p)
            {
                return MathNet.Numerics.Distributions.ChiSquared.InvCDF(dof, p);
            }
        }
    }
}
