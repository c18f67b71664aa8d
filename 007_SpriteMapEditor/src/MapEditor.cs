/*
 * Builds the map editor window in code and routes user actions to the MapBuilder. The menus call
 * the builder's edit, layer and file methods, the layer list picks which layer the builder edits,
 * and the property grid shows whatever the builder or the list hands it. The builder reports
 * selections back through SelectObject and RefreshSelect. Edits made in the grid go through
 * m_property_changed, which SelectLayer sets for each kind of layer and SelectObject clears. After
 * each change to the layers the list is rebuilt by RefreshLayers, with m_updating_list set so that
 * the rebuild does not count as the user choosing a layer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SpritePlatformWin;

namespace SpriteMapEditor
{
    /// <summary>
    /// Main window. It owns the platform and the map builder, shows the map view above the data
    /// selector, and the layer list above the property grid; its menus drive the map builder.
    /// </summary>
    public class MapEditor : Form
    {
        /// <summary>
        /// One row of the layer list: the map properties (Layer is null) or a layer of a kind.
        /// </summary>
        class LayerEntry
        {
            /// <summary>
            /// Kind of the row; MapProperties for the first row, which has no layer.
            /// </summary>
            public LayerType Type;
            /// <summary>
            /// Null only for the map properties row; otherwise the builder's own layer object, so
            /// grid edits and the hide toggle change that layer directly.
            /// </summary>
            public MapBuilderLayer Layer;

            /// <summary>
            /// Text shown in the list, e.g. "Tile: Ground (hidden)" for a hidden tile layer named
            /// Ground.
            /// </summary>
            public override string ToString()
            {
                return Layer == null ? "Map Properties" : Type + ": " + Layer.LayerName + (Layer.Hidden ? " (hidden)" : "");
            }
        }

        WinPlatform m_platform;
        MapBuilder m_map_builder;
        MapView m_map_view;
        DataSelector m_data_selector;
        /// <summary>
        /// Path the map was opened from or last saved to; null for a new map, which makes Save ask
        /// for a name.
        /// </summary>
        string m_file_name;
        /// <summary>
        /// True while this code itself changes the list, so SelectedIndexChanged does not run
        /// SelectLayer.
        /// </summary>
        bool m_updating_list;

        /// <summary>
        /// What an edit in the property grid means for the object it shows; null when nothing.
        /// </summary>
        PropertyChanged m_property_changed;

        SplitContainer splitContainer;
        Panel sidePanel;
        ListBox layerList;
        PropertyGrid propertyGrid;
        MenuStrip menuStrip;

        public MapEditor()
        {
            m_platform = new WinPlatform();
            // The two callbacks differ only in that SelectObject also drops m_property_changed,
            // while RefreshSelect keeps it.
            m_map_builder = new MapBuilder(m_platform, SelectObject, RefreshSelect);

            m_map_view = new MapView();
            m_data_selector = new DataSelector();
            m_data_selector.SetMapBuilder(m_map_builder);

            // Creates splitContainer, so it must run before HostWindow places the two windows in
            // its panels.
            InitializeComponent();

            // The two DockContent windows sit in the split panels as plain child windows, which
            // needs no DockPanel theme.
            HostWindow(m_map_view, splitContainer.Panel1);
            HostWindow(m_data_selector, splitContainer.Panel2);

            // Fills the list with the map properties row and any layers the new builder already
            // holds.
            RefreshLayers();
        }

        void InitializeComponent()
        {
            menuStrip = new MenuStrip();
            menuStrip.Items.Add(Menu("File",
                Item("New", delegate { NewMap(); }),
                Item("Open...", delegate { OpenMap(); }),
                Item("Save", delegate { SaveMap(false); }),
                Item("Save As...", delegate { SaveMap(true); }),
                Item("Exit", delegate { Close(); })));
            menuStrip.Items.Add(Menu("Edit",
                Item("Cut", delegate { m_map_builder.Cut(); }),
                Item("Copy", delegate { m_map_builder.Copy(); }),
                Item("Paste", delegate { m_map_builder.Paste(); }),
                Item("Delete", delegate { m_map_builder.Delete(); })));
            menuStrip.Items.Add(Menu("Layer",
                Item("New Tile Layer...", delegate { CreateLayer(LayerType.Tile); }),
                Item("New Image Layer...", delegate { CreateLayer(LayerType.Image); }),
                Item("New Entity Layer...", delegate { CreateLayer(LayerType.Entity); }),
                Item("New Effect Layer...", delegate { CreateLayer(LayerType.Effect); }),
                Item("Rename...", delegate { RenameLayer(); }),
                Item("Delete", delegate { DestroyLayer(); }),
                Item("Hide / Show", delegate { HideLayer(); }),
                Item("Move Up", delegate { MoveLayer(-1); }),
                Item("Move Down", delegate { MoveLayer(1); }),
                Item("Map Properties", delegate { SelectEntry(0); })));
            menuStrip.Items.Add(Menu("Tools",
                Item("Sound Mixer", delegate { new SoundMixer(m_platform).Show(); })));

            layerList = new ListBox();
            layerList.Dock = DockStyle.Top;
            layerList.Height = 200;
            layerList.SelectedIndexChanged += delegate { if (!m_updating_list) SelectLayer(); };

            propertyGrid = new PropertyGrid();
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.PropertyValueChanged += delegate
            {
                if (m_property_changed != null)
                    m_property_changed(propertyGrid.SelectedObject);
            };

            sidePanel = new Panel();
            sidePanel.Dock = DockStyle.Right;
            sidePanel.Width = 280;
            sidePanel.Controls.Add(propertyGrid);
            sidePanel.Controls.Add(layerList);

            splitContainer = new SplitContainer();
            splitContainer.Dock = DockStyle.Fill;
            splitContainer.Orientation = Orientation.Horizontal;

            ClientSize = new System.Drawing.Size(1200, 800);
            splitContainer.SplitterDistance = 540;
            Controls.Add(splitContainer);
            Controls.Add(sidePanel);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
            Text = "Map Editor";
            Shown += new EventHandler(MapEditor_Shown);
        }

        /// <summary>
        /// Builds a top-level menu with the items in the order given.
        /// </summary>
        static ToolStripMenuItem Menu(string text, params ToolStripItem[] items)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(text);
            menu.DropDownItems.AddRange(items);
            return menu;
        }

        /// <summary>
        /// A menu item with no image whose click runs the handler.
        /// </summary>
        static ToolStripMenuItem Item(string text, EventHandler click)
        {
            return new ToolStripMenuItem(text, null, click);
        }

        /// <summary>
        /// Turns a Form into a borderless child that fills parent; TopLevel must be false first,
        /// since WinForms refuses to add a top-level form to another control's Controls.
        /// </summary>
        static void HostWindow(Form window, Control parent)
        {
            window.TopLevel = false;
            window.FormBorderStyle = FormBorderStyle.None;
            window.Dock = DockStyle.Fill;
            parent.Controls.Add(window);
            window.Show();
        }

        /// <summary>
        /// The map view's device exists once the window is up; only then can the view set up the
        /// platform and the game.
        /// </summary>
        void MapEditor_Shown(object sender, EventArgs e)
        {
            m_map_view.SetMapBuilder(m_map_builder, m_data_selector);
        }

        void SelectObject(object obj)
        {
            propertyGrid.SelectedObject = obj;
            // Cleared after the grid is set, so an edit to this object runs no handler until
            // SelectLayer sets one again.
            m_property_changed = null;
        }

        void RefreshSelect(object obj)
        {
            // Shows obj but keeps m_property_changed, so the handler set for the current layer
            // stays in place.
            propertyGrid.SelectedObject = obj;
        }

        /// <summary>
        /// Lists the map properties, then every layer by LayerOrder, the frontmost first, and keeps
        /// the selected layer selected.
        /// </summary>
        void RefreshLayers()
        {
            // Remembered before the list is cleared, then matched again below by layer reference
            // and kind, since every rebuilt row is a new object.
            LayerEntry selected = layerList.SelectedItem as LayerEntry;

            List<LayerEntry> entries = new List<LayerEntry>();
            foreach (MapBuilderLayer layer in m_map_builder.ImageLayers)
                entries.Add(new LayerEntry { Type = LayerType.Image, Layer = layer });
            foreach (MapBuilderLayer layer in m_map_builder.TileLayers)
                entries.Add(new LayerEntry { Type = LayerType.Tile, Layer = layer });
            foreach (MapBuilderLayer layer in m_map_builder.EntityLayers)
                entries.Add(new LayerEntry { Type = LayerType.Entity, Layer = layer });
            foreach (MapBuilderLayer layer in m_map_builder.EffectLayers)
                entries.Add(new LayerEntry { Type = LayerType.Effect, Layer = layer });
            // Sorted by LayerOrder, largest first, e.g. orders 2, 7 and 4 list as 7, 4, 2, with
            // the kinds mixed together.
            entries.Sort((LayerEntry a, LayerEntry b) => b.Layer.LayerOrder.CompareTo(a.Layer.LayerOrder));
            // Added after the sort because its Layer is null and the comparer would dereference
            // it; it is always row 0, which MoveLayer and the Map Properties menu rely on.
            entries.Insert(0, new LayerEntry { Type = LayerType.MapProperties });

            // Clearing and refilling the list changes its selection; the flag keeps each of those
            // changes from running SelectLayer.
            m_updating_list = true;
            layerList.Items.Clear();
            foreach (LayerEntry entry in entries)
            {
                layerList.Items.Add(entry);
                // The map properties row matches too, both having a null Layer. When the
                // remembered layer is gone, as after DestroyLayer, no row matches and the list
                // ends with nothing selected.
                if (selected != null && entry.Layer == selected.Layer && entry.Type == selected.Type)
                    layerList.SelectedItem = entry;
            }
            m_updating_list = false;
        }

        /// <summary>
        /// Index of the entry's layer among the builder's layers of its kind.
        /// </summary>
        int LayerIndex(LayerEntry entry)
        {
            // Gives the index the builder's Set, Rename and Destroy methods take; -1 for the map
            // properties row or for a layer no longer in the builder's list.
            switch (entry.Type)
            {
                case LayerType.Tile: return m_map_builder.TileLayers.IndexOf((MapBuilderTileLayer)entry.Layer);
                case LayerType.Image: return m_map_builder.ImageLayers.IndexOf((MapBuilderImageLayer)entry.Layer);
                case LayerType.Entity: return m_map_builder.EntityLayers.IndexOf((MapBuilderEntityLayer)entry.Layer);
                case LayerType.Effect: return m_map_builder.EffectLayers.IndexOf((MapBuilderEffectLayer)entry.Layer);
            }
            return -1;
        }

        void SelectEntry(int index)
        {
            // Not done under m_updating_list, so the change runs SelectLayer as a click would; the
            // Map Properties menu passes 0.
            layerList.SelectedIndex = index;
        }

        /// <summary>
        /// Makes the chosen layer current in the builder, shows the matching data in the selector
        /// and the layer in the property grid.
        /// </summary>
        void SelectLayer()
        {
            LayerEntry entry = layerList.SelectedItem as LayerEntry;
            // Happens when the selection is cleared; the builder, selector and grid are then left
            // as they are.
            if (entry == null)
                return;

            int index = LayerIndex(entry);
            switch (entry.Type)
            {
                case LayerType.Tile:
                    m_map_builder.SetTileLayer(index);
                    m_data_selector.SetDataType(DataSelectorType.Tiles);
                    m_data_selector.InvalidateSelection();
                    break;
                case LayerType.Image:
                    m_map_builder.SetImageLayer(index);
                    m_data_selector.SetDataType(DataSelectorType.Images);
                    // When this is -1 the selector keeps whatever file it already shows.
                    int info_index = m_map_builder.ImageLayers[index].ImageLayerInfoIndex;
                    if (info_index != -1)
                        m_data_selector.SetSelectedFile(m_map_builder.GetImageLayerFile(info_index));
                    break;
                case LayerType.Entity:
                    m_map_builder.SetEntityLayer(index);
                    m_data_selector.SetDataType(DataSelectorType.Entities);
                    break;
                case LayerType.Effect:
                    m_map_builder.SetEffectLayer(index);
                    m_data_selector.SetDataType(DataSelectorType.None);
                    break;
                // Returns before the code below, so the grid is not given the row's null layer and
                // m_property_changed is not set here.
                case LayerType.MapProperties:
                    m_map_builder.SetInvalidLayer();
                    m_data_selector.SetDataType(DataSelectorType.None);
                    m_map_builder.SelectMapProperties();
                    return;
            }

            // The grid edits the layer object in place; the handler then rebuilds the list so that
            // changes to name, order or hidden show, and for effect layers it first tells the
            // builder.
            propertyGrid.SelectedObject = entry.Layer;
            if (entry.Type == LayerType.Effect)
                m_property_changed = delegate { m_map_builder.EffectLayerModified(); RefreshLayers(); };
            else
                m_property_changed = delegate { RefreshLayers(); };
        }

        string AskName(string title, string name)
        {
            // Built on the spot; the buttons' DialogResult values close the dialog and give
            // ShowDialog its result.
            Form dialog = new Form();
            TextBox text = new TextBox();
            Button ok = new Button();
            Button cancel = new Button();
            dialog.Text = title;
            dialog.ClientSize = new System.Drawing.Size(300, 60);
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialog.StartPosition = FormStartPosition.CenterParent;
            text.SetBounds(10, 8, 280, 20);
            text.Text = name;
            ok.SetBounds(135, 32, 75, 23);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            cancel.SetBounds(215, 32, 75, 23);
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            dialog.Controls.Add(text);
            dialog.Controls.Add(ok);
            dialog.Controls.Add(cancel);
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;
            // Null on Cancel, Escape or the close box; OK may return an empty or unchanged name,
            // which callers pass on as is.
            return dialog.ShowDialog(this) == DialogResult.OK ? text.Text : null;
        }

        /// <summary>
        /// Returns the builder's answer, which the caller treats as a name clash when it is false;
        /// false for the map properties kind.
        /// </summary>
        bool CreateLayer(LayerType type, string name)
        {
            switch (type)
            {
                case LayerType.Tile: return m_map_builder.CreateTileLayer(name);
                case LayerType.Image: return m_map_builder.CreateImageLayer(name);
                case LayerType.Entity: return m_map_builder.CreateEntityLayer(name);
                case LayerType.Effect: return m_map_builder.CreateEffectLayer(name);
            }
            return false;
        }

        void CreateLayer(LayerType type)
        {
            string name = AskName("New " + type + " Layer", "");
            if (name == null)
                return;

            if (!CreateLayer(type, name))
            {
                MessageBox.Show("There is already a " + type + " layer named " + name + ".");
                return;
            }
            // Rebuilt first so the new layer has a row; setting SelectedItem outside
            // m_updating_list then runs SelectLayer and makes the new layer current.
            RefreshLayers();
            foreach (LayerEntry entry in layerList.Items)
            {
                if (entry.Type == type && entry.Layer.LayerName == name)
                    layerList.SelectedItem = entry;
            }
        }

        /// <summary>
        /// Image layers have no rename in the builder; their name is set as is.
        /// </summary>
        void RenameLayer()
        {
            LayerEntry entry = layerList.SelectedItem as LayerEntry;
            if (entry == null || entry.Layer == null)
                return;

            string name = AskName("Rename Layer", entry.Layer.LayerName);
            if (name == null)
                return;

            // Starts true so the image case, which sets the name directly, counts as a success.
            int index = LayerIndex(entry);
            bool renamed = true;
            switch (entry.Type)
            {
                case LayerType.Tile: renamed = m_map_builder.RenameTileLayer(index, name); break;
                case LayerType.Entity: renamed = m_map_builder.RenameEntityLayer(index, name); break;
                case LayerType.Effect: renamed = m_map_builder.RenameEffectLayer(index, name); break;
                case LayerType.Image: entry.Layer.LayerName = name; break;
            }
            if (!renamed)
                MessageBox.Show("The name " + name + " can't be used.");
            // Rebuilt either way; the grid refresh shows the new name when the layer is the object
            // shown there.
            RefreshLayers();
            propertyGrid.Refresh();
        }

        void DestroyLayer()
        {
            LayerEntry entry = layerList.SelectedItem as LayerEntry;
            if (entry == null || entry.Layer == null)
                return;

            // Taken before anything is destroyed, while the layer is still in the builder's list.
            int index = LayerIndex(entry);
            switch (entry.Type)
            {
                case LayerType.Tile: m_map_builder.DestroyTileLayer(index); break;
                case LayerType.Image: m_map_builder.DestroyImageLayer(index); break;
                case LayerType.Entity: m_map_builder.DestroyEntityLayer(index); break;
                case LayerType.Effect: m_map_builder.DestroyEffectLayer(index); break;
            }
            // The selector and grid stop showing the destroyed layer, and RefreshLayers finds no
            // row for it, which leaves nothing selected.
            m_data_selector.SetDataType(DataSelectorType.None);
            SelectObject(null);
            RefreshLayers();
        }

        void HideLayer()
        {
            LayerEntry entry = layerList.SelectedItem as LayerEntry;
            if (entry == null || entry.Layer == null)
                return;

            // Flips the flag on the layer object itself; its row text then gains or loses
            // "(hidden)".
            entry.Layer.Hidden = !entry.Layer.Hidden;
            RefreshLayers();
            propertyGrid.Refresh();
        }

        /// <summary>
        /// Swaps the layer's order with its neighbour in the list: up (-1) draws it later, in front.
        /// </summary>
        void MoveLayer(int step)
        {
            int index = layerList.SelectedIndex;
            int other = index + step;
            // Row 0 is the map properties and can neither move nor be swapped with, and -1 means
            // nothing is selected. With rows Map, A, B: moving A up gives other 0 and returns, and
            // moving B down gives other 3 and returns.
            if (index < 1 || other < 1 || other >= layerList.Items.Count)
                return;

            MapBuilderLayer layer = ((LayerEntry)layerList.Items[index]).Layer;
            MapBuilderLayer other_layer = ((LayerEntry)layerList.Items[other]).Layer;
            // The two layers trade LayerOrder values, so after RefreshLayers sorts again they also
            // trade rows, and the moved layer stays selected because it is matched by reference.
            int order = layer.LayerOrder;
            layer.LayerOrder = other_layer.LayerOrder;
            other_layer.LayerOrder = order;
            RefreshLayers();
            propertyGrid.Refresh();
        }

        void NewMap()
        {
            // The file name is dropped so the next Save asks for one.
            m_map_builder.Reset();
            m_file_name = null;
            ClearSelection();
        }

        void OpenMap()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Maps (*.map)|*.map|All files (*.*)|*.*";
            // Starts in a Maps folder under the working folder.
            dialog.InitialDirectory = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Maps");
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;

            string err;
            // On failure the builder's message is shown, and m_file_name and the selection are
            // left unchanged.
            if (!m_map_builder.Load(dialog.FileName, out err))
            {
                MessageBox.Show(err);
                return;
            }

            m_file_name = dialog.FileName;
            ClearSelection();
        }

        void SaveMap(bool ask)
        {
            // Save As always asks, and Save asks only when the map has no file yet; cancelling
            // keeps the old name.
            if (ask || m_file_name == null)
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "Maps (*.map)|*.map";
                dialog.InitialDirectory = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Maps");
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                m_file_name = dialog.FileName;
            }

            m_map_builder.Save(m_file_name);
        }

        /// <summary>
        /// Drops the builder's current layer and empties the selector and grid, then clears the
        /// list selection under the flag so that SelectLayer does not run before the list is
        /// rebuilt.
        /// </summary>
        void ClearSelection()
        {
            m_map_builder.SetInvalidLayer();
            m_data_selector.SetDataType(DataSelectorType.None);
            SelectObject(null);
            m_updating_list = true;
            layerList.SelectedIndex = -1;
            m_updating_list = false;
            RefreshLayers();
        }
    }
}
