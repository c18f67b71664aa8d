/*
 * Shared static game state: camera position, next map, solution and number lists, a shared random
 * source, and flags for debug movement, a found solution and a disabled UI.
 */
using SpriteEngine;
using Sprite;
using System.Collections.Generic;


namespace SpriteGame
{
    public static class Globals
    {
        public static AssetGameplayReference<MapAsset> NextMap;
        public static int CameraX;
        public static int CameraY;
        public static List<int> SolutionList { get; set; }
        public static List<GlobalNumber> CurrentNumbersList { get; set; }
        /// <summary>
        /// Returns the first loaded map's properties cast to this game's MapProperties, or null
        /// when no map is loaded or the cast fails.
        /// </summary>
        public static MapProperties GetMapProperties()
        {
            if (MapManager.LoadedMaps.Count > 0)
                return MapManager.LoadedMaps[0].MapProperties as MapProperties;
            return null;
        }
        public static bool DebugMove = false;
        public static bool FoundSolution = false;
        public static bool DisableUI = false;
        public static System.Random Rand = new System.Random();
    }
}
