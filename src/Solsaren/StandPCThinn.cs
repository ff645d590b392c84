/*
 * Estimates biomass, harvesting logistics, costs and revenue for a thinned stand, from the species
 * shares before and after thinning, the stem total, the mean diameters and the thinning intensity.
 * CalculateBiomass stores the per-hectare biomass of the removed trees. CalculateRevenue and
 * CalculateCost then read it through ExtractedBiomass, and CalculateCost also reads the Revenue
 * last stored by CalculateRevenue, so calling biomass, then revenue, then cost gives consistent
 * tables. Species shares live in lazily created Integer objects whose callbacks total the three
 * shares, warn when a total falls outside 95-100 and update IsValid. Most whole-area figures use
 * DefaultArea in place of an Area of exactly 1.
 */
using System;
using Custom.TableData;
using System.Text.RegularExpressions;
using Custom.DataType;
using System.Globalization;
using Forest;
using Forest.Model.Stand;
using Forest.Model.Operations;
namespace Solsaren
{
    public class StandPCThinn : Stand
    {
        /// <summary>
        /// Per-hectare cutting time, set by CalculateCost and used by HarvestingCost and the text
        /// properties.
        /// </summary>
        private double _cuttingTime;
        /// <summary>
        /// Before-thinning share holders, created on first use through the matching IC properties,
        /// which attach ValidateShare.
        /// </summary>
        private Integer _stemNumPineIC;
        private Integer _stemNumSpruceIC;
        private Integer _stemNumBroadleafIC;
        private Integer _totalStemNum;
        /// <summary>
        /// After-thinning share holders; their IC properties attach ValidateShareAfter instead.
        /// </summary>
        private Integer _stemNumPineAfterIC;
        private Integer _stemNumSpruceAfterIC;
        private Integer _stemNumBroadleafAfterIC;
        private Integer _totalStemNumAfter;
        private CuttingMethod _cuttingMethod;
        private HarvesterSize _harvesterSize;
        private bool _isSmallMachine;
        private bool _isCuttingMethodEnabled;
        private double _smallMachineProductivity;
        private double _meanDiameterAfter;
        /// <summary>
        /// Percentage of stems removed; drives StemTotalAfter, MeanDiameterRemoved and the
        /// removed-stem count in CalculateCuttingTime.
        /// </summary>
        private int _thinnIntensity;
        private int _harvesterCost;

        #region Calculate Biomass


