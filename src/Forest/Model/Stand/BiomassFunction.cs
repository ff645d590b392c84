/*
 * Holds per-tree biomass equations, each mapping one Stem's DBH, Height and, for some, HCR,
 * SiteIndex or extra arguments to a single component value returned as a double. The Marklund
 * group uses exp(a*d/(d+k) + height and site terms + c) on DBH directly. The Repola group first
 * rescales DBH to diacm = 2 + 1.25*DBH, then adds height ratios or logarithms. Every method
 * returns 0 when DBH is not positive, and every method that reads Height also returns 0 when
 * Height is not positive. The methods share no state, so they can be called in any order.
 */
using System;

namespace Forest.Model.Stand
{
    /// <summary>
    /// Monsun Biomass functiot
    /// http://metsateho.fi/wp-content/uploads/2013/10/Repola_2012_Uudet_biomassayhtalot_havupuille_Metsateho_Tiedote_360.pdf
    /// http://www.sciencedirect.com/science/article/pii/S0378112713003072
    /// http://www.metla.fi/metinfo/monisteet/vmi26-erityisteema/mallit.htm#Taulukko5
    /// 
    /// DRY WEIGHT =Kuiva paino (Finnish)
    /// </summary>
    public static class BiomassFunction
    {
        //-- Marklund 1988 biomass functions -------------------------------------

        #region Marklund 1988 Biomass
        public static double MarklundPine1(Stem stem)
        {
            double diameter = stem.DBH;
            // d/(d+13) rises from 0 toward 1, so the exponent stays below 11.3624 - 2.3388 and the
            // result below about 8300. With DBH 20 it is exp(11.3624*20/33 - 2.3388) = exp(4.548),
            // about 94.4. A DBH of zero or below returns 0 instead of passing a zero or negative
            // ratio into the formula.
            if (diameter > 0.0)
                return Math.Exp(11.3624 * diameter /
                    (diameter + 13.0) - 2.3388);
            else
                return 0;
        }

