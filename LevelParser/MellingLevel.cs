/*
 * Builds a level description from one ini file. The constructor reads the file once into
 * iniStruct, then pulls each setting by category and key, parsing numbers with GetInt or
 * double.Parse. One-way areas and hazards are found by scanning every category name for the OneWay
 * and Hazard prefixes. Any number of them may appear, and each matching category gives one array
 * element, in the order GetCategories returns them. A number value that does not parse makes the
 * constructor throw instead of using a default.
 */
using System.Drawing;
using System.Linq;
using Microsoft.DirectX;
using IniHandler;

namespace LevelParser
{
	public partial class MellingLevel
	{
		/// <summary>
		/// Reads a level from its .ini file: [Level], [Skills], [Dropper], [Exit],
		/// and one [OneWayN] or [HazardN] category for each one-way area or hazard.
		/// </summary>
		public MellingLevel(string fileName)
		{
			// Every later read goes through iniStruct, so this has to run first.
			iniStruct = IniStructure.ReadIni(fileName);
			levelSize = GetSize("Level", "Width", "Height");
			levelWidth = levelSize.Width;
			levelHeight = levelSize.Height;
			// levelRect covers the whole level from the origin; for example, Width 1600 and Height
			// 400 give a rectangle from (0,0) to (1600,400).
			levelRect = new Rectangle(new Point(0, 0), levelSize);
			// Time and IntroDuration go through double.Parse, so they may hold fractions, read in
			// the current culture's number format.
			levelTime = double.Parse(iniStruct.GetValue("Level", "Time"));
			introDuration = double.Parse(iniStruct.GetValue("Level", "IntroDuration"));
			introText = iniStruct.GetValue("Level", "IntroText");
			conclusionText = iniStruct.GetValue("Level", "ConclusionText");
			soundPath = iniStruct.GetValue("Level", "Sound");
			foreground = iniStruct.GetValue("Level", "Foreground");
			background = iniStruct.GetValue("Level", "Background");
			startMellingCount = GetInt("Level", "Mellings");
			mellingsToWin = GetInt("Level", "ToWin");

			numDiggers = GetInt("Skills", "Diggers");
			numPlowers = GetInt("Skills", "Plowers");
			numFloaters = GetInt("Skills", "Floaters");
			numStoppers = GetInt("Skills", "Stoppers");
			numOvaters = GetInt("Skills", "Ovaters");
			numOcras = GetInt("Skills", "Ocras");
			numBuilders = GetInt("Skills", "Builders");
			numExploders = GetInt("Skills", "Exploders");

			dropperLocation = new Point(GetInt("Dropper", "X"), GetInt("Dropper", "Y"));
			dropSize = GetSize("Dropper", "Width", "Height");
			dropperPath = iniStruct.GetValue("Dropper", "Texture");
			exitLocation = new Point(GetInt("Exit", "X"), GetInt("Exit", "Y"));
			exitSize = GetSize("Exit", "Width", "Height");
			exitPath = iniStruct.GetValue("Exit", "Texture");

			string[] categories = iniStruct.GetCategories();
			// Each matching category becomes one OneWayArea; its Width and Height keys fill both
			// size and the separate width and height fields.
			oneWayAreas = categories.Where(c => c.StartsWith("OneWay")).Select(c => new OneWayArea {
				location = GetLocation(c), size = GetSize(c, "Width", "Height"),
				width = GetInt(c, "Width"), height = GetInt(c, "Height"),
				allowDirection = iniStruct.GetValue(c, "Direction"), texturePath = iniStruct.GetValue(c, "Texture") }).ToArray();
			// Hazards are built the same way as one-way areas but read no Direction key.
			hazards = categories.Where(c => c.StartsWith("Hazard")).Select(c => new Hazard {
				location = GetLocation(c), size = GetSize(c, "Width", "Height"),
				width = GetInt(c, "Width"), height = GetInt(c, "Height"),
				texturePath = iniStruct.GetValue(c, "Texture") }).ToArray();
		}

		/// <summary>
		/// int.Parse throws when the value is not a whole number.
		/// </summary>
		private int GetInt(string category, string key)
		{
			return int.Parse(iniStruct.GetValue(category, key));
		}

		/// <summary>
		/// X and Y are read as integers, so a location from the file always lands on whole pixels.
		/// </summary>
		private Vector2 GetLocation(string category)
		{
			return new Vector2(GetInt(category, "X"), GetInt(category, "Y"));
		}
	}
}
