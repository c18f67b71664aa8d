/*
 * Holds one tile layer of a map: its name, draw order and hidden flag, plus the tile sheets it
 * references and the tiles placed on it. Type always reports TileLayer.
 */
using System.Collections.Generic;
using SpriteEngine;

namespace SpriteMapEditor
{
	public class MapBuilderTileLayer : MapBuilderLayer
	{
		private string _layer_name;
		public string LayerName
		{
			get { return _layer_name; }
			set { _layer_name = value; }
		}

		private int _layer_order;
		public int LayerOrder
		{
			get { return _layer_order; }
			set { _layer_order = value; }
		}

		private bool _hidden;
		public bool Hidden
		{
			get { return _hidden; }
			set { _hidden = value; }
		}

		public MapBuilderLayerType Type
		{
			get { return MapBuilderLayerType.TileLayer; }
		}

		/// <summary>
		/// Returns the layer name, or null if none has been set.
		/// </summary>
		public override string ToString()
		{
			return LayerName;
		}

		public List<AssetGameplayReference<TileSheetAsset>> TileSheets = new List<AssetGameplayReference<TileSheetAsset>>();
		public List<MapBuilderTile> Tiles = new List<MapBuilderTile>();
	}
}