        /// <summary>
        /// HeightU
        /// </summary>
        public static double MarklundPine2(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // Height enters both linearly and through Math.Log, so the guard also rejects a
            // non-positive Height, where the logarithm would be negative infinity or NaN; if
            // either test fails the result is 0.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(7.5939 * diameter / (diameter + 13.0) +
                    0.0151 * HeightU + 0.8799 * Math.Log(HeightU) - 2.6768);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine13(Stem stem)
        {
            double diameter = stem.DBH;
            // Same saturating form as MarklundPine1 with 10 in the denominator, so the ratio
            // approaches 1 sooner: at DBH 10 it is already 0.5, against 0.43 with 13.
            if (diameter > 0.0)
                return Math.Exp(9.1015 * diameter /
                    (diameter + 10.0) - 2.8604);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero, Height U
        /// </summary>
        public static double MarklundPine14(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // Height carries a negative log coefficient here, so at equal DBH a taller stem yields
            // less; doubling Height multiplies the result by 2^-1.1955, about 0.44.
            if ((diameter > 0.0) && (HeightU > 0.0))

                return Math.Exp(13.3955 * diameter /
                    (diameter + 10.0) -
                    1.1955 * Math.Log(HeightU) - 2.5413);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine17(Stem stem)
        {
            double dia = stem.DBH;
            // Only DBH is read and tested, so Height may hold any value without affecting the
            // result.
            if (dia > 0.0)
                return Math.Exp(7.7681 * dia / (dia + 7.0) - 3.7983);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine21(Stem stem)
        {
            double diameter = stem.DBH;
            // The large negative constant keeps small trees near zero: at DBH 10 the exponent is
            // 9.5938*0.5 - 5.3338 = -0.537, giving about 0.58.
            if (diameter > 0.0)
                return Math.Exp(9.5938 * diameter /
                    (diameter + 10.0) - 5.3338);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine18(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // Height appears linearly (+0.0413) and as a log (-1.565), so its effect is not
            // monotone: 0.0413*H - 1.565*ln H is lowest at H = 1.565/0.0413, about 37.9, and rises
            // beyond that.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(12.1095 * diameter / (diameter + 7.0) +
                    0.0413 * HeightU - 1.565 * Math.Log(HeightU) - 3.4781);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine22(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // The non-short-circuit & evaluates both comparisons; with bool operands the outcome
            // equals that of &&. Here -0.0465*H + 1.106*ln H peaks at H = 1.106/0.0465, about
            // 23.8, so at fixed DBH the value falls for taller stems.
            if ((diameter > 0.0) & (HeightU > 0.0))
                return Math.Exp(7.127 * diameter / (diameter + 10.0) -
                    0.0465 * HeightU + 1.106 * Math.Log(HeightU) - 5.8926);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine28(Stem stem)
        {
            double diameter = stem.DBH;
            // Denominator 15 makes the ratio saturate slowly; at DBH 15 the ratio is 0.5, the
            // exponent 5.524 - 3.9657 = 1.558 and the value about 4.75.
            if (diameter > 0.0)
                return Math.Exp(11.0481 * diameter /
                    (diameter + 15.0) - 3.9657);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine31(Stem stem)
        {
            double diameter = stem.DBH;
            // At DBH 9 the ratio is 0.5 and the exponent 13.2902*0.5 - 6.3413 = 0.304, so the
            // value is about 1.36.
            if (diameter > 0.0)
                return Math.Exp(13.2902 * diameter /
                    (diameter + 9.0) - 6.3413);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine15(Stem stem, double NKO)
        {
            double diameter = stem.DBH; double HeightU = stem.Height;
            // HeightBase is Height minus HCR. The guard does not test it, so HCR must stay below
            // Height for Math.Log(HeightBase) to be finite. Each unit of NKO scales the result by
            // exp(-0.0235), about 0.977.
            double HeightBase = stem.Height - stem.HCR;

            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(11.4337 * diameter /
                    (diameter + 10.0) - 1.4815 * Math.Log(HeightU) +
                    0.9825 * Math.Log(HeightBase) - 0.0235 * NKO - 0.9137);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine19(Stem stem, double NKO)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;
            // The same HCR-below-Height precondition as MarklundPine15 applies. Height enters
            // linearly and as a log, and each unit of NKO scales the result by exp(-0.0123).
            double HeightBase = stem.Height - stem.HCR;

            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(9.8471 * diameter /
                    (diameter + 7.0) + 0.026 * HeightU -
                    1.6717 * Math.Log(HeightU) +
                    1.0419 * Math.Log(HeightBase) - 0.0123 * NKO - 2.6024);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine23(Stem stem, double NKO, double HOH)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // NKO and HOH enter the exponent linearly and are not range-checked; each unit of HOH
            // multiplies the result by exp(-1.0568), about 0.35.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(7.1889 * diameter / (diameter + 10.0) -
                    0.085 * HeightU + 1.3027 * Math.Log(HeightU) -
                    0.0702 * NKO - 1.0568 * HOH - 0.9305);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine29(Stem stem, double NKO, double t)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // t is outside the guard: t of 0 makes Math.Log return negative infinity and the
            // result 0, and a negative t gives NaN, so t must be positive for a meaningful value.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(9.5137 * diameter /
                    (diameter + 15.0) +
                    0.3105 * Math.Log(t) - 0.0326 * NKO - 2.1762);
            else
                return 0;
        }

        /// <summary>
        /// Diameter difference greater than zero
        /// </summary>
        public static double MarklundPine32(Stem stem, double NKO)
        {
            double diameter = stem.DBH;
            double heightUnder = stem.Height;

            double site1 = 0, site2 = 0;

            // SiteIndex goes to exactly one of site1 or site2, depending on IsPineSI, while the
            // other stays 0. The formula therefore weights one kind of index by 0.0467 and the
            // other by 0.0448.
            if (stem.IsPineSI)
            {
                site1 = stem.SiteIndex;
            }
            else
            {
                site2 = stem.SiteIndex;
            }

            // Worked case: DBH 18, SiteIndex 24 with IsPineSI true and NKO 0 give
            // exp(13.6524*0.6667 - 0.0467*24 - 3.5882) = exp(4.393), about 80.9.
            if (diameter > 0.0 && heightUnder > 0.0)
                return Math.Exp(13.6524 * diameter / (diameter + 9.0) -
                    0.0467 * site1 - 0.0448 * site2 - 0.0306 * NKO - 3.5882);
            else
                return 0;
        }

        /// <summary>
        /// Spruce Stem Biomass
        /// </summary>
        public static double MarklundSpruce1(Stem stem)
        {
            double diameter = stem.DBH;
            // Spruce counterpart of MarklundPine1 with denominator 14; DBH 20 gives
            // exp(11.3341*20/34 - 2.0571) = exp(4.610), about 100.5.
            if (diameter > 0.0)
                return Math.Exp(11.3341 * diameter /
                    (diameter + 14.0) - 2.0571);
            else
                return 0;
        }

        /// <summary>
        /// Spruce Stem Biomass
        /// </summary>
        public static double MarklundSpruce2(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // Both height terms are positive here, so at fixed DBH the result grows with Height.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(7.469 * diameter / (diameter + 14.0) +
                    0.0289 * HeightU + 0.6828 * Math.Log(HeightU) - 2.1702);
            else
                return 0;
        }

        /// <summary>
        /// Spruce Stemwood biomass
        /// </summary>
        public static double MarklundSpruce11(Stem stem)
        {
            double diameter = stem.DBH;
            // At DBH 13 the ratio is 0.5, so the value is exp(4.2621 - 1.2804), about 19.7.
            if (diameter > 0.0)
                return Math.Exp(8.5242 * diameter /
                    (diameter + 13.0) - 1.2804);
            else
                return 0;
        }

        /// <summary>
        /// Spruce Stemwood biomass
        /// </summary>
        public static double MarklundSpruce12(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // The height part, -0.0124*H - 0.4923*ln H, falls as Height rises, so at fixed DBH
            // taller stems give less.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(10.9708 * diameter / (diameter + 13.0) -
                    0.0124 * HeightU - 0.4923 * Math.Log(HeightU) - 1.2063);
            else
                return 0;
        }

        /// <summary>
        /// Spruce Stemwood biomass
        /// </summary>
        public static double MarklundSpruce15(Stem stem)
        {
            double diameter = stem.DBH;
            // At DBH 12 the exponent is 3.9086 - 1.9602 = 1.948, about 7.0.
            if (diameter > 0.0)
                return Math.Exp(7.8171 * diameter / (diameter + 12.0) -
                    1.9602);
            else
                return 0;
        }

        /// <summary>
        /// Spruce Stemwood biomass
        /// </summary>
        public static double MarklundSpruce19(Stem stem)
        {
            double diameter = stem.DBH;

            // Denominator 18 saturates slowly; DBH 18 gives exp(4.9775 - 4.3308), about 1.91.
            if (diameter > 0.0)
                return Math.Exp(9.955 * diameter / (diameter + 18.0) -
                    4.3308);
            else
                return 0;
        }

        /// <summary>
        ///Spruce Stemwood biomass
        /// </summary>
        public static double MarklundSpruce20(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // The DBH coefficient is small, and the linear and log height terms are both positive,
            // so Height raises the result at any DBH.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(3.6518 * diameter /
                    (diameter + 18.0) + 0.0493 * HeightU +
                    1.0129 * Math.Log(HeightU) - 4.6351);
            else
                return 0;
        }

        /// <summary>
        /// Spruce Stemwood biomass
        /// </summary>
        public static double MarklundSpruce16(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // Height lowers the result only through its log; doubling Height multiplies it by
            // 2^-0.4873, about 0.71.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(9.7809 * diameter / (diameter + 12.0) -
                    0.4873 * Math.Log(HeightU) - 1.8551);
            else
                return 0;
        }

        /// <summary>
        /// Stem Mantle stump wood biomass
        /// </summary>
        public static double MarklundSpruce26(Stem stem)
        {
            double diameter = stem.DBH;
            // Depends on DBH alone; at DBH 17 the exponent is 5.3343 - 3.3645 = 1.970, a value of
            // about 7.17.
            if (diameter > 0.0)
                return Math.Exp(10.6686 * diameter / (diameter + 17.0) -
                    3.3645);
            else
                return 0;
        }

        /// <summary>
        /// Stem Mantle stump wood biomass
        /// </summary>
        public static double MarklundSpruce28(Stem stem)
        {
            double diameter = stem.DBH;
            // Denominator 8 saturates fast, so the value climbs steeply at small DBH and flattens
            // later: DBH 8 gives exp(6.6852 - 6.3851), about 1.35, and DBH 24 gives exp(10.0277 -
            // 6.3851), about 38.
            if (diameter > 0.0)
                return Math.Exp(13.3703 * diameter /
                    (diameter + 8.0) - 6.3851);
            else
                return 0;
        }

        /// <summary>
        /// Spruce
        /// </summary>
        public static double MarklundSpruce13(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;
            double HeightBase = stem.Height - stem.HCR;
            double site1 = 0, site2 = 0;

            // As in MarklundPine32, IsPineSI sends SiteIndex to only one of site1 or site2. Both
            // site coefficients are positive here, so a higher index raises the value. HCR must
            // also stay below Height for the HeightBase log.
            if (stem.IsPineSI)
            {
                site1 = stem.SiteIndex;
            }
            else
            {
                site2 = stem.SiteIndex;
            }

            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(10.4621 * diameter / (diameter + 13.0) -
                    1.5211 * Math.Log(HeightU) + 1.0179 *
                    Math.Log(HeightBase) + 0.0121 * site1 + 0.011 * site2 - 1.1209);
            else
                return 0;
        }

        /// <summary>
        /// Spruce
        /// </summary>
        public static double MarklundSpruce17(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;
            // HCR must stay below Height here as well. With HCR 0, HeightBase equals Height and
            // the two log terms net to -0.1596*ln Height.
            double HeightBase = stem.Height - stem.HCR;

            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(8.4127 * diameter / (diameter + 12.0) -
                    1.5628 * Math.Log(HeightU) + 1.4032 *
                    Math.Log(HeightBase) - 1.5732);
            else
                return 0;
        }

        /// <summary>
        /// Spruce
        /// </summary>
        public static double MarklundSpruce21(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;
            // The signs run opposite to MarklundSpruce17: log Height is positive and log
            // HeightBase negative, so with HCR 0 they net to +1.0366*ln Height.
            double HeightBase = stem.Height - stem.HCR;

            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(5.6333 * diameter / (diameter + 18.0) +
                    2.7826 * Math.Log(HeightU) - 1.746 *
                    Math.Log(HeightBase) - 5.3924);
            else
                return 0;
        }

        /// <summary>
        /// Spruce, DHW
        /// </summary>
        public static double MarklundSpruce27(Stem stem, double NKO)
        {
            double diameter = stem.DBH;

            double HeightU = stem.Height;
            double site1 = 0, site2 = 0;

            // Same IsPineSI split of SiteIndex as the other site-aware methods. The exponent has
            // no separate constant, so the DBH, site and NKO terms alone set it.
            if (stem.IsPineSI)
            {
                site1 = stem.SiteIndex;
            }
            else
            {
                site2 = stem.SiteIndex;
            }

            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(10.6925 * diameter /
                    (diameter + 17.0) - 0.0196 * site1 - 0.0188 * site2 - 0.0305 * NKO);
            else
                return 0;
        }

        /// <summary>
        /// Spruce, DHW
        /// </summary>
        public static double MarklundSpruce29(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            double siteIndex = 0;
            double oldSiteIndex = 0;

            // siteIndex takes SiteIndex when IsPineSI is true and oldSiteIndex takes it otherwise,
            // weighting the index by -0.0204 or -0.0211 respectively.
            if (stem.IsPineSI)
            {
                siteIndex = stem.SiteIndex;
            }
            else
            {
                oldSiteIndex = stem.SiteIndex;
            }

            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(13.614 * diameter /
                    (diameter + 8.0) - 0.0204 * siteIndex - 0.0211 * oldSiteIndex - 6.0559);
            else
                return 0;
        }

        /// <summary>
        /// Broadleaf, Birch
        /// </summary>
        public static double MarklundBirch1(Stem stem)
        {
            double diameter = stem.DBH;
            // Birch form with denominator 8; DBH 8 gives exp(5.5368 - 3.0932), about 11.5.
            if (diameter > 0.0)
                return Math.Exp(11.0735 * diameter / (diameter + 8.0) -
                    3.0932);
            else
                return 0;
        }

        /// <summary>
        /// Broadleaf, Birch
        /// </summary>
        public static double MarklundBirch2(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // Both height terms add to the exponent, so Height raises the value at fixed DBH; a
            // zero Height returns 0 because of the log.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(8.2827 * diameter /
                    (diameter + 7.0) + 0.0393 * HeightU + 0.5772 *
                    Math.Log(HeightU) - 3.5686);
            else
                return 0;
        }

