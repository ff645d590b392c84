/*
 * Holds a country's name, identifier, language, configuration file path and region names.
 */
using System.Collections.Generic;

namespace Custom {

	public class Country {

		public string Name { get; set; }
		public string Id { get; set; }
		public string Lang { get; set; }
		public string ConfigFile { get; set; }
		public List<string> Regions { get; set; }
	}
}
