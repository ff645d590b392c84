/*
 * Holds one harvest session: a FinalFelling, a PCThinn and a Thinn stand, plus the country,
 * currency, activity and conversion settings they share. The main constructor reads the country
 * list from Config/Country.xml, and XDefault loads Config/<Country>.xml on first use. SetSession
 * reads a document's Default element for country, currency and all three stands, then reads
 * Settings from XDefault; the Settings property hands the resulting Setting to every stand.
 * CalculateRevenue, CalculateCost and CalculateBiomass each forward to the one stand matching
 * Activity, while Activity, Language, Country and Currency raise PropertyChanged when they change.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Forest;
using Custom;
using System.Diagnostics;
using System.Globalization;

namespace Solsaren
{
    /// <summary>
    /// Binary serialization copies the plain fields; the NonSerialized ones (the three stands, the
    /// cached document and the event) are left out and come back null, since field initializers do
    /// not run on deserialization.
    /// </summary>
    [Serializable]
    public class SolsaRenHarvest : INotifyPropertyChanged
    {
        /// <summary>
        /// Countrys and Version stay unset here, the three stands still come from their field
        /// initializers, and ExecutablePath is derived later by its getter.
        /// </summary>
        public SolsaRenHarvest()
        {
        }
        /// <summary>
        /// The path is stored before LoadCountriesIndex because that method builds the path to
        /// Config/Country.xml from it; a null path is ignored by the setter, so the derived
        /// directory is used instead.
        /// </summary>
        public SolsaRenHarvest(string executablePath)
        {
            ExecutablePath = executablePath;
            LoadCountriesIndex();

            // Version is the executing assembly's four-part version text,
            // major.minor.build.revision.
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        /// <summary>
        /// Loads Config/&lt;Country&gt;.xml under ExecutablePath into the cached document, e.g.
        /// Country "Sweden" gives Config/Sweden.xml. Only an XmlException is caught: it is shown
        /// and the previous document, or null on a first load, is kept; other errors, such as a
        /// missing file, reach the caller.
        /// </summary>
        private void LoadCountryConfig()
        {
            try
            {
                _xDefault = XDocument.Load(Path.Combine(ExecutablePath, "Config", Country + ".xml"));
            }
            catch (System.Xml.XmlException xe)
            {
                System.Windows.MessageBox.Show("The configuration file " + Country + ".xml is invalid: " + xe.Message + " " + Environment.NewLine, Country + ".xml", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Forwards to the stand matching Activity; an Activity that is none of the three does
        /// nothing.
        /// </summary>
        public void CalculateRevenue()
        {
            if (Activity == Forest.Activity.FinalFelling)
            {
                FinalFellingStand .CalculateRevenue();
            }
            else if (Activity == Forest.Activity.PCThinn)
            {
                PCThinnStand.CalculateRevenue();
            }
            else if (Activity == Forest.Activity.Thinn)
            {
                ThinnStand.CalculateRevenue();
            }
        }

        [NonSerialized]
        private StandFinalFelling _finalFellingStand = new StandFinalFelling();
        /// <summary>
        /// The three stands exist from construction and are replaced only through these setters;
        /// SetStandData and the Settings setter write into whichever instances are held at that
        /// moment.
        /// </summary>
        public StandFinalFelling FinalFellingStand 
        { 
            get
            {
                return _finalFellingStand;
            }
            set { _finalFellingStand = value; }
        }
        [NonSerialized]
        private StandPCThinn _pcthinnStand = new StandPCThinn();
        public StandPCThinn PCThinnStand 
        { 
            get
            {
                return _pcthinnStand; 
            }
            set { _pcthinnStand = value; }
        }
        [NonSerialized]
        private StandThinn _thinnStand = new StandThinn(); 
        public StandThinn ThinnStand 
        { 
            get
            {
                return _thinnStand; 
            }
            set { _thinnStand = value; }
        }

        public void CalculateCost()
        {
            if (Activity == Forest.Activity.FinalFelling)
            {
                FinalFellingStand.CalculateCost();
            }
            else if (Activity == Forest.Activity.PCThinn)
            {
                PCThinnStand.CalculateCost();
            }
            else if (Activity == Forest.Activity.Thinn)
            {
                ThinnStand.CalculateCost();
            }
        }

        /// <summary>
        /// With isCountryChanged true the file for the current Country is reloaded first; otherwise
        /// the cached XDefault is reused, so after changing Country this must be called with true
        /// for the new country's file to be used.
        /// </summary>
        public void SetDefaultSession(bool isCountryChanged = false)
        {
            if (isCountryChanged)
            {
                LoadCountryConfig();
            }

            SetSession(XDefault);
        }
        /// <summary>
        /// Expects a root named BalticSolsaRen with a Default child holding Country, Currency,
        /// StandsData and Settings.
        /// </summary>
        public void SetSession(XDocument XSession)
        {
            // A document with any other root is only reported, and the session keeps its current
            // values.
            if (XSession.Root != null && XSession.Root.Name == "BalticSolsaRen")
            {
                XElement xElement = XSession.Element("BalticSolsaRen").Element("Default");
                try
                {
                    // Country, Currency and Activity share one try: if Country or Currency is
                    // missing, the error is shown, the remaining assignments are skipped, and
                    // reading goes on with the stand data. Setting Country here does not reload
                    // XDefault.
                    Country = xElement.Elements("Country").First().Value;
                    Currency = xElement.Elements("Currency").First().Value;
                    // Every load resets Activity to FinalFelling, raising PropertyChanged only if
                    // it held another value.
                    Activity = Forest.Activity.FinalFelling;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Read Configuration File Data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                this.SetStandData(xElement.Element("StandsData"));
                // Settings are then read from XDefault's Default/Settings, not from XSession, so
                // they always follow the cached country file even when XSession is another
                // document.
                SetSesionSettings();
            }
            else
            {
                MessageBox.Show("The configuratin file doesn't contain complete data", "Read Configuration File Data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Fills the three stands in the order FinalFelling, PCThinn, Thinn. An element not named
        /// StandsData, or one with no descendants, is ignored without a message.
        /// </summary>
        public void SetStandData(XElement xStandData)
        {
            if (xStandData.Name == "StandsData" && xStandData.Descendants().Count() > 0)
            {
                XElement standElement = null;
                try
                {
                    #region Read Final Felling Node Data
                    // Each value goes through an explicit XAttribute conversion: a missing element
                    // or attribute, or text that does not parse as the target type (such as "12.5"
                    // for an int), throws into the catch below.
                    standElement = xStandData.Element("FinalFelling");
                    FinalFellingStand.Area = (int)standElement.Element("Area").Attribute("value");
                    FinalFellingStand.Age = (int)standElement.Element("Age").Attribute("value");
                    FinalFellingStand.Vol = (int)standElement.Element("Vol").Attribute("value");
                    FinalFellingStand.VolPine = (int)standElement.Element("VolPine").Attribute("value");
                    FinalFellingStand.VolSpruce = (int)standElement.Element("VolSpruce").Attribute("value");
                    FinalFellingStand.VolBroadleaf = (int)standElement.Element("VolBroadleaf").Attribute("value");
                    FinalFellingStand.ExtractQuota = (int)standElement.Element("ExtractQuota").Attribute("value");
                    // The forwarder load is the text content of the first ForwarderLoad element,
                    // not a value attribute; First throws if there is none.
                    FinalFellingStand.ForwarderLoadTag = standElement.Element("Forwarding").Elements("ForwarderLoad").First().Value;
                    FinalFellingStand.ForwarderUnitCost = (int)standElement.Element("Forwarding").Element("ForwarderCost").Attribute("value");
                    FinalFellingStand.ForwarderCostUnit = (string)standElement.Element("Forwarding").Element("ForwarderCost").Attribute("unit");
                    FinalFellingStand.ForwardingDist = (int)standElement.Element("Forwarding").Element("ForwardingDist").Attribute("value");
                    // SaleLocation is fixed to Roadside here rather than read from the file, and
                    // the same holds for the other two stands.
                    FinalFellingStand.SaleLocation = SaleLocation.Roadside;
                    FinalFellingStand.BioPrice = (int)standElement.Element("BioPrice").Attribute("value");
                    // The unit attribute is split at "/" and the second piece kept, so "EUR/MWh"
                    // gives "MWh"; a unit with no "/" yields one piece and index 1 throws.
                    FinalFellingStand.BioPriceUnit = Regex.Split((string)standElement.Element("BioPrice").Attribute("unit"), "/")[1];
                    FinalFellingStand.ChippingUnitCost = (int)standElement.Element("Chipping").Element("ChippingCost").Attribute("value");
                    FinalFellingStand.ChippingUnitCostUnit = (string)standElement.Element("Chipping").Element("ChippingCost").Attribute("unit");
                    FinalFellingStand.DistanceToPlantGate = (int)standElement.Element("Transport").Element("DistanceToPlantGate").Attribute("value");
                    FinalFellingStand.TransporterCost = (int)standElement.Element("Transport").Element("TransporterCost").Attribute("value");
                    FinalFellingStand.TransporterCostUnit = (string)standElement.Element("Transport").Element("TransporterCost").Attribute("unit");
                    #endregion

                    #region Read PCThinn Node Data
                    standElement = xStandData.Element("PCThinn");
                    PCThinnStand.Area = (int)standElement.Element("Area").Attribute("value");
                    PCThinnStand.Age = (int)standElement.Element("Age").Attribute("value");
                    PCThinnStand.StemTotal = (int)standElement.Element("StemTotal").Attribute("value");
                    // The StemNum properties, here and in the Thinn section, are filled from
                    // elements named StemShare.
                    PCThinnStand.StemNumPine = (int)standElement.Element("StemSharePine").Attribute("value");
                    PCThinnStand.StemNumSpruce = (int)standElement.Element("StemShareSpruce").Attribute("value");
                    PCThinnStand.StemNumBroadleaf = (int)standElement.Element("StemShareBroadleaf").Attribute("value");
                    // Mean diameters are read as double through XML conversion, which expects a
                    // decimal point whatever the machine's culture.
                    PCThinnStand.MeanDiameter = (double)standElement.Element("MeanDiameter").Attribute("value");
                    PCThinnStand.ThinnIntensity = (int)standElement.Element("ThinnIntensity").Attribute("value");
                    PCThinnStand.StemNumPineAfter = (int)standElement.Element("StemSharePineAfter").Attribute("value");
                    PCThinnStand.StemNumSpruceAfter = (int)standElement.Element("StemShareSpruceAfter").Attribute("value");
                    PCThinnStand.StemNumBroadleafAfter = (int)standElement.Element("StemShareBroadleafAfter").Attribute("value");
                    PCThinnStand.MeanDiameterAfter = (double)standElement.Element("MeanDiameterAfter").Attribute("value");
                    PCThinnStand.HarvesterCost = (int)standElement.Element("Harvesting").Element("HarvesterCost").Attribute("value");
                    PCThinnStand.HarvesterCostUnit = (string)standElement.Element("Harvesting").Element("HarvesterCost").Attribute("unit");
                    // CuttingMethod and HarvesterSize are fixed to WholeTrees and Standard instead
                    // of being read from the file.
                    PCThinnStand.CuttingMethod =  CuttingMethod.WholeTrees;
                    PCThinnStand.HarvesterSize = HarvesterSize.Standard;
                    PCThinnStand.SmallMachineProductivity = (double)standElement.Element("Harvesting").Element("SmallMachineProductivity").Attribute("value");
                    PCThinnStand.ForwarderUnitCost = (int)standElement.Element("Forwarding").Element("ForwarderCost").Attribute("value");
                    PCThinnStand.ForwarderCostUnit = (string)standElement.Element("Forwarding").Element("ForwarderCost").Attribute("unit");
                    PCThinnStand.ForwardingDist = (int)standElement.Element("Forwarding").Element("ForwardingDist").Attribute("value");
                    PCThinnStand.SaleLocation = SaleLocation.Roadside;
                    PCThinnStand.BioPrice = (int)standElement.Element("BioPrice").Attribute("value");
                    PCThinnStand.BioPriceUnit = Regex.Split((string)standElement.Element("BioPrice").Attribute("unit"), "/")[1];
                    PCThinnStand.ChippingUnitCost = (int)standElement.Element("Chipping").Element("ChippingCost").Attribute("value");
                    PCThinnStand.ChippingUnitCostUnit = (string)standElement.Element("Chipping").Element("ChippingCost").Attribute("unit");
                    PCThinnStand.DistanceToPlantGate = (int)standElement.Element("Transport").Element("DistanceToPlantGate").Attribute("value");
                    PCThinnStand.TransporterCost = (int)standElement.Element("Transport").Element("TransporterCost").Attribute("value");
                    PCThinnStand.TransporterCostUnit = (string)standElement.Element("Transport").Element("TransporterCost").Attribute("unit");
                    #endregion

                    #region Read Thinn Node Data
                    // The Thinn section reads the same fields as PCThinn except the Harvesting
                    // ones.
                    standElement = xStandData.Element("Thinn");
                    ThinnStand.Area = (int)standElement.Element("Area").Attribute("value");
                    ThinnStand.Age = (int)standElement.Element("Age").Attribute("value");
                    ThinnStand.StemTotal = (int)standElement.Element("StemTotal").Attribute("value");
                    ThinnStand.StemNumPine = (int)standElement.Element("StemSharePine").Attribute("value");
                    ThinnStand.StemNumSpruce = (int)standElement.Element("StemShareSpruce").Attribute("value");
                    ThinnStand.StemNumBroadleaf = (int)standElement.Element("StemShareBroadleaf").Attribute("value");
                    ThinnStand.MeanDiameter = (double)standElement.Element("MeanDiameter").Attribute("value");
                    ThinnStand.ThinnIntensity = (int)standElement.Element("ThinnIntensity").Attribute("value");
                    ThinnStand.StemNumPineAfter = (int)standElement.Element("StemSharePineAfter").Attribute("value");
                    ThinnStand.StemNumSpruceAfter = (int)standElement.Element("StemShareSpruceAfter").Attribute("value");
                    ThinnStand.StemNumBroadleafAfter = (int)standElement.Element("StemShareBroadleafAfter").Attribute("value");
                    ThinnStand.MeanDiameterAfter = (double)standElement.Element("MeanDiameterAfter").Attribute("value");
                    ThinnStand.ForwarderUnitCost = (int)standElement.Element("Forwarding").Element("ForwarderCost").Attribute("value");
                    ThinnStand.ForwarderCostUnit = (string)standElement.Element("Forwarding").Element("ForwarderCost").Attribute("unit");
                    ThinnStand.ForwardingDist = (int)standElement.Element("Forwarding").Element("ForwardingDist").Attribute("value");
                    ThinnStand.SaleLocation = SaleLocation.Roadside;
                    ThinnStand.BioPrice = (int)standElement.Element("BioPrice").Attribute("value");
                    ThinnStand.BioPriceUnit = Regex.Split((string)standElement.Element("BioPrice").Attribute("unit"), "/")[1];
                    ThinnStand.ChippingUnitCost = (int)standElement.Element("Chipping").Element("ChippingCost").Attribute("value");
                    ThinnStand.ChippingUnitCostUnit = (string)standElement.Element("Chipping").Element("ChippingCost").Attribute("unit");
                    ThinnStand.DistanceToPlantGate = (int)standElement.Element("Transport").Element("DistanceToPlantGate").Attribute("value");
                    ThinnStand.TransporterCost = (int)standElement.Element("Transport").Element("TransporterCost").Attribute("value");
                    ThinnStand.TransporterCostUnit = (string)standElement.Element("Transport").Element("TransporterCost").Attribute("unit");
                    #endregion
                }
                catch (Exception ex)
                {
                    // After the message the process is killed, so any read failure in StandsData
                    // ends the program; sections read before the failure were already assigned.
                    MessageBox.Show(ex.Message + Environment.NewLine, "Read Configuation File Data", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Process.GetCurrentProcess().Kill();
                }
            }
        }

        private Forest.Activity _activity;
        /// <summary>
        /// Selects which stand the Calculate methods use; PropertyChanged is raised only when the
        /// value really changes.
        /// </summary>
        public Forest.Activity Activity
        {
            get
            {
                return this._activity;
            }
            set
            {
                if (value != this._activity)
                {
                    this._activity = value;
                    this.OnPropertyChanged("Activity");
                }
            }
        }
        /// <summary>
        /// Defaults to "en-GB". Setting null stores null and raises PropertyChanged; the next get
        /// then puts "en-GB" back without an event.
        /// </summary>
        private string _language = "en-GB";
        public string Language
        {
            get
            {
                return this._language ?? (this._language = "en-GB");
            }
            set
            {
                if (value != this._language)
                {
                    this._language = value;
                    this.OnPropertyChanged("Language");
                }
            }
        }
        public bool IsSplashEnabled { get; set; }
        /// <summary>
        /// Only delegates to SetDefaultSettings, so session settings always come from XDefault.
        /// </summary>
        public void SetSesionSettings()
        {
            SetDefaultSettings();
        }

        /// <summary>
        /// Runs only for an element named Settings that has descendants. A new Setting is built on
        /// each call, tagged with the current Country, and assigned to Settings before any value is
        /// parsed, so the stands receive it at once; if a value fails to parse, the error is shown
        /// and the partly filled Setting stays in place.
        /// </summary>
        public void SetSettings(XElement xSettings)
        {
            if (xSettings.Name == "Settings" && xSettings.Descendants().Count() > 0)
            {
                try
                {
                    Settings = new Setting() { Country = Country };

                    // The factors are written with a decimal point, so they are read with the
                    // invariant culture, whatever the machine's culture.
                    Settings.CFGrotMWh = double.Parse(xSettings.Element("ConversionFactor").Elements("Grot1tonDMtoMWh").First().Value, CultureInfo.InvariantCulture);
                    Settings.CFGrotm3s = double.Parse(xSettings.Element("ConversionFactor").Elements("Grot1tonDMtom3s").First().Value, CultureInfo.InvariantCulture);
                    Settings.CFGrotm3f = double.Parse(xSettings.Element("ConversionFactor").Elements("Grot1tonDMtom3f").First().Value, CultureInfo.InvariantCulture);
                    Settings.CFTreePartsMWh = double.Parse(xSettings.Element("ConversionFactor").Elements("TreeParts1tonDMtoMWh").First().Value, CultureInfo.InvariantCulture);
                    Settings.CFTreePartsm3s = double.Parse(xSettings.Element("ConversionFactor").Elements("TreeParts1tonDMtom3s").First().Value, CultureInfo.InvariantCulture);
                    Settings.CFTreePartsm3f = double.Parse(xSettings.Element("ConversionFactor").Elements("TreeParts1tonDMtom3f").First().Value, CultureInfo.InvariantCulture);

                    // The three diameters are integer value attributes converted with XML rules; a
                    // decimal such as "7.5" fails and is reported by the catch.
                    Settings.MinimumPulpwoodTopDiameter = (int)xSettings.Element("MinimumPulpwoodTopDiameter").Attribute("value");
                    Settings.MinimumSawtimberTopDiameter = (int)xSettings.Element("MinimumSawtimberTopDiameter").Attribute("value");
                    Settings.MinimumConventionalThinningDiameter = (int)xSettings.Element("MinimumConventionalThinningDiameter").Attribute("value");
                }
                catch (Exception m)
                {
                    MessageBox.Show(m.Message, "Setting File", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Writes only the six conversion factors, flat under BasicSettings and named after the
        /// properties; the three diameters are left out, and the layout differs from the
        /// ConversionFactor structure that SetSettings reads.
        /// </summary>
        public XElement GetSettings()
        {
            XElement xSetting = new XElement("BasicSettings");
            xSetting.Add(new XElement("CFGrotMWh", Settings.CFGrotMWh));
            xSetting.Add(new XElement("CFGrotm3s", Settings.CFGrotm3s));
            xSetting.Add(new XElement("CFGrotm3f", Settings.CFGrotm3f));
            xSetting.Add(new XElement("CFTreePartsMWh", Settings.CFTreePartsMWh));
            xSetting.Add(new XElement("CFTreePartsm3s", Settings.CFTreePartsm3s));
            xSetting.Add(new XElement("CFTreePartsm3f", Settings.CFTreePartsm3f));
            return xSetting;
        }

        private Setting _settings;
        /// <summary>
        /// A null value is ignored; otherwise the value is kept and handed to all three stands,
        /// with no PropertyChanged raised.
        /// </summary>
        public Setting Settings
        {
            get { return _settings; }
            set
            {
                if (value != null)
                {
                    _settings = value;
                    FinalFellingStand.Settings = value;
                    PCThinnStand.Settings = value;
                    ThinnStand.Settings = value;
                }
            }
        }

        /// <summary>
        /// The field: target applies NonSerialized to the event's backing field, so subscribers are
        /// not serialized along with the session.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Filled by LoadCountriesIndex, and null until that runs or the list is set.
        /// </summary>
        public List<Custom.Country> Countrys { get; set; }
        private string _country;
        /// <summary>
        /// Falls back to "Sweden" while unset or set to null. The value names the file
        /// Config/&lt;Country&gt;.xml, but changing it does not reload XDefault;
        /// SetDefaultSession(true) does.
        /// </summary>
        public string Country
        {
            get
            {
                if (this._country == null)
                {
                    this._country = "Sweden";
                }
                return this._country;
            }
            set
            {
                if (value != this._country)
                {
                    this._country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }

        private string _currency;
        public string Currency
        {
            get
            {
                return this._currency;
            }
            set
            {
                if (value != this._currency)
                {
                    this._currency = value;
                    this.OnPropertyChanged("Currency");
                    // RevenueUnit is derived from Currency, so its change is announced too.
                    this.OnPropertyChanged("RevenueUnit");
                }
            }
        }

        /// <summary>
        /// E.g. Currency "EUR" gives "EUR/ha"; with no currency set the text is just "/ha".
        /// </summary>
        public string RevenueUnit { get { return Currency + "/ha"; } }

        private string _executablePath;
        /// <summary>
        /// The getter derives the path once and caches it; a null set is ignored, keeping the
        /// cached or derived value.
        /// </summary>
        public string ExecutablePath
        {
            get
            {
                string _dirPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                var regex = new Regex("(Release)|(Debug)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                // If the running assembly's folder contains "Release" or "Debug" anywhere, in any
                // letter case, that folder is used; otherwise its parent, so .../App/bin gives
                // .../App.
                if (regex.IsMatch(_dirPath))
                {
                    return _executablePath ?? (_executablePath = _dirPath);
                }
                else
                {
                    return _executablePath ?? (_executablePath = Directory.GetParent(_dirPath).FullName);
                }
            }
            set
            {
                if (value != null)
                {
                    _executablePath = value;
                }
            }
        }
        /// <summary>
        /// Reads each Country element under the root's Countrys element of Config/Country.xml into
        /// Countrys, with its name, iso, lang and config attributes and the names of its Region
        /// children; a missing attribute becomes null. An XmlException is shown and ends the
        /// process, while a missing file is not caught here.
        /// </summary>
        public void LoadCountriesIndex()
        {
            try
            {
                XDocument xdoc = XDocument.Load(Path.Combine(ExecutablePath, "Config", "Country.xml"));
                Countrys = xdoc.Root.Element("Countrys").Elements("Country").Select(c =>
                    new Custom.Country()
                    {
                        Name = (string)c.Attribute("name"),
                        Id = (string)c.Attribute("iso"),
                        Lang = (string)c.Attribute("lang"),
                        ConfigFile = (string)c.Attribute("config"),
                        Regions = c.Elements("Region").Select(r => (string)r.Attribute("name")).ToList()
                    }).ToList();
            }
            catch (System.Xml.XmlException xe)
            {
                System.Windows.MessageBox.Show("The file country.xml is invalid: " + xe.Message + " " + Environment.NewLine, ExecutablePath + "\\Config\\Country.xml", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Reads XDefault's Default/Settings element, loading the country file first if it is not
        /// cached.
        /// </summary>
        public void SetDefaultSettings()
        {
            SetSettings(XDefault.Root.Element("Default").Element("Settings"));
        }

        [NonSerialized]
        private XDocument _xDefault;
        /// <summary>
        /// Loads lazily on first access; if that load failed, the value stays null and the next
        /// access tries again.
        /// </summary>
        public XDocument XDefault
        {
            get
            {
                if (_xDefault == null)
                {
                    LoadCountryConfig();
                }
                return _xDefault;
            }
        }
        public string Version { get; set; }
        /// <summary>
        /// Forwards to the stand matching Activity, like CalculateRevenue and CalculateCost.
        /// </summary>
        public void CalculateBiomass()
        {
            if (Activity == Forest.Activity.FinalFelling)
            {
                FinalFellingStand.CalculateBiomass();
            }
            else if (Activity == Forest.Activity.PCThinn)
            {
                PCThinnStand.CalculateBiomass();
            }
            else if (Activity == Forest.Activity.Thinn)
            {
                ThinnStand.CalculateBiomass();
            }
        }

        /// <summary>
        /// The handler is copied to a local first so that a subscriber removed between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