        public override void CalculateBiomass()
        {
            // One stem with the mean diameter of the removed trees is shared by all three species,
            // so every per-tree biomass is computed at that single diameter.
            Stem stem = new Stem() { DBH = MeanDiameterRemoved };
            double bp, t, k;

            // Every species with stems before thinning gets its per-tree biomass, also when all of
            // it is removed (a share of zero after thinning).
            if (StemNumPine != 0)
            {
                // bp is the first and third Marklund functions minus the second, t is the species'
                // first function, and k adds 5 % of t on top.
                bp = BiomassFunction.MarklundPine13(stem) - BiomassFunction.MarklundPine17(stem) + BiomassFunction.MarklundPine21(stem);
                t = BiomassFunction.MarklundPine1(stem);
                k = t * 0.05;
                // The int cast truncates the per-tree value, so 12.9 is stored as 12 before it is
                // multiplied by stem counts.
                Biomass[(int)Trees.Pine] = (int)(bp + t + k);
            }
            if (StemNumSpruce != 0)
            {
                bp = BiomassFunction.MarklundSpruce11(stem) - BiomassFunction.MarklundSpruce15(stem) + BiomassFunction.MarklundSpruce19(stem);
                t = BiomassFunction.MarklundSpruce1(stem);
                k = t * 0.05;
                Biomass[(int)Trees.Spruce] = (int)(bp + t + k);
            }
            if (StemNumBroadleaf != 0)
            {
                bp = BiomassFunction.MarklundBirch11(stem) + BiomassFunction.MarklundBirch15(stem);
                t = BiomassFunction.MarklundBirch1(stem);
                k = t * 0.05;
                Biomass[(int)Trees.Broadleaf] = (int)(bp + t + k);
            }

            int stemTotalBefore = StemTotal;
            // Stems left after thinning, truncated; 2000 stems at 40 % intensity gives 2000 × 60 ×
            // 0.01 = 1200.
            int stemTotalAfter = (int)(StemTotal * (100 - ThinnIntensity) * 0.01);

            // Removed stems of a species are its stems before minus its stems after, both from
            // percentage shares. With 2000 before, 1200 after, pine 50 % before and 30 % after:
            // 1000 − 360 = 640 pines removed.
            int numPine = (int)(stemTotalBefore * StemNumPine * 0.01 - stemTotalAfter * StemNumPineAfter * 0.01);
            int numSpruce = (int)(stemTotalBefore * StemNumSpruce * 0.01 - stemTotalAfter * StemNumSpruceAfter * 0.01);
            int numBroadleaf = (int)(stemTotalBefore * StemNumBroadleaf * 0.01 - stemTotalAfter * StemNumBroadleafAfter * 0.01);


            // Biomass entries are per-tree values that were truncated to int; the 0.001 factor
            // turns the sum into tons DM per hectare. A species with no stems before thinning keeps
            // its earlier Biomass entry, but its removed count should then be zero as well.
            double extBio = (numPine * Biomass[(int)Trees.Pine] + numSpruce * Biomass[(int)Trees.Spruce] + numBroadleaf * Biomass[(int)Trees.Broadleaf]) * 0.001;

            // Stored rounded to one decimal; ExtractedBiomass returns this rounded value to the
            // cost and revenue code.
            ExtractableBiomass = Math.Round(extBio,1);

            // The table is rebuilt with exactly two rows before the writes below, which address
            // rows 0 and 1 by index.
            InitializeExtractableBiomassTable();

            ExtractableBiomassTable.Data[0].Value1 = Math.Round(extBio, 1);
            // The unrounded biomass is converted with the Settings factors for MWh, loose m³ and
            // solid m³, and each result is rounded on its own.
            ExtractableBiomassTable.Data[0].Value2 = Math.Round(extBio * Settings.CFGrotMWh, 1);
            ExtractableBiomassTable.Data[0].Value3 = Math.Round(extBio * Settings.CFGrotm3s, 1);
            ExtractableBiomassTable.Data[0].Value4 = Math.Round(extBio * Settings.CFGrotm3f, 1);

            // An Area of exactly 1 is replaced by DefaultArea here, matching the label that
            // InitializeExtractableBiomassTable puts on row 1.
            int area = (Area == 1) ? DefaultArea : Area;
            ExtractableBiomassTable.Data[1].Value1 = Math.Round(extBio * area, 1);
            ExtractableBiomassTable.Data[1].Value2 = Math.Round(extBio * area * Settings.CFGrotMWh, 1);
            ExtractableBiomassTable.Data[1].Value3 = Math.Round(extBio * area * Settings.CFGrotm3s, 1);
            ExtractableBiomassTable.Data[1].Value4 = Math.Round(extBio * area * Settings.CFGrotm3f, 1);



        }
        /// <summary>
        /// Clears any earlier rows, then adds row 0 labelled "1 ha" and row 1 labelled with the
        /// area, both zero-filled. The column titles come from the descriptions of the four BioUnit
        /// values.
        /// </summary>
        private void InitializeExtractableBiomassTable() {
            if (ExtractableBiomassTable.Data.Count > 0)
            {
                ExtractableBiomassTable.Data.Clear();
            }
            ExtractableBiomassTable.Data.Add(new Custom.TableData.BiomassTable.TableRow("1 ha",
                                                                                 0, 0, 0, 0));
            int area = (Area == 1) ? DefaultArea : Area;
            ExtractableBiomassTable.Data.Add(new Custom.TableData.BiomassTable.TableRow(area.ToString() + " ha",
                                                                                 0, 0, 0, 0));
            ExtractableBiomassTable.Title1 = EnumHelper.GetDescription(BioUnit.tonDM);
            ExtractableBiomassTable.Title2 = EnumHelper.GetDescription(BioUnit.MWh);
            ExtractableBiomassTable.Title3 = EnumHelper.GetDescription(BioUnit.m3loose);
            ExtractableBiomassTable.Title4 = EnumHelper.GetDescription(BioUnit.m3solid);
        }

        /// <summary>
        /// Shows the stored biomass with one decimal, followed by two spaces and the unit text.
        /// </summary>
        public string ExtractableBiomassQuantity {
            get { return String.Format("{0:0.0}", ExtractableBiomass) + "  tons DM/ha"; }
        }
        public double ExtractedBiomass {
            get { return ExtractableBiomass; }
        }

        #endregion

        #region Calculate cost

