using System;
using System.Linq;
using Microsoft.DirectX;
using System.Drawing;
using IniHandler;

namespace LevelParser
{
    public partial class MellingLevel
    {
        //MellingLevel holds this ini structure. If more information needs to be parsed, it can be done simply
        //by adding values to this structure
        IniStructure iniStruct;
        #region Private MEmbers

        #region Inline Structs, Definitions
        /// <summary>
        /// One-Way struct is the attribute level data of all such OneWay structures. 
        /// All One-Ways are blocks in the level. The size x and y member refers to the 
        /// location in game, relative to Melling coordinates used in the PhysicsMaster process.
        /// </summary>
        public struct OneWayArea
        {
            /// <summary>
            /// Fields are internal so only the level parser fills them through object initializers.
            /// Outside this assembly the struct can only be read through its properties.
            /// </summary>
            internal Vector2 location;
            internal string allowDirection, texturePath;
            internal int width, height;
            /// <summary>
            /// Size and width/height come from the same Width and Height keys, so Size.Width equals
            /// Width for every area the constructor builds.
            /// </summary>
            internal Size size;
            /// <summary>
            /// Size of area in physics coordinates
            /// </summary>
            public Size Size { get { return size; } }
            /// <summary>
            /// Width of Area in physics coordinates
            /// </summary>
            public int Width { get { return width; } }
            /// <summary>
            /// Height of Area in physics coordinates
            /// </summary>
            public int Height { get { return height; } }
            /// <summary>
            /// Physics coordinate space location of top left of OneWay.
            /// Melling Level coordinate levels begin at y=2147483647 
            /// and the left most x = 0.
            /// 
            /// Melling coordinate space measures in the opposite direction 
            /// on the vertical axis vs PictureBox.
            /// </summary>
            public Vector2 Location { get { return location; } }
            /// <summary>
            /// Texture covering the OneWay
            /// </summary>
            public string TexturePath { get { return texturePath; } }
            /// <summary>
            /// Allow direction for OneWay. 
            /// Either left or right.
            /// Left meaning Melling structures can pass through the One-Way
            /// on the leftmost side.
            /// </summary>
            public string AllowDirection { get { return allowDirection; } }
        }

        /// <summary>
        /// Level "Hazards" are things such as zippy, waterfall netherworld saws
        /// which can kill a Melling if contacted.
        /// </summary>
        public struct Hazard
        {
            /// <summary>
            /// Filled the same way as OneWayArea, except there is no direction key.
            /// </summary>
            internal Vector2 location;
            internal string texturePath;
            internal int width, height;
            /// <summary>
            /// Size and width/height are parsed from the same keys, so they always match for
            /// hazards built by the constructor.
            /// </summary>
            internal Size size;
            /// <summary>
            /// Size of hazard in physics space. 
            /// See OneWay Structure for more.
            /// </summary>
            public Size Size { get { return size; } }
            /// <summary>
            /// Width of hazard in physics space. 
            /// See OneWay Structure for more.
            /// </summary>
            public int Width { get { return width; } }
            /// <summary>
            /// Height of hazard in physics space. 
            /// See OneWay Structure for more.
            /// </summary>            
            public int Height { get { return height; } }
            /// <summary>
            /// Physics Coordinate of the top left of this hazard.
            /// Melling coordinate system is opposite Picturebox where
            /// they start at (0,Integer.Max)
            /// </summary>
            public Vector2 Location { get { return location; } }
            /// <summary>
            /// Texture covering hazard in game
            /// </summary>
            public string TexturePath { get { return texturePath; } }
        }
     
        /// <summary>
        /// Gets a Size element from an ini CATEGORY for the WIDTH and HEIGHT keys
        /// </summary>
        private Size GetSize(string category, string widthKey, string heightKey)
        {
            // Width is parsed before height, and either one throws if it is not an integer. For
            // example, Width=640 and Height=480 give Size(640, 480).
            return new Size(
                int.Parse(iniStruct.GetValue(category, widthKey)), 
                int.Parse(iniStruct.GetValue(category, heightKey)));
        }
        #endregion

        /// <summary>
        /// All of these are set once by the constructor and only read through the properties after
        /// that.
        /// </summary>
        string soundPath;
        Size levelSize;
        int levelWidth, levelHeight;

        int startMellingCount;
        Rectangle levelRect;
        string introText;
        string texturePath, dropperPath, exitPath, foreground, background;
        string conclusionText;

        int mellingsToWin;
        /// <summary>
        /// One count per skill, each read from the key of the same name in [Skills].
        /// </summary>
        int numDiggers, numPlowers, numFloaters, numStoppers, numOvaters, numOcras, numBuilders, numExploders;

        Point dropperLocation, exitLocation;
        /// <summary>
        /// Arrays are never null after construction. When the file has no matching categories they
        /// are empty.
        /// </summary>
        OneWayArea[] oneWayAreas;
        Hazard[] hazards;
        Size exitSize, dropSize;

        double introDuration, levelTime;

