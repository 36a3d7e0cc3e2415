// Stand-in for the IniHandler library (IniHandler.IniStructure), which can't be had here:
// the parsing is handed on to the NuGet package ini-parser-netstandard. See README.
using System.Linq;
using IniParser;
using IniParser.Model;

namespace IniHandler
{
	/// <summary>
	/// The categories ([sections]) and keys of one .ini file.
	/// </summary>
	public class IniStructure
	{
		IniData data;

		IniStructure(IniData data)
		{
			this.data = data;
		}

		/// <summary>
		/// Reads an .ini file; a missing file throws.
		/// </summary>
		public static IniStructure ReadIni(string fileName)
		{
			return new IniStructure(new FileIniDataParser().ReadFile(StubPath.Resolve(fileName)));
		}

		/// <summary>
		/// The names of all categories, in file order.
		/// </summary>
		public string[] GetCategories()
		{
			return data.Sections.Select(s => s.SectionName).ToArray();
		}

		/// <summary>
		/// The value of a key in a category, or null when it is not there.
		/// </summary>
		public string GetValue(string category, string key)
		{
			return data.Sections.ContainsSection(category) ? data[category][key] : null;
		}
	}
}
