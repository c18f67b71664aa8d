/*
 * Holds the placed entities of one map layer. Each MapBuilderEntity records a tile width and
 * height and an optional relative X and Y offset. It also keeps the index of the loaded entity and
 * its overrides, both as a string and as an EntityOverrides value.
 */
using System;
using System.Collections.Generic;
using SpriteEngine;

namespace SpriteMapEditor
{
    public struct MapBuilderEntity
    {
        public int TileWidth;
        public int TileHeight;
        
        public bool SetRelativePos;
        public int RelX;
        public int RelY;

        public int EntityLoadIndex;
        public string EntityOverrideString;
        public EntityOverrides EntityOverrides;
    }
    
    public class MapBuilderEntityLayer : MapBuilderLayer
    {
        string m_layer_name;
        int m_layer_order;
        bool m_hidden;
        /// <summary>
        /// This is a public field, and a property grid shows only properties, so the entity list
        /// does not appear there.
        /// </summary>
        public List<MapBuilderEntity> Entities = new List<MapBuilderEntity>();

        public string LayerName
        {
            get { return m_layer_name; }
            set { m_layer_name = value; }
        }

        public int LayerOrder
        {
            get { return m_layer_order; }
            set { m_layer_order = value; }
        }

        public bool Hidden
        {
            get { return m_hidden; }
            set { m_hidden = value; }
        }

        public MapBuilderLayerType Type
        {
            get { return MapBuilderLayerType.EntityLayer; }
        }
        
        public override string ToString()
        {
            return LayerName;
        }
    }
}
