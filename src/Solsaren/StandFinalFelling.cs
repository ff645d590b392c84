using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Custom.DataType;
using Custom.TableData;
using Forest;
using Forest.Model.Operations;
using Forest.Model.Stand;

namespace Solsaren
{
	/// <summary>
	///     Represent a final felling stand in the Solsaren project.
	/// </summary>
	[Serializable]
	public class StandFinalFelling : Stand
	{
		#region Data

		/// <summary>Standing volume pine </summary>
		private Integer _volPineIC;

		/// <summary>Standing volume spruce </summary>
		private Integer _volSpruceIC;

		/// <summary>Standing volume broadleaf </summary>
		private Integer _volBroadleafIC;

		/// <summary>Total share of the stand, should be between 95 and 100</summary>
		private Integer _totalVolShare;

		/// <summary>The extract quota in percent</summary>
		private int _extractQuota;

		/// <summary>Forwarder Load TAG</summary>
		private string _forwarderLoadTag;

		/// <summary>The stand data table</summary>
		private readonly TableData _standData = new TableData("Stand Data");

		/// <summary>The logistic data table</summary>
		private readonly TableData _logisticData = new TableData("Economic Data");

		#endregion Data

		/// <summary>The calculation of the extractable biomass.</summary>
		public override void CalculateBiomass()
		{
			// Only the "Vol" branch ever runs; "Age" is kept as a second method that scales BEF
			// fractions by stand volume and the species mix.
			string method = "Vol";
			double biomassAvailable = 0;
			switch (method)
			{
				case "Age":
					BiomassFraction pinefraction = BiomassAllocationFraction.BEF(Trees.Pine.ToString(), Age);
					BiomassFraction sprucefraction = BiomassAllocationFraction.BEF(Trees.Spruce.ToString(), Age);
					BiomassFraction broadleaffraction = BiomassAllocationFraction.BEF(Trees.Broadleaf.ToString(), Age);
					// Only 5 % of the stem counts as residue, and all branches and bark count. Mix
					// holds percentages, so 0.01 * Mix[i] is the species share of Vol.
					biomassAvailable = (0.05 * pinefraction.Stem + pinefraction.Branches +
					                    pinefraction.Bark) * Vol * 0.01 * Mix[0];
					biomassAvailable += (0.05 * sprucefraction.Stem + sprucefraction.Branches +
					                     sprucefraction.Bark) * Vol * 0.01 * Mix[1];
					biomassAvailable += (0.05 * broadleaffraction.Stem + broadleaffraction.Branches +
					                     broadleaffraction.Bark) * Vol * 0.01 * Mix[2];
					break;
				case "Vol":
					// The species volume is cut to an int before the lookup. With Vol 250 and
					// Mix[0] 33, 82.5 m³ becomes 82.
					BiomassFraction pine = BiomassAllocationFraction.Biomass(Trees.Pine.ToString(),
						(int)(Vol * 0.01 * Mix[0]));
					BiomassFraction spruce = BiomassAllocationFraction.Biomass(Trees.Spruce.ToString(),
						(int)(Vol * 0.01 * Mix[1]));
					BiomassFraction broadleaf = BiomassAllocationFraction.Biomass(Trees.Broadleaf.ToString(),
						(int)(Vol * 0.01 * Mix[2]));
					biomassAvailable = 0.05 * pine.Stem + pine.Branches + pine.Bark;
					biomassAvailable += 0.05 * spruce.Stem + spruce.Branches + spruce.Bark;
					biomassAvailable += 0.05 * broadleaf.Stem + broadleaf.Branches + broadleaf.Bark;
					break;
			}
			// ExtractableBiomass is rounded, but the table rows below use the unrounded sum, so
			// they can differ from ExtractableBiomass times a factor in the last decimal.
			ExtractableBiomass = Math.Round(biomassAvailable, 1);
			// The table has to be rebuilt before Data[0] and Data[1] are written, because those
			// rows only exist after initialization.
			InitializeExtractableBiomassTable();
			ExtractableBiomassTable.Data[0].Value1 = Math.Round(biomassAvailable, 1);
			ExtractableBiomassTable.Data[0].Value2 = Math.Round(biomassAvailable * Settings.CFGrotMWh,1);
			ExtractableBiomassTable.Data[0].Value3 = Math.Round(biomassAvailable * Settings.CFGrotm3s,1);
			ExtractableBiomassTable.Data[0].Value4 = Math.Round(biomassAvailable * Settings.CFGrotm3f,1);

			// An Area of 1 is treated as "use the default". Every total in this class uses the
			// same rule, so a real 1 ha stand is reported at DefaultArea.
			int area = Area == 1 ? DefaultArea : Area;
			ExtractableBiomassTable.Data[1].Value1 = Math.Round(biomassAvailable * area,1);
			ExtractableBiomassTable.Data[1].Value2 = Math.Round(biomassAvailable * area * Settings.CFGrotMWh,1);
			ExtractableBiomassTable.Data[1].Value3 = Math.Round(biomassAvailable * area * Settings.CFGrotm3s,1);
			ExtractableBiomassTable.Data[1].Value4 = Math.Round(biomassAvailable * area * Settings.CFGrotm3f,1);
		}
		
