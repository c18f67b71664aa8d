/*
 * Creates, opens, saves and reloads sprite and tile sheet files stored as pretty-printed JSON
 * under the Sprites or TileSheets folder of the current directory, and edits them through a tabbed
 * form. LoadFile parses the JSON into a new SpriteDataContainer, and SetupUI then has LoadTextures
 * load each texture's bitmap, cut it into FrameData entries keyed by frame hash, and hand the
 * container to the frame view, texture list, animation editor, anchor editor and, for sprites
 * only, a move box editor. Edits mark the container changed, and SaveChangesFirst checks that flag
 * before a new file, an open or a close replaces the data. SpriteSave.Textures and Bitmaps are
 * parallel lists that add, remove and load keep at the same indices, and m_slected_texture indexes
 * both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using LitJson;
using SpriteToolsShared;
using Sprite;
using System.ComponentModel;

namespace Sprite
{
    public partial class SpriteEditor : Form
    {
        //-----------------------------------------------------------------------------

        #region "-- Instance Variables --"

        private string                  m_file_path;
        /// <summary>
        /// Folder that LoadFile requires the file path to start with; the menu handlers set it
        /// before each LoadFile call, and reload reuses the last value.
        /// </summary>
        private string                  m_base_path;
        /// <summary>
        /// Set to null by LoadFile when a load fails, and replaced by a new container on each
        /// successful load or new file.
        /// </summary>
        private SpriteDataContainer     m_sprite_data;
        /// <summary>
        /// Exists only while a sprite (not a tile sheet) is loaded; SetupUI removes and rebuilds
        /// it, and handlers check m_move_box for null before calling UpdateFrame.
        /// </summary>
        private TabPage                 m_move_box_tab;
        private MoveBoxEditor           m_move_box;
        /// <summary>
        /// Index into both SpriteSave.Textures and Bitmaps. It can be out of range after the last
        /// texture is removed, so handlers compare it with Textures.Count before indexing.
        /// </summary>
        private int                     m_slected_texture = 0;

        #endregion

        //-----------------------------------------------------------------------------

        #region "-- Initialization --"

        public SpriteEditor()
        {
            InitializeComponent();
            // An empty path means no file is open; SaveFile and the reload handler do nothing in
            // that state.
            m_file_path = "";
            m_sprite_data = new SpriteDataContainer();
        }

        private void SpriteEditor_Load(object sender, EventArgs e)
        {
            // As an application message filter, the monitor sees messages from this thread's
            // message loop before they are dispatched to any control.
            MouseMonitor mouse_monitor = new MouseMonitor();
            Application.AddMessageFilter(mouse_monitor);

            // The tabs stay hidden until a new file is created or an existing one loads.
            HideUI();
        }
        
        private void SpriteEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // m_sprite_data is null after a failed load, so there is nothing to save and closing
            // goes ahead without a prompt. A cancel, or a save that fails, keeps the form open.
            e.Cancel = !SaveChangesFirst("You have unsaved changes.  Do you want to save before closing?");
        }

        private void SpriteEditor_SizeChanged(object sender, EventArgs e)
        {
            // Fills the client area under the menu with a 5 pixel margin. With the designer's 881
            // x 386 client area and a 24 pixel menu, the tab control becomes 876 x 357.
            tabControl.Left = 0;
            tabControl.Top = menuStrip.Height;
            tabControl.Width = ClientRectangle.Width - 5;
            tabControl.Height = ClientRectangle.Height - menuStrip.Height - 5;
        }
        private void animations_SizeChanged(object sender, EventArgs e)
        {
            // The editor keeps its left offset and takes the rest of the page; at a page width of
            // 824 and Left 226, its width is 598.
            animEditorControl.Width = animations.ClientRectangle.Width - animEditorControl.Left;
            animEditorControl.Height = animations.ClientRectangle.Height;
        }

        private void imageFiles_SizeChanged(object sender, EventArgs e)
        {
            // The texture list runs from its top (144) to the page bottom, and the frame view
            // fills everything right of its left edge at full page height.
            textureList.Height = imageFiles.ClientRectangle.Height - textureList.Top;
            importFrameViewControl.Width = imageFiles.ClientRectangle.Width - importFrameViewControl.Left;
            importFrameViewControl.Height = imageFiles.ClientRectangle.Height;
        }
        /// <summary>
        /// Wired to the Resize event of the move box tab that SetupUI creates, so it runs only
        /// while that tab exists.
        /// </summary>
        private void moveBox_SizeChanged(object sender, EventArgs e)
        {
            m_move_box.Width = m_move_box_tab.ClientRectangle.Width - m_move_box.Left;
            m_move_box.Height = m_move_box_tab.ClientRectangle.Height - m_move_box.Top;

        }
        private void anchors_SizeChanged(object sender, System.EventArgs e)
        {
            // The anchor editor has no side panel, so it takes the whole page.
            anchorEditorContainer.Width = anchors.ClientRectangle.Width;
            anchorEditorContainer.Height = anchors.ClientRectangle.Height;
        }

        #endregion

        //-----------------------------------------------------------------------------

        #region "-- File I/O --"

        /// <summary>
        /// Asks whether to save unsaved changes before closing or another file replaces them.
        /// Returns false when the user cancels or the save fails, since SaveFile then shows a
        /// message and leaves the changed flag set.
        /// </summary>
        private bool SaveChangesFirst(string question = "You have unsaved changes.  Do you want to save first?")
        {
            // With no container, or no changes, there is nothing to lose and the caller may go
            // ahead.
            if (m_sprite_data != null && m_sprite_data.m_data_changed)
            {
                var result = MessageBox.Show(question, "Srsly?", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Yes)
                {
                    SaveFile();
                }
                // Yes returns true only if SaveFile cleared the flag, No always returns true, and
                // Cancel returns false because the flag is still set.
                return result == DialogResult.No || !m_sprite_data.m_data_changed;
            }
            return true;
        }

        private void newSpriteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Cancelling the save prompt leaves the current file open and creates nothing.
            if (!SaveChangesFirst())
                return;
            NewFile new_file = new NewFile();
            new_file.ShowDialog(this);
            // The dialog reports a usable name through these two fields; an empty name is treated
            // like a cancel.
            if (new_file.m_filename_valid && new_file.m_filename.Length > 0)
            {
                // The new file goes in the Sprites folder of the current directory;
                // File.CreateText throws if that folder is missing, and the catch below reports
                // it.
                string full_path = Directory.GetCurrentDirectory() + @"\Sprites\" + new_file.m_filename + ".sprite";
                if (!File.Exists(full_path))
                {
                    try
                    {
                        StreamWriter writer = File.CreateText(full_path);
                        writer.Close();
                        // Path and base folder are set before SaveFile, which needs the path, and
                        // before LoadFile, which rejects paths outside the base folder.
                        m_file_path = full_path;
                        m_base_path = Directory.GetCurrentDirectory() + @"\Sprites\";
                        m_sprite_data = new SpriteDataContainer();
                        // SaveFile writes the fresh container's data to the empty file, so
                        // LoadFile then parses JSON rather than an empty file.
                        SaveFile();
                        LoadFile(false);
                        SetupUI();
                    }
                    catch (Exception ex)
                    {
                        // Clearing the path keeps SaveFile and reload from acting on a file that
                        // was not set up.
                        m_file_path = "";
                        MessageBox.Show("Error creating file\n" + ex.ToString());
                    }
                }
                else
                {
                    // An existing file is never overwritten by New; the current file stays open.
                    MessageBox.Show("File already exists");
                }
            }
        }

        private void openSpriteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!SaveChangesFirst())
                return;
            // The dialog returns a path relative to the current directory, which is prepended
            // below.
            SpriteToolsShared.FileDialog open_dialog = new SpriteToolsShared.FileDialog("Sprites","Sprites","sprite",null,null);
            open_dialog.ShowDialog();
            // Brings the editor back to the front after the dialog closes.
            this.Focus();

            m_base_path = Directory.GetCurrentDirectory() + @"\Sprites\";
            // If no file name comes back, this path names only a directory, for which File.Exists
            // is false, so the current file stays open.
            string full_path = Directory.GetCurrentDirectory() + @"\" + open_dialog.SelectedFile;

            if ( File.Exists(full_path) )
            {
                m_file_path = full_path;
                // The false argument loads the file in sprite mode, which gets a move box tab.
                LoadFile(false);
            }
        }
        private void newTileSheetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!SaveChangesFirst())
                return;
            NewFile new_file = new NewFile();
            new_file.ShowDialog(this);
            if (new_file.m_filename_valid && new_file.m_filename.Length > 0)
            {
                // Same steps as the sprite case, but in the TileSheets folder with the .tilesheet
                // extension.
                string full_path = Directory.GetCurrentDirectory() + @"\TileSheets\" + new_file.m_filename + ".tilesheet";
                if (!File.Exists(full_path))
                {
                    try
                    {
                        StreamWriter writer = File.CreateText(full_path);
                        writer.Close();
                        m_file_path = full_path;
                        m_base_path = Directory.GetCurrentDirectory() + @"\TileSheets\";
                        m_sprite_data = new SpriteDataContainer();
                        SaveFile();
                        // Loads in tile sheet mode, so SetupUI adds no move box tab.
                        LoadFile(true);
                        SetupUI();
                    }
                    catch (Exception ex)
                    {
                        m_file_path = "";
                        MessageBox.Show("Error creating file\n" + ex.ToString());
                    }
                }
                else
                {
                    MessageBox.Show("File already exists");
                }
            }
        }

        private void openTileSheetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!SaveChangesFirst())
                return;
            SpriteToolsShared.FileDialog open_dialog = new SpriteToolsShared.FileDialog("Tile Sheets", "TileSheets", "tilesheet", null, null);
            open_dialog.ShowDialog();
            this.Focus();

            m_base_path = Directory.GetCurrentDirectory() + @"\TileSheets\";
            string full_path = Directory.GetCurrentDirectory() + @"\" + open_dialog.SelectedFile;

            if (File.Exists(full_path))
            {
                m_file_path = full_path;
                // The true argument opens the file in tile sheet mode.
                LoadFile(true);
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Does nothing when no file path is set.
            SaveFile();
        }

        private void reloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reads the open file again in its own mode; unsaved changes are dropped.
            if (m_file_path != "")
            {
                LoadFile(m_sprite_data.TileSheetMode);
            }
        }

        private Bitmap LoadImage( string file )
        {

            return null;
        }

        private void LoadFile( bool tilesheet_mode )
        {
            // IndexOf returns 0 only when the base folder is a prefix, ignoring case:
            // "...\Sprites\hero.sprite" passes against "...\Sprites\", while a file under
            // TileSheets returns -1 and is refused with the current data left in place.
            if (m_file_path.IndexOf(m_base_path, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                MessageBox.Show("Sprite file is not in a valid location.  It should be in " + m_base_path);
                return;
            }

            bool success = false;
            // Kept so its bitmaps can be disposed once the new data has replaced it in the UI.
            SpriteDataContainer old_sprite_data = m_sprite_data;
            try
            {
                // The outer try reports a file that cannot be opened; the inner one reports JSON
                // that cannot be parsed into SpriteData.
                StreamReader sr = File.OpenText(m_file_path);

                try
                {
                    // The new container replaces the field before parsing, so no path through this
                    // method puts the old data back.
                    m_sprite_data = new SpriteDataContainer();
                    m_sprite_data.SpriteSave = JsonMapper.ToObject<Sprite.SpriteData>(sr);

                    if (m_sprite_data.SpriteSave == null)
                        m_sprite_data.SpriteSave = new Sprite.SpriteData();

                    // A move box whose start equals its end on both axes has no area; when a
                    // texture exists it is replaced by the middle half of the first texture's
                    // tile.
                    if (m_sprite_data.SpriteSave.MoveBox.StartX == m_sprite_data.SpriteSave.MoveBox.EndX &&
                        m_sprite_data.SpriteSave.MoveBox.StartY == m_sprite_data.SpriteSave.MoveBox.EndY &&
                        m_sprite_data.SpriteSave.Textures.Count > 0 )
                    {
                        // Make up a default for it
                        int width = m_sprite_data.SpriteSave.Textures[0].TileWidth;
                        int height = m_sprite_data.SpriteSave.Textures[0].TileHeight;

                        // Integer division: a 32 x 48 tile gives X 8 to 24 and Y 12 to 36, and a
                        // width of 30 gives 7 to 22.
                        m_sprite_data.SpriteSave.MoveBox.StartX = width / 4;
                        m_sprite_data.SpriteSave.MoveBox.EndX = width * 3 / 4;
                        m_sprite_data.SpriteSave.MoveBox.StartY = height / 4;
                        m_sprite_data.SpriteSave.MoveBox.EndY = height * 3 / 4;
                    }

                    success = true;
                }
                catch ( Exception e )
                {
                    m_sprite_data = new SpriteDataContainer();
                    MessageBox.Show("Error loading file\n" + e.ToString());
                }

                sr.Close();
            }
            catch ( Exception e )
            {
                MessageBox.Show("Error loading file\n" + e.ToString());
            }   
            
            if ( success )
            {
                // The mode is set before SetupUI, which reads it for the title, the base folder
                // and the move box tab.
                m_sprite_data.TileSheetMode = tilesheet_mode;
                SetupUI();
                // The flag is cleared after SetupUI, because setting the markup check box there
                // can raise CheckedChanged, which marks the data changed.
                m_sprite_data.m_data_changed = false;
            }
            else 
            {
                // HideUI drops the frame view's and texture list's references before the container
                // is discarded.
                HideUI();
                m_sprite_data = null;
                m_file_path = "";
            }

            // The previous file's bitmaps are released only now, when the UI no longer shows them.
            if (old_sprite_data != null && old_sprite_data != m_sprite_data)
            {
                // Bitmaps may hold null entries for images that failed to load.
                foreach (Bitmap old_bmp in old_sprite_data.Bitmaps)
                {
                    if (old_bmp != null)
                        old_bmp.Dispose();
                }
            }
        }

        private void SaveFile()
        {
            // With no file open there is nowhere to write, and the changed flag is left as it is.
            if (m_file_path == "")
                return;

            try
            {
                JsonWriter writer = new JsonWriter();
                writer.PrettyPrint = true;
                JsonMapper.ToJson(m_sprite_data.SpriteSave, writer);
                // The JSON is built in memory before the file is opened, so a serialization error
                // leaves the existing file as it was; CreateText truncates it only once the text
                // is ready.
                string json = writer.ToString();
                
                StreamWriter sw = File.CreateText(m_file_path);
                sw.Write(json);
                sw.Close();
                // Cleared only after the write completes; on an exception the flag stays set,
                // which SaveChangesFirst reads as a failed save.
                m_sprite_data.m_data_changed = false;
            }
            catch ( Exception e)
            {
                MessageBox.Show("Error saving file\n" + e.ToString());
            }
        }

        #endregion

        //-----------------------------------------------------------------------------

        #region "-- Update UI --"

        private void HideUI()
        {
            tabControl.Visible = false;
            Text = "Sprite Editor";
            // Only these two controls have their sprite reference cleared here; the animation and
            // anchor editors are reassigned in the next SetupUI.
            importFrameViewControl.Sprite = null;
            textureList.Sprite = null;
        }

        private void SetupUI()
        {
            tabControl.Visible = true;

            // Called directly to size the tab control now that it is visible; the handler ignores
            // its arguments, so nulls are passed.
            SpriteEditor_SizeChanged(null, null);

            // The base folder is chosen by mode here, independently of m_base_path.
            string base_path = m_sprite_data.TileSheetMode ? @"\TileSheets\" : @"\Sprites\"; 
            string full_base_path = Directory.GetCurrentDirectory() + base_path;

            // The title shows the path below the base folder, so "...\Sprites\hero.sprite" is
            // shown as "hero.sprite".
            string title_name = m_file_path.Substring(full_base_path.Length);
            this.Text = "Sprite Editor - " + title_name;

            // Rebuilds Bitmaps and the frames from the texture list and selects texture 0 when any
            // exist.
            LoadTextures();
            if (m_sprite_data.SpriteSave.Textures.Count == 0)
            {
                removeImage.Enabled = false;
                changeProperties.Enabled = false;

                // Nothing is selected, so the previous file's image and numbers are cleared.
                importFrameViewControl.Bmp = null;
                imageDimensions.Text = "Image Dimensions: ";
                tileDimensions.Text = "Tile Dimensions: ";
                frameCount.Text = "Frame Count: 0";
            }
            else
            {
                removeImage.Enabled = true;
                changeProperties.Enabled = true;
            }

            // The move box tab is rebuilt on every setup, so a sprite opened after a tilesheet
            // gets it and a tilesheet does not. A tab that stays is selected before the old one is
            // removed, as in FrameEditor_Load.
            if (m_move_box_tab != null)
            {
                tabControl.SelectedTab = imageFiles;
                tabControl.Controls.Remove(m_move_box_tab);
                // Nulling the editor makes the add and remove handlers skip UpdateFrame until a
                // new tab is built.
                m_move_box = null;
                m_move_box_tab = null;
            }

            if (!m_sprite_data.TileSheetMode)
            {
                m_move_box_tab = new TabPage();
                m_move_box_tab.Location = new System.Drawing.Point(4, 22);
                m_move_box_tab.Name = "moveBox";
                m_move_box_tab.Size = new System.Drawing.Size(824, 322);
                m_move_box_tab.TabIndex = 3;
                m_move_box_tab.Text = "Move Box";
                m_move_box_tab.Resize += new EventHandler(moveBox_SizeChanged);

                // The move box editor gets the same container, so its changes land in the data
                // that SaveFile writes.
                m_move_box = new MoveBoxEditor(m_sprite_data);
                m_move_box.Size = m_move_box.ClientSize;
                m_move_box_tab.Controls.Add(m_move_box);
                tabControl.Controls.Add(m_move_box_tab);
            }

            // Can raise showMarkup_CheckedChanged, which writes the value back and marks the data
            // changed.
            showMarkup.Checked = m_sprite_data.SpriteSave.ShowMetaData;

            animationCount.Text = "Animation Count: " + m_sprite_data.SpriteSave.Anims.Count.ToString();

            // Clicks on a frame in the view come back to FrameSelected, which opens the frame
            // editor.
            importFrameViewControl.SelectCallback = FrameSelected;
            importFrameViewControl.Sprite = m_sprite_data;

            animEditorControl.Sprite = m_sprite_data;
            // The animation editor reports adds and deletes through AnimChanged, which refreshes
            // the count label.
            animEditorControl.AnimChanged = AnimChanged;
            animEditorControl.Reset();
            animEditorControl.SetupComponents();

            anchorEditorContainer.Sprite = m_sprite_data;

            // Clicks in the texture list come back to TextureSelected with the clicked index.
            textureList.TextureSelectCB = TextureSelected;
            textureList.Sprite = m_sprite_data;

        }

        #endregion

        //-----------------------------------------------------------------------------

        #region "-- Events --"

        private void addNewAnimation_Click(object sender, EventArgs e)
        {
            // The dialog fills this list with the chosen frame hashes; it stays empty if nothing
            // is picked.
            List<long> selected_frames = new List<long>();
            AnimFrameSelector frame_selector = new AnimFrameSelector(m_sprite_data, selected_frames);
            if (frame_selector.ShowDialog() == DialogResult.OK)
            {
                if (selected_frames.Count > 0)
                {
                    // Add new animation
                    SpriteAnimation new_anim = new SpriteAnimation();
                    new_anim.Name = "Anim";
                    // Frames keep the order of the selection, each with a delay of 7 and the
                    // default name "Anim".
                    foreach (long frame_hash in selected_frames)
                    {
                        SpriteAnimationFrame anim_frame = new SpriteAnimationFrame();
                        anim_frame.FrameHash = frame_hash;
                        anim_frame.FrameDelay = 7;

                        new_anim.Frames.Add(anim_frame);
                    }

                    m_sprite_data.SpriteSave.Anims.Add(new_anim);
                    m_sprite_data.SetDataChanged();
                    // Rebuilds the editor's controls so the new animation appears.
                    animEditorControl.SetupComponents();
                }
            }
        }
        private void AnimChanged()
        {
            animationCount.Text = "Animation Count: " + m_sprite_data.SpriteSave.Anims.Count.ToString();
        }

        private void addTexture_Click(object sender, EventArgs e)
        {
            // Show file open dialog
            SpriteToolsShared.FileDialog open_file = new SpriteToolsShared.FileDialog("Add Image","Images","png",null,null);
            open_file.ShowDialog();
            string filename = open_file.SelectedFile;
            // A null name means no image was chosen.
            if (filename == null)
                return;

            // Validate that this file isn't already in the list
            foreach (SpriteTextureFile texture_file in m_sprite_data.SpriteSave.Textures)
            {
                // Duplicates are detected by relative path, ignoring case, before the disk is
                // touched.
                if (string.Equals(texture_file.TextureFile, filename, StringComparison.CurrentCultureIgnoreCase))
                {
                    MessageBox.Show("Image file is already in sprite: " + filename);
                    return;
                }
            }

            // Validate that the file exists
            string full_name = Directory.GetCurrentDirectory() + "\\" + filename;
            if ( !File.Exists(full_name) )
            {
                MessageBox.Show("Couldn't open image file " + full_name);
                return;
            }

            Bitmap bmp;
            try
            {
                // Try to load it
                bmp = new Bitmap(full_name.Replace('\\', Path.DirectorySeparatorChar));
            }
            catch ( Exception ex )
            {
                MessageBox.Show("Couldn't open image file " + ex.ToString());
                return;
            }
            
            // Show import dialog to get tile size
            TextureImport import = new TextureImport(bmp, -1, -1);
            import.ShowDialog();

            if (import.ImportValid)
            {
                // add texture info to list of textures
                SpriteTextureFile texture_file = new SpriteTextureFile();
                texture_file.TextureFile = filename;
                texture_file.TileWidth = import.TileWidth;
                texture_file.TileHeight = import.TileHeight;

                // The texture entry and its bitmap are appended together so both lists keep the
                // same index.
                m_sprite_data.SpriteSave.Textures.Add(texture_file);
                m_sprite_data.Bitmaps.Add(bmp);

                m_sprite_data.SetDataChanged();

                // The list is told about the new entry before the frames are cut.
                textureList.TextureAdded();

                // split into frames per info
                // add those frames to overall list
                // generate new frame hash
                SplitBitmapIntoFrames(bmp, texture_file);

                // Only the first image added is selected automatically, which also enables the
                // buttons and refreshes the move box; later images leave the current selection
                // alone.
                if (m_sprite_data.Bitmaps.Count == 1)
                {
                    TextureSelected(0);

                    if (m_move_box != null)
                        m_move_box.UpdateFrame();

                    removeImage.Enabled = true;
                    changeProperties.Enabled = true;
                }
            }
            else
            {
                // A cancelled import keeps nothing, so the loaded image is released.
                bmp.Dispose();
            }
        }

        private void changeProperties_Click(object sender, EventArgs e)
        {
            // grab selected texture; an image that failed to load cannot be cut again
            if (m_slected_texture < m_sprite_data.SpriteSave.Textures.Count && m_sprite_data.Bitmaps[m_slected_texture] != null)
            {
                // The index is checked against Count above, so both list reads are in range here.
                SpriteTextureFile texture_file = m_sprite_data.SpriteSave.Textures[m_slected_texture];
                Bitmap bmp = m_sprite_data.Bitmaps[m_slected_texture];
                // show import dialog
                TextureImport import = new TextureImport(bmp, texture_file.TileWidth, texture_file.TileHeight);
                import.ShowDialog();

                if (import.ImportValid)
                {
                    // reset the frames
                    RemoveFramesForTexture(texture_file);

                    // set the dimensions; the texture entry is a struct, so the copy is stored
                    // back before the texture is reselected
                    texture_file.TileWidth = import.TileWidth;
                    texture_file.TileHeight = import.TileHeight;
                    m_sprite_data.SpriteSave.Textures[m_slected_texture] = texture_file;
                    m_sprite_data.SetDataChanged();

                    // split bitmap again for the frames
                    SplitBitmapIntoFrames(bmp, texture_file);

                    // Reselect the texture
                    TextureSelected(m_slected_texture);
                }
            }

        }

        private void removeImage_Click(object sender, EventArgs e)
        {
            // There is nothing to remove when the index is past the end, such as after the last
            // image was removed.
            if (m_slected_texture >= m_sprite_data.SpriteSave.Textures.Count)
                return;

            // The entry is unselected while it still exists in the list.
            textureList.Unselect(m_slected_texture);

            SpriteTextureFile texture_file = m_sprite_data.SpriteSave.Textures[m_slected_texture];
            Bitmap bmp = m_sprite_data.Bitmaps[m_slected_texture];

            // Both parallel lists lose the same index, so later textures keep their bitmaps.
            m_sprite_data.Bitmaps.RemoveAt(m_slected_texture);
            m_sprite_data.SpriteSave.Textures.RemoveAt(m_slected_texture);

            m_sprite_data.SetDataChanged();

            // Uses the removed entry's file name, so only that image's frames go.
            RemoveFramesForTexture(texture_file);
            // The bitmap is disposed only after its frames are removed, because those frames
            // reference it. An image that failed to load has none.
            if (bmp != null)
                bmp.Dispose();

            textureList.TextureRemoved();

            if (m_sprite_data.SpriteSave.Textures.Count == 0)
            {
                changeProperties.Enabled = false;
                removeImage.Enabled = false;

                importFrameViewControl.Bmp = null;
                imageDimensions.Text = "Image Dimensions: ";
                tileDimensions.Text = "Tile Dimensions: ";
            }
            else
            {
                // Keeps the same position where possible: removing index 2 of 3 selects index 1,
                // and removing index 0 selects the image that moved into index 0.
                m_slected_texture = Math.Min(m_slected_texture, m_sprite_data.SpriteSave.Textures.Count - 1);
                TextureSelected(m_slected_texture);
            }

            if (m_move_box != null)
            {
                // The move box is refreshed because the frames it may show could have been
                // removed.
                m_move_box.UpdateFrame();
            }
        }

        private void showMarkup_CheckedChanged(object sender, EventArgs e)
        {
            // The setting lives in SpriteSave, so it is written to the file on save.
            m_sprite_data.SpriteSave.ShowMetaData = showMarkup.Checked;
            m_sprite_data.SetDataChanged();
            // Redraws the frame view so the markup appears or disappears at once.
            importFrameViewControl.Invalidate();
        }

        #endregion

        //-----------------------------------------------------------------------------

        #region "-- Callbacks --"

        private void TextureSelected( int texture_index )
        {
            // Unselect the selected one
            textureList.Unselect(m_slected_texture);

            // Select them texture
            m_slected_texture = texture_index;
            textureList.Select(m_slected_texture);

            SpriteTextureFile texture_file_info = m_sprite_data.SpriteSave.Textures[m_slected_texture];
            Bitmap bmp = m_sprite_data.Bitmaps[m_slected_texture];

            importFrameViewControl.Bmp = bmp;
            // The view needs the tile size to map clicks to frame indexes and to draw the grid of
            // the current image.
            importFrameViewControl.TileWidth = texture_file_info.TileWidth;
            importFrameViewControl.TileHeight = texture_file_info.TileHeight;

            // An image that failed to load has a null entry and shows no dimensions.
            imageDimensions.Text = "Image Dimensions: " + (bmp == null ? "" : bmp.Width + " x " + bmp.Height);
            // Tile dimensions come from the texture entry, so they show even when the image could
            // not be loaded.
            tileDimensions.Text = "Tile Dimensions: " + texture_file_info.TileWidth.ToString() + " x " + texture_file_info.TileHeight.ToString();
        }

        private void FrameSelected( int frame_index )
        {
            // launch the dialog for the given frame

            if (m_slected_texture < m_sprite_data.SpriteSave.Textures.Count)
            {
                SpriteTextureFile texture_file = m_sprite_data.SpriteSave.Textures[m_slected_texture];
                Bitmap bmp = m_sprite_data.Bitmaps[m_slected_texture];
                // The clicked frame index is turned into the same hash the frames were stored
                // under when the image was cut.
                long frame_hash = FrameUtil.GetFrameHashForFrameIndex(texture_file, bmp, frame_index);
                FrameData data;
                // Frames not in the dictionary open no editor.
                if (m_sprite_data.Frames.TryGetValue(frame_hash, out data))
                {
                    FrameEditor editor = new FrameEditor(m_sprite_data, data);
                    editor.ShowDialog();
                    // A form shown with ShowDialog is not disposed when it closes, so it is
                    // disposed here.
                    editor.Dispose();
                    // Redraws the view so edits made in the frame editor show.
                    importFrameViewControl.Invalidate();
                }

            }
        }

        #endregion 

        //-----------------------------------------------------------------------------

        #region "-- Frame Data Utils"

        private void SplitBitmapIntoFrames( Bitmap bmp, SpriteTextureFile texture_file )
        {
            int tiles_across, tiles_down;
            // Gets how many whole tiles fit across and down the bitmap for the texture's tile
            // size.
            FrameUtil.GetBitmapDimensions(bmp, texture_file.TileWidth, texture_file.TileHeight, out tiles_across, out tiles_down);

            FrameData prev_frame = null;
            // Frames are cut row by row, left to right. With 2 x 2 tiles of 16 pixels they start
            // at (0,0), (16,0), (0,16) and (16,16).
            for (int iy = 0; iy < tiles_down; ++iy )
            {
                for (int x = 0; x < tiles_across; ++x )
                {
                    long frame_hash = FrameUtil.GetFrameHashForFramePosition(texture_file, x, iy);

                    FrameData next_frame = new FrameData();
                    // Every frame shares the texture's bitmap, which is why bitmaps are disposed
                    // only after their frames are removed.
                    next_frame.Bitmap = bmp;
                    next_frame.FrameHash = frame_hash;

                    next_frame.FrameX = x * texture_file.TileWidth;
                    next_frame.FrameY = iy * texture_file.TileHeight;
                    next_frame.FrameWidth = texture_file.TileWidth;
                    next_frame.FrameHeight = texture_file.TileHeight;
                   
                    // Frames are chained through previous and next hashes in cutting order, across
                    // row ends too; the first frame gets no previous hash and the last no next
                    // hash here.
                    if ( prev_frame != null )
                    {
                        prev_frame.NextFrameHash = frame_hash;
                        next_frame.PrevFrameHash = prev_frame.FrameHash;
                    }

                    // Dictionary.Add throws on a key that is already present, so any earlier
                    // frames for this texture must be removed first, as changeProperties_Click
                    // does.
                    m_sprite_data.Frames.Add(frame_hash, next_frame);

                    prev_frame = next_frame;
                }
                // Next Line
            }

            // The label shows the frame total across all textures, not just this one.
            frameCount.Text = "Frame Count: " + m_sprite_data.Frames.Count.ToString();
        }

        private void RemoveFramesForTexture( SpriteTextureFile sprite_texture_file )
        {
            long file_hash = SpriteHash.FileNameHash(sprite_texture_file.TextureFile);
            // Frame keys for a texture carry its file name hash in the upper 32 bits. A key is
            // selected when its upper 32 bits equal that shifted hash.
            long masked_hash = file_hash << 32;

            // Keys are collected first because removing from a dictionary while enumerating it
            // throws.
            List<long> frames_to_remove = new List<long>();

            foreach ( KeyValuePair<long, FrameData> data in m_sprite_data.Frames )
            {
                // For example, a file hash of 0x1234 becomes 0x0000123400000000, and a key of
                // 0x0000123400000005 matches it.
                if ((data.Key & ~0xFFFFFFFFL) == masked_hash)
                {
                    // Generate temp list
                    frames_to_remove.Add(data.Key);
                }
            }

            foreach (long hash in frames_to_remove)
            {
                m_sprite_data.Frames.Remove(hash);
            }

            // Updates the total, which now excludes this texture's frames.
            frameCount.Text = "Frame Count: " + m_sprite_data.Frames.Count.ToString();
        }

        private void LoadTextures()
        {

            // Clears the list control before entries are added again for each loaded image.
            textureList.Reset();

            // A new list replaces the old one; the previous bitmaps are disposed by LoadFile, not
            // here.
            m_sprite_data.Bitmaps = new List<Bitmap>();

            foreach ( SpriteTextureFile texture_file in m_sprite_data.SpriteSave.Textures )
            {
                Bitmap bmp;
                try
                {
                    // Texture paths are stored relative to the current directory, as
                    // addTexture_Click stores them.
                    bmp = new Bitmap((Directory.GetCurrentDirectory() + "\\" + texture_file.TextureFile).Replace('\\', Path.DirectorySeparatorChar));
                }
                catch ( Exception )
                {
                    // A null entry keeps Bitmaps aligned with Textures; that image gets no frames
                    // and is not added to the list control.
                    m_sprite_data.Bitmaps.Add(null);
                    continue;
                }

                m_sprite_data.Bitmaps.Add(bmp);

                SplitBitmapIntoFrames(bmp, texture_file);

                textureList.TextureAdded();
            }

            // The first texture is selected whenever any exist. TextureSelected reads Bitmaps[0],
            // which may be a null entry; it then shows no image.
            if (m_sprite_data.SpriteSave.Textures.Count > 0)
            {
                TextureSelected(0);
            }
        }

        #endregion
    }
}
