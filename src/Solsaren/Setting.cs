/*
 * Holds one country's conversion factors for Grot and for tree parts in MWh, m3s and m3f, plus
 * three minimum diameters. Each setter stores the value and raises PropertyChanged only when it
 * differs from the current one. ConversionFactor picks one of the factors by unit and cutting
 * method.
 */
using System;
using System.ComponentModel;

namespace Solsaren {

	[Serializable]
	public class Setting : INotifyPropertyChanged {

		private string _country;
		private double _CFGrotMWh;
		private double _CFGrotm3s;
		private double _CFGrotm3f;
		private double _CFTreePartsMWh;
		private double _CFTreePartsm3s;
		private double _CFTreePartsm3f;
		private int _minimumPulpwoodTopDiameter;
		private int _minimumSawtimberTopDiameter;
		private int _minimumConventionalThinningDiameter;

		/// <summary>
		/// The event's backing field is NonSerialized, so binary serialization of a Setting does
		/// not try to write its subscribers.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string name) {

			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public string Country {

			get {
				return _country;
			}

			set {
				// Assigning an equal value returns without notifying, so bound views refresh only
				// on real changes.
				if (value != _country) {
					_country = value;
					OnPropertyChanged("Country");
				}
			}
		}

		public double CFGrotMWh {

			get {
				return _CFGrotMWh;
			}

			set {
				// Doubles are compared exactly, so even a tiny rounding difference counts as a
				// change and notifies.
				if (value != _CFGrotMWh) {
					_CFGrotMWh = value;
					OnPropertyChanged("CFGrotMWh");
				}
			}
		}

		public double CFGrotm3s {

			get {
				return _CFGrotm3s;
			}

			set {
				if (value != _CFGrotm3s) {
					_CFGrotm3s = value;
					OnPropertyChanged("CFGrotm3s");
				}
			}
		}

		public double CFGrotm3f {

			get {
				return _CFGrotm3f;
			}

			set {
				if (value != _CFGrotm3f) {
					_CFGrotm3f = value;
					OnPropertyChanged("CFGrotm3f");
				}
			}
		}

		public double CFTreePartsMWh {

			get {
				return _CFTreePartsMWh;
			}

			set {
				if (value != _CFTreePartsMWh) {
					_CFTreePartsMWh = value;
					OnPropertyChanged("CFTreePartsMWh");
				}
			}
		}

		public double CFTreePartsm3s {

			get {
				return _CFTreePartsm3s;
			}

			set {
				if (value != _CFTreePartsm3s) {
					_CFTreePartsm3s = value;
					OnPropertyChanged("CFTreePartsm3s");
				}
			}
		}

		public double CFTreePartsm3f {

			get {
				return _CFTreePartsm3f;
			}

			set {
				if (value != _CFTreePartsm3f) {
					_CFTreePartsm3f = value;
					OnPropertyChanged("CFTreePartsm3f");
				}
			}
		}

		/// <summary>
		/// WholeTrees uses the tree-parts factors, every other cutting method the Grot factors;
		/// tonDM and unknown units return 1.
		/// </summary>
		public double ConversionFactor(Forest.BioUnit u, Forest.CuttingMethod m) {

			switch (u) {
				case Forest.BioUnit.MWh:
					// MWh with WholeTrees gives CFTreePartsMWh, and MWh with any other cutting
					// method gives CFGrotMWh.
					return m == Forest.CuttingMethod.WholeTrees ? CFTreePartsMWh : CFGrotMWh;

				case Forest.BioUnit.tonDM:
					return 1;

				case Forest.BioUnit.m3loose:
					return m == Forest.CuttingMethod.WholeTrees ? CFTreePartsm3s : CFGrotm3s;

				case Forest.BioUnit.m3solid:
					// m3solid reads the m3f pair and m3loose reads the m3s pair, so these suffixes
					// must stay matched to those units.
					return m == Forest.CuttingMethod.WholeTrees ? CFTreePartsm3f : CFGrotm3f;

				default:
					return 1;
			}
		}

		public int MinimumPulpwoodTopDiameter {

			get {
				return (_minimumPulpwoodTopDiameter);
			}

			set {

				// The diameter limits accept any int; no range is enforced here.
				if (value != _minimumPulpwoodTopDiameter) {
					_minimumPulpwoodTopDiameter = value;
					OnPropertyChanged("MinimumPulpwoodTopDiameter");
				}
			}
		}

		public int MinimumSawtimberTopDiameter {

			get {
				return (_minimumSawtimberTopDiameter);
			}

			set {

				if (value != _minimumSawtimberTopDiameter) {
					_minimumSawtimberTopDiameter = value;
					OnPropertyChanged("MinimumSawtimberTopDiameter");
				}
			}
		}

		public int MinimumConventionalThinningDiameter {

			get {
				return (_minimumConventionalThinningDiameter);
			}

			set {

				if (value != _minimumConventionalThinningDiameter) {
					_minimumConventionalThinningDiameter = value;
					OnPropertyChanged("MinimumConventionalThinningDiameter");
				}
			}
		}
	}
}
