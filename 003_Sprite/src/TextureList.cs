/*
 * Shows a scrollable column of TextureListBoxElement controls, one per texture index, in a panel
 * stretched to fill the control. The host reports changes through TextureAdded, TextureRemoved and
 * Reset, and drives highlighting with Select and Unselect. The sprite data and selection callback
 * held here go to every element, whether it already exists or is added later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sprite
{
	public class TextureList : UserControl
	{
		private SpriteDataContainer m_sprite_data;
		private TextureSelectedDelegate m_texture_select_cb;
		private Panel textureListPanel;

		private List<TextureListBoxElement> m_texture_elements = new List<TextureListBoxElement>();

		private IContainer components = null;

		/// <summary>
		/// Write-only. The value is pushed to all current elements and kept for later ones, so it
		/// may be set before or after textures are added.
		/// </summary>
		public SpriteDataContainer Sprite
		{
			set { UpdateSpriteData(value); }
		}

		public TextureSelectedDelegate TextureSelectCB
		{
			set { UpdateDelegates(value); }
		}

		#region Event Functions

		public TextureList()
		{
			InitializeComponent();
		}

		private void TextureList_Load(object sender, EventArgs e)
		{
			textureListPanel.AutoScroll = true;

			// Called directly so the panel fills the client area once at load, replacing the fixed
			// designer location and size.
			TextureList_SizeChanged(null, null);
		}

		private void TextureList_SizeChanged(object sender, EventArgs e)
		{
			textureListPanel.Left = ClientRectangle.Left;
			textureListPanel.Top = ClientRectangle.Top;
			textureListPanel.Width = ClientRectangle.Width;
			textureListPanel.Height = ClientRectangle.Height;
		}

		private void TextureList_MouseEnter(object sender, EventArgs e)
		{
			Focus();
		}

		#endregion // Event Functions

		#region Internal Functions

		/// <summary>
		/// Drops the last element whichever texture was removed, then renumbers the rest from 0.
		/// With an empty list only the renumbering runs, which does nothing.
		/// </summary>
		public void TextureRemoved()
		{
			if (m_texture_elements.Count != 0) {
				TextureListBoxElement element = m_texture_elements [m_texture_elements.Count - 1];
				m_texture_elements.RemoveAt(m_texture_elements.Count - 1);
				Controls.Remove(element);
				element.Dispose();
			}

			int curIndex = 0;
			foreach (TextureListBoxElement element in m_texture_elements) {
				element.TextureIndex = curIndex;
				curIndex += 1;
			}
		}

		public void Reset()
		{
			foreach (TextureListBoxElement element in m_texture_elements) {
				Controls.Remove(element);
				element.Dispose();
			}
			m_texture_elements = new List<TextureListBoxElement>();
		}

		public void TextureAdded()
		{
			TextureListBoxElement element = new TextureListBoxElement();
			// AutoScrollPosition.Y is zero or negative when scrolled, so adding it places the
			// element in panel coordinates. With elements 40 high, 3 existing and a scroll of 50,
			// Top is 120 - 50 = 70.
			int scroll_pos = textureListPanel.AutoScrollPosition.Y;
			element.Top = element.Height * m_texture_elements.Count + scroll_pos;
			element.Sprite = m_sprite_data;
			element.TextureIndex = m_texture_elements.Count;
			element.TextureSelectCB = m_texture_select_cb;
			m_texture_elements.Add(element);
			SuspendLayout();
			textureListPanel.Controls.Add(element);
			ResumeLayout();
		}

		public void Select(int index)
		{
			// Indexes at or beyond the element count are ignored.
			if (index < m_texture_elements.Count) {
				m_texture_elements [index].Selected = true;
			}
		}

		public void Unselect(int index)
		{
			if (index < m_texture_elements.Count) {
				m_texture_elements [index].Selected = false;
			}
		}

		#endregion // Internal Functions

		#region Utility Functions

		private void UpdateSpriteData(SpriteDataContainer sprite_data)
		{
			m_sprite_data = sprite_data;

			foreach (TextureListBoxElement element in m_texture_elements) {
				element.Sprite = m_sprite_data;
			}
		}

		private void UpdateDelegates(TextureSelectedDelegate cb)
		{
			m_texture_select_cb = cb;

			foreach (TextureListBoxElement element in m_texture_elements) {
				element.TextureSelectCB = cb;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			textureListPanel = new Panel();
			SuspendLayout();
			//
			// textureListPanel
			//
			textureListPanel.Location = new Point(15, 8);
			textureListPanel.Name = "textureListPanel";
			textureListPanel.Size = new Size(169, 197);
			textureListPanel.TabIndex = 0;
			//
			// TextureList
			//
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(textureListPanel);
			Name = "TextureList";
			Size = new Size(241, 254);
			Load += TextureList_Load;
			SizeChanged += TextureList_SizeChanged;
			MouseEnter += TextureList_MouseEnter;
			ResumeLayout(false);
		}

		#endregion // Utility Functions
	}
}