		/// <summary>
		/// Initializes the extractable biomass table.
		/// </summary>
		private void InitializeExtractableBiomassTable()
		{
			// Clearing before adding keeps exactly two rows. Without it, repeated calculations
			// would pile up rows, and indices 0 and 1 would point at stale ones.
			if (ExtractableBiomassTable.Data.Count > 0)
			{
				ExtractableBiomassTable.Data.Clear();
			}

			// Set first row 
			ExtractableBiomassTable.Data.Add(new BiomassTable.TableRow("1 ha", 0, 0, 0, 0));

			// This must use the same area rule as CalculateBiomass so the row label matches the
			// values written into it.
			int area = Area == 1 ? DefaultArea : Area;
			ExtractableBiomassTable.Data.Add(new BiomassTable.TableRow($"{area} ha",0,0,0,0));

			ExtractableBiomassTable.Title1 = EnumHelper.GetDescription(BioUnit.tonDM);
			ExtractableBiomassTable.Title2 = EnumHelper.GetDescription(BioUnit.MWh);
			ExtractableBiomassTable.Title3 = EnumHelper.GetDescription(BioUnit.m3loose);
			ExtractableBiomassTable.Title4 = EnumHelper.GetDescription(BioUnit.m3solid);
		} 

		/// <summary>Gets the extractable biomass quantity.</summary>
		/// <value>The extractable biomass quantity.</value>
		public string ExtractableBiomassQuantity => $"{ExtractableBiomass:0.0} tons DM/ha";

		/// <summary>Gets the extracted biomass.</summary>
		/// <value>The extracted biomass.</value>
		public double ExtractedBiomass => ExtractableBiomass * ExtractQuota / 100;

		/// <summary>Calculates the revenue.</summary>
		public void CalculateRevenue()
		{
			double biomass = ExtractedBiomass;
			string priceunit = BioPriceUnit;
			// Whitespace is stripped and "m³" becomes "m3" so the display unit text matches a
			// BioUnit member name. Enum.Parse throws on any text that still does not match.
			priceunit = Regex.Replace(Regex.Replace(priceunit, @"\s+", ""), @"m³", "m3");

			BioUnit unit = (BioUnit)Enum.Parse(typeof(BioUnit), priceunit);
			// The factor comes from the DelimbedWood method no matter what, so the revenue is
			// priced as delimbed wood residue.
			double convertionfactor = Settings.ConversionFactor(unit, CuttingMethod.DelimbedWood);
			// ExtractedBiomass is tons DM/ha, so Revenue is per hectare. RevenueTotal scales it by
			// area.
			Revenue = BioPrice * (biomass * convertionfactor);
		}

		/// <summary>Gets the revenue.</summary>
		/// <value>The revenue.</value>
		public string RevenueText => $"{Revenue:0}";

		/// <summary>
		/// Gets the total revenue.
		/// </summary>
		/// <value>
		/// The total revenue.
		/// </value>
		public double RevenueTotal
		{
			get
			{
				int area = Area == 1 ? DefaultArea : Area;
				return Revenue * area;
			}
		}

