/*
 * Image layer settings, plus the data kept for each loaded image. MapBuilderImageLayer stores an
 * offset, a parallax value and a repeat flag for each axis. Category attributes group these into
 * Offset, Paralax and Repeat sections in a property grid, and ToString gives the layer name.
 * MapBuilderImageLayerInfo holds an image's file name, asset id, texture reference and a vertex
 * buffer typed as object.
 */
using Sprite;

using SpriteEngine;

using System;

using System.ComponentModel;

namespace SpriteMapEditor
{
    public class MapBuilderImageLayer : MapBuilderLayer
    {
        /// <summary>
        /// Public field, so a property grid, which shows only properties, leaves it out.
        /// </summary>
        public int ImageLayerInfoIndex;

        string m_layer_name;
        int m_layer_order;
        bool m_hidden;

        int m_offset_x;
        int m_offset_y;
        
        int m_horz_paralax;
        int m_vert_paralax;
        
        bool m_repeat_x;
        bool m_repeat_y;
        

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
            get { return MapBuilderLayerType.ImageLayer; }
        }
        
        [Category("Offset")]
        public int OffsetX
        {
            get { return m_offset_x; }
            set { m_offset_x = value; }
        }
        
        [Category("Offset")]
        public int OffsetY
        {
            get { return m_offset_y; }
            set { m_offset_y = value; }
        }
        
        [Category("Paralax")]
        public int HorzParalax
        {
            get { return m_horz_paralax; }
            set { m_horz_paralax = value; }
        }
        
        [Category("Paralax")]
        public int VertParalax
        {
            get { return m_vert_paralax; }
            set { m_vert_paralax = value; }
        }
        
        [Category("Repeat")]
        public bool RepeatX
        {
            get { return m_repeat_x; }
            set { m_repeat_x = value; }
        }
        
        [Category("Repeat")]
        public bool RepeatY
        {
            get { return m_repeat_y; }
            set { m_repeat_y = value; }
        }
        
        public override string ToString()
        {
            return LayerName;
        }
    }
    
    /// <summary>
    /// Per-image data. The vertex buffer is held as object, so code that uses it must cast it to
    /// its real type.
    /// </summary>
    public class MapBuilderImageLayerInfo
    {
        public object VertexBuffer;
        public AssetGameplayReference<TextureAsset> TextureReference;
        public int AssetId;
        public string FileName;
    }
}