        /// <summary>
        /// Broadleaf, Birch
        /// </summary>
        public static double MarklundBirch11(Stem stem)
        {
            double diameter = stem.DBH;
            // At DBH 10 the exponent is 5.1403 - 3.3633 = 1.777, about 5.91.
            if (diameter > 0.0)
                return Math.Exp(10.2806 * diameter /
                    (diameter + 10.0) - 3.3633);
            else
                return 0;
        }

        /// <summary>
        /// Broadleaf, Birch
        /// </summary>
        public static double MarklundBirch12(Stem stem, double NKO)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // Each unit of NKO scales the value by exp(-0.0409), about 0.96, and each doubling of
            // Height by 2^-0.8525, about 0.55.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(12.7821 * diameter / (diameter + 10.0) -
                    0.8525 * Math.Log(HeightU) - 0.0409 * NKO + 0.0432);
            else
                return 0;
        }

        /// <summary>
        /// Broadleaf, Birch
        /// </summary>
        public static double MarklundBirch15(Stem stem)
        {
            double diameter = stem.DBH;
            // Denominator 5 with a large negative constant keeps small trees near zero and levels
            // off quickly: DBH 5 gives exp(3.9633 - 5.9507), about 0.137, and the ceiling is
            // exp(7.9266 - 5.9507), about 7.2.
            if (diameter > 0.0)
                return Math.Exp(7.9266 * diameter / (diameter + 5.0) -
                    5.9507);
            else
                return 0;
        }

        /// <summary>
        /// Broadleaf, Birch
        /// </summary>
        public static double MarklundBirch16(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            // -0.3081*H + 2.6821*ln H peaks at H = 2.6821/0.3081, about 8.7, so above that height
            // the value falls at fixed DBH.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(11.2872 * diameter / (diameter + 30.0) -
                    0.3081 * HeightU + 2.6821 * Math.Log(HeightU) - 6.6237);
            else
                return 0;
        }

        /// <summary>
        /// Broadleaf, Birch
        /// </summary>
        public static double MarklundBirch13(Stem stem, double NKO)
        {
            double diameter = stem.DBH;
            // HeightBase carries the same HCR-below-Height precondition as the pine and spruce
            // crown forms.
            double HeightU = stem.Height; double HeightBase = stem.Height - stem.HCR;

            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(10.7485 * diameter / (diameter + 10.0) -
                    1.2066 * Math.Log(HeightU) + 1.0409 *
                    Math.Log(HeightBase) - 0.0415 * NKO + 0.0282);
            else
                return 0;
        }

        /// <summary>
        /// Broadleaf, Birch
        /// </summary>
        public static double MarklundBirch17(Stem stem, double NKO, double HOH)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;
            
            // HOH has a positive coefficient here, unlike in MarklundPine23: each unit multiplies
            // the value by exp(1.5634), about 4.77. The height part peaks at H = 2.7062/0.3448,
            // about 7.85.
            if ((diameter > 0.0) && (HeightU > 0.0))
                return Math.Exp(12.0799 * diameter / (diameter + 30.0) -
                    0.3448 * HeightU + 2.7062 * Math.Log(HeightU) +
                    1.5634 * HOH - 0.0914 * NKO - 0.67);
            else
                return 0;
        }