        /// <summary>
        /// Full path of sound file for this level
        /// </summary>
        public string SoundPath { get { return soundPath; } }
        /// <summary>
        /// Time that level will play before stopping on its own
        /// </summary>
        public double LevelTime { get { return levelTime; } }
        /// <summary>
        /// Text displayed at the end of level via Tooltip
        /// </summary>
        public string ConclusionText { get { return conclusionText; } }
        /// <summary>
        /// Number of Exploder mellings available for game
        /// </summary>
        public int NumExploders { get { return numExploders; } }
        /// <summary>
        /// Full path to background of this leve
        /// </summary>
        public string BackgroundPath { get { return background; } }
        /// <summary>
        /// Full path to foregound of this leve
        /// </summary>
        public string ForegroundPath { get { return foreground; } }
        /// <summary>
        /// Size of exit object in Physics processing space
        /// </summary>
        public Size ExitSize { get { return exitSize; } }
        /// <summary>
        /// Size of dropper object in physics processing space
        /// </summary>
        public Size DropSize { get { return dropSize; } }
        /// <summary>
        /// Full path to exit texture
        /// </summary>
        public string ExitPath { get { return exitPath; } }
        /// <summary>
        /// Hazards within the level
        /// </summary>
        public Hazard[] Hazards { get { return hazards; } }
        /// <summary>
        /// OneWays within the level
        /// </summary>
        public OneWayArea[] OneWayAreas { get { return oneWayAreas; } }
        /// <summary>
        /// Full path to dropper
        /// </summary>
        public string DropperPath { get { return dropperPath; } }

        /// <summary>
        /// Splits off a frontString from each string in an array of strings
        /// </summary>
        private string[] StripFront(string[] strings, string frontString)
        {
            // The result has the same length and indexes as the input. Entries that don't start
            // with frontString are left null. For example, {"Hazard1", "Exit"} with "Hazard" gives
            // {"1", null}.
            string[] temp = new string[strings.Length];

            for (int counter = 0; counter < temp.Length; counter++)
                if (strings[counter].StartsWith(frontString))
                    temp[counter] = strings[counter].Substring(frontString.Length);
            return temp;
        }

        /// <summary>
        /// Number of builder mellings available for game
        /// </summary>
        public int NumBuilders { get { return numBuilders; } }
        /// <summary>
        /// Number of Ocra mellings available for game
        /// </summary>
        public int NumOcras { get { return numOcras; } }
        /// <summary>
        /// Number of Ovater mellings available for game
        /// </summary>
        public int NumOvaters { get { return numOvaters; } }
        /// <summary>
        /// Number of Plower mellings available for game
        /// </summary>
        public int NumPlowers { get { return numPlowers; } }
        /// <summary>
        /// Number of Floater mellings available for game
        /// </summary>
        public int NumFloaters { get { return numFloaters; } }
        /// <summary>
        /// Number of Stopper mellings available for game
        /// </summary>
        public int NumStoppers { get { return numStoppers; } }
        /// <summary>
        /// Number of Digger mellings available for game
        /// </summary>
        public int NumDiggers { get { return numDiggers; } }
        /// <summary>
        /// Physics Processing Space location of exit object in level.
        /// Has x and y properties. Melling Level coordinate levels begin at y=2147483647 
        /// and the left most x = 0.
        /// Melling coordinate space measures in the opposite direction 
        /// on the vertical axis vs PictureBox.
        /// </summary>
        public Point ExitLocation { get { return exitLocation; } }
        /// <summary>
        /// Physics Processing Space location of dropper object in level.
        /// Has x and y properties. See ExitLocation for more
        /// </summary>
        public Point DropperLocation { get { return dropperLocation; } }
        /// <summary>
        /// Number of Mellings required to win level
        /// </summary>
        public int MellingsToWin { get { return mellingsToWin; } }
        /// <summary>
        /// Number of Mellings in play at start of level
        /// </summary>
        public int StartMellingCount { get { return startMellingCount; } }
        /// <summary>
        /// Read from the [Level] IntroDuration key, as a double.
        /// </summary>
        public double IntroDuration { get { return introDuration; } }
        /// <summary>
        /// Read from the [Level] IntroText key.
        /// </summary>
        public string IntroText { get { return introText; } }
        /// <summary>
        /// The level bounds, always at (0, 0) with size LevelSize.
        /// </summary>
        public Rectangle Rectangle { get { return levelRect; } }
        /// <summary>
        /// Same values as LevelSize.Width and LevelSize.Height, stored separately by the
        /// constructor.
        /// </summary>
        public int LevelWidth { get { return levelWidth; } }
        public int LevelHeight { get { return levelHeight; } }
        public Size LevelSize { get { return levelSize; } }
        #endregion

        /// <summary>
        /// STAThread makes the entry thread single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Loading throws if any required value fails to parse, so a normal exit shows that
            // this file loaded.
            MellingLevel l = new MellingLevel("C:\\test\\Level1.ini");
        }

    }

}
