/*
 * Drives the sprite editor through its own menus and buttons and checks both the written files and
 * the editor's private SpriteDataContainer. Do runs an action while a 20 ms WinForms timer scans
 * Application.OpenForms, and each modal form seen for the first time gets the next queued reply,
 * posted with BeginInvoke. The replies are built by small helpers that fill in a form's controls
 * and press its buttons, and mouse and key input goes in through the controls' non-public
 * handlers. Each test gets its own temp folder of blank PNGs, and Dispose clears the changed flag,
 * closes the editor, restores the folder and fails if any reply failed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LitJson;
using Sprite;
using Xunit;

/// <summary>
/// Drives the sprite editor (003) as a user does, in a fresh working folder laid out like Data/:
/// menu items and buttons are clicked, and each modal window it opens (NewFile, FileDialog,
/// TextureImport, FrameEditor, AnimFrameSelector, message boxes) gets the next queued reply.
/// </summary>
public class SpriteEditorTests : IDisposable
{
    // Two names whose 32-bit hashes nest: every bit of Lxh's hash is also set in Jsn's.
    const string Lxh = "Images\\lxh.png", Jsn = "Images\\jsn.png";

    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own folder.
    /// </summary>
    readonly string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    /// <summary>
    /// The working folder from before the test, restored in Dispose.
    /// </summary>
    readonly string m_saved_folder = Directory.GetCurrentDirectory();
    /// <summary>
    /// Replies queue up across calls to Do, so one left unused is handed to a later form; tests
    /// assert the queue is empty where a form had to take its reply.
    /// </summary>
    readonly Queue<Action<Form>> m_replies = new Queue<Action<Form>>();
    /// <summary>
    /// Forms already handed a reply, so a modal form still open on a later tick is not answered
    /// twice.
    /// </summary>
    readonly HashSet<Form> m_seen = new HashSet<Form>();
    /// <summary>
    /// Errors from replies, which Dispose turns into a failed assertion.
    /// </summary>
    readonly List<string> m_unexpected = new List<string>();
    SpriteEditor m_editor;

    public SpriteEditorTests()
    {
        foreach (string dir in new[] { "Images", "Sprites", "TileSheets" })
            Directory.CreateDirectory(Path.Combine(m_folder, dir));
        Png("hero.png", 64, 32);
        Png("tiles.png", 32, 32);
        Png("lxh.png", 32, 16);
        Png("jsn.png", 32, 16);
    }

    public void Dispose()
    {
        if (m_editor != null)
        {
            // Cleared so that closing does not stop to ask about unsaved changes.
            Data().m_data_changed = false;
            m_editor.Close();
        }
        Directory.SetCurrentDirectory(m_saved_folder);
        Directory.Delete(m_folder, true);
        // Checked last, so the folder is removed even when a reply failed.
        Assert.Empty(m_unexpected);
    }

    /// <summary>
    /// Runs a user action on this thread; each modal window it opens gets the next reply, or is
    /// closed and noted when none is left. The editor is made on the first call.
    /// </summary>
    void Do(Action action, params Action<Form>[] replies)
    {
        if (m_editor == null)
        {
            Directory.SetCurrentDirectory(m_folder);
            m_editor = new SpriteEditor();
            m_editor.Show();
        }
        foreach (Action<Form> reply in replies)
            m_replies.Enqueue(reply);
        // A WinForms timer ticks only while this thread pumps messages, which a modal form's loop
        // does, so replies arrive while action() is blocked showing a dialog.
        using (Timer timer = new Timer { Interval = 20 })
        {
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Modal && form.Visible && m_seen.Add(form))
                    {
                        // Replied to after this tick, so a reply may open a window of its own.
                        Action<Form> reply = m_replies.Count > 0 ? m_replies.Dequeue() : null;
                        form.BeginInvoke((Action)delegate
                        {
                            try
                            {
                                // A null reply throws here; this is how a form with no reply left
                                // gets noted and closed.
                                reply(form);
                            }
                            catch (Exception e)
                            {
                                m_unexpected.Add(form.Text + ": " + e.Message);
                                form.Close();
                            }
                        });
                        // Only one new form is handled per tick, and any other waits for the next
                        // tick.
                        return;
                    }
                }
            };
            timer.Start();
            // When the action returns, the using block disposes the timer, so no tick outlives
            // this call.
            action();
        }
    }

    void Png(string name, int width, int height)
    {
        // Blank images; the size decides how many tiles an import cuts.
        using (Bitmap bmp = new Bitmap(width, height))
            bmp.Save(Path.Combine(m_folder, "Images", name), ImageFormat.Png);
    }

    SpriteDataContainer Data()
    {
        // The editor keeps its data in a private field, so reflection reads m_sprite_data.
        return (SpriteDataContainer)typeof(SpriteEditor).GetField("m_sprite_data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_editor);
    }

    static T Find<T>(Control root, string name) where T : Control
    {
        // Searches all nested controls; [0] throws when no control has the name.
        return (T)root.Controls.Find(name, true)[0];
    }

    void Menu(string name, params Action<Form>[] replies)
    {
        Do(() => Item(Find<MenuStrip>(m_editor, "menuStrip").Items, name).PerformClick(), replies);
    }

    static ToolStripItem Item(ToolStripItemCollection items, string name)
    {
        // Goes depth first through each menu and its drop-downs, returning null when no item
        // matches, in which case Menu's PerformClick throws.
        foreach (ToolStripMenuItem item in items)
        {
            ToolStripItem found = item.Name == name ? item : Item(item.DropDownItems, name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>Shows the tab page that holds the button, then clicks it.</summary>
    void Click(Func<Control> root, string name, params Action<Form>[] replies)
    {
        Do(() =>
        {
            Button button = Find<Button>(root(), name);
            // Every tab page the button sits in is selected, because Button.PerformClick clicks
            // only when the button can be selected, and a hidden page prevents that.
            for (Control c = button; c != null; c = c.Parent)
                if (c is TabPage)
                    ((TabControl)c.Parent).SelectedTab = (TabPage)c;
            button.PerformClick();
        }, replies);
    }

    static Action<Form> Name(string text)
    {
        // Fills in the file name box and presses Ok.
        return form => { Find<TextBox>(form, "fileName").Text = text; Find<Button>(form, "ok").PerformClick(); };
    }

    static Action<Form> Pick(string file)
    {
        // Chooses the entry in the file list by its text, then presses Ok.
        return form => { Find<ListBox>(form, "fileList").SelectedItem = file; Find<Button>(form, "ok").PerformClick(); };
    }

    static Action<Form> Tiles(int width, int height)
    {
        return form =>
        {
            Find<TextBox>(form, "tileWidth").Text = width.ToString();
            Find<TextBox>(form, "tileHeight").Text = height.ToString();
            Find<Button>(form, "import").PerformClick();
        };
    }

    static Action<Form> Answer(DialogResult result)
    {
        // Setting DialogResult on a modal form closes it with that result.
        return form => form.DialogResult = result;
    }

    /// <summary>Raises a mouse event on a control as the window system would.</summary>
    static void Mouse(Control control, string what, MouseButtons button, int x, int y)
    {
        // Reaches OnMouseMove, OnMouseDown and the like by name, with a click count of 1 and no
        // wheel movement.
        typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
    }

    /// <summary>Drags from cell to cell in a frame editor grid drawn at the given pixels per cell.</summary>
    static void Drag(FrameEditorBaseControl grid, int cell, int x1, int y1, int x2, int y2)
    {
        // Each cell becomes the pixel at its centre less the scroll: at 4 pixels a cell with no
        // scroll, cell (2, 3) is pixel (2 × 4 + 2, 3 × 4 + 2) = (10, 14).
        int[] px = { x1 * cell - grid.HScroll.Value + cell / 2, y1 * cell - grid.VScroll.Value + cell / 2, x2 * cell - grid.HScroll.Value + cell / 2, y2 * cell - grid.VScroll.Value + cell / 2 };
        Mouse(grid, "Move", MouseButtons.None, px[0], px[1]);
        Mouse(grid, "Down", MouseButtons.Left, px[0], px[1]);
        Mouse(grid, "Move", MouseButtons.Left, px[2], px[3]);
        Mouse(grid, "Up", MouseButtons.Left, px[2], px[3]);
    }

    static void Key(Form form, Keys keys)
    {
        // Sends the keys through the frame editor's ProcessCmdKey with an empty Message, the route
        // shortcut keys take.
        typeof(FrameEditor).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new Message(), keys });
    }

    /// <summary>Clicks a frame in the main window's frame grid, which opens the frame editor.</summary>
    void OpenFrame(int x, int y, Action<Form> reply)
    {
        Do(() =>
        {
            Control grid = Find<Control>(m_editor, "importFrameViewControl");
            Mouse(grid, "Move", MouseButtons.None, x, y);
            Mouse(grid, "Click", MouseButtons.Left, x, y);
        }, reply);
    }

    /// <summary>Clicks the tiles at the given points in the AnimFrameSelector, then Ok.</summary>
    static Action<Form> SelectTiles(params Point[] points)
    {
        return form =>
        {
            Control selector = Find<Control>(form, "animFrameSelectorControl");
            foreach (Point p in points)
            {
                Mouse(selector, "Move", MouseButtons.None, p.X, p.Y);
                Mouse(selector, "Click", MouseButtons.Left, p.X, p.Y);
            }
            Find<Button>(form, "ok").PerformClick();
        };
    }

    void NewSpriteWithImage(string image, int tile)
    {
        // Makes the sprite hero, then adds the image and cuts it into square tiles of the given
        // size; the file list shows bare file names.
        Menu("spriteToolStripMenuItem", Name("hero"));
        Click(() => m_editor, "addTexture", Pick(Path.GetFileName(image)), Tiles(tile, tile));
    }

    static long Hash(string image, int x, int y)
    {
        // Frame key: the file name's hash in the top 32 bits, the row from bit 16 up and the
        // column in the low 16 bits. For example, (3, 1) gives the shifted hash OR 0x10000 OR 3.
        return ((long)SpriteHash.FileNameHash(image) << 32) | ((long)y << 16) | (long)x;
    }

    [Fact]
    public void NewSpriteIsWrittenAndOpened()
    {
        // Only the name is asked for, and the sprite file is written at once, with no textures.
        Menu("spriteToolStripMenuItem", Name("hero"));

        SpriteData saved = JsonMapper.ToObject<SpriteData>(File.ReadAllText(Path.Combine("Sprites", "hero.sprite")));
        Assert.Empty(saved.Textures);
        Assert.Equal("Sprite Editor - hero.sprite", m_editor.Text);
        Assert.NotNull(Find<TabControl>(m_editor, "tabControl").TabPages["moveBox"]);
    }

    [Fact]
    public void AddedImageIsSplitIntoFramesKeyedByImageRowAndColumn()
    {
        // hero.png is 64 x 32, so 16-pixel tiles give 4 columns by 2 rows, which is 8 frames.
        NewSpriteWithImage("Images\\hero.png", 16);

        Assert.Equal("Images\\hero.png", Data().SpriteSave.Textures.Single().TextureFile);
        // The first frame, the last in row 0 and the last overall of the 4 x 2 grid.
        long[] expected = { Hash("Images\\hero.png", 0, 0), Hash("Images\\hero.png", 3, 0), Hash("Images\\hero.png", 3, 1) };
        Assert.Equal(8, Data().Frames.Count);
        Assert.All(expected, hash => Assert.Contains(hash, Data().Frames.Keys));
        // The frames are chained row by row for frame stepping.
        Assert.Equal(Hash("Images\\hero.png", 0, 1), Data().Frames[Hash("Images\\hero.png", 3, 0)].NextFrameHash);
    }

    [Fact]
    public void RemovedImageTakesOnlyItsOwnFrames()
    {
        // Checks the premise: ANDing the two hashes gives Lxh's hash unchanged.
        Assert.Equal(SpriteHash.FileNameHash(Lxh), SpriteHash.FileNameHash(Lxh) & SpriteHash.FileNameHash(Jsn));
        NewSpriteWithImage(Lxh, 16);
        // jsn.png is 32 x 16, so it adds two frames, columns 0 and 1 of row 0.
        Click(() => m_editor, "addTexture", Pick("jsn.png"), Tiles(16, 16));

        Click(() => m_editor, "removeImage");

        Assert.Equal(Jsn, Data().SpriteSave.Textures.Single().TextureFile);
        // Sorted by the low 16 bits, the column, since both keys share the row and the hash.
        Assert.Equal(new[] { Hash(Jsn, 0, 0), Hash(Jsn, 1, 0) }, Data().Frames.Keys.OrderBy(k => k & 0xFFFF));
    }

    [Fact]
    public void ChangedPropertiesCutTheImageAgainAndMarkTheSpriteChanged()
    {
        NewSpriteWithImage("Images\\hero.png", 16);
        // Cleared so that the assert below sees only what the property change sets.
        Data().m_data_changed = false;

        // 32-pixel tiles on the 64 x 32 image leave 2 frames.
        Click(() => m_editor, "changeProperties", Tiles(32, 32));

        Assert.Equal(2, Data().Frames.Count);
        Assert.Equal(32, Data().SpriteSave.Textures[0].TileWidth);
        Assert.Equal("Tile Dimensions: 32 x 32", Find<Label>(m_editor, "tileDimensions").Text);
        Assert.True(Data().m_data_changed);
    }

    [Fact]
    public void SpriteWithBoxesAndAnchorsIsSavedAndOpenedTheSame()
    {
        NewSpriteWithImage("Images\\hero.png", 16);
        SpriteData sprite = Data().SpriteSave;
        sprite.Anchors.Add(new SpriteAnchor { Name = "hand", DefaultX = 3, DefaultY = 4 });
        SpriteFrameMetaData meta = new SpriteFrameMetaData();
        meta.AnchorList.Add(new SpriteFrameDataAnchor { AnchorIndex = 0, X = 5, Y = 6 });
        meta.BoxLists.Add(new SpriteFrameDataBoxList { Type = SpriteFrameDataType.Damage1 });
        meta.BoxLists[0].Boxes.Add(new SpriteFrameDataBox { StartX = -1, StartY = 2, EndX = 7, EndY = 8 });
        // Key of the frame at column 1, row 1 of hero.png.
        sprite.FrameMetaData.Add(Hash("Images\\hero.png", 1, 1), meta);
        Menu("saveToolStripMenuItem");
        // Another sprite is opened in between, so the open below really reads the saved file.
        Menu("spriteToolStripMenuItem", Name("other"));

        Menu("spriteToolStripMenuItem1", Pick("hero.sprite"));

        Assert.Equal("Sprite Editor - hero.sprite", m_editor.Text);
        Assert.Equal(JsonMapper.ToJson(sprite.Anchors), JsonMapper.ToJson(Data().SpriteSave.Anchors));
        Assert.Equal(JsonMapper.ToJson(sprite.FrameMetaData), JsonMapper.ToJson(Data().SpriteSave.FrameMetaData));
        // A sprite saved without a move box opens with one over the middle of a tile.
        Assert.Equal(4, Data().SpriteSave.MoveBox.StartX);
        // With 16-pixel tiles the box comes out at StartX 4 and EndY 12, four pixels in from the
        // tile's edges.
        Assert.Equal(12, Data().SpriteSave.MoveBox.EndY);
    }

    [Fact]
    public void ClosingWithAChangeAsksAndSaves()
    {
        NewSpriteWithImage("Images\\hero.png", 16);
        Menu("saveToolStripMenuItem");
        // Adding an anchor asks for its name and leaves a change after the save.
        Click(() => Find<Control>(m_editor, "anchorEditorContainer"), "addAnchor", Name("hand"));

        // Closing asks about the change, and Yes saves it, so the file holds the anchor.
        Do(() => m_editor.Close(), Answer(DialogResult.Yes));

        // The Yes reply was used, so the question was asked.
        Assert.Empty(m_replies);
        SpriteData saved = JsonMapper.ToObject<SpriteData>(File.ReadAllText(Path.Combine("Sprites", "hero.sprite")));
        Assert.Equal("hand", saved.Anchors.Single().Name);
    }

    [Fact]
    public void ReloadDropsUnsavedChanges()
    {
        NewSpriteWithImage("Images\\hero.png", 16);
        Menu("saveToolStripMenuItem");
        Click(() => Find<Control>(m_editor, "anchorEditorContainer"), "addAnchor", Name("hand"));

        // No reply is queued; any dialog that reload opened would show up in m_unexpected.
        Menu("reloadToolStripMenuItem");
        // The anchor view blinks its selected anchor every 300 ms.
        System.Threading.Thread.Sleep(350);
        // Runs the pending messages once the blink interval has passed.
        Application.DoEvents();

        Assert.Empty(Data().SpriteSave.Anchors);
        Assert.Equal(8, Data().Frames.Count);
        Assert.False(Data().m_data_changed);
    }

    [Fact]
    public void FrameEditorDrawsUndoesRedoesAndMovesABox()
    {
        NewSpriteWithImage("Images\\hero.png", 16);

        // The click at (5, 5) opens the frame at column 0, row 0.
        OpenFrame(5, 5, form =>
        {
            FrameEditorBaseControl damage = Find<FrameEditorBaseControl>(form, "frameEditorControlDamage1");
            Assert.True(damage.Visible);
            // The starting zoom is 4 pixels per cell.
            Drag(damage, 4, 2, 3, 5, 6);
            Key(form, Keys.Control | Keys.Z);
            // Undo leaves the Damage1 list in place but with no box in it.
            Assert.Empty(Data().SpriteSave.FrameMetaData[Hash("Images\\hero.png", 0, 0)].BoxLists[0].Boxes);
            Key(form, Keys.Control | Keys.Y);
            // The select tool lifts the box, a drag inside moves it 3 cells right, and the
            // rectangle tool drops it.
            Key(form, Keys.S);
            Drag(damage, 4, 1, 2, 7, 8);
            Drag(damage, 4, 3, 4, 6, 4);
            Key(form, Keys.R);
            form.Close();
        });

        SpriteFrameDataBoxList list = Data().SpriteSave.FrameMetaData[Hash("Images\\hero.png", 0, 0)].BoxLists.Single(l => l.Type == SpriteFrameDataType.Damage1);
        SpriteFrameDataBox box = list.Boxes.Single();
        // The drawn box (2, 3) to (5, 6), moved 3 cells right, becomes (5, 3) to (8, 6).
        Assert.Equal(new[] { 5, 3, 8, 6 }, new[] { box.StartX, box.StartY, box.EndX, box.EndY });
    }

    [Fact]
    public void FrameEditorDrawsInTheMarginUndoesAnEdgeMoveAndClampsARectangle()
    {
        NewSpriteWithImage("Images\\hero.png", 16);

        OpenFrame(5, 5, form =>
        {
            FrameEditorBaseControl damage = Find<FrameEditorBaseControl>(form, "frameEditorControlDamage1");
            Func<int[]> box = () =>
            {
                SpriteFrameDataBox b = Data().SpriteSave.FrameMetaData[Hash("Images\\hero.png", 0, 0)].BoxLists[0].Boxes[0];
                return new[] { b.StartX, b.StartY, b.EndX, b.EndY };
            };
            // Cells left of and above the frame are negative.
            Drag(damage, 4, -2, -1, 1, 1);
            Assert.Equal(new[] { -2, -1, 1, 1 }, box());
            // The edge tool drags the right edge 2 cells out, and undo brings it back.
            Key(form, Keys.E);
            Drag(damage, 4, 2, 0, 4, 0);
            // EndX goes from 1 to 3 as the grab moves from column 2 to column 4.
            Assert.Equal(new[] { -2, -1, 3, 1 }, box());
            Key(form, Keys.Control | Keys.Z);
            Assert.Equal(new[] { -2, -1, 1, 1 }, box());
            // At 1 pixel a cell the whole grid, 100 cells of margin on each side, fits in the view;
            // a rectangle pressed right of it ends at the grid's last column.
            Key(form, Keys.R);
            // Three steps of zooming out, from 4 pixels a cell down to 1.
            for (int i = 0; i < 3; ++i)
                ((ToolStrip)Find<Control>(form, "toolStrip")).Items["toolStripButtonZoomOut"].PerformClick();
            Assert.True(damage.Width > 16 + 100 + 100 + 20);
            // Pressed at column 136, outside the grid, and released at (10, 10), so the box's x
            // runs from 10 to 115.
            Drag(damage, 1, 16 + 100 + 20, 5, 10, 10);
            Assert.Contains(Data().SpriteSave.FrameMetaData[Hash("Images\\hero.png", 0, 0)].BoxLists[0].Boxes, b => b.StartX == 10 && b.EndX == 16 + 100 - 1);
            form.Close();
        });
    }

    [Fact]
    public void SpriteWithAMissingImageOpensAndTheImageIsRemoved()
    {
        NewSpriteWithImage("Images\\hero.png", 16);
        Menu("saveToolStripMenuItem");
        File.Delete(Path.Combine("Images", "hero.png"));

        // The sprite still opens although its image file is gone.
        Menu("spriteToolStripMenuItem1", Pick("hero.sprite"));
        Assert.Equal("Sprite Editor - hero.sprite", m_editor.Text);
        // No size follows the label, since the image could not be read.
        Assert.Equal("Image Dimensions: ", Find<Label>(m_editor, "imageDimensions").Text);
        Click(() => m_editor, "removeImage");

        Assert.Empty(Data().SpriteSave.Textures);
    }

    [Fact]
    public void UnsavedChangesAreAskedForBeforeAnotherFileAndKeptWhenTheSaveFails()
    {
        NewSpriteWithImage("Images\\hero.png", 16);
        Menu("saveToolStripMenuItem");
        Click(() => Find<Control>(m_editor, "anchorEditorContainer"), "addAnchor", Name("hand"));

        // Cancel keeps the file open; Yes saves it before the file dialog is shown.
        Menu("spriteToolStripMenuItem1", Answer(DialogResult.Cancel));
        Assert.Equal("hand", Data().SpriteSave.Anchors.Single().Name);
        Menu("spriteToolStripMenuItem1", Answer(DialogResult.Yes), Pick("hero.sprite"));
        // Both replies were used, so the question and the file dialog both appeared.
        Assert.Empty(m_replies);
        Assert.Equal("hand", Data().SpriteSave.Anchors.Single().Name);

        // A save that fails on closing keeps the window and the change.
        Click(() => Find<Control>(m_editor, "anchorEditorContainer"), "addAnchor", Name("foot"));
        File.Delete(Path.Combine("Sprites", "hero.sprite"));
        // A folder with the sprite file's name makes the save fail.
        Directory.CreateDirectory(Path.Combine("Sprites", "hero.sprite"));
        // Yes answers the save question, and OK closes the message box that the failed save shows.
        Do(() => m_editor.Close(), Answer(DialogResult.Yes), Answer(DialogResult.OK));

        Assert.Empty(m_replies);
        Assert.False(m_editor.IsDisposed);
        Assert.True(Data().m_data_changed);
    }

    [Fact]
    public void TileSheetFlagsAreKeptOnAFreshTile()
    {
        Menu("tileSheetToolStripMenuItem", Name("ts"));
        Click(() => m_editor, "addTexture", Pick("tiles.png"), Tiles(16, 16));

        OpenFrame(5, 5, form =>
        {
            Find<CheckBox>(form, "mirrorHorz").Checked = true;
            Find<CheckBox>(form, "allowRotate").Checked = true;
            form.Close();
        });
        Menu("saveToolStripMenuItem");

        SpriteData saved = JsonMapper.ToObject<SpriteData>(File.ReadAllText(Path.Combine("TileSheets", "ts.tilesheet")));
        // MirrorHorz is 1 and AllowRotate is 4, as the next line confirms.
        Assert.Equal(1 | 4, saved.FrameMetaData[Hash("Images\\tiles.png", 0, 0)].FrameFlags);
        Assert.Equal(new byte[] { 1, 2, 4, 8 }, new[] { SpriteFrameFlags.MirrorHorz, SpriteFrameFlags.MirrorVert, SpriteFrameFlags.AllowRotate, SpriteFrameFlags.Animated }.Select(f => (byte)f));
    }

    [Fact]
    public void AnimationsAreAddedDeletedAndGivenMoreFrames()
    {
        NewSpriteWithImage("Images\\hero.png", 16);
        // The first tile sits at (0, 0) in the selector, the second at (18, 0); (300, 200) is empty.
        Click(() => m_editor, "addNewAnimation", SelectTiles(new Point(300, 200)));
        Click(() => m_editor, "addNewAnimation", SelectTiles(new Point(5, 5)));
        Click(() => m_editor, "addNewAnimation", SelectTiles(new Point(23, 5)));
        Control rows = Find<Control>(m_editor, "animEditorControl");
        // Controls[1] is the row of the second animation.
        Find<TextBox>(rows.Controls[1], "animName").Text = "Run";

        Click(() => rows.Controls[0], "delete");
        // Change Frames adds the picked tile after the one already there, so the frames become
        // column 1, then column 0.
        Click(() => rows.Controls[0], "changeFrames", SelectTiles(new Point(5, 5)));

        SpriteAnimation anim = Data().SpriteSave.Anims.Single();
        Assert.Equal("Run", anim.Name);
        Assert.Equal("Run", Find<TextBox>(rows, "animName").Text);
        Assert.Equal(new[] { Hash("Images\\hero.png", 1, 0), Hash("Images\\hero.png", 0, 0) }, anim.Frames.Select(f => f.FrameHash));
    }

    [Fact]
    public void FrameSelectorWithoutADescriptionFileReloadsOnAnImageChange()
    {
        NewSpriteWithImage("Images\\hero.png", 16);
        Click(() => m_editor, "addNewAnimation", form =>
        {
            // The selector's sprite has no description file; its image watcher reports a write.
            SpriteToolsShared.TileSelectorBase selector = Find<SpriteToolsShared.TileSelectorBase>(form, "animFrameSelectorControl");
            selector.AssetFileChanged(null, new FileSystemEventArgs(WatcherChangeTypes.Changed, Path.Combine(m_folder, "Images"), "hero.png"));
            SelectTiles(new Point(23, 5))(form);
        });
        // Only the tile picked at (23, 5), column 1 of row 0, ends up in the animation after the
        // reload.
        Assert.Equal(new[] { Hash("Images\\hero.png", 1, 0) }, Data().SpriteSave.Anims.Single().Frames.Select(f => f.FrameHash));
    }
}