        /// <summary>
        /// Cutting, forwarding and transport times are set first because the cost getters read
        /// them. Every cost and revenue is truncated to int before it goes into the table. Each
        /// table row takes a per-hectare value under "ha1" and a whole-area value under "ha2".
        /// </summary>
        public void CalculateCost() {

            // Both factors depend on CuttingMethod, so changing the method changes the volume the
            // times are computed from.
            double cf1 = Settings.ConversionFactor(BioUnit.m3solid, CuttingMethod);
            double cf2 = Settings.ConversionFactor(BioUnit.m3loose, CuttingMethod);


            //calculate recovery time
            CuttingTime = CalculateCuttingTime(ExtractedBiomass * cf1);
            // Cutting and forwarding both work on solid volume, cf1 times ExtractedBiomass.
            ForwardingTime = CalculateForwardingTime(ExtractedBiomass * cf1);
            // Loose volume is used only for PlantGateLoose; every other sale location uses solid
            // volume.
            double transportFactor = (SaleLocation == SaleLocation.PlantGateLoose) ? cf2 : cf1;
            TransportingTime = CalculateTransportingTime(ExtractedBiomass * transportFactor);

            //fill the table
            CostTable.Update("harvesting", "ha1", HarvestingCost);
            CostTable.Update("harvesting", "ha2", HarvestingCostTotal);
            CostTable.Update("forwarding", "ha1", ForwardingCost);
            CostTable.Update("forwarding", "ha2", ForwardingCostTotal);
            CostTable.Update("chipping", "ha1", ChippingCost);
            CostTable.Update("chipping", "ha2", ChippingCostTotal);
            CostTable.Update("transport", "ha1", TransportingCost);
            CostTable.Update("transport", "ha2", TransportingCostTotal);
            // Subtotals add the already truncated costs, so they can differ by a few units from
            // summing the unrounded values.
            int oneHaTotal = HarvestingCost + ForwardingCost + ChippingCost + TransportingCost;
            int areaTotal = HarvestingCostTotal + ForwardingCostTotal + ChippingCostTotal + TransportingCostTotal;
            CostTable.Update("subtotal", "ha1", oneHaTotal);
            CostTable.Update("subtotal", "ha2", areaTotal);

            // Revenue is read as last stored by CalculateRevenue; it is not recalculated here.
            int revOneHa = (int)Revenue;
            int revArea = (int)RevenueTotal;
            CostTable.Update("Revenue", "ha1", revOneHa);
            CostTable.Update("Revenue", "ha2", revArea);

            // Net revenue is truncated revenue minus the truncated cost subtotal, and it can be
            // negative.
            CostTable.Update("Net revenue", "ha1", revOneHa - oneHaTotal);
            CostTable.Update("Net revenue", "ha2", revArea - areaTotal);

        }

        #region Harvesting
        /// <summary>
        /// en-GB fixes the decimal point regardless of the current culture; the trailing spaces are
        /// part of the returned text.
        /// </summary>
        public string CuttingTimeText {
            get { return String.Format(CultureInfo.GetCultureInfo("en-GB"), "{0:0.0}   ", _cuttingTime) ?? ""; }
        }
        /// <summary>
        /// The setter raises a change only for CuttingTimeText; HarvestingCost and CuttingTotalText
        /// raise no change event of their own.
        /// </summary>
        public double CuttingTime {
            get { return _cuttingTime; }
            set {
                if (value != _cuttingTime) {
                    _cuttingTime = value;
                    OnPropertyChanged("CuttingTimeText");
                }
            }
        }
        /// <summary>
        /// Uses the current culture and Area itself, without the DefaultArea substitution the cost
        /// totals use.
        /// </summary>
        public string CuttingTotalText {
            get { return String.Format("{0:0.0}", _cuttingTime * Area) ?? ""; }
        }
        /// <summary>
        /// Truncates cutting time times harvester cost; for example 2.75 × 700 = 1925.
        /// </summary>
        public int HarvestingCost {
            get { return (int)(_cuttingTime * HarvesterCost); }
        }
        /// <summary>
        /// Multiplies the already truncated per-hectare cost by the area, so any fractional part is
        /// lost before scaling.
        /// </summary>
        public int HarvestingCostTotal {
            get {
                int area = (Area == 1) ? DefaultArea : Area;
                return HarvestingCost * area;
            }
        }

        #endregion
        #region  Forwarding
        public string ForwardingTimeText {
            get { return String.Format(CultureInfo.GetCultureInfo("en-GB"), "{0:0.0}    ", ForwardingTime) ?? ""; }
        }
        /// <summary>
        /// ForwardingTime is set by CalculateCost, so this value is stale until that method runs
        /// again.
        /// </summary>
        public int ForwardingCost {
            get { return (int)(ForwardingTime * ForwarderUnitCost); }
        }
        public int ForwardingCostTotal {
            get {
                int area = (Area == 1) ? DefaultArea : Area;
                return ForwardingCost * area;
            }
        }
        #endregion
        #region Chipping
        /// <summary>
        /// Chipping costs apply only when chips are sold at the plant gate; they are charged per
        /// unit of ExtractedBiomass, not per volume.
        /// </summary>
        public int ChippingCost {
            get {
                if (SaleLocation != SaleLocation.PlantGateChip)
                {
                    return 0;
                }
                else {
                    return (int)(ExtractedBiomass * ChippingUnitCost);
                }
            }
        }
        public int ChippingCostTotal {
            get {
                int area = (Area == 1) ? DefaultArea : Area;
                return ChippingCost * area;
            }
        }

