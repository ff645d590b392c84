/*
 * Holds seven double amounts of biomass, one per named part, as plain read-write properties with
 * no checks or units enforced.
 */
namespace Forest
{
    /// <summary>
    /// A biomass object.
    /// </summary>
    public class BiomassFraction
    {
        /// <summary>
        /// Sets all seven parts back to zero so an instance can be reused; a new instance already
        /// starts at zero, the double default.
        /// </summary>
        public void Init()
        {
            Forliage = 0;
            Branches = 0;
            Top = 0;
            Bark = 0;
            Stump = 0;
            Stem = 0;
            Roots = 0;
        }

        public double Forliage
        {
            get;
            set;
        }

        public double Branches
        {
            get;
            set;
        }

        public double Top
        {
            get;
            set;
        }

        public double Bark
        {
            get;
            set;
        }

        public double Stem
        {
            get;
            set;
        }
        
        public double Roots
        {
            get;
            set;
        }

        public double Stump
        {
            get;
            set;
        }
    }
}