#endregion

        #region Repola 2007 Biomass

        /// <summary>
        /// Pine, Living Branches
        /// </summary>
        public static double Repola2007Eq26PineLivingBranches(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;
            double HeightBase = stem.Height - stem.HCR;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                // Every Repola method rescales DBH to diacm = 2 + 1.25*DBH before use, so DBH 20
                // becomes 27 and DBH 1 becomes 3.25. HeightBase again needs HCR below Height,
                // which the guard does not check.
                double diacm = 2.0 + 1.25 * diameter;
                return Math.Exp(-5.224 + 13.022 * diacm / (diacm + 12.0) -
                    4.867 * HeightU / (HeightU + 8.0) +
                    1.058 * Math.Log(HeightBase) + 0.0435);
            }
            else
                return 0;
        }

        /// <summary>
        /// Pine, DeadBranches
        /// </summary>
        public static double Repola2007Eq6PineDeadBranches(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // The exponential is scaled by a fixed factor of 1.242 instead of having a
                // constant added; DBH 20 (diacm 27) gives 1.242*exp(-5.334 + 10.789*27/43) =
                // 1.242*exp(1.440), about 5.24.
                return 1.242 * Math.Exp(-5.334 + 10.789 * diacm / (diacm + 16.0));
            }
            else
                return 0;
        }

        /// <summary>
        /// Pine, Needles, foliage
        /// </summary>
        public static double Repola2007Eq27PineNeedles(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;
            double HeightBase = stem.Height - stem.HCR;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Height enters through H/(H+1), which is already 0.9 at H = 9, so for tall stems
                // that term barely changes and diacm and HeightBase carry the variation.
                return Math.Exp(-2.385 + 15.022 * diacm / (diacm + 4.0) -
                    11.979 * HeightU / (HeightU + 1.0) +
                    1.116 * Math.Log(HeightBase) + 0.0645);
            }
            else
                return 0;
        }

        /// <summary>
        /// Pine, stump
        /// </summary>
        public static double Repola2007Eq8PineStump(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // DBH 20 gives diacm 27 and exp(-6.739 + 12.658*27/39 + 0.0265) = exp(2.051),
                // about 7.77.
                return Math.Exp(-6.739 + 12.658 * diacm / (diacm + 12.0) + 0.0265);
            }
            else
                return 0;
        }

        /// <summary>
        /// Pine, Roots
        /// </summary>
        public static double Repola2007Eq9PineRoots(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // A large negative intercept meets a steep diacm term: DBH 1 (diacm 3.25) gives
                // exp(-9.601 + 4.602 + 0.0325), about 0.007.
                return Math.Exp(-9.601 + 15.931 * diacm / (diacm + 8.0) + 0.0325);
            }
            else
                return 0;
        }


        /// <summary>
        /// Spruce, Living Branches
        /// </summary>
        public static double Repola2007Eq28SpruceLivingBranches(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;
            double HeightBase = stem.Height - stem.HCR;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Height enters through H/(H+5) with a negative coefficient, so at fixed diacm and
                // HeightBase the value falls as Height rises; HCR must stay below Height.
                return Math.Exp(-2.945 + 12.698 * diacm / (diacm + 14.0) -
                    6.183 * HeightU / (HeightU + 5.0) +
                    0.959 * Math.Log(HeightBase) + 0.0425);
            }
            else
                return 0;
        }


        /// <summary>
        /// Spruce, DeadBranches
        /// </summary>
        public static double Repola2007Eq14SpruceDeadBranches(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // The guard checks Height because of Math.Log(HeightU), and the exponential is
                // scaled by 1.181 rather than having a constant added.
                return 1.181 * Math.Exp(-5.467 + 6.252 * diacm / (diacm + 18.0) + 1.068 * Math.Log(HeightU));
            }
            else
                return 0;
        }

        /// <summary>
        /// Spruce, Needles, foliage
        /// </summary>
        public static double Repola2007Eq29SpruceNeedles(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;
            double HeightBase = stem.Height - stem.HCR;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // At H = 9 the height term -15.576*H/(H+1) is -14.02, which the positive
                // intercept, the diacm term and the HeightBase log must offset.
                return Math.Exp(0.286 + 16.286 * diacm / (diacm + 4.0) - 15.576 * HeightU / (HeightU + 1.0) +
                    1.17 * Math.Log(HeightBase) + 0.0555);
            }
            else
                return 0;
        }

        /// <summary>
        /// Spruce, stump
        /// </summary>
        public static double Repola2007Eq16SpruceStump(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // DBH 20 (diacm 27) gives exp(-3.962 + 11.725*27/53 + 0.0615) = exp(2.073), about
                // 7.95.
                return Math.Exp(-3.962 + 11.725 * diacm / (diacm + 26.0) + 0.0615);
            }
            else
                return 0;
        }

        /// <summary>
        /// Spruce, Roots
        /// </summary>
        public static double Repola2007Eq17SpruceRoots(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // The coefficients sit very close to those of Repola2009Eq19SpruceRoots, so the
                // two give nearly equal values for the same stem.
                return Math.Exp(-2.295 + 10.649 * diacm / (diacm + 24.0) + 0.1095);
            }
            else
                return 0;
        }


        /// <summary>
        /// Birch, Living Branches
        /// </summary>
        public static double Repola2007Eq20BirchLivingBranches(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Height enters only as the ratio H/(H+10), which lies between 0 and 1, so it can
                // lower the exponent by at most 3.139.
                return Math.Exp(-4.279 + 14.731 * diacm / (diacm + 16.0) - 3.139 * (HeightU / (HeightU + 10.0)) + 0.053);
            }
            else
                return 0;
        }


        /// <summary>
        /// Birch, Dead Branches
        /// </summary>
        public static double Repola2007Eq22BirchDeadBranches(Stem stem)
        {
            double diameter = stem.DBH;

            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Scaled by 2.245 instead of having a constant added;
                // Repola2008Eq10BirchDeadBranches follows the same pattern with 2.0737.
                return 2.245 * Math.Exp(-7.742 + 11.362 * diacm / (diacm + 16.0));
            }
            else
                return 0;
        }

        /// <summary>
        /// Birch, Leafs
        /// </summary>
        public static double Repola2007Eq21BirchLeafs(Stem stem)
        {
            double diameter = stem.DBH;

            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Very steep: the coefficient 33.372 on diacm/(diacm+2) against the intercept
                // -29.566 gives about 0.00014 at DBH 1 (diacm 3.25) and about 4.68 at DBH 20
                // (diacm 27).
                return Math.Exp(-29.566 + 33.372 * diacm / (diacm + 2.0) + 0.0385);
            }
            else
                return 0;
        }


        /// <summary>
        /// Birch, stump
        /// </summary>
        public static double Repola2007Eq24BirchStump(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // DBH 20 (diacm 27) gives exp(-3.677 + 5.877 + 0.0335), about 9.34.
                return Math.Exp(-3.677 + 11.537 * diacm / (diacm + 26.0) + 0.0335);
            }
            else
                return 0;
        }

        /// <summary>
        /// Birch, Roots
        /// </summary>
        public static double Repola2007Eq25BirchRoots(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Height enters as a log with coefficient 0.892, so doubling Height multiplies the
                // root value by 2^0.892, about 1.86.
                return Math.Exp(-3.183 + 7.204 * diacm / (diacm + 22.0) + 0.892 * Math.Log(HeightU) + 0.037);
            }
            else
                return 0;
        }


        /// <summary>
        /// Birch, Stem wood biomass
        /// </summary>
        public static double Repola2008Eq7BirchStemWood(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // DBH 20 and Height 20 give diacm 27, a diacm term of 9.651*27/39 = 6.681 and a
                // height term of 1.012*ln 20 = 3.032, so the value is exp(-4.879 + 6.681 + 3.032 +
                // 0.004) = exp(4.838), about 126.
                return Math.Exp(-4.879 + 9.651 * diacm / (diacm + 12.0) + 1.012 * Math.Log(HeightU) + 0.004035);
            }
            else
                return 0;
        }

        /// <summary>
        /// Birch, Stem bark biomass
        /// </summary>
        public static double Repola2008Eq8BirchStemBark(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Height appears as H/(H+20), which reaches one half at H = 20, so bark rises with
                // Height but levels off for tall stems.
                return Math.Exp(-5.401 + 10.061 * diacm / (diacm + 12.0) +
                    2.657 * HeightU / (HeightU + 20.0) + 0.02743);
            }
            else
                return 0;
        }


        /// <summary>
        /// Birch, Living Branches
        /// </summary>
        public static double Repola2008Eq9BirchLivingBranches(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // As in Repola2007Eq20BirchLivingBranches, Height enters only through the bounded
                // ratio H/(H+10), here able to lower the exponent by up to 4.407.
                return Math.Exp(-4.152 + 15.874 * diacm / (diacm + 16.0) - 4.407 * HeightU / (HeightU + 10.0) + 0.051975);
            }
            else
                return 0;
        }


        /// <summary>
        /// Birch, DeadBranches
        /// </summary>
        public static double Repola2008Eq10BirchDeadBranches(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                return 2.0737 * Math.Exp(-8.335 + 12.402 * diacm / (diacm + 16.0));
            }
            else
                return 0;
        }


        /// <summary>
        /// Birch, Foliage
        /// </summary>
        public static double Repola2008Eq12BirchFoliage(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Same expression as Repola2007Eq21BirchLeafs, so both return identical values for
                // a given stem.
                return Math.Exp(-29.566 + 33.372 * diacm / (diacm + 2.0) +
                    0.0385);
            }
            else
                return 0;
        }

        /// <summary>
        /// Birch, stump
        /// </summary>
        public static double Repola2008Eq13BirchStump(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // DBH 20 (diacm 27) gives exp(-3.574 + 5.759 + 0.0335), about 9.19.
                return Math.Exp(-3.574 + 11.304 * diacm / (diacm + 26.0) + 0.03348);
            }
            else
                return 0;
        }



        /// <summary>
        /// Birch, Roots
        /// </summary>
        public static double Repola2008Eq14BirchRoots(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Doubling Height multiplies the root value by 2^1.033, about 2.05.
                return Math.Exp(-3.223 + 6.497 * diacm / (diacm + 22.0) + 1.033 *
                    Math.Log(HeightU) + 0.037385);
            }
            else
                return 0;
        }


        /// <summary>
        /// Pine, Stemwood, stem wood
        /// </summary>
        public static double Repola2009Eq4PineStemWood(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // The bounded height term 5.066*H/(H+12) raises the value with Height. DBH 20 and
                // Height 20 give exp(-3.721 + 5.336 + 3.166 + 0.0055) = exp(4.787), about 120.
                return Math.Exp(-3.721 + 8.103 * diacm / (diacm + 14.0) + 5.066 * HeightU / (HeightU + 12.0) + 0.0055);
            }
            else
                return 0;
        }


        /// <summary>
        /// Pine, bark
        /// </summary>
        public static double Repola2009Eq5PineStemBark(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // The log height coefficient of 0.357 gives a mild height effect: doubling Height
                // multiplies bark by about 1.28.
                return Math.Exp(-4.548 + 7.997 * diacm / (diacm + 12.0) +
                    0.357 * Math.Log(HeightU) + 0.038);
            }
            else
                return 0;
        }


        /// <summary>
        /// Pine, Living Branches
        /// </summary>
        public static double Repola2009Eq6PineLivingBranches(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                return Math.Exp(-6.162 + 15.075 * diacm / (diacm + 12.0) - 2.618 * HeightU / (HeightU + 12.0) + 0.065);
            }
            else
                return 0;
        }

        /// <summary>
        /// Pine, DeadBranches
        /// </summary>
        public static double Repola2009Eq8PineDeadBranches(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Depends on DBH alone, with no height test; DBH 20 gives exp(-5.201 +
                // 10.574*27/43 + 0.3075) = exp(1.746), about 5.73.
                return Math.Exp(-5.201 + 10.574 * diacm / (diacm + 16.0) + 0.3075);
            }
            else
                return 0;
        }


        /// <summary>
        /// Pine, Needles, foliage
        /// </summary>
        public static double Repola2009Eq7PineNeedles(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                return Math.Exp(-6.303 + 14.472 * diacm / (diacm + 6.0) - 3.976 * HeightU / (HeightU + 1.0) + 0.1135);
            }
            else
                return 0;
        }


        /// <summary>
        /// Pine, Stump
        /// </summary>
        public static double Repola2009Eq10PineStump(Stem stem)
        {
            double diameter = stem.DBH;

            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // DBH 20 (diacm 27) gives exp(-6.753 + 12.681*27/39 + 0.027) = exp(2.053), about
                // 7.79.
                return Math.Exp(-6.753 + 12.681 * diacm / (diacm + 12.0) + 0.027);
            }
            else
                return 0;
        }


        /// <summary>
        /// Pine, Roots
        /// </summary>
        public static double Repola2009Eq11PineRoots(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // DBH 20 gives exp(-5.55 + 13.408*27/42 + 0.0395) = exp(3.109), about 22.4.
                return Math.Exp(-5.55 + 13.408 * diacm / (diacm + 15.0) + 0.0395);
            }
            else
                return 0;
        }


        /// <summary>
        /// Spruce, Stemwood, stem wood
        /// </summary>
        public static double Repola2009Eq12SpruceStemWood(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;


            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Height appears as a log and linearly, both with positive coefficients, so unlike
                // the ratio forms the value keeps rising with Height.
                return Math.Exp(-3.555 + 8.042 * diacm / (diacm + 14.0) + 0.869 * Math.Log(HeightU) + 0.015 * HeightU + 0.009);
            }
            else
                return 0;
        }


        /// <summary>
        /// Spruce, bark
        /// </summary>
        public static double Repola2009Eq13SpruceStemBark(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                return Math.Exp(-4.548 + 9.448 * diacm / (diacm + 18.0) +
                    0.436 * Math.Log(HeightU) + 0.032);
            }
            else
                return 0;
        }


        /// <summary>
        /// Spruce, Living Branches
        /// </summary>
        public static double Repola2009Eq14SpruceLivingBranches(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                return Math.Exp(-4.214 + 14.508 * diacm / (diacm + 13.0) - 3.277 * HeightU / (HeightU + 5.0) + 0.06);
            }
            else
                return 0;
        }

        /// <summary>
        /// Spruce, DeadBranches
        /// </summary>

        public static double Repola2009Eq16SpruceDeadBranches(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Shares its diacm and log-height structure with the spruce bark form, with its
                // own coefficients and an added 0.3595 in the exponent.
                return Math.Exp(-4.85 + 7.702 * diacm / (diacm + 18.0) +
                    0.513 * Math.Log(HeightU) + 0.3595);
            }
            else
                return 0;
        }


        /// <summary>
        /// Spruce, Needles, foliage
        /// </summary>
        public static double Repola2009Eq15SpruceNeedles(Stem stem)
        {
            double diameter = stem.DBH;
            double HeightU = stem.Height;

            if ((diameter > 0.0) && (HeightU > 0.0))
            {
                double diacm = 2.0 + 1.25 * diameter;
                return Math.Exp(-2.994 + 12.251 * diacm / (diacm + 10.0) - 3.415 * HeightU / (HeightU + 1.0) + 0.098);
            }
            else
                return 0;
        }


        /// <summary>
        /// Spruce, stump
        /// </summary>
        public static double Repola2009Eq18SpruceStump(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // The coefficients nearly match Repola2007Eq16SpruceStump; DBH 20 gives exp(-3.964
                // + 11.73*27/53 + 0.0615) = exp(2.073), about 7.95.
                return Math.Exp(-3.964 + 11.73 * diacm / (diacm + 26.0) + 0.0615);
            }
            else
                return 0;
        }


        /// <summary>
        /// Spruce, Roots
        /// </summary>
        public static double Repola2009Eq19SpruceRoots(Stem stem)
        {
            double diameter = stem.DBH;
            if (diameter > 0.0)
            {
                double diacm = 2.0 + 1.25 * diameter;
                // Depends on DBH only; DBH 20 gives exp(-2.294 + 10.646*27/51 + 0.1095) =
                // exp(3.452), about 31.5.
                return Math.Exp(-2.294 + 10.646 * diacm / (diacm + 24.0) +
                    0.1095);
            }
            else
                return 0;
        }

        #endregion
    }
}