        #endregion
        #region Transporting
        /// <summary>
        /// Roadside sales involve no transport, so the cost is zero even though CalculateCost still
        /// computes a TransportingTime.
        /// </summary>
        public int TransportingCost {
            get {
                if (SaleLocation == SaleLocation.Roadside)
                {
                    return 0;
                }
                else
                {
                    return (int)(TransportingTime * TransporterCost);
                }
            }

        }
        public int TransportingCostTotal {
            get {
                int area = (Area == 1) ? DefaultArea : Area;
                return TransportingCost * area;
            }
        }
        #endregion
        #region Revenue
        /// <summary>
        /// The unit of the biomass price is turned into a BioUnit so the same conversion table as
        /// the cost code applies. For example "m³ solid" loses its whitespace, becomes "m3solid"
        /// and parses to BioUnit.m3solid.
        /// </summary>
        public void CalculateRevenue()
        {
            double bioQuantity = ExtractedBiomass;
            string bioUnit = BioPriceUnit;
            bioUnit = Regex.Replace(Regex.Replace(bioUnit, @"\s+", ""), "m³", "m3");
            // Enum.Parse throws ArgumentException when the cleaned text matches no BioUnit name,
            // so BioPriceUnit must use one of those spellings.
            BioUnit tu = (BioUnit)Enum.Parse(typeof(BioUnit), bioUnit);
            double cf = Settings.ConversionFactor(tu, CuttingMethod);


            // Price times biomass converted to the price's unit; a price of 150 with 10 tons DM
            // and a factor of 2 gives 3000 per hectare.
            Revenue = BioPrice * (bioQuantity * cf);

        }
        public string RevenueText {
            get { return String.Format("{0:0}", Revenue) ?? ""; }
        }

        /// <summary>
        /// An Area of exactly 1 is replaced by DefaultArea, as in the cost totals.
        /// </summary>
        public double RevenueTotal {
            get {
                int area = (Area == 1) ? DefaultArea : Area;
                return Revenue * area;
            }
        }
        #endregion

        #endregion




        #region Stem number

