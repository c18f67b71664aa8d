/*
 * Tile-picking pane built on TileSelectorBase. It reads a tile sheet's JSON sprite data, hands it
 * to the base class to draw, and forwards each picked tile or animation to the MapBuilder. Call
 * SetMapBuilder before the user picks a tile, because SelectTile uses the builder directly. The
 * current pick is kept here so the base class can ask which tile to highlight.
 */
using System;

using System.IO;
using System.Windows.Forms;

using LitJson;

using SpriteToolsShared;

namespace SpriteMapEditor
{
    public class TileSelector : TileSelectorBase
    {
        MapBuilder m_map_builder;
        string m_tilesheet_file;
        TileSelectionData m_selection;
        
        public void SetMapBuilder(MapBuilder map_builder)
        {
            m_map_builder = map_builder;
            m_selection.Clear();
        }
        
        /// <summary>
        /// The sheet name is stored only after parsing succeeds, so a failed load keeps the
        /// previous name; errors are shown in a message box.
        /// </summary>
        public void LoadBitmaps(string filename)
        {
            try
            {
                String file = File.ReadAllText(filename);
                Sprite.SpriteData sprite_data = JsonMapper.ToObject<Sprite.SpriteData>(file);
                
                m_tilesheet_file = filename;

                base.LoadBitmaps(sprite_data, true, true, filename);
                
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }
        
        protected override void SelectTile(ref TileSelectionData tile)
        {
            m_selection = tile;
            // An AnimIndex of -2 sends the single frame by hash; any other value sends the
            // animation by its name.
            if (m_selection.AnimIndex != -2)
            {
                m_map_builder.SetAnimatedTile(m_tilesheet_file, GetAnimName(m_selection.AnimIndex), m_selection.FrameFlags);
            }
            else
            {
                m_map_builder.SetTile(m_tilesheet_file, m_selection.FrameHash, m_selection.FrameFlags);
            }
        }
        
        /// <summary>
        /// Animation preview pauses while there is no builder or the builder is playing.
        /// </summary>
        protected override void UpdateAnimations()
        {
            if ((m_map_builder == null) || m_map_builder.Playing)
                return;
            
            base.UpdateAnimations();
        }
        
        protected override bool IsTileSelected(ref TileSelectionData tile)
        {
            return tile.Equals(m_selection);
        }

        /// <summary>
        /// Clears the stored pick and repaints, so no tile stays highlighted.
        /// </summary>
        public override void InvalidateSelection()
        {
            m_selection.Clear();
            Invalidate();
        }
    }
    
}
