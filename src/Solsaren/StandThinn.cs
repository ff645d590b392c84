/*
 * Models one thinning of a stand. It holds the species shares before and after thinning, the
 * thinning intensity and the mean diameters, and from these it works out the harvested biomass,
 * the revenue and the cost rows. Share inputs are Integer objects built with ValidateShare or
 * ValidateShareAfter as their handler. These handlers sum the three species, flag totals outside
 * 95–100 and update IsValid through DataValid. CalculateBiomass sets ExtractableBiomass, which
 * CalculateRevenue and CalculateCost then read, and CalculateCost copies the Revenue left by
 * CalculateRevenue into its table. GatherStandData and GatherLogisticData refill two reusable
 * summary tables.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Custom.DataType;
using BiomassFunction = Forest.Model.Stand.BiomassFunction;
using Custom.TableData;
using Forest;

namespace Solsaren
{ 
    public class StandThinn : Stand
    {
        #region Field
        /// <summary>
        /// Share inputs before thinning, as whole percentages. Each is created on first use by its
        /// matching IC property, but the plain int getters read these fields directly.
        /// </summary>
        private Integer _stemNumPineIC;
        private Integer _stemNumSpruceIC;
        private Integer _stemNumBroadleafIC;
        private Integer _totalStemNum;

        /// <summary>
        /// Share inputs after thinning, validated by ValidateShareAfter instead of ValidateShare.
        /// </summary>
        private Integer _stemNumPineAfterIC;
        private Integer _stemNumSpruceAfterIC;
        private Integer _stemNumBroadleafAfterIC;
        private Integer _totalStemNumAfter;

        private double _meanDiameterAfter;
        /// <summary>
        /// Percentage of stems removed. StemTotalAfter, MeanDiameterRemoved and CalculateBiomass
        /// all scale by it.
        /// </summary>
        private int _thinnIntensity;


        /// <summary>
        /// One instance each for the life of the stand. The Gather methods clear and refill them,
        /// so every call returns the same object.
        /// </summary>
        private readonly TableData _standData = new TableData("Stand Data");
        private readonly TableData _logisticData = new TableData("Economic Data");
        #endregion Field

        #region Method Overide
        /// <summary>
        /// Biomass per removed stem is computed from the removed trees' mean diameter. It is
        /// multiplied by the number of removed stems of each species, and the sum fills a two-row
        /// table: per hectare and for the whole area.
        /// </summary>
        public override void CalculateBiomass()
        {
            // A single representative stem carries the removed-tree mean diameter, so every
            // removed tree of a species gets the same per-stem biomass.
            var stem = new Forest.Stem() { DBH = MeanDiameterRemoved };
            double bm;
            double bAdd;
            
            // Per-stem biomass is refreshed for every species with stems before thinning, also when
            // all of it is removed. A species with none keeps whatever value the Biomass array
            // already holds, and that value still enters the sum below.
            if (StemNumPine != 0)
            {
                // Pine per-stem biomass combines three Marklund pine functions, the second
                // subtracted, all evaluated on the same stem.
                bm = BiomassFunction.MarklundPine13(stem) - BiomassFunction.MarklundPine17(stem) + BiomassFunction.MarklundPine21(stem);
                bAdd = BiomassFunction.MarklundPine1(stem) * 0.05;//Additional biomass, 5% of stem wood biomass.
                // The cast truncates toward zero, so each species slot keeps a whole number of
                // units per stem.
                Biomass[(int)Trees.Pine] = (int)(bm + bAdd);
            }
            if (StemNumSpruce != 0)
            {
                bm = BiomassFunction.MarklundSpruce11(stem) - BiomassFunction.MarklundSpruce15(stem) + BiomassFunction.MarklundSpruce19(stem);
                bAdd = BiomassFunction.MarklundSpruce1(stem) * 0.05;
                Biomass[(int)Trees.Spruce] = (int)(bm + bAdd);
            }
            if (StemNumBroadleaf != 0)
            {
                // Broadleaf uses the sum of two birch functions, with no subtraction.
                bm = (BiomassFunction.MarklundBirch11(stem) + BiomassFunction.MarklundBirch15(stem)) ;
                bAdd = BiomassFunction.MarklundBirch1(stem) * 0.05;
                Biomass[(int)Trees.Broadleaf] = (int)(bm + bAdd);
            }
            int num = StemTotal;
            // Stems left after thinning, truncated. Example: 2000 stems at intensity 40 gives
            // 2000·60·0.01 = 1200.
            int remStemNum = (int)(StemTotal * (100 - ThinnIntensity) * 0.01);

            // Removed stems of a species: its stems before minus its stems after. Example: 2000
            // stems with 60 % pine before, and 1200 left with 50 % pine, gives 1200 − 600 = 600
            // removed pine stems.
            int remPineStemNumTotal = (int)(num * StemNumPine * 0.01 - remStemNum * StemNumPineAfter * 0.01);
            int remSpruceStemNumTotal = (int)(num * StemNumSpruce * 0.01 - remStemNum * StemNumSpruceAfter * 0.01);
            int remBroadleafStemNumTotal = (int)(num * StemNumBroadleaf * 0.01 - remStemNum * StemNumBroadleafAfter * 0.01);
            
            // Removed stems times per-stem biomass, summed over species and scaled by 0.001. The
            // result is reported as tons DM per hectare.
            double extBiomass = (remPineStemNumTotal * Biomass[(int)Trees.Pine] + remSpruceStemNumTotal * Biomass[(int)Trees.Spruce] + remBroadleafStemNumTotal * Biomass[(int)Trees.Broadleaf]) * 0.001;

            //Update biomass table for 1 ha stand
            ExtractableBiomass = Math.Round(extBiomass, 1);
            
            // The table must be rebuilt first, because the lines below write into rows 0 and 1 by
            // index.
            InitializeExtractableBiomassTable();
            ExtractableBiomassTable.Data[0].Value1 = Math.Round(extBiomass, 1);
            // Columns 2–4 convert the dry-matter figure with the configured factors, in the same
            // order as the titles set in InitializeExtractableBiomassTable.
            ExtractableBiomassTable.Data[0].Value2 = Math.Round(extBiomass * Settings.CFGrotMWh, 1);
            ExtractableBiomassTable.Data[0].Value3 = Math.Round(extBiomass * Settings.CFGrotm3s, 1);
            ExtractableBiomassTable.Data[0].Value4 = Math.Round(extBiomass * Settings.CFGrotm3f, 1);

            // An area of exactly 1 is replaced by DefaultArea. Every whole-area figure in this
            // class uses the same rule.
            int currentArea = Area == 1 ? DefaultArea : Area;
            ExtractableBiomassTable.Data[1].Value1 = Math.Round(extBiomass * currentArea, 1);
            ExtractableBiomassTable.Data[1].Value2 = Math.Round(extBiomass * currentArea * Settings.CFGrotMWh, 1);
            ExtractableBiomassTable.Data[1].Value3 = Math.Round(extBiomass * currentArea * Settings.CFGrotm3s, 1);
            ExtractableBiomassTable.Data[1].Value4 = Math.Round(extBiomass * currentArea * Settings.CFGrotm3f, 1);
        }
        /// <summary>
        /// Always leaves exactly two zeroed rows, labelled "1 ha" and "&lt;area&gt; ha", and sets
        /// the four column titles from the BioUnit descriptions.
        /// </summary>
        private void InitializeExtractableBiomassTable()
        {
            if (ExtractableBiomassTable.Data.Count > 0)
            {
                ExtractableBiomassTable.Data.Clear();
            }
            ExtractableBiomassTable.Data.Add(new BiomassTable.TableRow("1 ha", 0, 0, 0, 0));
            int currentArea = Area == 1 ? DefaultArea : Area;
            ExtractableBiomassTable.Data.Add(new BiomassTable.TableRow(currentArea.ToString() + " ha", 0, 0, 0, 0));

            ExtractableBiomassTable.Title1 = EnumHelper.GetDescription(BioUnit.tonDM);
            ExtractableBiomassTable.Title2 = EnumHelper.GetDescription(BioUnit.MWh);
            ExtractableBiomassTable.Title3 = EnumHelper.GetDescription(BioUnit.m3loose);
            ExtractableBiomassTable.Title4 = EnumHelper.GetDescription(BioUnit.m3solid);
        }
        public string ExtractableBiomassQuantity
        {
            get
            {
                // One decimal place, taken from the value CalculateBiomass last stored.
                return string.Format("{0:0.0}", ExtractableBiomass) + "  tons DM/ha";
            }
        }
        public double ExtractedBiomass
        {
            get
            {
                // Alias for ExtractableBiomass. All extraction is assumed to be harvested, and
                // revenue and cost read this name.
                return ExtractableBiomass;
            }
        }

        /// <summary>
        /// Sets ForwardingTime and TransportingTime first, because the cost properties written
        /// below read them. Revenue is copied as it stands, so CalculateRevenue must run before
        /// this for the revenue rows to be current.
        /// </summary>
        public void CalculateCost()
        {
            // Both volume factors are for the DelimbedWood cutting method. Forwarding always uses
            // solid volume.
            var factor = Settings.ConversionFactor(BioUnit.m3solid, CuttingMethod.DelimbedWood);
            var factor2 = Settings.ConversionFactor(BioUnit.m3loose, CuttingMethod.DelimbedWood);
            
            ForwardingTime = CalculateForwardingTime(ExtractedBiomass * factor);
            // Transport volume is loose when selling loose at the plant gate; otherwise it is
            // solid.
            double bioSale = SaleLocation == SaleLocation.PlantGateLoose ? factor2 : factor;
            TransportingTime = CalculateTransportingTime(ExtractedBiomass * bioSale);
            // Each cost gets a per-hectare column "ha1" and a whole-area column "ha2".
            CostTable.Update("forwarding", "ha1", ForwardingCost);
            CostTable.Update( "forwarding", "ha2", ForwardingCostTotal);
            CostTable.Update("chipping", "ha1", ChippingCost);
            CostTable.Update("chipping", "ha2", ChippingCostTotal);
            CostTable.Update("transport", "ha1", TransportingCost);
            CostTable.Update("transport", "ha2", TransportingCostTotal);
            var subTotal = ForwardingCost + ChippingCost + TransportingCost;
            var subTotalTotal = ForwardingCostTotal + ChippingCostTotal + TransportingCostTotal;
            CostTable.Update("subtotal", "ha1", subTotal);
            CostTable.Update("subtotal", "ha2", subTotalTotal);

            // Revenue is truncated to whole units before it enters the table, and net revenue is
            // computed from the truncated figures.
            var revenue = (int)Revenue;
            var revenueTotal = (int)RevenueTotal;
            CostTable.Update("Revenue", "ha1", revenue);
            CostTable.Update("Revenue", "ha2", revenueTotal);
            // Net revenue = revenue − (forwarding + chipping + transport). Example: 5000 − 3200 =
            // 1800 per hectare.
            CostTable.Update("Net revenue", "ha1", revenue - subTotal); 
            CostTable.Update("Net revenue", "ha2", revenueTotal - subTotalTotal);
        }

        public string ForwardingTimeText
        {
            get
            {
                // The en-GB culture fixes the decimal separator to a point, whatever the machine
                // culture is. The text always ends in four spaces.
                return string.Format(new CultureInfo("en-GB"), "{0:0.0}    ", ForwardingTime)??"";
            }
        }
        public int ForwardingCost
        {
            get
            {
                // Cost per hectare: forwarding time times forwarder unit cost, truncated.
                return (int)(ForwardingTime * ForwarderUnitCost);
            }
        }

        public int ForwardingCostTotal
        {
            get
            {
                int currentArea = Area == 1 ? DefaultArea : Area;
                // The total is the truncated per-hectare cost times the area, so truncation loss
                // grows with the area.
                return ForwardingCost * currentArea;
            }
        }
        
        public int ChippingCost
        {
            get
            {
                // Chipping is charged only when the sale is chips at the plant gate. It is priced
                // per unit of extracted biomass, not per hour.
                if (SaleLocation != SaleLocation.PlantGateChip) return 0;
                return (int)(ExtractedBiomass * ChippingUnitCost);
            }
        }

        public int ChippingCostTotal
        {
            get
            {
                int currentArea = Area == 1 ? DefaultArea : Area;
                return ChippingCost * currentArea;
            }
        }

        public int TransportingCost
        {
            get
            {
                // Sold at the roadside the biomass is not transported, so transport costs
                // nothing.
                if (SaleLocation == SaleLocation.Roadside) return 0;
                // Time from CalculateTransportingTime times transporter cost, truncated.
                return (int)(TransportingTime * TransporterCost);
            }
        }

        public int TransportingCostTotal
        {
            get
            {
                int currentArea = Area == 1 ? DefaultArea : Area;
                return TransportingCost * currentArea;
            }
        }

        /// <summary>
        /// Turns the price unit text into a BioUnit, converts the extracted biomass into that unit
        /// and multiplies by the price.
        /// </summary>
        public void CalculateRevenue()
        {
            var biomass = ExtractedBiomass;
            string priceUnit = BioPriceUnit;
            // Removing whitespace and replacing "m³" with "m3" lets a text such as "m³ solid"
            // become "m3solid" for Enum.Parse. A text matching no BioUnit name makes Enum.Parse
            // throw.
            priceUnit = Regex.Replace(priceUnit, @"\s+", ""); // remove whitespace
            priceUnit = Regex.Replace(priceUnit, "m³", "m3");
            var bioUnit = (BioUnit)Enum.Parse(typeof(BioUnit), priceUnit);
            var factor = Settings.ConversionFactor(bioUnit, CuttingMethod.DelimbedWood);
            // Revenue per hectare. RevenueTotal scales it by the area.
            Revenue = BioPrice * (biomass * factor);
        }

        public string RevenueThinnText
        {
            get
            {
                // No decimals, so the value is rounded by the format rather than truncated.
                return string.Format("{0:0}", Revenue) ?? "";
            }
        }

        public double RevenueTotal
        {
            get
            {
                int currentArea = Area == 1 ? DefaultArea : Area;
                return Revenue * currentArea;
            }
        }

        /// <summary>
        /// Reads the backing field directly, so StemNumPineIC must have been touched once before
        /// this getter runs. The setter does this through StemNumPineIC.
        /// </summary>
        public int StemNumPine
        {
            get { return _stemNumPineIC.Value; }
            set 
            {
                // The mix array mirrors the share entered. The before and after setters both write
                // the same Mix slot, so it holds whichever was set last.
                if (value != StemNumPineIC.Value)
                {
                    StemNumPineIC.Value = value;
                    Mix[(int)Trees.Pine] = value;
                    OnPropertyChanged("StemNumPine");
                }
            }
        }
        public Integer StemNumPineIC
        {
            get
            {
                // Created on first access with ValidateShare as its handler and "Share" as its
                // group, which is the group ValidateShare acts on.
                if (_stemNumPineIC == null)
                {
                    _stemNumPineIC = new Integer(Trees.Pine.ToString(), "Share", ValidateShare);
                }
                return _stemNumPineIC;
            }
        }
        public int StemNumSpruce
        {
            get { return _stemNumSpruceIC.Value; }
            set 
            {
                if (value != StemNumSpruceIC.Value)
                {
                    StemNumSpruceIC.Value = value;
                    Mix[(int)Trees.Spruce] = value;
                    OnPropertyChanged("StemNumSpruce");
                }
            }
        }
        public Integer StemNumSpruceIC
        {
            get
            {
                if (_stemNumSpruceIC == null)
                {
                    _stemNumSpruceIC = new Integer(Trees.Spruce.ToString(), "Share", ValidateShare);
                }
                return _stemNumSpruceIC;
            }
        }
        public int StemNumBroadleaf
        {
            get { return _stemNumBroadleafIC.Value; }
            set 
            {
                if (value != StemNumBroadleafIC.Value)
                {
                    StemNumBroadleafIC.Value = value;
                    Mix[(int)Trees.Broadleaf] = value;
                    OnPropertyChanged("StemNumBroadleaf");
                }
            }
        }
        public Integer StemNumBroadleafIC
        {
            get
            {
                if (_stemNumBroadleafIC == null)
                {
                    _stemNumBroadleafIC = new Integer(Trees.Broadleaf.ToString(), "Share", ValidateShare);
                }
                return _stemNumBroadleafIC;
            }
        }
        /// <summary>
        /// Built without a handler. It is written only by ValidateShare and serves as the place
        /// where the before-thinning sum warning is shown.
        /// </summary>
        public Integer TotalStemNum
        {
            get
            {
                if (_totalStemNum == null)
                {
                    _totalStemNum = new Integer("TotalStemNum", "Share");
                }
                return _totalStemNum;
            }
        }

        public int StemTotalAfter
        {
            get
            {
                // Same formula as the remaining stem count in CalculateBiomass, truncated.
                // ThinnIntensity's setter raises its change notification.
                return (int)(StemTotal * (100 - ThinnIntensity) * 0.01);
            }
        }

        public int StemNumPineAfter
        {
            get { return _stemNumPineAfterIC.Value; }
            // Like the before-thinning setters, this writes the same Mix slot, so Mix shows
            // whichever share was set last.
            set
            {
                if (value != StemNumPineAfterIC.Value)
                {
                    StemNumPineAfterIC.Value = value;
                    Mix[(int)Trees.Pine] = value;
                    OnPropertyChanged("StemNumPineAfter");
                }
            }
        }
        public Integer StemNumPineAfterIC
        {
            get
            {
                if (_stemNumPineAfterIC == null)
                {
                    // Shares the name and group of the before-thinning pine input, and the two are
                    // told apart only by their handler.
                    _stemNumPineAfterIC = new Integer(Trees.Pine.ToString(), "Share", ValidateShareAfter);
                }
                return _stemNumPineAfterIC;
            }
        }
        public int StemNumSpruceAfter
        {
            get { return _stemNumSpruceAfterIC.Value; }
            set
            {
                if (value != StemNumSpruceAfterIC.Value)
                {
                    StemNumSpruceAfterIC.Value = value;
                    Mix[(int)Trees.Spruce] = value;
                    OnPropertyChanged("StemNumSpruceAfter");
                }
            }
        }
        public Integer StemNumSpruceAfterIC
        {
            get
            {
                if (_stemNumSpruceAfterIC == null)
                {
                    _stemNumSpruceAfterIC = new Integer(Trees.Spruce.ToString(), "Share", ValidateShareAfter);
                }
                return _stemNumSpruceAfterIC;
            }
        }
        public int StemNumBroadleafAfter
        {
            get { return _stemNumBroadleafAfterIC.Value; }
            set
            {
                if (value != StemNumBroadleafAfterIC.Value)
                {
                    StemNumBroadleafAfterIC.Value = value;
                    Mix[(int)Trees.Broadleaf] = value;
                    OnPropertyChanged("StemNumBroadleafAfter");
                }
            }
        }
        public Integer StemNumBroadleafAfterIC
        {
            get
            {
                if (_stemNumBroadleafAfterIC == null)
                {
                    _stemNumBroadleafAfterIC = new Integer(Trees.Broadleaf.ToString(), "Share", ValidateShareAfter);
                }
                return _stemNumBroadleafAfterIC;
            }
        }
        public Integer TotalStemNumAfter
        {
            get 
            {
                if (_totalStemNumAfter == null)
                {
                    _totalStemNumAfter = new Integer("TotalStemNumAfter", "Share");
                }
                return _totalStemNumAfter;
            }
        }

        /// <summary>
        /// Recomputes the before-thinning total when one species changes. It uses the event's
        /// NewValue for that species and the stored values for the other two, then records the
        /// 95–100 check on TotalStemNum and on the stand's WarningMessage.
        /// </summary>
        private void ValidateShare(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(Integer))
            {
                var amessage = e as Integer.NewValueEvent;
                string name = amessage.Name;

                if (amessage.Group == "Share")
                {
                    if (name == Forest.Trees.Pine.ToString())
                    {
                        // Example: a new pine share of 60 with spruce 35 and broadleaf 3 gives a
                        // total of 98.
                        TotalStemNum.Value = amessage.NewValue + StemNumSpruceIC.Value + StemNumBroadleafIC.Value;
                    }
                    if (name == Forest.Trees.Spruce.ToString())
                    {
                        TotalStemNum.Value = StemNumPineIC.Value + amessage.NewValue + StemNumBroadleafIC.Value;
                    }
                    if (name == Forest.Trees.Broadleaf.ToString())
                    {
                        TotalStemNum.Value = StemNumPineIC.Value + StemNumSpruceIC.Value + amessage.NewValue;
                    }

                    // A null message means the total is valid and clears the warning.
                    string tempMess = CheckShare(TotalStemNum.Value);
                    TotalStemNum.HasWarning = tempMess != null;
                    TotalStemNum.WarningMessage = tempMess;
                    WarningMessage = tempMess;
                    DataValid();

                }

            }
        }

        /// <summary>
        /// Accepts 95 to 100 inclusive. Example: 98 passes and 93 fails, both bounds giving the
        /// same text.
        /// </summary>
        private string CheckShare(int num)
        {
            if (num > 100)
            {
                return "Unreasonably share. Valid value 95-100";
            }
            if (num < 95)
            {
                return "Unreasonably share. Valid value 95-100";
            }
            return null;
        }
        /// <summary>
        /// Same summing and range check for the after-thinning shares. Each species also gets a
        /// warning when it has a positive share after thinning but none before. This method does
        /// not set the stand-level WarningMessage.
        /// </summary>
        private void ValidateShareAfter(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(Integer))
            {
                var amessage = e as Integer.NewValueEvent;
                string name = amessage.Name;
                string group = amessage.Group;
                string message = "specify stem number before thinning or set stem number after thinning " +
                                 " equal to zero.";
                if (group == "Share")
                {
                    //Pine
                    if (name == Forest.Trees.Pine.ToString())
                    {
                        // A share of 0 after thinning clears the warning even when the share
                        // before was 0.
                        if (amessage.NewValue > 0 & StemNumPineIC.Value == 0)
                        {
                            StemNumPineAfterIC.HasWarning = true;
                            StemNumPineAfterIC.WarningMessage = message;
                        }
                        else
                        {
                            StemNumPineAfterIC.HasWarning = false;
                            StemNumPineAfterIC.WarningMessage = null;
                        }
                        // The changed species contributes its NewValue; the other two contribute
                        // their stored values.
                        TotalStemNumAfter.Value = amessage.NewValue + StemNumSpruceAfterIC.Value + StemNumBroadleafAfterIC.Value;
                    }
                    //Spruce
                    if (name == Forest.Trees.Spruce.ToString())
                    {
                        if (amessage.NewValue > 0 & StemNumSpruceIC.Value == 0)
                        {
                            StemNumSpruceAfterIC.HasWarning = true;
                            StemNumSpruceAfterIC.WarningMessage = message;
                        }
                        else
                        {
                            StemNumSpruceAfterIC.HasWarning = false;
                            StemNumSpruceAfterIC.WarningMessage = null;
                        }
                        TotalStemNumAfter.Value = StemNumPineAfterIC.Value + amessage.NewValue + StemNumBroadleafAfterIC.Value;
                    }
                    //Broadleaf
                    if (name == Forest.Trees.Broadleaf.ToString())
                    {
                        if (amessage.NewValue > 0 & StemNumBroadleafIC.Value == 0)
                        {
                            StemNumBroadleafAfterIC.HasWarning = true;
                            StemNumBroadleafAfterIC.WarningMessage = message;
                        }
                        else
                        {
                            StemNumBroadleafAfterIC.HasWarning = false;
                            StemNumBroadleafAfterIC.WarningMessage = null;
                        }
                        TotalStemNumAfter.Value = StemNumPineAfterIC.Value + StemNumSpruceAfterIC.Value + amessage.NewValue;
                    }
                    string tempMess = CheckShare(TotalStemNumAfter.Value);
                    TotalStemNumAfter.HasWarning = tempMess != null;
                    TotalStemNumAfter.WarningMessage = tempMess;
                    DataValid();
                }
            }
        }

        /// <summary>
        /// The stand is valid only when neither total carries a warning. IsValid is assigned only
        /// when it changes.
        /// </summary>
        private void DataValid()
        {
            bool isvalid = true;
            if (TotalStemNum.HasWarning | TotalStemNumAfter.HasWarning)
            {
                isvalid = false;
            }
            if (IsValid != isvalid) IsValid = isvalid;
        }

        /// <summary>
        /// Left out of XML serialization, so it must be recomputed through the validators after
        /// loading.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsValid { get; set; }
        public string WarningMessage { get; set; }

        public double MeanDiameterAfter
        {
            get { return _meanDiameterAfter; }
            set
            {
                if (value != _meanDiameterAfter)
                {
                    _meanDiameterAfter = value;
                    OnPropertyChanged("MeanDiameterAfter");
                }
            }
        }
        public double MeanDiameterRemoved
        {
            get
            {
                // Removed-tree mean diameter from the quadratic-mean balance: D² before = p·Dr² +
                // (1−p)·Da², with p = intensity/100. Example: D=15, Da=16, intensity 40 gives
                // sqrt((225 − 0.6·256)/0.4) = sqrt(178.5) ≈ 13.4 cm. Intensity 0 removes no tree
                // and gives 0, and Da too large for D gives the root of a negative number (NaN).
                if (ThinnIntensity == 0) return 0;
                return Math.Sqrt((Math.Pow(MeanDiameter, 2) - (1 - 0.01 * ThinnIntensity) * Math.Pow(MeanDiameterAfter, 2)) / (0.01 * ThinnIntensity));
            }
        }
        public int ThinnIntensity
        {
            get { return _thinnIntensity; }
            // Also raises StemTotalAfter, because that value is derived from the intensity.
            set 
            {
                if (value != _thinnIntensity)
                {
                    _thinnIntensity = value;
                    OnPropertyChanged("ThinnIntensity");
                    OnPropertyChanged("StemTotalAfter");
                }
            }
        } 
        
        #endregion Property StandInfo
        
        public override double CalculateForwardingTime(double V)
        {
            // The value returned for V and the forwarding distance is multiplied by V itself.
            return Forest.Model.Operations.Forwarding.ThinnForwardingTime(V, ForwardingDist) * V;
        }

        public override double CalculateTransportingTime(double UT)
        {
            // The capacity passed to the transport model is 36 for chip sales at the plant gate
            // and 96 otherwise.
            int capacity = SaleLocation == SaleLocation.PlantGateChip ? 36 : 96;
            return Forest.Model.Operations.Transporting.TransportingTime(UT, DistanceToPlantGate, capacity);
        }

        #region Member Methods

        /// <summary>
        /// Clears and refills the shared stand table in a fixed row order, so repeated calls do not
        /// add duplicate rows.
        /// </summary>
        public TableData GatherStandData()
        {
            _standData.Data.Clear();

            _standData.Data.Add(new Variable("Area", "Area", "ha", Area)); 
            _standData.Data.Add(new Variable("Age", "Age", "year",Age)); 
            _standData.Data.Add(new Variable("StemBefore", "Stem numbers before thinning", "stems/ha", StemTotal)); 
            // Each share is right-aligned in three characters, for example "Pine  60 %, Spruce  35
            // %, Broadleaf   3 %".
            string str = string.Format("Pine {0,3} %, Spruce {1,3} %, Broadleaf {2,3} %", StemNumPine, StemNumSpruce, StemNumBroadleaf);
            _standData.Data.Add(new Variable("SpeciesShareBefore", "Species share before thinning", str)); 
            _standData.Data.Add(new Variable("MeanDiameterBefore", "Mean diameter before thinning", "cm", MeanDiameter)); 
            _standData.Data.Add(new Variable("ThinningIntensity", "Thinning intensity", "%", ThinnIntensity)); 
            str = string.Format("Pine {0,3} %, Spruce {1,3} %, Broadleaf {2,3} %", StemNumPineAfter, StemNumSpruceAfter, StemNumBroadleafAfter);
            _standData.Data.Add(new Variable("SpeciesShareAfter", "Species share after thinning", str)); 
            _standData.Data.Add(new Variable("MeanDiameterAfter", "Mean diameter after thinning", "cm", MeanDiameterAfter)); 
            return _standData;
        }
        /// <summary>
        /// Always adds the forwarding and price rows. Distance, transporter and chipping rows are
        /// added only for plant-gate sales.
        /// </summary>
        public TableData GatherLogisticData()
        {
            _logisticData.Data.Clear();
            _logisticData.Data.Add(new Variable("ForwardingDistance", "Forwarding distance", "m", ForwardingDist)); 
            _logisticData.Data.Add(new Variable("ForwarderCost", "Forwarder cost", ForwarderCostUnit, ForwarderUnitCost));
            _logisticData.Data.Add(new Variable("BiomassPrice", "Biomass price", BioPriceUnit, BioPrice)); 
            // At the roadside there is no transport or chipping, so those rows are left
            // out.
            if (SaleLocation == SaleLocation.Roadside)
            {
                return _logisticData;
            }
            _logisticData.Data.Add(new Variable("DistanceToPlant", "Distance to the gate", "km", DistanceToPlantGate));
            _logisticData.Data.Add(new Variable("TransporterCost", "Transporter cost", TransporterCostUnit, TransporterCost)); 
            _logisticData.Data.Add(new Variable("Chipping", "Chipping cost", ChippingUnitCostUnit, ChippingUnitCost));
            return _logisticData;
        }
        #endregion
    }
}
