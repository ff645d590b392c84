using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;

namespace Solsaren {

	/// <summary>
	/// Loads and saves a SolsaRenHarvest configuration as XML at ConfigFile.
	/// </summary>
	public class ConfigManager {

		/// <summary>
		/// Property names that must not be null anywhere in the configuration graph for Validate to
		/// pass.
		/// </summary>
		private readonly string[] disallowNull = { "Settings" };

		public string ConfigFile { get; set; }

		public SolsaRenHarvest Config { get; set; }

		/// <summary>
		/// Returns false if the file is missing, unreadable, too old or fails validation; Config
		/// must already be non-null because its type and ExecutablePath are read first.
		/// </summary>
		public bool Load() {

			if (File.Exists(ConfigFile)) {

				// ExecutablePath is kept from the current instance and restored after
				// deserialization replaces Config.
				string sExecutablePath = Config.ExecutablePath;

				XmlSerializer serializer = new XmlSerializer(this.Config.GetType());

				using (StreamReader streamReader = File.OpenText(ConfigFile)) {
					try {
						Config = (SolsaRenHarvest)serializer.Deserialize(streamReader);
					} catch (Exception ex) {
						// Parse errors are shown to the user and reported as false rather than
						// thrown.
						MessageBox.Show(ex.Message, Path.GetFileName(ConfigFile), MessageBoxButton.OK, MessageBoxImage.Warning);
						return false;
					}
				}

				Config.ExecutablePath = sExecutablePath;

				if (!IsBackwardsCompatibility(Config)) {
					return false;
				}

				return Validate(Config);
			}

			return false;
		}

		public void Save() {

			// IsSerializable reflects the [Serializable] attribute; without it nothing is written
			// and no error is raised.
			if (Config.GetType().IsSerializable) {

				using StreamWriter streamWriter = File.CreateText(ConfigFile);
				XmlSerializer serializer = new XmlSerializer(Config.GetType());
				serializer.Serialize(streamWriter, Config);
			}
		}

		private bool IsBackwardsCompatibility(object obj) {

			String version = (obj as SolsaRenHarvest).Version;
			if (version == null) {
				return false;
			}

			Version min = new Version("1.0.0.0");
			if (!Version.TryParse(version, out Version legacy)) {
				return false;
			}

			// Indata är inte kompatibel med aktuell version om min > legacy
			return (min.CompareTo(legacy) > 0) ? false : true;
		}

		// kontrollerar att inget förbjudet som null finns i objekt
		private bool Validate(object obj) {

			// Recurses only into non-null properties whose type name contains the SolsaRenHarvest
			// namespace; other types are not inspected.
			PropertyInfo[] properties = obj.GetType().GetProperties();
			foreach (PropertyInfo p in properties) {

				object o = p.GetValue(obj, null);
				if (o == null) {
					if (Array.IndexOf(disallowNull, p.Name) != -1) {
						return false;
					}
				} else if (p.PropertyType.FullName.Contains(typeof(SolsaRenHarvest).Namespace)) {
					if (Validate(o) == false) {
						return false;
					}
				}
			}

			return true;
		}
	}
}