		/// <summary>Calculates the cost.</summary>
		public void CalculateCost()
		{
			double conversionfactorcutting = Settings.ConversionFactor(BioUnit.m3solid, CuttingMethod.DelimbedWood);
			double conversionfactorcuttingloose = Settings.ConversionFactor(BioUnit.m3loose, CuttingMethod.DelimbedWood);

			// Forwarding works on solid volume (m³ f). Transport uses loose volume only when
			// selling loose at the plant gate.
			ForwardingTime = CalculateForwardingTime(ExtractedBiomass * conversionfactorcutting);
			double cuttingloc = SaleLocation == SaleLocation.PlantGateLoose ? conversionfactorcuttingloose : conversionfactorcutting;
			TransportingTime = CalculateTransportingTime(ExtractedBiomass * cuttingloc);

			// Each cost is truncated to int before summing, so a subtotal can be a few units below
			// the sum of the unrounded costs.
			int subTot = ForwardingCost + ChippingCost + TransportingCost;
			int subTotTot = ForwardingCostTotal + ChippingCostTotal + TransportingCostTotal;

			// Fill CostTable!
			CostTable.Update("forwarding", "ha1", ForwardingCost);
			CostTable.Update("forwarding", "ha2", ForwardingCostTotal);

			CostTable.Update("chipping", "ha1", ChippingCost);
			CostTable.Update("chipping", "ha2", ChippingCostTotal);

			CostTable.Update("transport", "ha1", TransportingCost);
			CostTable.Update("transport", "ha2", TransportingCostTotal);

			CostTable.Update("subtotal", "ha1", subTot);
			CostTable.Update("subtotal", "ha2", subTotTot);

			// Revenue is truncated toward zero, not rounded, before net revenue is taken.
			int rev_value = (int)Revenue;
			int rev_total_value = (int)RevenueTotal;
			CostTable.Update("Revenue", "ha1", rev_value);
			CostTable.Update("Revenue", "ha2", rev_total_value);

			// Net revenue equals revenue minus the forwarding, chipping and transport subtotal.
			CostTable.Update("Net revenue", "ha1", rev_value - subTot);
			CostTable.Update("Net revenue", "ha2", rev_total_value - subTotTot);
		}

		/// <summary>Gets the forwarding time.</summary>
		/// <value>The forwarding time.</value>
		public string ForwardingTimeText => string.Format(CultureInfo.GetCultureInfo("en-GB"), "{0:0.0}     ", ForwardingTime);

		/// <summary>
		/// Gets the forwarding cost.
		/// </summary>
		/// <value>
		/// The forwarding cost.
		/// </value>
		public int ForwardingCost => (int)(ForwardingTime * ForwarderUnitCost);

		/// <summary>
		/// Gets the total forwarding cost.
		/// </summary>
		/// <value>
		/// The total forwarding cost.
		/// </value>
		public int ForwardingCostTotal
		{
			get
			{
				int area = Area == 1 ? DefaultArea : Area;
				// Area is multiplied in before the truncation, unlike ChippingCostTotal and
				// TransportingCostTotal, which multiply an already truncated per-hectare cost.
				// Those two totals can therefore run lower by up to (area - 1) units.
				return (int)(ForwardingTime * ForwarderUnitCost * area);
			}
		}

		/// <summary>Gets the chippingcost.</summary>
		/// <value>The chippingcost.</value>
		public int ChippingCost => SaleLocation != SaleLocation.PlantGateChip ? 0 : (int)(ExtractedBiomass * ChippingUnitCost);

		/// <summary>
		/// Gets the total chipping cost.
		/// </summary>
		/// <value>
		/// The total chippingcost.
		/// </value>
		public int ChippingCostTotal
		{
			get
			{
				int area = Area == 1 ? DefaultArea : Area;
				return ChippingCost * area;
			}
		}

		/// <summary>Gets the transportercost.</summary>
		/// <value>The transportercost.</value>
		public int TransportingCost => SaleLocation == SaleLocation.Roadside ? 0 : (int)(TransportingTime * TransporterCost);

		/// <summary>
		/// Gets the total transporter cost.
		/// </summary>
		/// <value>
		/// The total transportercost.
		/// </value>
		public int TransportingCostTotal
		{
			get
			{
				int area = Area == 1 ? DefaultArea : Area;
				return TransportingCost * area;
			}
		}

		/// <summary>
		///     Gets or sets the volume pine.
		/// </summary>
		/// <value>
		///     The volume pine.
		/// </value>
		public int VolPine
		{
			// The IC object holds the value. Mix holds a copy of it for the biomass calculation,
			// so the setter has to update both.
			get => VolPineIC.Value;
			set
			{
				if (value == VolPineIC.Value)
				{
					return;
				}
				VolPineIC.Value = value;
				// Mix index 0 is pine, 1 is spruce and 2 is broadleaf, matching CalculateBiomass.
				Mix[0] = value;
				OnPropertyChanged("VolPine");
			}
		}

		/// <summary>
		/// Gets the volume pine ic.
		/// </summary>
		/// <value>
		/// The volume pine ic.
		/// </value>
		public Integer VolPineIC
		{
			get
			{
				if (_volPineIC == null)
				{
					// Lazy creation wires ValidateShare to every share change. The "Share" group
					// is what ValidateShare filters on.
					_volPineIC = new Integer(Trees.Pine.ToString(), "Share", ValidateShare);
				}
				return _volPineIC;
			}
		}

