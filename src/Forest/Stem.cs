namespace Forest
{
    /// <summary>
    /// A tree object. 
    /// </summary>
    public class Stem
    {
        /// <summary>
        /// Kept next to Height and HCR for one tree; it has no default value and stays zero until
        /// set.
        /// </summary>
        public double DBH;
        
        /// <summary>
        /// Gets or sets the total height in m.
        /// </summary>
        public double Height;
        
        /// <summary>
        /// Gets or sets the height to live crown base above ground in m.
        /// </summary>
        public double HCR;

        /// <summary>
        /// Gets or sets the site index.
        /// </summary>
        public int SiteIndex;

        /// <summary>
        /// Gets or sets a value indicating if the site index is based on Pinus sylvestris.
        /// </summary>
        public bool IsPineSI = true;
    }
}
