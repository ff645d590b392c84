/*
 * Turns a species name and either a stand age or a stand volume into a BiomassFraction of
 * per-component values. BEF and Biomass are dispatchers: each builds a method name from a fixed
 * prefix plus the dominantTree string and calls the matching species method through reflection.
 * The species methods then fill the components from fitted formulas, either a term that decays
 * with age or a power law in volume. Each species method calls Init on its new result before
 * setting any field, and the broadleaf variants set only Stem, Branches and Bark.
 */
using System;

namespace Forest.Model.Stand
{
    /// <summary>
    /// Biomass functio, fraction.
    /// Run-archive-937355204.xml/Symmer default, Age 60, VolumePine 129, volume Spruce 0.7
    /// </summary>
    public static class BiomassAllocationFraction
    {
        public static BiomassFraction BEF(string dominantTree,int age)
        {
            string functionToCall = "BEF" + dominantTree;
            // GetMethod matches the name case-sensitively among public members, so dominantTree
            // must be exactly Pine, Spruce or Broadleaf; for a suffix with no such method it
            // returns null and the Invoke below throws a NullReferenceException.
            var methodInfo = typeof(BiomassAllocationFraction).GetMethod(functionToCall);
            // Invoke takes its arguments as a boxed object array, and the target is null because
            // the species methods are static.
            object[] arguments = new object[] { age };
            return
                (BiomassFraction)methodInfo.Invoke(null, arguments);

        }

        public static BiomassFraction Biomass(string dominantTree,int vol)
        {
            // Volumes below 1 return a new BiomassFraction without calling Init, which also keeps
            // Math.Log in the species methods from ever seeing zero or a negative volume.
            if (vol < 1) return new BiomassFraction();
            string functionToCall = "Biomass" + dominantTree;
            var methodInfo = typeof(BiomassAllocationFraction).GetMethod(functionToCall);
            object[] arguments = new object[] { vol };
            return (BiomassFraction)methodInfo.Invoke(null, arguments);
        }

        public static BiomassFraction BEFPine(int age)
        {
            BiomassFraction biomass = new BiomassFraction();
            biomass.Init();
            // expAge falls from 1 at age 0 toward 0 as age grows, so each fraction drifts from
            // intercept plus slope toward the intercept alone: at age 100 expAge is 0.368 and Stem
            // is 0.4194 - 0.0798*0.368 = 0.390, against 0.340 at age 0.
            double expAge = Math.Exp(age * -0.01);
            biomass.Stem = 0.4194 - 0.0798 * expAge;
            biomass.Forliage = 0.0177 + 0.0499 * expAge;
            // Branches and Roots each sum two separate fitted terms into one field.
            biomass.Branches = 0.0706 + 0.0212 * expAge + (0.0104 + 0.0059 * expAge);
            biomass.Bark = 0.0254 + 0.0221 * expAge;
            biomass.Stump = 0.0472 - 0.0039 * expAge;
            biomass.Roots = 0.0838 + 0.0365 * expAge + 0.0272 + 0.0269 * expAge;
            return biomass;
        }

        public static BiomassFraction
            BEFSpruce(int age)
        {
            BiomassFraction biomass = new BiomassFraction();
            biomass.Init();
            double expAge = Math.Exp(age * -0.01);
            biomass.Stem = 0.4 - 0.0462 * expAge;
            biomass.Forliage = 0.0388 + 0.0849 * expAge;
            biomass.Branches = 0.0905 + 0.0719 * expAge + (0.0088 + 0.004 * expAge);
            biomass.Bark = 0.0353 + 0.0125 * expAge;
            biomass.Stump = 0.0488 - 0.0044 * expAge;
            biomass.Roots = 0.1024 - 0.0271 * expAge + (0.201 + 0.0448 * expAge);
            return biomass;
        }

        public static BiomassFraction
            BEFBroadleaf(int age)
        {
            BiomassFraction biomass = new BiomassFraction();
            biomass.Init();
            double expAge = Math.Exp(age * -0.01);
            // Only Stem, Branches and Bark are assigned here; Forliage, Stump and Roots keep
            // whatever Init left in them.
            biomass.Stem = 0.3964 - 0.0186 * expAge;
            biomass.Branches = 0.1011 - 0.018 * expAge + (0.0053 + 0.0082 * expAge);
            biomass.Bark = 0.0588 + 0.0105 * expAge;
            return biomass;
        }

        public static BiomassFraction BiomassPine(int vol)
        {
            BiomassFraction biomass = new BiomassFraction();
            biomass.Init();
            // Each component is exp(a + b*ln vol), which equals e^a times vol^b; with vol 100, ln
            // vol is 4.605 and Stem is exp(-1.1576 + 1.0444*4.605), about 38.6.
            double logVol = Math.Log(vol);
            biomass.Stem = Math.Exp(-1.1576 + 1.0444 * logVol);
            biomass.Forliage = Math.Exp(-2.2532 + 0.7802 * logVol);
            biomass.Branches = Math.Exp(-2.3012 + 0.9504 * logVol) +
                Math.Exp(-3.9252 + 0.9056 * logVol);
            biomass.Bark = Math.Exp(-2.8289 + 0.8842 * logVol);
            biomass.Stump = Math.Exp(-3.1697 + 1.0171 * logVol);
            biomass.Roots = Math.Exp(-3.3197 + 1.14 * logVol) +
                Math.Exp(-2.6589 + 0.8686 * logVol);
            return biomass;
        }

        public static BiomassFraction BiomassSpruce(int vol)
        {
            BiomassFraction biomass = new BiomassFraction();
            biomass.Init();
            double logVol = Math.Log(vol);
            biomass.Stem = Math.Exp(-1.1154 + 1.0298 * logVol);
            biomass.Forliage = Math.Exp(-1.4772 + 0.7718 * logVol);
            biomass.Branches = Math.Exp(-1.4447 + 0.8642 * logVol) +
                Math.Exp(-4.1336 + 0.9141 * logVol);
            biomass.Bark = Math.Exp(-2.82 + 0.9221 * logVol);
            biomass.Stump = Math.Exp(-2.941 + 0.975 * logVol);
            biomass.Roots = Math.Exp(-2.8028 + 1.081 * logVol) +
                Math.Exp(-2.1205 + 0.7707 * logVol);
            return biomass;
        }

        public static BiomassFraction BiomassBroadleaf(int vol)
        {
            BiomassFraction biomass = new BiomassFraction();
            biomass.Init();
            double logVol = Math.Log(vol);
            // As in BEFBroadleaf, only Stem, Branches and Bark are filled.
            biomass.Stem = Math.Exp(-0.9818 + 1.0062 * logVol);
            biomass.Branches = Math.Exp(-2.6242 + 1.0534 * logVol) +
                Math.Exp(-3.8654 + 0.8197 * logVol);
            biomass.Bark = Math.Exp(-2.5764 + 0.9621 * logVol);
            return biomass;
        }
    }
}
