using System.Collections.Generic;

namespace Sprite
{
    /// <summary>
    /// Map Image Layer
    /// </summary>
    public class MapDataImageLayer
    {
        /// <summary>
        /// Name of Layer
        /// </summary>
        public string Name;
        /// <summary>
        /// Source Image File
        /// </summary>
        public string ImageFile;
        /// <summary>
        /// X offset of layer
        /// </summary>
        public int OffsetX;
        /// <summary>
        /// Y offset of layer
        /// </summary>
        public int OffsetY;
        /// <summary>
        /// Amount of horizontal paralax of layer
        /// </summary>
        public int HorzParalax;
        /// <summary>
        /// Amount of vertical paralax of layer
        /// </summary>
        public int VertParalax;
        /// <summary>
        /// Is sprite layer repeated horizontally
        /// </summary>
        public bool RepeatX;
        /// <summary>
        /// Is sprite layer repeated vertically
        /// </summary>
        public bool RepeatY;
        /// <summary>
        /// Order of the layer
        /// </summary>
        public int LayerOrder;
    }

    /// <summary>
    /// Map Entity
    /// </summary>
    public class MapDataEntity
    {
        /// <summary>
        /// Name/Type of entity
        /// </summary>
        public string EntityType;
        /// <summary>
        /// Additional Properties for Entity
        /// </summary>
        public string EntityOverrides;
    }

    /// <summary>
    /// Map Entity Layer
    /// </summary>
    public class MapDataEntityLayer
    {
        /// <summary>
        /// Name of Entity Layer
        /// </summary>
        public string Name;
        /// <summary>
        /// Order of Layer
        /// </summary>
        public int LayerOrder;
        /// <summary>
        /// List of Entities in Layer
        /// </summary>
         public List<MapDataEntity> Entities = new List<MapDataEntity>();
    }

    /// <summary>
    /// Map Effect Layer
    /// </summary>
    public struct MapDataEffectLayer
    {
        /// <summary>
        /// Name of Layer
        /// </summary>
        public string Name;
        /// <summary>
        /// FX Type
        /// </summary>
        public string Type;
        /// <summary>
        /// Assigned Overrides for FX
        /// </summary>
        public string Overrides;
        /// <summary>
        /// Order of Layer
        /// </summary>
        public int LayerOrder;
    }

    /// <summary>
    /// Map Tile
    /// </summary>
    public struct MapDataTile
    {
        /// <summary>
        /// Tile Frame Hash
        /// </summary>
        public long FrameHash;
        /// <summary>
        /// Tile Frame Flags
        /// </summary>
        public byte FrameFlags;
        /// <summary>
        /// Tile Spacing
        /// </summary>
        public int X;
        /// <summary>
        /// Tile Spacing
        /// </summary>
        public int Y;
    }

    /// <summary>
    /// Map Tile Sheet
    /// </summary>
    public class MapDataTileSheet
    {
        /// <summary>
        /// Source Tile Sheet Image
        /// </summary>
        public string TileSheetFile;
        /// <summary>
        /// List of Tiles
        /// </summary>
        public List<MapDataTile> Tiles = new List<MapDataTile>();
    }

    /// <summary>
    /// Map Tile Layer
    /// </summary>
    public class MapDataTileLayer
    {
        /// <summary>
        /// Name of Layer
        /// </summary>
        public string Name;
        /// <summary>
        /// Order of Layer
        /// </summary>
        public int LayerOrder;
        /// <summary>
        /// List of Tile Sheets
        /// </summary>
        public List<MapDataTileSheet> TileSheets = new List<MapDataTileSheet>();
    }

    /// <summary>
    /// Map Data
    /// </summary>
    public class MapData
    {
        /// <summary>
        /// Map Properties
        /// </summary>
        public string MapProperties;
        /// <summary>
        /// Size of Map
        /// </summary>
        public SpriteFrameDataBox MapBounds;
        /// <summary>
        /// List of Background Image Layers
        /// </summary>
        public List<MapDataImageLayer> BackgroundLayers = new List<MapDataImageLayer>();
        /// <summary>
        /// List of Foreground Image Layers
        /// </summary>
        public List<MapDataImageLayer> ForegroundLayers = new List<MapDataImageLayer>();
        /// <summary>
        /// List of Tile Layers
        /// </summary>
        public List<MapDataTileLayer> TileLayers = new List<MapDataTileLayer>();
        /// <summary>
        /// List of Entity Layers
        /// </summary>
        public List<MapDataEntityLayer> EntityLayers = new List<MapDataEntityLayer>();
        /// <summary>
        /// List of FX Layers
        /// </summary>
        public List<MapDataEffectLayer> EffectLayers = new List<MapDataEffectLayer>();
        /// <summary>
        /// List of Entities to Load on Map Load
        /// </summary>
        public List<string> LoadEntities = new List<string>();
    }
}
