using System.Windows;

namespace Forest.Model.Operations
{
    public static class Transporting
    {
        /// <summary>
        /// Computes the time to transport the extracted volume of the plot.
        /// </summary>
        /// <param name="UT">The extaction.</param>
        /// <param name="A">A terrain factor.</param>
        /// <param name="L">The transport distance.</param>
        /// <returns>The time to transport.</returns>
        public static double TransportingTime(double UT, double A, double L)
        {
            int DL = 50;
            // 2 * A / DL is a double division, so A = 20 gives 40 / 50 = 0.8 hours for the round
            // trip.
            return (2 * A / DL) * UT / L;
        }
    }
}
