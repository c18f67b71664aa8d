/*
 * Fixed layer named Hero Layer with order 0. The name and order setters discard their values, so
 * only the hidden flag can change.
 */
using System;

namespace SpriteMapEditor
{
    public class MapBuilderHeroLayer : MapBuilderLayer
    {

        bool hidden;
        
        public string LayerName
        {
            get { return "Hero Layer"; }
            set { }
        }

        public int LayerOrder
        {
            get { return 0; }
            set { }
        }

        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        public MapBuilderLayerType Type
        {
            get { return MapBuilderLayerType.HeroLayer; }
        }
        
        public override string ToString()
        {
            return LayerName;
        }
    
    }
}
