using System.Windows;

namespace Forest.Model.Operations
{
        public static class Forwarding
        {
        /// <summary>
        /// Computes the time to carry the extracted volume of the plot.
        /// </summary>
        /// <param name="UT">Extraction.</param>
        /// <param name="A">A terrain factor.</param>
        /// <param name="L">Loadexplanation.</param>
        /// <returns>The time to carry.</returns>
        public static double FinalFellingForwardingTime(double UT, double A, double L)
        {
            double V = 0.75;
            // UT = 100 gives (65 + 379) * 0.75 / 100 = 3.33.
            double Pb = (65.0 + 3.79 * UT) * V / UT;
            int Db = 60;
            // A is a double, so no truncation happens; L = 0 divides by zero.
            double T = 2 * A / (Db * L);
            return (Pb + T) / 60;
        }

        /// <summary>
        /// Computes the time to carry the extracted volume of the plot.
        /// </summary>
        /// <param name="V">The volume per ha.</param>
        /// <param name="A">A terrain factor.</param>
        /// <returns>The time to carry.</returns>
        public static double PCThinnForwardingTime(double V, int A, CuttingMethod cuttingMethod)
        {
            // L is always at least 0.006, so P / L below never divides by zero for V ≥ 0.
            double L = 0.006 + 1.3 * V;
            double P = cuttingMethod == CuttingMethod.WholeTrees ? 1.1 * (53 + 2.46 * L) : 1.1 * (53 + 2.84 * L);
            var D = cuttingMethod == CuttingMethod.WholeTrees ? 6.5 : 9.5;
            // 2 * A and 50 * D are both promoted to double, so the ratio is not truncated.
            return (2 * A / (50 * D) + P / L) / 60;
        }

        /// <summary>
        /// Computes the time to carry the extracted volume of the plot.
        /// </summary>
        /// <param name="V">The volume per ha.</param>
        /// <param name="A">A terrain factor.</param>
        /// <returns>The time to carry.</returns>
        public static double ThinnForwardingTime(double V, int A)
        {
            double L = 0.006 + 1.3 * V;
            double P = 1.1 * (53 + 2.84 * L);
            var D = 9.5;
            // This is the non-whole-tree branch of PCThinnForwardingTime with a fixed D of 9.5.
            return (2 * A / (50 * D) + P / L) / 60;
        }
    }
}
