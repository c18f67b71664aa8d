/*
 * Map layer that applies a named effect with per-layer overrides. The layer's name, order and
 * hidden flag are plain stored values. In a property grid, EffectType is edited through
 * MapEffectTypeConverter, and ToString returns the layer name so lists show it.
 */
using System;
using System.ComponentModel;
using SpriteEngine;

namespace SpriteMapEditor
{
    public class MapBuilderEffectLayer : MapBuilderLayer
    {
        string m_layer_name;
        int m_layer_order;
        bool m_hidden;
        string m_effect_name;
        MapEffectOverrides m_effect_overrides;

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
            get { return MapBuilderLayerType.EffectLayer; }
        }
        
        [TypeConverter(typeof(MapEffectTypeConverter))]
        public string EffectType
        {
            get { return m_effect_name; }
            set { m_effect_name = value; }
        }

        public MapEffectOverrides EffectOverrides
        {
            get { return m_effect_overrides; }
            set { m_effect_overrides = value; }
        }
        
        public override string ToString()
        {
            return LayerName;
        }
    }
}