		/// <summary>
		///     Gets or sets the volume spruce.
		/// </summary>
		/// <value>
		///     The volume spruce.
		/// </value>
		public int VolSpruce
		{
			get => VolSpruceIC.Value;
			set
			{
				if (value == VolSpruceIC.Value)
				{
					return;
				}
				VolSpruceIC.Value = value;
				Mix[1] = value;
				OnPropertyChanged("VolSpruce");
			}
		}

		/// <summary>
		/// Gets the volume spruce ic.
		/// </summary>
		/// <value>
		/// The volume spruce ic.
		/// </value>
		public Integer VolSpruceIC
		{
			get
			{
				if (_volSpruceIC == null)
				{
					_volSpruceIC = new Integer(Trees.Spruce.ToString(), "Share", ValidateShare);
				}
				return _volSpruceIC;
			}
		}

		/// <summary>
		///     Gets or sets the volume Broadleaf.
		/// </summary>
		/// <value>
		///     The volume Broadleaf.
		/// </value>
		public int VolBroadleaf
		{
			get => VolBroadleafIC.Value;
			set
			{
				if (value == VolBroadleafIC.Value)
				{
					return;
				}
				VolBroadleafIC.Value = value;
				Mix[2] = value;
				OnPropertyChanged("VolBroadleaf");
			}
		}

		/// <summary>Gets the volume Broadleaf ic.</summary>
		/// <value>The volume Broadleaf ic.</value>
		public Integer VolBroadleafIC
		{
			get
			{
				if (_volBroadleafIC == null)
				{
					_volBroadleafIC = new Integer(Trees.Broadleaf.ToString(), "Share", ValidateShare);
				}
				return _volBroadleafIC;
			}
		}

		/// <summary>Gets the total volume share.</summary>
		/// <value>The total volume share.</value>
        public Integer TotalVolShare
        {
            get
            {
                if (_totalVolShare == null)
                {
                    // This one has no validator, so setting the total inside ValidateShare does
                    // not call it again.
                    _totalVolShare = new Integer("TotalVolShare", "Share");
                }
                return _totalVolShare;
            }
        }

		/// <summary>Validates the share.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">
		///     <see cref="EventArgs" />.
		/// </param>
		private void ValidateShare(object sender, EventArgs e)
		{
			if (sender.GetType() != typeof(Integer))
			{
				return;
			}

			// The event's new value is used for the species that changed, in case the IC Value is
			// not yet updated when the event fires.
			Integer.NewValueEvent newvalue = e as Integer.NewValueEvent;
			string id = newvalue.Name;

			if (newvalue.Group != "Share")
			{
				return;
			}

			if (id == Trees.Pine.ToString())
			{
				TotalVolShare.Value = newvalue.NewValue + VolSpruceIC.Value + VolBroadleafIC.Value;
			}
			else if (id == Trees.Spruce.ToString())
			{
				TotalVolShare.Value = VolPineIC.Value + newvalue.NewValue + VolBroadleafIC.Value;
			}
			else if (id == Trees.Broadleaf.ToString())
			{
				TotalVolShare.Value = VolPineIC.Value + VolSpruceIC.Value + newvalue.NewValue;
			}
			
			// A total between 95 and 100, inclusive, is accepted. Anything outside that range sets
			// the warning and marks the stand invalid.
			string warnMsg = CheckShare(TotalVolShare.Value);
			TotalVolShare.HasWarning = warnMsg != null;
			TotalVolShare.WarningMessage = warnMsg;
			WarningMessage = warnMsg;
			DataValid();
		}

		/// <summary>Checks the share.</summary>
		/// <param name="num">The number.</param>
		/// <returns></returns>
		private string CheckShare(int num)
		{
			if (num > 100)
			{
				return "Unreasonably share. Valid value 95-100";
			}
			return num < 95 ? "Unreasonably share. Valid value 95-100" : null;
		}

		/// <summary>Datas the valid.</summary>
		private void DataValid()
		{
			bool status = true;
			if (TotalVolShare.HasWarning)
			{
				status = false;
			}
			if (IsValid != status)
			{
				IsValid = status;
			}
		}

		/// <summary>Gets or sets the warning message.</summary>
		/// <value>The warning message.</value>
		public string WarningMessage { get; set; }

