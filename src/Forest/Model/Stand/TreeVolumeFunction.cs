/*
 * Computes one tree's stem volume in cubic metres from its diameter and height, choosing a
 * regional formula by name at run time. The static Region and DominantTree properties are shared
 * by every caller. The species methods build a method name from these properties, find it with
 * reflection and invoke it. When no method matches, they fall back to that species' Default
 * method, which forwards to the South formula.
 */
namespace Forest.Model.Stand {
    using System;
    using System.Reflection;

    internal static class TreeVolumeFunction {
        /// <summary>
        /// Suffix added to species names to pick a formula, such as North or South; null selects
        /// Default.
        /// </summary>
        public static string Region { get; set; }
        /// <summary>
        /// Species prefix used only by DominantTreeVolume. It must be Pine, Spruce or Birch, or
        /// both lookups find nothing and Invoke is called on null.
        /// </summary>
        public static string DominantTree { get; set; }

        /// <summary>
        /// Laskee puun tilavuuden (m3) dominoivan puulajin mukaan
        /// </summary>
        /// <param name="D">läpimitta (cm)</param>
        /// <param name="H">pituus (m)</param>
        public static double DominantTreeVolume(double D, double H) {
            // For example, DominantTree Spruce with Region North gives SpruceNorth, and with a
            // null Region gives SpruceDefault.
            string func = DominantTree + (Region ?? "Default");
            Type type = typeof(TreeVolumeFunction);
            var method = type.GetMethod(func);
            // A Region with no matching formula retries with the Default suffix, so the South
            // formula is used.
            if (method == null) {
                func = DominantTree + "Default";
                method = type.GetMethod(func);
            }
            object[] param = new object[] { D, H };
            // Invoke returns the double boxed as an object, and the cast unboxes it.
            return (double)method.Invoke(null, param);
        }

        /// <summary>
        /// Laskee puun tilavuuden (m3) männylle
        /// </summary>
        /// <param name="D">läpimitta (cm)</param>
        /// <param name="H">pituus (m)</param>
        public static double Pine(double D, double H) {
            string func = "Pine" + (Region ?? "Default");
            Type type = typeof(TreeVolumeFunction);
            var method = type.GetMethod(func);
            // The fallback calls the default formula directly rather than looking it up again.
            if (method == null) {
                return PineDefault(D, H);
            } else {
                object[] param = new object[] { D, H };
                return (double)method.Invoke(null, param);
            }
        }

        /// <summary>
        /// Laskee puun tilavuuden (m3) kuuselle
        /// </summary>
        /// <param name="D">läpimitta (cm)</param>
        /// <param name="H">pituus (m)</param>
        public static double Spruce(double D, double H) {
            // Only Region chooses the formula here; DominantTree is not used.
            string func = "Spruce" + (Region ?? "Default");
            Type type = typeof(TreeVolumeFunction);
            var method = type.GetMethod(func);
            if (method == null) {
                return SpruceDefault(D, H);
            } else {
                object[] param = new object[] { D, H };
                return (double)method.Invoke(null, param);
            }
        }

        /// <summary>
        /// Laskee puun tilavuuden (m3) koivulle
        /// </summary>
        /// <param name="D">läpimitta (cm)</param>
        /// <param name="H">pituus (m)</param>
        public static double Birch(double D, double H) {
            string func = "Birch" + (Region ?? "Default");
            Type type = typeof(TreeVolumeFunction);
            var method = type.GetMethod(func);
            if (method == null) {
                return BirchDefault(D, H);
            } else {
                object[] param = new object[] { D, H };
                return (double)method.Invoke(null, param);
            }
        }

        /// <summary>
        /// The Default formulas delegate to the South ones, so a null or unmatched Region behaves
        /// like South.
        /// </summary>
        public static double PineDefault(double D, double H) {
            return PineSouth(D, H);
        }
        public static double SpruceDefault(double D, double H) {
            return SpruceSouth(D, H);
        }
        public static double BirchDefault(double D, double H) {
            return BirchSouth(D, H);
        }
        /// <summary>
        /// The volume is 10 raised to a weighted sum of log10(D), log10(D+20), log10(H) and
        /// log10(H-1.3), divided by 1000 to give m³. H must exceed 1.3, because log10(H - 1.3) is
        /// undefined at or below zero.
        /// </summary>
        public static double PineSouth(double D, double H) {
            return Math.Pow(10, -1.38903 + 1.84493 *
                Math.Log10(D) + 0.06563 *
                Math.Log10(D + 20) + 2.02122 *
                Math.Log10(H) - 1.01095 *
                Math.Log10(H - 1.3)) / 1000;
        }
        /// <summary>
        /// The same form as PineSouth with North coefficients; it is reached when Region is North.
        /// </summary>
        public static double PineNorth(double D, double H) {
            return Math.Pow(10, -1.20914 + 1.9474 *
                Math.Log10(D) - 0.05947 *
                Math.Log10(D + 20) + 1.40958 *
                Math.Log10(H) - 0.4581 *
                Math.Log10(H - 1.3)) / 1000;
        }
        public static double SpruceSouth(double D, double H) {
            return Math.Pow(10, -1.02039 + 2.00128 *
                Math.Log10(D) - 0.47473 *
                Math.Log10(D + 20) + 2.87138 *
                Math.Log10(H) - 1.61803 *
                Math.Log10(H - 1.3)) / 1000;
        }
        public static double SpruceNorth(double D, double H) {
            return Math.Pow(10, -0.79783 + 2.07157 *
                Math.Log10(D) - 0.73882 *
                Math.Log10(D + 20) + 3.16332 *
                Math.Log10(H) - 1.82622 *
                Math.Log10(H - 1.3)) / 1000;
        }
        public static double BirchSouth(double D, double H) {
            return Math.Pow(10, -0.89359 + 2.27954 *
                Math.Log10(D) - 1.18672 *
                Math.Log10(D + 20) + 7.07362 *
                Math.Log10(H) - 5.45175 *
                Math.Log10(H - 1.3)) / 1000;
        }
        public static double BirchNorth(double D, double H) {
            return Math.Pow(10, -0.44224 + 2.4758 *
                Math.Log10(D) - 1.40854 *
                Math.Log10(D + 20) + 5.16863 *
                Math.Log10(H) - 3.77147 *
                Math.Log10(H - 1.3)) / 1000;
        }
    }
}
