/*
 * Holds per-map settings. The constructor creates Numbers, so a fresh instance never has it null,
 * and NextMap and Song use engine type converters for editor selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SpriteGame
{
    public class MapProperties
    {
        public MapProperties()
        {
            Numbers = new List<int>();
        }

        public List<int> Numbers { get; set; }
        [TypeConverterAttribute(typeof(SpriteEngine.MapTypeConverter))]
        public String NextMap { get; set; }
        [TypeConverterAttribute(typeof(SpriteEngine.SongTypeConverter))]
        public String Song { get; set; }
        public String PuzzleNumberDescription { get; set; }

    }



}
