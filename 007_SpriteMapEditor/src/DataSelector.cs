/*
 * Docked panel that lists files from the TileSheets, Images or Entities folder under the current
 * directory, filters them with a text box, and passes the chosen file to a matching preview pane.
 * SetDataType sets the shared mode, shows the matching controls and rebuilds the list. The rebuild
 * selects the first file, and the selection handler loads that file into the tile, image or entity
 * pane. For images and entities it also sends the file to the MapBuilder. Call SetMapBuilder
 * first, because the selection handler uses the builder. SetSelectedFile and InvalidateSelection
 * let other code move or clear the current choice.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace SpriteMapEditor
{
    public class DataSelector : DockContent
    {
        private ListBox list;
        private TextBox filter;
        private TileSelector tileSelector;
        private ImageSelector imageSelector;
        private EntitySelector entitySelector;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Current mode. It chooses the folder UpdateList reads and where a list selection is sent,
        /// and it is reset to None on Load.
        /// </summary>
        private DataSelectorType m_type;


        /// <summary>
        /// Receives image and entity choices; it must be set through SetMapBuilder before an image
        /// or entity is selected.
        /// </summary>
        MapBuilder m_map_builder;
        
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Designer layout. The three preview panes share the area to the right of the list and
        /// overlap, so only the pane that SetDataType makes visible is seen.
        /// </summary>
        private void InitializeComponent()
        {
            this.list = new System.Windows.Forms.ListBox();
            this.filter = new System.Windows.Forms.TextBox();
            this.imageSelector = new SpriteMapEditor.ImageSelector();
            this.tileSelector = new SpriteMapEditor.TileSelector();
            this.entitySelector = new SpriteMapEditor.EntitySelector();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.FormattingEnabled = true;
            this.list.Location = new System.Drawing.Point(2, 25);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(179, 199);
            this.list.TabIndex = 0;
            this.list.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
            // 
            // filter
            // 
            this.filter.Location = new System.Drawing.Point(2, 2);
            this.filter.Name = "filter";
            this.filter.Size = new System.Drawing.Size(179, 20);
            this.filter.TabIndex = 1;
            this.filter.TextChanged += new System.EventHandler(this.filter_TextChanged);
            // 
            // imageSelector
            // 
            this.imageSelector.Location = new System.Drawing.Point(187, 2);
            this.imageSelector.Name = "imageSelector";
            this.imageSelector.Size = new System.Drawing.Size(150, 150);
            this.imageSelector.TabIndex = 3;
            // 
            // tileSelector
            // 
            this.tileSelector.Location = new System.Drawing.Point(187, 4);
            this.tileSelector.Name = "tileSelector";
            this.tileSelector.Size = new System.Drawing.Size(743, 219);
            this.tileSelector.TabIndex = 2;
            // 
            // entitySelector
            // 
            this.entitySelector.Location = new System.Drawing.Point(187, 4);
            this.entitySelector.Name = "entitySelector";
            this.entitySelector.Size = new System.Drawing.Size(150, 150);
            this.entitySelector.TabIndex = 4;
            // 
            // DataSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(937, 228);
            this.Controls.Add(this.entitySelector);
            this.Controls.Add(this.imageSelector);
            this.Controls.Add(this.tileSelector);
            this.Controls.Add(this.filter);
            this.Controls.Add(this.list);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "DataSelector";
            this.Text = "DataSelector";
            this.Load += new System.EventHandler(this.DataSelector_Load);
            this.SizeChanged += new System.EventHandler(this.DataSelector_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        public DataSelector()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// The same builder goes to the tile pane, which sends its tile picks to the builder
        /// itself.
        /// </summary>
        public void SetMapBuilder(MapBuilder map_builder)
        {
            m_map_builder = map_builder;
            tileSelector.SetMapBuilder(map_builder);
        }
        
        /// <summary>
        /// Starts with every control hidden. A SetDataType call made before the form loads is
        /// overwritten here, so set the type after loading.
        /// </summary>
        void DataSelector_Load(object sender, EventArgs e)
        {
            m_type = DataSelectorType.None;
            tileSelector.Visible = false;
            imageSelector.Visible = false;
            entitySelector.Visible = false;
            list.Visible = false;
            filter.Visible = false;
        }
        
        /// <summary>
        /// Keeps the list filling from its top down to the bottom edge. Each preview pane is
        /// stretched from its left edge to the form's right edge at full client height.
        /// </summary>
        void DataSelector_SizeChanged(object sender, EventArgs e)
        {
            list.Height = ClientRectangle.Height - list.Top;
            tileSelector.Top = 0;
            tileSelector.Width = Width - tileSelector.Left;
            tileSelector.Height = ClientRectangle.Height;

            imageSelector.Top = 0;
            imageSelector.Width = Width - imageSelector.Left;
            imageSelector.Height = ClientRectangle.Height;
            
            entitySelector.Top = 0;
            entitySelector.Width = Width - entitySelector.Left;
            entitySelector.Height = ClientRectangle.Height;
        }
        
        void filter_TextChanged(object sender, EventArgs e)
        {
            UpdateList();
        }
        
        void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is selected, for example right after the list is
            // cleared, so nothing is loaded then.
            string filename = list.SelectedItem as string;

            if (filename != null)
            {
                // Tile sheets go only to the tile pane, which later reports single tile picks to
                // the map builder.
                if (m_type == DataSelectorType.Tiles)
                {
                    tileSelector.LoadBitmaps(filename);
                }
                
                if (m_type == DataSelectorType.Images)
                {
                    imageSelector.LoadBitmap(filename);
                    m_map_builder.SetImage(filename);
                }
                
                if (m_type == DataSelectorType.Entities)
                {
                    entitySelector.LoadEntity(filename);
                    m_map_builder.SetEntity(filename);
                }
            }
            
            
        }
        
        /// <summary>
        /// For any type except None, switching type rebuilds the list, which at once selects and
        /// loads its first file.
        /// </summary>
        public void SetDataType(DataSelectorType type)
        {
            
            
            m_type = type;
            switch (type)
            {
                case DataSelectorType.None:
                    tileSelector.Visible = false;
                    imageSelector.Visible = false;
                    entitySelector.Visible = false;
                    list.Visible = false;
                    filter.Visible = false;
                    break;
                    
                case DataSelectorType.Tiles:
                    tileSelector.Visible = true;
                    imageSelector.Visible = false;
                    entitySelector.Visible = false;
                    list.Visible = true;
                    filter.Visible = true;
                    UpdateList();
                    break;
                    
                case DataSelectorType.Images:
                    tileSelector.Visible = false;
                    imageSelector.Visible = true;
                    entitySelector.Visible = false;
                    list.Visible = true;
                    filter.Visible = true;
                    UpdateList();
                    break;
                    
                case DataSelectorType.Entities:
                    tileSelector.Visible = false;
                    imageSelector.Visible = false;
                    entitySelector.Visible = true;
                    list.Visible = true;
                    filter.Visible = true;
                    UpdateList();
                    break;
                    
            }
        }
        
        /// <summary>
        /// Rebuilds the list from the folder for m_type. A file is kept when its name after the
        /// folder path contains the filter text, case-sensitively. Example: with current directory
        /// C:\Game and type Images, C:\Game\Images\sky.png gives the tail \sky.png, matches the
        /// filter "sky", and is listed as Images\sky.png.
        /// </summary>
        private void UpdateList()
        {
            list.Items.Clear();
            
            string filter_text = filter.Text;

            string content;

            switch (m_type)
            {
                case DataSelectorType.Tiles:
                    content = "TileSheets";
                    break;
                case DataSelectorType.Images:
                    content = "Images";
                    break;
                case DataSelectorType.Entities:
                    content = "Entities";
                    break;
                // None falls back to the tile sheet folder.
                default:
                    content = "TileSheets";
                    break;
            }
                    
            string root = Directory.GetCurrentDirectory() + "\\";
            string path = root + content;
            string[] files = Directory.GetFiles(path);
            // Listed by name, as Windows gives them; other systems give them in any order.
            Array.Sort(files);
            
            foreach (string file in files)
            {
                if ((filter_text.Length == 0)
                    || (file.Substring(path.Length).IndexOf(filter_text) != -1))
                {
                    // Stored paths use backslashes, whatever separator GetFiles gives.
                    list.Items.Add(file.Substring(root.Length).Replace('/', '\\'));
                }
            }
            
            // Selecting item 0 raises SelectedIndexChanged, so the first file is loaded at once
            // and, for images and entities, sent to the map builder.
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
        }

        /// <summary>
        /// Selects the entry whose text equals file exactly, as a path relative to the current
        /// directory such as Images\sky.png. Selecting it loads the file just like a user pick, and
        /// with no match the selection stays as it was.
        /// </summary>
        public void SetSelectedFile(string file)
        {
            for (int i=0,c=list.Items.Count;i<c;++i)
            {
                if (file == (list.Items[i] as string))
                {
                    list.SelectedIndex = i;
                    return;
                }
            }
}

        /// <summary>
        /// Clears the builder's tile and entity choices and the tile pane's highlight; the list
        /// selection is left unchanged.
        /// </summary>
        public void InvalidateSelection()
        {
            m_map_builder.SetInvalidTile();
            m_map_builder.SetInvalidEntity();
            tileSelector.InvalidateSelection();
}    }
}
