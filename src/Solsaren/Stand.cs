/*
 * Models a stand's harvest inputs and derives tree dimensions from them. Input setters raise
 * PropertyChanged only when the value changes. The SiteIndex and Mix setters also set the dominant
 * species, which picks the coefficients for mean diameter, bark, height and stem counts. The
 * on-bark mean diameter combines a mean production value, taken by reflection from a method named
 * after the species and then adjusted by species shares and SI, with a maximum volume curve for
 * that species and Age. Subclasses supply the biomass and time calculations, and each Stand owns
 * one biomass table and one cost table.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Reflection;
using Custom.TableData;

namespace Solsaren {

	/// <summary>
	/// Abstrakt klass som hanterar skörd inklusive transport.
	/// Här formeleras använda parametar, som kan variera från
	/// ett avverkningsobjekt till ett annat.
	/// </summary>
	[Serializable]
	public abstract class Stand : INotifyPropertyChanged {

		private Forest.SaleLocation _saleLocation;
		private bool _hasTransporting;
		private bool _isChipped;
		private int _bioPrice;
		private string _bioPriceUnit;
		private int _forwardingDist;
		private double _forwardingTime;
		private int _forwarderUnitCost;
		private string _forwarderCostUnit;
		private int _chippingUnitCost;
		private string _chippingUnitCostUnit;
		private int _distanceToPlantGate;
		private int _transporterCost;
		private string _transportCostUnit;

		#region insignifikanta fält

		/// <summary>
		/// Settings is left out of both binary and XML serialization, so a deserialized Stand has
		/// no Settings until one is assigned.
		/// </summary>
		[NonSerialized] [XmlIgnore()]
		public Setting Settings = null;      //Inställningar för landet
		#endregion

		#region indata

		private string _region;
		private int _area;
		private int _age;
		private int _vol;
		private int _stemTotal;
		private double _meanDiameter;
		private string _siteIndex;

		/// <summary>
		/// Stores a Forest.Trees value as int; within this class it is written only by the
		/// SiteIndex and Mix setters.
		/// </summary>
		private int _dominantTree;                    //Uppgiften om dominant träslag

		public abstract double CalculateForwardingTime(double UT);

		public abstract double CalculateTransportingTime(double UT);

		#region set / get

		public Forest.SaleLocation SaleLocation {

			get {
				return _saleLocation;
			}

			// Changing the sale location also resets HasTransporting and IsChipped: Roadside
			// means no transport, PlantGateLoose means no chipping.
			set {
				if (value != _saleLocation) {
					_saleLocation = value;
					HasTransporting = value != Forest.SaleLocation.Roadside;
					IsChipped = value != Forest.SaleLocation.PlantGateLoose;
					OnPropertyChanged("SaleLocation");
				}
			}
		}

		public bool HasTransporting {

			get {
				return _hasTransporting;
			}

			set {
				if (value != _hasTransporting) {
					_hasTransporting = value;
					OnPropertyChanged("HasTransporting");
				}
			}
		}

		public bool IsChipped {

			get {
				return _isChipped;
			}

			set {
				if (value != _isChipped) {
					_isChipped = value;
					OnPropertyChanged("IsChipped");
				}
			}
		}

		public string BioPriceUnit {

			get {
				return _bioPriceUnit;
			}

			set {
				if (value != _bioPriceUnit) {
					_bioPriceUnit = value;
					OnPropertyChanged("BioPriceUnit");
				}
			}
		}

		public int BioPrice {

			get {
				return _bioPrice;
			}

			set {
				if (value != _bioPrice) {
					_bioPrice = value;
					OnPropertyChanged("BioPrice");
				}
			}
		}

		public int ForwardingDist {

			get {
				return _forwardingDist;
			}

			set {
				if (value != _forwardingDist) {
					_forwardingDist = value;
					OnPropertyChanged("ForwardingDist");
				}
			}
		}

		public double ForwardingTime {

			get {
				return _forwardingTime;
			}

			set {
				if (value != _forwardingTime) {
					_forwardingTime = value;
					// The change is announced as ForwardingTimeText rather than ForwardingTime, so
					// a view must listen for that name to refresh.
					OnPropertyChanged("ForwardingTimeText");
				}
			}
		}

		public int ForwarderUnitCost {

			get {
				return _forwarderUnitCost;
			}

			set {
				if (value != _forwarderUnitCost) {
					_forwarderUnitCost = value;
					OnPropertyChanged("ForwarderUnitCost");
				}
			}
		}

		public string ForwarderCostUnit {

			get {
				return _forwarderCostUnit;
			}

			set {
				if (value != _forwarderCostUnit) {
					_forwarderCostUnit = value;
					OnPropertyChanged("ForwarderCostUnit");
				}
			}
		}

		public int ChippingUnitCost {

			get {
				return _chippingUnitCost;
			}

			set {
				if (value != _chippingUnitCost) {
					_chippingUnitCost = value;
					OnPropertyChanged("ChippingUnitCost");
				}
			}
		}

		public string ChippingUnitCostUnit {

			get {
				return _chippingUnitCostUnit;
			}

			set {
				if (value != _chippingUnitCostUnit) {
					_chippingUnitCostUnit = value;
					OnPropertyChanged("ChippingUnitCostUnit");
				}
			}
		}

		public int DistanceToPlantGate {

			get {
				return _distanceToPlantGate;
			}

			set {
				if (value != _distanceToPlantGate) {
					_distanceToPlantGate = value;
					OnPropertyChanged("DistanceToPlantGate");
				}
			}
		}

		public int TransporterCost {

			get {
				return _transporterCost;
			}

			set {
				if (value != _transporterCost) {
					_transporterCost = value;
					OnPropertyChanged("TransporterCost");
				}
			}
		}

		public string TransporterCostUnit {

			get {
				return _transportCostUnit;
			}

			set {
				if (value != _transportCostUnit) {
					_transportCostUnit = value;
					OnPropertyChanged("TransporterCostUnit");
				}
			}
		}

		public double ExtractableBiomass { get; set; }

		public double Revenue { get; set; }

		public double TransportingTime { get; set; }

		#endregion
		#endregion

		#region utparameter

		private readonly BiomassTable _extractableBiomassTable = new BiomassTable("ExtractableBiomassTable");

		private readonly CostTable _costTable = new CostTable();

		public BiomassTable ExtractableBiomassTable => _extractableBiomassTable;

		public CostTable CostTable => _costTable;

		public abstract void CalculateBiomass();
		#endregion

		#region PropertyChanged

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) {

			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		#endregion

		#region INDATA
		// Benämning
		public string Identifer { get; set; }

		// Regionen där avverkningsobjektet är beläget
		public string Region {

			get {
				// A null region is replaced by "South" on first read and stored, so later reads
				// return the same value.
				return _region ?? (_region = "South");
			}

			set {
				if (value != _region) {
					_region = value;
					OnPropertyChanged("Region");
				}
			}
		}

		//Areal (ha)
		public int Area {

			get {
				return _area;
			}

			set {
				if (value != _area) {
					_area = value;
					OnPropertyChanged("Area");
				}
			}
		}

		// Area study setting (1 ha)
		public int DefaultArea => 1;

		//Avverkningsobjektets ålder (år)
		public int Age {

			get {
				return _age;
			}

			set {
				if (value != _age) {
					_age = value;
					OnPropertyChanged("Age");
				}
			}
		}

		//Total volym
		public int Vol {

			get {
				return _vol;
			}

			set {
				if (value != _vol) {
					_vol = value;
					OnPropertyChanged("Vol");
				}
			}
		}

		//Stamantal (stam/ha)
		public int StemTotal {

			get {
				return _stemTotal;
			}

			set {
				if (value != _stemTotal) {
					_stemTotal = value;
					OnPropertyChanged("StemTotal");
					// A second notification, StemTotalAfter, is raised here, so anything listening
					// for that name refreshes when the stem count changes.
					OnPropertyChanged("StemTotalAfter");
				}
			}
		}

		//Medeldiameter
		public double MeanDiameter {

			get {
				return _meanDiameter;
			}

			set {
				if (value != _meanDiameter) {
					_meanDiameter = value;
					OnPropertyChanged("MeanDiameter");
				}
			}
		}

		//Bonitet (typ och klass, t.ex. T20, G24, B18)
		public string SiteIndex {

			get {
				return _siteIndex;
			}

			set {
				// A null value is ignored and the old site index stays; a new value must contain
				// digits, because int.Parse reads its first run of digits.
				if (value != null & value != _siteIndex) {

					_siteIndex = value;

					//Hämtar siffran som följer efter typen (T20, B18 -> 20, 18)
					SI = int.Parse(Regex.Match(SiteIndex, @"\d+").Value);

					// A prefix other than T, G or B still sets SI but leaves the dominant species
					// unchanged.
					if (_siteIndex.StartsWith("T")) {
						_dominantTree = (int)Forest.Trees.Pine;
					}

					if (_siteIndex.StartsWith("G")) {
						_dominantTree = (int)Forest.Trees.Spruce;
					}

					if (_siteIndex.StartsWith("B")) {
						// B indexes are rescaled by 1.15, so B18 gives SI = (int)(1.15 * 18) =
						// (int)20.7 = 20, and the species is set to spruce.
						SI = (int)(1.15 * SI);
						_dominantTree = (int)Forest.Trees.Spruce;
					}

					OnPropertyChanged("SiteIndex");
				}
			}
		}

		#endregion

		#region Insignifikanta parametrar

		//Hjälpfälten för boniteten
		public int SI { get; set; }

		//Träslag med störst andel
		public string DominantTree => ((Forest.Trees)_dominantTree).ToString();

		#endregion

		#region andelträslag

		private int[] _mix;                //Andel träslag (%)

		public int[] Mix {

			get {
				// The default is three zero shares, read below as pine, spruce and broadleaf
				// percentages in that order.
				return _mix ?? (_mix = new int[3]);
			}

			set {
				// The setter reads indexes 0 to 2 directly, so the array needs at least three
				// elements, and no change is notified.
				_mix = value;

				int p = _mix[0];
				int g = _mix[1];
				int b = _mix[2];

				// Any share above 65 wins outright; otherwise the larger of pine and spruce wins,
				// and a tie goes to spruce. For example {40, 30, 30} gives pine and {30, 30, 40}
				// gives spruce.
				if (p > 65) {
					_dominantTree = (int)Forest.Trees.Pine;
					return;
				}

				if (g > 65) {
					_dominantTree = (int)Forest.Trees.Spruce;
					return;
				}

				if (b > 65) {
					_dominantTree = (int)Forest.Trees.Broadleaf;
					return;
				}

				if (p + g > 65) {
					_dominantTree = p > g ? (int)Forest.Trees.Pine : (int)Forest.Trees.Spruce;
					return;
				}

				_dominantTree = p > g ? (int)Forest.Trees.Pine : (int)Forest.Trees.Spruce;
			}
		}

		private int[] _biomass;

		public int[] Biomass {

			get {
				return _biomass ?? (_biomass = new int[3]);
			}

			set {
				_biomass = value;
			}
		}
		#endregion

		#region dgv, hgv, antal, fördelning
		/// <summary>
		/// A nonzero MeanDiameter overrides the modelled on-bark diameter.
		/// </summary>
		public double DgvPB => MeanDiameter != 0 ? MeanDiameter : Dgvpb();

		//Diameter utan bark
		public double DgvUB => Dgvub();

		//Höjd
		public double Hgv => 0.564 * Dgvpb() + 0.183 * SI * 1.08;

		//Antal stammar inom diameterintervallet för tall och gran (st/ha)
		public int SmallDimensionTreeNumber() =>
			DiameterDistributionWeibullPine() +
			DiameterDistributionWeibullSpruce();

		/// <summary>
		/// Subtracts the bark deduction from the modelled on-bark diameter; both terms use Dgvpb,
		/// so MeanDiameter has no effect on them.
		/// </summary>
		private double Dgvub() => Dgvpb() - Barkd();

		//Medeldiameter på bark beroende på dominerande träslag
		private double Dgvpb() {

			double a;                    //parameter  a
			double b;                    //parameter  b
			double c;                    //parameter  c
			double d;                    //parameter  d
			double vmax;                 //Maxvolym för varje trädslaggrupp

			// The species selects four coefficients and a maximum volume curve; broadleaf and any
			// other value take the last branch.
			if (_dominantTree == (int)Forest.Trees.Pine) {

				a = 4.452;
				b = 0.9926;
				c = 15.703;
				d = 0.9186;
				vmax = VT();
			} else if (_dominantTree == (int)Forest.Trees.Spruce) {

				a = 3.373;
				b = 0.9474;
				c = 13.223;
				d = 0.9675;
				vmax = VG();
			} else {
				a = 2.901;
				b = 0.8148;
				c = 11.372;
				d = 0.8321;
				vmax = VB();
			}

			// The result is dgv + h * Age / vmax, where dgv and h both grow linearly with the
			// adjusted mean production k.
			double k = MeanProduction();
			double dgv = a + b * k;
			double h = c + d * k;

			return dgv + h * Age / vmax;
		}

		//Väljer medelproduktionen för dominerande träslag och justerar den
		private double MeanProduction() {

			// Resolved by name, so a public MeanProduction method must exist for every value of
			// Forest.Trees.
			string methodName = "MeanProduction" + DominantTree;
			// Invoke returns a boxed object that is unboxed to double, so each named method must
			// return double.
			double k = (double)GetType().GetMethod(methodName).Invoke(this, null);
			k = AdjustEq15To19(k);
			return k;
		}

		public double MeanProductionPine() {

			double k;

			//Gäller utom norra regionen
			if (!Region.StartsWith("N")) {
				// With SI 24 outside the north, k = 0.26 * 24 - 0.9 = 5.34.
				k = 0.26 * SI - 0.9;
				if (SI <= 20D) {
					// At SI 20 the factor is 0.015 * 20 + 0.7 = 1.0, so the scaled and unscaled
					// lines meet at the threshold; SI 16 gives 3.26 * 0.94 = 3.06.
					k *= (0.015 * SI + 0.7);
				}
			} else {
				//Gäller norra regionen
				k = 0.235 * SI - 0.3;
				// The northern factor also reaches 0.035 * 20 + 0.3 = 1.0 at SI 20.
				if (SI <= 20D) {
					k *= (0.035 * SI + 0.3);
				}
			}

			return k;
		}

		public double MeanProductionSpruce() {

			double k;

			//Gäller utom norra regionen
			if (!Region.StartsWith("N")) {
				k = 0.3 * SI - 0.5;
				// Spruce uses threshold 22, where this factor is 0.033 * 22 + 0.27 = 0.996, and
				// the northern one is 0.017 * 22 + 0.63 = 1.004.
				if (SI <= 22D) {
					k *= (0.033 * SI + 0.27);
				}
			} else {
				//Gäller norra regionen
				k = 0.273 * SI - 0.3;
				if (SI <= 22D) {
					k *= (0.017 * SI + 0.63);
				}
			}

			return k;
		}

		/// <summary>
		/// Broadleaf is read on the spruce scale, as the SiteIndex setter reads a B site index.
		/// </summary>
		public double MeanProductionBroadleaf() => MeanProductionSpruce();

		private double Barkd() {
			// The bark deduction is looked up by species name and the modelled on-bark diameter.
			return Forest.Model.Stand.Assortment.BarkD(((Forest.Trees)this._dominantTree).ToString(), Dgvpb());
		}

		private double AdjustEq15To19(double m) {

			var correctionFactor = 0.4;
			m -= correctionFactor;

			// The 0.4 has already been subtracted here. With no pine or spruce share the result is
			// (m - 0.4) * 0.88 * 0.8, and this branch also avoids dividing by a zero sum g.
			if ((Mix[0] == 0) & (Mix[1] == 0)) {
				return (m * 0.88) * 0.8;
			}

			double g = Mix[0] + Mix[1];
			// A is the spruce fraction of pine plus spruce; g is a double, so the division keeps
			// its fraction.
			double A = Mix[1] / g;

			// For m 5.34, Mix {50, 50, 0} and SI 24: g is 100 and A is 0.5, so the inner term is 1
			// - 0.025 = 0.975. The multiplier is 0.8 + 0.39 = 1.19, and the result is 4.94 * 0.88
			// * 1.19 ≈ 5.17.
			return (m * 0.88) * (0.8 + 0.4 * ((g / 100) * (1 + 0.05 * (0.5 * A - 0.5) * (SI - 22))));
		}

		#region maximal volymkurva för dominanta träslaget

		/// <summary>
		/// VG scales 165 - 2.2 * SI by 1 + 0.0015 * (Age - 80); VT and VB are built on VG. For SI
		/// 24 and Age 80, VG = 112.2.
		/// </summary>
		private double VG() => (165 - 2.2 * SI) * (1 + 0.0015 * (Age - 80));

		private double VT() => (VG() + 5) * (1 + 0.0015 * (Age - 100));

		private double VB() => 0.55 * VT() + 12;
		
		#endregion

		private int DiameterDistributionWeibullPine() {

			// Integer division takes the pine share of StemTotal, so 1000 stems at 33 % give 330;
			// fewer than one stem returns 0.
			int stems = StemTotal * Mix[0] / 100;
			if (stems < 1) {
				return 0;
			}

			// The scale grows with DgvPB, while the pine shape exp(logShape) is a constant.
			var scale = 1.7067 + 1.0474 * DgvPB * 10 * 0.88;
			var logShape = 4.6889 - 0.9985 * Math.Log(30);
			var shareAboveLower = Math.Pow(17.6 / scale, Math.Exp(logShape));
			var shareAboveUpper = Math.Pow(44.0 / scale, Math.Exp(logShape));

			shareAboveLower = Math.Exp(-shareAboveLower);
			shareAboveUpper = Math.Exp(-shareAboveUpper);

			// The Weibull mass between 17.6 and 44.0, exp(-(17.6/scale)^shape) -
			// exp(-(44/scale)^shape), is multiplied by the stem count and truncated to int.
			return (int)(stems * (shareAboveLower - shareAboveUpper));
		}

		private int DiameterDistributionWeibullSpruce() {

			int stems = StemTotal * Mix[1] / 100;

			if (stems < 1) {
				return 0;
			}

			var scale = 0.6514 + 1.053 * DgvPB * 10 * 0.88;
			// Unlike pine, the spruce shape also depends on Age through its logarithm.
			var logShape = 4.7336 - 0.9887 * Math.Log(34) - 0.0217 * Math.Log(Age);
			var shareAboveLower = Math.Pow(17.6 / scale, Math.Exp(logShape));
			var shareAboveUpper = Math.Pow(44.0 / scale, Math.Exp(logShape));
			shareAboveLower = Math.Exp(-shareAboveLower);
			shareAboveUpper = Math.Exp(-shareAboveUpper);

			return (int)(stems * (shareAboveLower - shareAboveUpper));
		}

		// Konvertera diameter till höjd för dominanta träslaget
		public double DiameterToHeight(double diameter) {

			// Height is 1.3 + (d / (a + b * d))^3 with per-species a and b; a species name that
			// matches no branch returns 0.
			if (DominantTree == Forest.Trees.Pine.ToString()) {
				return 1.3 + Math.Pow(diameter / (2.2845 + 0.3318 * diameter), 3);
			}

			if (DominantTree == Forest.Trees.Spruce.ToString()) {
				return 1.3 + Math.Pow(diameter / (2.2131 + 0.3046 * diameter), 3);
			}

			if (DominantTree == Forest.Trees.Broadleaf.ToString()) {
				return 1.3 + Math.Pow(diameter / (1.649 + 0.373 * diameter), 3);
			}

			return 0;
		}
		#endregion
	}
}