		/// <summary>Gets or sets a value indicating whether this instance is valid.</summary>
		/// <value>
		///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		[System.Xml.Serialization.XmlIgnore]
		public bool IsValid { get; set; }

		/// <summary>
		/// Gets or sets the extract quota.
		/// </summary>
		/// <value>
		/// The extract quota.
		/// </value>
		public int ExtractQuota
		{
			get => _extractQuota;
			set
			{
				if (_extractQuota != value)
				{
					_extractQuota = value;
					OnPropertyChanged("ExtractQuota");
				}
			}
		}

		/// <summary>
		/// Gets or sets the forwarder load tag.
		/// </summary>
		/// <value>
		///     The forwarder load tag.
		/// </value>
		public string ForwarderLoadTag
		{
			// When no tag has been set, it defaults to "Large16", and the numeric part of the tag
			// gives ForwarderLoad.
			get => _forwarderLoadTag ?? (_forwarderLoadTag = "Large16");

		    set
		    {
			    if (value == _forwarderLoadTag)
			    {
				    return;
			    }
			    _forwarderLoadTag = value;
			    // The change notification uses "ForwarderLoad", not "ForwarderLoadTag", so
			    // bindings to the derived load refresh.
			    OnPropertyChanged("ForwarderLoad");
		    }
		}

	    /// <summary>
        /// Gets the forwarder load.
        /// </summary>
        /// <value>
        ///     The forwarder load.
        /// </value>
        public double ForwarderLoad => Convert.ToDouble(Regex.Match(ForwarderLoadTag, @"[0-9]?[.[0-9]+]?").Value);

		/// <inheritdoc />
		public override double CalculateForwardingTime(double UT)
		{
			double dist = ForwardingDist;
			// The per-unit time from Forwarding is multiplied by UT to give the time for the whole
			// volume.
			return Forwarding.FinalFellingForwardingTime(UT, dist, ForwarderLoad) * UT;
		}

		/// <inheritdoc />
		public override double CalculateTransportingTime(double UT)
		{
			// Load capacity is 36 for chips at the plant gate and 96 otherwise. Its unit is
			// whatever Transporting.TransportingTime expects.
			int loadcap = SaleLocation == SaleLocation.PlantGateChip ? 36 : 96;
			double dist = DistanceToPlantGate;

			return Transporting.TransportingTime(UT, dist, loadcap);
		}

		/// <summary>
		/// Gathers all the available stand data and combines the result in new table.
		/// </summary>
		public TableData GatherStandData()
		{
			// The same table instance is cleared and refilled on each call, so callers holding a
			// reference see the new contents.
			_standData.Data.Clear();
			_standData.Data.Add(new Variable("Area", "Area", "ha", Area));
			_standData.Data.Add(new Variable("Age", "Age", "year", Age));
			_standData.Data.Add(new Variable("StandingVolume", "Standing volume", "m³ sk/ha", Vol));
			string str = string.Format("Pine {0,3} %, Spruce {1,3} %, Broadleaf {2,3} %", VolPine, VolSpruce, VolBroadleaf);
			_standData.Data.Add(new Variable("SpeciesShare", "Species share", str));
			_standData.Data.Add(new Variable("ExtractionRate", "Extraction rate", "%", ExtractQuota));
			return _standData;
		}

		/// <summary>
		/// Gathers the logistic data.
		/// </summary>
		public TableData GatherLogisticData()
		{
			_logisticData.Data.Clear();
			_logisticData.Data.Add(new Variable("ForwardingDistance", "Forwarding distance", "m", ForwardingDist));
			_logisticData.Data.Add(new Variable("ForwarderLoad", "Forwarder load", "m³ f", ForwarderLoad));
			_logisticData.Data.Add(new Variable("BiomassPrice", "Biomass price", BioPriceUnit, BioPrice));
			_logisticData.Data.Add(new Variable("ForwarderCost", "Forwarder cost", ForwarderCostUnit, ForwarderUnitCost));

			// Transport and chipping inputs are listed only when the sale is not at the roadside,
			// matching the cost rules above.
			if (SaleLocation != SaleLocation.Roadside)
			{
				_logisticData.Data.Add(new Variable("DistanceToPlant", "Distance to the gate", "km", DistanceToPlantGate));
				_logisticData.Data.Add(new Variable("TransporterCost", "Transporter cost", TransporterCostUnit, TransporterCost));
				_logisticData.Data.Add(new Variable("ChipingCost", "Chipping cost", ChippingUnitCostUnit, ChippingUnitCost));
			}

			return _logisticData;
		}
	}
}