        /// <summary>
        /// The getter reads the backing field, while the setter goes through StemNumPineIC, which
        /// creates the holder on first use. A value equal to the current one changes nothing and
        /// raises no event.
        /// </summary>
        public int StemNumPine {
            get { return _stemNumPineIC.Value; }
            set {
                if (value != StemNumPineIC.Value)
                {
                    StemNumPineIC.Value = value;
                    // Setting a before share also overwrites the Mix entry; the matching after
                    // setter writes the same entry.
                    Mix[(int)Trees.Pine] = value;
                    OnPropertyChanged("StemNumPine");
                }
            }
        }
        /// <summary>
        /// The holder is named after the species and grouped as "Share". ValidateShare relies on
        /// that name and group to tell which total to recompute.
        /// </summary>
        public Integer StemNumPineIC {
            get {
                if (_stemNumPineIC == null)
                {
                    _stemNumPineIC = new Integer(Trees.Pine.ToString(),
                                                 "Share",
                                                 ValidateShare);
                }
                return _stemNumPineIC;
            }
        }
        public int StemNumSpruce {
            get { return _stemNumSpruceIC.Value; }
            set {
                if (value != StemNumSpruceIC.Value)
                {
                    StemNumSpruceIC.Value = value;
                    Mix[(int)Trees.Spruce] = value;
                    OnPropertyChanged("StemNumSpruce");
                }
            }
        }
        public Integer StemNumSpruceIC {
            get {
                if (_stemNumSpruceIC == null)
                {
                    _stemNumSpruceIC = new Integer(Trees.Spruce.ToString(),
                                                   "Share",
                                                   ValidateShare);
                }
                return _stemNumSpruceIC;
            }
        }
        public int StemNumBroadleaf {
            get { return _stemNumBroadleafIC.Value; }
            set {
                if (value != StemNumBroadleafIC.Value)
                {
                    StemNumBroadleafIC.Value = value;
                    Mix[(int)Trees.Broadleaf] = value;
                    OnPropertyChanged("StemNumBroadleaf");
                }
            }
        }
        public Integer StemNumBroadleafIC {
            get {
                if (_stemNumBroadleafIC == null)
                {
                    _stemNumBroadleafIC = new Integer(Trees.Broadleaf.ToString(),
                                                      "Share",
                                                       ValidateShare);
                }
                return _stemNumBroadleafIC;
            }
        }
        /// <summary>
        /// Holds the sum of the three before-thinning shares. It has no callback of its own;
        /// ValidateShare writes it and sets its warning.
        /// </summary>
        public Integer TotalStemNum {
            get {
                if (_totalStemNum == null)
                {
                    _totalStemNum = new Integer("TotalStemNum", "Share");
                }
                return _totalStemNum;
            }
        }
        /// <summary>
        /// Same truncating formula CalculateBiomass uses for stems after thinning; ThinnIntensity
        /// raises a change for this property.
        /// </summary>
        public int StemTotalAfter {
            get { return (int)(StemTotal * (100 - ThinnIntensity) * 0.01); }
        }
        /// <summary>
        /// Writes the same Mix entry as StemNumPine, so Mix keeps whichever of the two shares was
        /// set last.
        /// </summary>
        public int StemNumPineAfter {
            get { return _stemNumPineAfterIC.Value; }
            set {
                if (value != StemNumPineAfterIC.Value)
                {
                    StemNumPineAfterIC.Value = value;
                    Mix[(int)Trees.Pine] = value;
                    OnPropertyChanged("StemNumPineAfter");
                }
            }
        }
        /// <summary>
        /// Carries the same name and group as the before holder; only the attached
        /// ValidateShareAfter callback marks it as an after-thinning share.
        /// </summary>
        public Integer StemNumPineAfterIC {
            get {
                if (_stemNumPineAfterIC == null)
                {
                    _stemNumPineAfterIC = new Integer(Trees.Pine.ToString(),
                                                      "Share",
                                                      ValidateShareAfter);
                }
                return _stemNumPineAfterIC;
            }
        }
        public int StemNumSpruceAfter {
            get { return _stemNumSpruceAfterIC.Value; }
            set {
                if (value != StemNumSpruceAfterIC.Value)
                {
                    StemNumSpruceAfterIC.Value = value;
                    Mix[(int)Trees.Spruce] = value;
                    OnPropertyChanged("StemNumSpruceAfter");
                }
            }
        }
        public Integer StemNumSpruceAfterIC {
            get {
                if (_stemNumSpruceAfterIC == null)
                {
                    _stemNumSpruceAfterIC = new Integer(Trees.Spruce.ToString(),
                                                        "Share",
                                                        ValidateShareAfter);
                }
                return _stemNumSpruceAfterIC;
            }
        }
        public int StemNumBroadleafAfter {
            get { return _stemNumBroadleafAfterIC.Value; }
            set {
                if (value != StemNumBroadleafAfterIC.Value)
                {
                    StemNumBroadleafAfterIC.Value = value;
                    Mix[(int)Trees.Broadleaf] = value;
                    OnPropertyChanged("StemNumBroadleafAfter");
                }
            }
        }
        public Integer StemNumBroadleafAfterIC {
            get {
                if (_stemNumBroadleafAfterIC == null)
                {
                    _stemNumBroadleafAfterIC = new Integer(Trees.Broadleaf.ToString(),
                                                           "Share",
                                                            ValidateShareAfter);
                }
                return _stemNumBroadleafAfterIC;
            }
        }
        /// <summary>
        /// Sum of the after-thinning shares, written and checked by ValidateShareAfter.
        /// </summary>
        public Integer TotalStemNumAfter {
            get {
                if (_totalStemNumAfter == null)
                {
                    _totalStemNumAfter = new Integer("TotalStemNumAfter", "Share");
                }
                return _totalStemNumAfter;
            }
        }
        #endregion

        #region Species mix



