/*
 * Members every map layer exposes: name, order, hidden flag and a read-only layer kind.
 */
using System;
using SpriteEngine;

namespace SpriteMapEditor
{
    public interface MapBuilderLayer
    {
        string LayerName { get; set; }
        int LayerOrder { get; set; }
        bool Hidden { get; set; }

        MapBuilderLayerType Type { get; }
    }
}
