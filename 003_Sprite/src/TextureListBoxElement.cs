/*
 * A list row that shows one texture of a sprite: a thumbnail of its first tile, its file name in a
 * label, and a highlight fill while selected. The Sprite and TextureIndex setters refresh the
 * label and repaint, and clicking the row or its label passes the texture index to the selection
 * callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sprite
{
    public partial class TextureListBoxElement : UserControl
    {
        private SpriteDataContainer m_sprite_data;
        /// <summary>
        /// Indexes both SpriteSave.Textures and Bitmaps, so it must be valid in each list to label
        /// and draw the row.
        /// </summary>
        private int m_texture_index = 0;
        private bool m_selected = false;

        private global::TextureSelectedDelegate m_texture_select_cb;

        private Brush m_selected_brush;

        public TextureListBoxElement()
        {
            InitializeComponent();

            m_selected_brush = new SolidBrush(SystemColors.Highlight);
        }

        private void TextureListBoxElement_MouseEnter(object sender, EventArgs e)
        {
            Parent.Focus();
        }

        private void TextureListBoxElement_Paint(object sender, PaintEventArgs e)
        {
            if (m_selected)
            {
                // The fill is drawn first so the thumbnail paints over it.
                e.Graphics.FillRectangle(m_selected_brush, new Rectangle(0, 0, Width, Height));
            }
            // Only Bitmaps is bounds-checked here before both lists are indexed.
            if (m_sprite_data != null && m_texture_index < m_sprite_data.Bitmaps.Count)
            {
                Bitmap bitmap = m_sprite_data.Bitmaps[m_texture_index];
                SpriteTextureFile texture = m_sprite_data.SpriteSave.Textures[m_texture_index];
                // Only the top-left tile is drawn, stretched into a Height by Height square; with
                // the default 32-pixel height that is a 32x32 thumbnail left of the label at x 44.
                Rectangle src_rect = new Rectangle(0, 0, texture.TileWidth, texture.TileHeight);
                Rectangle dest_rect = new Rectangle(0, 0, Height, Height);
                e.Graphics.DrawImage(bitmap, dest_rect, src_rect, GraphicsUnit.Pixel);
            }
        }

        public SpriteDataContainer Sprite
        {
            set
            {
                m_sprite_data = value;
                SetLabel();
                Invalidate();
            }
        }

        public int TextureIndex
        {
            set
            {
                m_texture_index = value;
                SetLabel();
                Invalidate();
            }
        }

        public bool Selected
        {
            set
            {
                m_selected = value;
                Invalidate();
            }
        }

        public global::TextureSelectedDelegate TextureSelectCB
        {
            set
            {
                m_texture_select_cb = value;
            }
        }

        private void SetLabel()
        {
            if (m_sprite_data == null || m_texture_index >= m_sprite_data.SpriteSave.Textures.Count)
            { 
                textureName.Text = "";
            }
            else
            {
                // Drops the first seven characters, the length of the prefix, without checking
                // them: "Images\\grass.png" gives "grass.png".
                textureName.Text = m_sprite_data.SpriteSave.Textures[m_texture_index].TextureFile.Substring("Images\\".Length);
            }
        }

        private void TextureListBoxElement_Click(object sender, EventArgs e)
        {
            // With no callback set, clicks do nothing.
            if (m_texture_select_cb != null)
            {
                m_texture_select_cb(m_texture_index);
            }
        }

        private void textureName_MouseClick(object sender, MouseEventArgs e)
        {           
            // The label covers part of the row and takes its own clicks, so they are forwarded to
            // select the same texture.
            TextureListBoxElement_Click(sender, e);
        }
    }
}