        /// <summary>
        /// Runs when a before-thinning share holder reports a new value. It recomputes the total
        /// from the incoming NewValue for the changed species and the stored values of the other
        /// two. It then flags the total through CheckShare and refreshes IsValid.
        /// </summary>
        private void ValidateShare(object sender, EventArgs e) {
            // Only an exact Integer sender is handled; the event args are cast with as, so other
            // argument types would make arg null.
            if (sender.GetType() == typeof(Integer)) {
                Integer.NewValueEvent arg = e as Integer.NewValueEvent;
                string name = arg.Name;
                string group = arg.Group;
                if (group == "Share")
                {
                    #region Before thinning
                    if (name == Trees.Pine.ToString()) {
                        TotalStemNum.Value = arg.NewValue + StemNumSpruceIC.Value + StemNumBroadleafIC.Value;
                    }
                    if (name == Trees.Spruce.ToString()) {
                        TotalStemNum.Value = StemNumPineIC.Value + arg.NewValue + StemNumBroadleafIC.Value;
                    }
                    if (name == Trees.Broadleaf.ToString()) {
                        TotalStemNum.Value = StemNumPineIC.Value + StemNumSpruceIC.Value + arg.NewValue;
                    }
                    // A null result clears the warning; any message sets HasWarning and becomes
                    // the stand-wide WarningMessage.
                    string checkResult = CheckShare(TotalStemNum.Value);
                    TotalStemNum.HasWarning = (checkResult != null);
                    TotalStemNum.WarningMessage = checkResult;
                    // WarningMessage is shared with ValidateShareAfter, so it holds the result of
                    // whichever check ran last.
                    WarningMessage = checkResult;
                    #endregion
                    DataValid();

                }
            }
        }
        /// <summary>
        /// Accepts totals from 95 to 100 inclusive: 97 passes, 94 and 101 both return the same
        /// warning text.
        /// </summary>
        private string CheckShare(int num)
        {
            if (num> 100) {
                return "Unreasonably share. Valid value 95-100";
            }
            if (num< 95)
            {
                return "Unreasonably share. Valid value 95-100";
            }
            return null;
        }
        /// <summary>
        /// Same flow as ValidateShare for the after-thinning shares. It also warns on a species
        /// whose share after thinning is positive while its share before is zero, since no tree of
        /// that species could remain.
        /// </summary>
        private void ValidateShareAfter(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(Integer))
            {
                Integer.NewValueEvent arg = e as Integer.NewValueEvent;
                string name = arg.Name;
                string group = arg.Group;
                const string warnMessage = "specify stem number before thinning or set stem number after thinning equal to zero.";
                if (group == "Share")
                {
                    if (name == Trees.Pine.ToString())
                    {
                        // A share of zero after thinning always clears the per-species warning,
                        // even when the before share is also zero.
                        if (arg.NewValue > 0 & StemNumPineIC.Value == 0) {
                            StemNumPineAfterIC.HasWarning = true;
                            StemNumPineAfterIC.WarningMessage = warnMessage;
                        } else {
                            StemNumPineAfterIC.HasWarning = false;
                            StemNumPineAfterIC.WarningMessage = null;
                        }
                        // The after-thinning total uses the incoming value for the changed species
                        // and the stored values of the other two.
                        TotalStemNumAfter.Value = arg.NewValue + StemNumSpruceAfterIC.Value + StemNumBroadleafAfterIC.Value;
                    }
                    if (name == Trees.Spruce.ToString()) {
                        if (arg.NewValue > 0 & StemNumSpruceIC.Value == 0) {
                            StemNumSpruceAfterIC.HasWarning = true;
                            StemNumSpruceAfterIC.WarningMessage = warnMessage;
                        } else {
                            StemNumSpruceAfterIC.HasWarning = false;
                            StemNumSpruceAfterIC.WarningMessage = null;
                        }
                        TotalStemNumAfter.Value = StemNumPineAfterIC.Value + arg.NewValue + StemNumBroadleafAfterIC.Value;
                    }
                    if (name == Trees.Broadleaf.ToString()) {
                        if (arg.NewValue > 0 & StemNumBroadleafIC.Value == 0) {
                            StemNumBroadleafAfterIC.HasWarning = true;
                            StemNumBroadleafAfterIC.WarningMessage = warnMessage;
                        } else {
                            StemNumBroadleafAfterIC.HasWarning = false;
                            StemNumBroadleafAfterIC.WarningMessage = null;
                        }
                        TotalStemNumAfter.Value = StemNumPineAfterIC.Value + StemNumSpruceAfterIC.Value + arg.NewValue;
                    }
                    string checkResult = CheckShare(TotalStemNumAfter.Value);
                    TotalStemNumAfter.HasWarning = (checkResult != null);
                    TotalStemNumAfter.WarningMessage = checkResult;
                    WarningMessage = checkResult;
                    // The per-species warnings set above do not feed into IsValid; only the two
                    // total warnings do.
                    DataValid();

                }
            }
        }


        /// <summary>
        /// The stand is valid only when neither the before total nor the after total carries a
        /// warning. IsValid is assigned only when its value changes.
        /// </summary>
        private void DataValid() {
            bool valid = true;
            if (TotalStemNum.HasWarning | TotalStemNumAfter.HasWarning)
            {
                valid = false;
            }
            if (IsValid != valid) {
                IsValid = valid;
            }

        }
        public string WarningMessage { get; set; }

        /// <summary>
        /// Excluded from XML serialization, so after deserialization it keeps its default until a
        /// share callback runs DataValid.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsValid { get; set; }

        public CuttingMethod CuttingMethod {
            get { return _cuttingMethod; }
            set {
                if (value != _cuttingMethod)
                {
                    _cuttingMethod = value;
                    OnPropertyChanged("CuttingMethod");
                }

            }
        }
        /// <summary>
        /// Any size other than Standard counts as a small machine, and IsSmallMachine is updated
        /// before the change event for HarvesterSize is raised.
        /// </summary>
        public HarvesterSize HarvesterSize {
            get { return _harvesterSize; }
            set {
                if (value != _harvesterSize)
                {
                    _harvesterSize = value;
                    IsSmallMachine = (value != HarvesterSize.Standard);
                    OnPropertyChanged("HarvesterSize");
                }
            }
        }
        public bool IsSmallMachine {
            get { return _isSmallMachine; }
            set {
                if (value != _isSmallMachine)
                {
                    _isSmallMachine = value;
                    OnPropertyChanged("IsSmallMachine");
                }
            }
        }
        /// <summary>
        /// With a Standard harvester the getter forces the stored flag to true without raising a
        /// change; for other sizes it returns whatever was last set.
        /// </summary>
        public bool IsCuttingMethodEnabled {
            get {
                if (HarvesterSize == HarvesterSize.Standard)
                {
                    _isCuttingMethodEnabled = true;
                }
                return _isCuttingMethodEnabled;
            }
            set {
                if (value != _isCuttingMethodEnabled)
                {
                    _isCuttingMethodEnabled = value;
                    OnPropertyChanged("IsCuttingMethodEnabled");
                }
            }
        }

