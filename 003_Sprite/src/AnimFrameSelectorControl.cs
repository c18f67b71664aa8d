/*
 * Lets the user pick animation frames by toggling their hashes in a list the caller supplies
 * through SetSelectedFrames; the control changes that very list, so the caller sees each click at
 * once. SetSelectedFrames must come before any tile is clicked, painted or cleared, since all
 * three use the list.
 */
using System;
using System.Windows.Forms;

namespace Sprite
{
    public class AnimFrameSelectorControl : SpriteToolsShared.TileSelectorBase
    {
        public SpriteDataContainer Sprite { set { LoadBitmaps(value.SpriteSave, false, false, null); } }

        System.Collections.Generic.List<long> m_selected_frames;
        public void SetSelectedFrames(System.Collections.Generic.List<long> selected_frames)
        {
            m_selected_frames = selected_frames;
            Invalidate();
        }

        protected override void SelectTile(ref SpriteToolsShared.TileSelectionData tile)
        {
            if (m_selected_frames.IndexOf(tile.FrameHash) == -1)
            {
                m_selected_frames.Add(tile.FrameHash);
            }
            else
            {
                m_selected_frames.Remove(tile.FrameHash);
            }
        }

        protected override bool IsTileSelected(ref SpriteToolsShared.TileSelectionData tile)
        {
            return m_selected_frames.IndexOf(tile.FrameHash) != -1;
        }

        public override void InvalidateSelection()
        {
            m_selected_frames.Clear();
            Invalidate();
        }
    }
}
