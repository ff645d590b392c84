using System.Windows;

namespace Forest.Model.Operations
{
    public static class Harvesting
    {
        /// <summary>
        /// Computes the productivity of cutting operation.
        /// </summary>
        /// <param name="UT">Extraction.</param>
        /// <param name="V">Volume.</param>
        /// <returns>The productivity.</returns>
        public static double CuttingTime(double UT, double V, CuttingMethod cuttingMethod)
        {
            // Whole-tree cutting uses 0.9 of the base rate and other methods 0.75; UT = 0 divides
            // by zero here.
            double P = (cuttingMethod == CuttingMethod.WholeTrees ? 0.9 : 0.75) * 1.15 * (7930 / UT + 220 * V + 45);
            // The correction for whole trees rises with UT: UT = 300 gives -6.7 + 7.5 = 0.8
            // percent.
            double Pc = cuttingMethod == CuttingMethod.WholeTrees ? (-6.7 + 0.025 * UT) : 0;
            // Returns the reciprocal of the time, so V = 0 gives infinity.
            return 1.0 / (6000 / P * V * (1 + 0.01 * Pc));
        }
    }
}