        /// <summary>
        /// Used by CalculateCuttingTime only for non-Standard harvesters, as volume per hour; the
        /// report labels it m³ f/G15 - h.
        /// </summary>
        public double SmallMachineProductivity {
            get { return _smallMachineProductivity; }
            set {
                if (value != _smallMachineProductivity)
                {
                    _smallMachineProductivity = value;
                    OnPropertyChanged("SmallMachineProductivity");
                }
            }
        }
        /// <summary>
        /// Feeds MeanDiameterRemoved; it needs a value consistent with MeanDiameter to give a real
        /// removed diameter.
        /// </summary>
        public double MeanDiameterAfter {
            get { return _meanDiameterAfter; }
            set {
                if (value != _meanDiameterAfter)
                {
                    _meanDiameterAfter = value;
                    OnPropertyChanged("MeanDiameterAfter");
                }
            }
        }
        public double MeanDiameterRemoved {
            get {
                // Inverts the quadratic mean diameter: d_before² = p·d_removed² + (1−p)·d_after²,
                // with p the removed share (ThinnIntensity/100). Example: 10 cm before, 12 cm
                // after, 40 % intensity gives sqrt((100 − 0.6·144)/0.4) = sqrt(34) ≈ 5.8 cm. At
                // ThinnIntensity 0 no tree is removed and the diameter is 0; if the retained trees
                // carry more basal area than the stand had, the root argument goes negative and
                // the result is NaN.
                if (ThinnIntensity == 0) return 0;
                return Math.Sqrt((Math.Pow(MeanDiameter, 2) - (1 - 0.01 * ThinnIntensity) * Math.Pow(MeanDiameterAfter, 2)) / (0.01 * ThinnIntensity));

            }
        }

        /// <summary>
        /// A percentage; the setter also raises a change for StemTotalAfter, which is derived from
        /// it.
        /// </summary>
        public int ThinnIntensity {
            get { return _thinnIntensity; }
            set {
                if (value != _thinnIntensity)
                {
                    _thinnIntensity = value;
                    OnPropertyChanged("ThinnIntensity");
                    OnPropertyChanged("StemTotalAfter");
                }
            }
        }
        /// <summary>
        /// Cost per unit of cutting time; HarvestingCost multiplies it by CuttingTime.
        /// </summary>
        public int HarvesterCost {
            get {
                return _harvesterCost;
            }
            set {
                if (value != _harvesterCost)
                {
                    _harvesterCost = value;
                    OnPropertyChanged("HarvesterCost");
                }
            }
        }
        /// <summary>
        /// Only used as the unit label of the harvester cost in GatherLogisticData.
        /// </summary>
        public string HarvesterCostUnit { get; set; }
        #endregion
        #region Calculate

        /// <summary>
        /// Returns time per unit volume times UT, the solid volume passed by CalculateCost. For a
        /// small machine with a productivity of 4, 20 units take 0.25 × 20 = 5 hours.
        /// </summary>
        public double CalculateCuttingTime(double UT) {
            // The reciprocal is taken even for a Standard harvester, where it is then replaced; a
            // productivity of 0 gives infinity, not an exception.
            double productivity = 1 / SmallMachineProductivity;
            if (HarvesterSize == HarvesterSize.Standard)
            {
                // Removed stems per hectare; 2000 stems at 40 % intensity gives 800.
                double ST1 = StemTotal * 0.01 * ThinnIntensity;
                double H1 = DiameterToHeight(MeanDiameterRemoved);
                TreeVolumeFunction.Region = "South";
                // The volume function is set to the "South" region and to the dominant species,
                // with Broadleaf renamed "Birch", right before the volume call.
                TreeVolumeFunction.DominantTree = DominantTree.Replace(Trees.Broadleaf.ToString(), "Birch");
                double V1 = TreeVolumeFunction.DominantTreeVolume(MeanDiameterRemoved, H1);
                // The standard machine's time per unit comes from the removed stem count, the mean
                // removed tree volume and the cutting method.
                productivity = Harvesting.CuttingTime(ST1, V1, CuttingMethod);
            }
            return productivity * UT;

        }

        /// <summary>
        /// PCThinnForwardingTime returns time per unit volume for the forwarding distance and
        /// cutting method, and it is scaled here by the volume V.
        /// </summary>
        public override double CalculateForwardingTime(double V) {
            return Forwarding.PCThinnForwardingTime(V, ForwardingDist, CuttingMethod) * V;
        }
        public override double CalculateTransportingTime(double UT) {
            // The capacity passed is 36 for chips at the plant gate and 96 for any other sale
            // location.
            int capacity = SaleLocation == SaleLocation.PlantGateChip? 36 : 96;
            return Transporting.TransportingTime(UT, DistanceToPlantGate, capacity);
        }
        #endregion


        #region Save report

        /// <summary>
        /// Both tables are created once per stand and reused by the Gather methods.
        /// </summary>
        Custom.TableData.TableData _standData = new Custom.TableData.TableData("Stand Data");
        Custom.TableData.TableData _logisticData = new Custom.TableData.TableData("Economic Data");

        /// <summary>
        /// Clears and refills the same table on each call, so rows never pile up. A caller holding
        /// an earlier result sees it overwritten.
        /// </summary>
        public TableData GatherStandData() {
            _standData.Data.Clear();
            _standData.Data.Add(new Custom.DataType.Variable("Area", "Area", "ha", Area));
            _standData.Data.Add(new Custom.DataType.Variable("Age", "Age", "year", Age));
            _standData.Data.Add(new Custom.DataType.Variable("StemBefore", "Stem numbers before thinning", "stems/ha", StemTotal));
            // Each share is right-aligned in three characters, for example "Pine  50 %, Spruce  45
            // %, Broadleaf   5 %".
            string share = string.Format("Pine {0,3} %, Spruce {1,3} %, Broadleaf {2,3} %", StemNumPine, StemNumSpruce, StemNumBroadleaf);
            _standData.Data.Add(new Custom.DataType.Variable("SpeciesShareBefore", "Species share before thinning", share));
            _standData.Data.Add(new Custom.DataType.Variable("MeanDiameterBefore", "Mean diameter before thinning", "cm", MeanDiameter));
            _standData.Data.Add(new Custom.DataType.Variable("ThinningIntensity", "Thinning intensity", "%", ThinnIntensity));
            share = string.Format("Pine {0,3} %, Spruce {1,3} %, Broadleaf {2,3} %", StemNumPineAfter, StemNumSpruceAfter, StemNumBroadleafAfter);
            _standData.Data.Add(new Custom.DataType.Variable("SpeciesShareAfter", "Species share after thinning", share));
            _standData.Data.Add(new Custom.DataType.Variable("MeanDiameterAfter", "Mean diameter after thinning", "cm", MeanDiameterAfter));
            return _standData;
        }
        /// <summary>
        /// Like GatherStandData, this refills and returns the shared table instance. Its rows
        /// depend on the harvester size and the sale location.
        /// </summary>
        public TableData GatherLogisticData() {
            _logisticData.Data.Clear();
            _logisticData.Data.Add(new Custom.DataType.Variable("ForwardingDistance", "Forwarding distance", "m", ForwardingDist));
            _logisticData.Data.Add(new Custom.DataType.Variable("ForwarderCost", "Forwarder cost", ForwarderCostUnit, ForwarderUnitCost));
            _logisticData.Data.Add(new Custom.DataType.Variable("BiomassPrice", "Biomass price", BioPriceUnit, BioPrice));
            // A Standard harvester reports its cutting method; other sizes report the
            // small-machine productivity instead.
            if (HarvesterSize == HarvesterSize.Standard)
            {
                if (CuttingMethod == CuttingMethod.WholeTrees)
                {
                    _logisticData.Data.Add(new Custom.DataType.Variable("HarvestingMethod", "Harvesting method", "Whole trees"));
                }
                else
                {
                    _logisticData.Data.Add(new Custom.DataType.Variable("HarvestingMethod", "Harvesting method", "Delimbed wood"));
                }
            }
            else {
                _logisticData.Data.Add(new Custom.DataType.Variable("SmallHarvesterProductivity", "Small machine productivity", "m³ f/G15 - h", SmallMachineProductivity));
            }
            _logisticData.Data.Add(new Custom.DataType.Variable("HarvesterCost", "Harvester cost", HarvesterCostUnit, HarvesterCost));
            // Distance, transporter cost and chipping cost are listed for every plant-gate sale,
            // loose or chipped.
            if (SaleLocation != SaleLocation.Roadside)
            {
                _logisticData.Data.Add(new Custom.DataType.Variable("DistanceToPlant", "Distance to the gate", "km", DistanceToPlantGate));
                _logisticData.Data.Add(new Custom.DataType.Variable("TransporterCost", "Transporter cost", TransporterCostUnit, TransporterCost));
                _logisticData.Data.Add(new Custom.DataType.Variable("ChippingCost", "Chipping cost", ChippingUnitCostUnit, ChippingUnitCost));
            }
            return _logisticData;
        }
        #endregion

    }
}
