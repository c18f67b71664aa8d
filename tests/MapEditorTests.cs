/*
 * Tests the map editor at the level of its UI, run against the Data folder. One MapBuilder,
 * DataSelector and MapView are built on the first call to Builder and reset for each test, which
 * then drives the builder through mouse positions, clicks and layer calls. Load pumps the game's
 * asset updates until everything is loaded. SaveAndOpen writes the map to a temp file, loads it
 * back and returns the parsed file, so a test can check both the builder and the saved JSON. Tests
 * share this static state and the process's working folder, and the two tests that move to a temp
 * folder return to Data at their end.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LitJson;
using Sprite;
using SpriteEngine;
using SpriteMapEditor;
using SpritePlatformWin;
using Xunit;

/// <summary>
/// Joins the map editor's parts on Data/ as MapEditor does: a MapBuilder over a WinPlatform that
/// hands the property grid's object to a callback, a DataSelector, and a MapView that sets up the
/// platform and the game once its device exists.
/// </summary>
public class MapEditorTests
{
    /// <summary>
    /// Made on the first call to Builder and shared by every test after it; Reset clears the map
    /// between tests.
    /// </summary>
    static MapBuilder s_builder;
    static MapView s_view;
    static MapViewControl s_control;
    static DataSelector s_selector;
    /// <summary>
    /// Set by both of the builder's select callbacks, so tests read the selected object from here.
    /// </summary>
    static object s_selected;

    const string Sheet = "TileSheets\\Tiles.tilesheet";
    // Lookup key of the tile in row 0, column 0 of Images\Tiles.png.
    static readonly long Tile = (long)SpriteHash.FileNameHash("Images\\Tiles.png") << 32;

    static MapBuilder Builder()
    {
        // Every test starts in Data so that relative paths such as Maps\Level1.map resolve, even
        // when an earlier test left the working folder elsewhere.
        Directory.SetCurrentDirectory(GameRun.DataDir);
        if (s_builder == null)
        {
            s_builder = new MapBuilder(new WinPlatform(), delegate(object obj) { s_selected = obj; }, delegate(object obj) { s_selected = obj; });
            s_selector = new DataSelector();
            s_selector.SetMapBuilder(s_builder);
            s_view = new MapView();
            s_view.Show();
            s_view.SetMapBuilder(s_builder, s_selector);
            // The view holds exactly one MapViewControl; Single throws otherwise.
            s_control = s_view.Controls.OfType<MapViewControl>().Single();
        }
        // File New.
        s_builder.Reset();
        s_builder.SetInvalidLayer();
        return s_builder;
    }

    static void Load()
    {
        // Runs at least five updates and keeps going until AssetLoader reports everything loaded,
        // so with nothing pending it stops after exactly five.
        for (int i = 0; i < 5 || !AssetLoader.AllAssetsLoaded; i++)
        {
            SpriteGame.GameMain.UpdateAssets(s_builder.Platform);
            Thread.Sleep(1);
        }
    }

    /// <summary>What one paint of the view runs; tests may run on another thread than its window.</summary>
    static void Frame()
    {
        // Reflection reaches the non-public Draw, so a frame runs on the test's thread without
        // waiting for the window to paint.
        typeof(MapViewControl).GetMethod("Draw", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s_control, null);
    }

    static void Click(int x, int y)
    {
        // Press and release at the same spot, which places the current tile or entity or, after a
        // right click, selects.
        s_builder.SetMousePos(x, y);
        s_builder.LeftClick();
        s_builder.LeftMouseUp();
    }

    static MapData SaveAndOpen(MapBuilder builder)
    {
        // GetTempFileName creates an empty file, which Save then overwrites.
        string file = Path.GetTempFileName();
        builder.Save(file);
        string err;
        // Load's message becomes the assert's text, so a failure shows why the file did not open.
        Assert.True(builder.Load(file, out err), err);
        Load();
        // The MapData is parsed straight from the file rather than taken from the builder, so
        // tests see exactly what was written.
        return JsonMapper.ToObject<MapData>(File.ReadAllText(file));
    }

    [Fact]
    public void MapSavedAndOpenedAgainIsTheSame()
    {
        MapBuilder builder = Builder();
        string err;
        Assert.True(builder.Load(Path.Combine("Maps", "Level1.map"), out err), err);
        Load();
        // The builder's own MapData as JSON is a snapshot to compare against after saving and
        // loading again.
        string before = JsonMapper.ToJson(builder.CreateMapData());

        MapData saved = SaveAndOpen(builder);

        Assert.Equal(before, JsonMapper.ToJson(builder.CreateMapData()));
        // MapProperties is parsed on its own from the saved map; Level1's first number is 5.
        Assert.Equal(5, JsonMapper.ToObject<SpriteGame.MapProperties>(saved.MapProperties).Numbers[0]);
        // A missing file makes Load return false rather than throw.
        Assert.False(builder.Load(Path.Combine("Maps", "Missing.map"), out err));
    }

    [Fact]
    public void LayersAreCreatedRenamedOrderedAndDestroyed()
    {
        MapBuilder builder = Builder();
        Assert.True(builder.CreateTileLayer("Ground"));
        // Names must be unique among tile layers, but an entity layer may share a name with one.
        Assert.False(builder.CreateTileLayer("Ground"));
        Assert.True(builder.CreateEntityLayer("Ground"));
        Assert.True(builder.CreateTileLayer("Front"));
        // Renaming fails as well when another tile layer already has the name.
        Assert.False(builder.RenameTileLayer(1, "Ground"));
        Assert.True(builder.RenameTileLayer(1, "Top"));

        // Newer layers draw later; the hero, at order 0, after both.
        Assert.Equal(new[] { "Ground", "Ground", "Top", "Hero Layer" }, builder.GetOrderedLayers().Select(l => l.LayerName));
        // Removing a layer before the current one keeps the same layer current.
        builder.SetTileLayer(1);
        // Removing index 0 moves Top down to index 0, and it stays selected.
        builder.DestroyTileLayer(0);
        Assert.Equal("Top", builder.SelectedTileLayer.LayerName);
        Assert.Equal("Top", builder.TileLayers.Single().LayerName);
        builder.DestroyTileLayer(0);
        // With no tile layers left, nothing is selected.
        Assert.Null(builder.SelectedTileLayer);
    }

    [Fact]
    public void TilePlacedOverAnotherAtTheSameSpotReplacesIt()
    {
        MapBuilder builder = Builder();
        builder.CreateTileLayer("Tiles");
        builder.SetTileLayer(0);
        // Tile is the frame at row 0, column 0; the column sits in the key's low bits, so Tile | 1
        // is column 1 of the same row.
        builder.SetTile(Sheet, Tile, (byte)SpriteFrameFlags.MirrorHorz);
        Load();
        // The saved positions show clicks rounded down to the grid: (40, 20) and (33, 30) both
        // become (32, 16), so the second click replaces the first tile with the new frame and
        // flags, and (70, 20) becomes x 64.
        Click(40, 20);
        builder.SetTile(Sheet, Tile | 1, (byte)(SpriteFrameFlags.AllowRotate | SpriteFrameFlags.MirrorVert));
        Click(33, 30);
        Click(70, 20);

        MapDataTile[] tiles = SaveAndOpen(builder).TileLayers[0].TileSheets.Single(s => s.TileSheetFile == Sheet).Tiles.ToArray();
        Assert.Equal(2, tiles.Length);
        Assert.Equal(new[] { 32, 16 }, new[] { tiles[0].X, tiles[0].Y });
        Assert.Equal(Tile | 1, tiles[0].FrameHash);
        Assert.Equal((byte)(SpriteFrameFlags.AllowRotate | SpriteFrameFlags.MirrorVert), tiles[0].FrameFlags);
        Assert.Equal(64, tiles[1].X);
    }

    [Fact]
    public void AnimatedTilePlacedLaterRunsInStepWithTheFirst()
    {
        MapBuilder builder = Builder();
        // Data's tile sheet has no animation: a copy with one is read from a folder of its own.
        SpriteData data = JsonMapper.ToObject<SpriteData>(File.ReadAllText(Path.Combine("TileSheets", "Tiles.tilesheet")));
        SpriteAnimation blink = new SpriteAnimation { Name = "Blink" };
        blink.Frames.Add(new SpriteAnimationFrame { FrameHash = Tile, FrameDelay = 2 });
        blink.Frames.Add(new SpriteAnimationFrame { FrameHash = Tile | 1, FrameDelay = 3 });
        data.Anims.Add(blink);
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(folder, "TileSheets"));
        Directory.CreateDirectory(Path.Combine(folder, "Images"));
        // The copied sheet keeps the image path it had in Data, so the image goes to the same
        // relative place in the new folder.
        File.Copy(Path.Combine("Images", "Tiles.png"), Path.Combine(folder, "Images", "Tiles.png"));
        File.WriteAllText(Path.Combine(folder, "TileSheets", "Blink.tilesheet"), JsonMapper.ToJson(data));
        Directory.SetCurrentDirectory(folder);

        builder.CreateTileLayer("Tiles");
        builder.SetTileLayer(0);
        // Blink shows Tile for 2 updates, then Tile | 1 for 3.
        builder.SetAnimatedTile("TileSheets\\Blink.tilesheet", "Blink", 0);
        Load();
        Click(0, 0);
        // Three animation updates move the first tile's timer on before the second is placed, so
        // the two only match if placing takes up the state the animation is already in.
        for (int i = 0; i < 3; i++)
            builder.UpdateTileLayerAnims();
        Click(32, 0);

        MapBuilderTile first = builder.TileLayers[0].Tiles[0], second = builder.TileLayers[0].Tiles[1];
        Assert.Equal((byte)SpriteFrameFlags.Animated, first.TileFlags);
        Assert.Equal(new[] { first.AnimFrame, first.AnimDelay }, new[] { second.AnimFrame, second.AnimDelay });
        // A failed assert above skips this line, but the next call to Builder sets Data again.
        Directory.SetCurrentDirectory(GameRun.DataDir);
    }

    [Fact]
    public void EntityIsPlacedAndItsOverridesEdited()
    {
        MapBuilder builder = Builder();
        builder.CreateEntityLayer("Entities");
        builder.SetEntityLayer(0);
        builder.SetEntity("Entities\\Number3.entity");
        Load();
        Click(100, 50);
        // After the right click the next click selects the entity under the mouse instead of
        // placing another.
        builder.RightClick();
        Click(101, 51);

        // Selecting an entity hands an EntitySelectInfo to the select callback.
        MapBuilder.EntitySelectInfo info = (MapBuilder.EntitySelectInfo)s_selected;
        Assert.Equal("Entities\\Number3.entity", info.EntityFile);
        Assert.Equal(100, info.Overrides.X);
        // The overrides are changed in place, as a property grid would change them, and the change
        // must reach the saved file.
        info.Overrides.X = 200;
        MapData saved = SaveAndOpen(builder);
        Assert.Equal("Entities\\Number3.entity", saved.EntityLayers[0].Entities.Single().EntityType);
        Assert.Equal(200, builder.EntityLayers[0].Entities.Single().EntityOverrides.X);

        // The entity under the cursor is highlighted; selecting an empty layer leaves no highlight.
        builder.SetEntityLayer(0);
        builder.SetMousePos(201, 51);
        builder.CreateEntityLayer("Empty");
        builder.SetEntityLayer(1);
        // Drawing with the empty layer selected has a hovered position but no entity under it.
        builder.Draw(320, 240, 0, 0);

        // A map with fewer entity layers than the current index is opened; the mouse then moves.
        string err;
        Assert.True(builder.Load(Path.Combine("Maps", "Level1.map"), out err), err);
        Load();
        // The loaded map has fewer entity layers than the old index 1; the mouse move must not use
        // that index, and no entity layer is left selected.
        builder.SetMousePos(10, 10);
        Assert.Null(builder.SelectedEntityLayer);
    }

    [Fact]
    public void ImageIsDroppedIntoImageLayerWithOffsetParallaxAndRepeat()
    {
        MapBuilder builder = Builder();
        builder.CreateImageLayer("Sky");
        builder.SetImageLayer(0);
        // The selector lists the files as stored paths, with backslashes.
        s_selector.SetDataType(DataSelectorType.Images);
        s_selector.SetSelectedFile("Images\\Title.png");
        Load();
        // The drop point for the image, taken by the Draw call that follows.
        builder.SetMousePos(300, 200);
        // Drawing works out where the image goes: without parallax, its offset from the view centre.
        builder.Draw(320, 240, 0, 0);
        builder.LeftClick();
        // Changes made directly on the layer object after the drop are saved too.
        builder.ImageLayers[0].HorzParalax = 5;
        builder.ImageLayers[0].RepeatY = false;

        MapDataImageLayer layer = SaveAndOpen(builder).BackgroundLayers.Single();
        Assert.Equal("Images\\Title.png", layer.ImageFile);
        // The offset is the drop point less the centre of the 320 x 240 view: (300 - 160, 200 -
        // 120) = (140, 80).
        Assert.Equal(new[] { 140, 80, 5 }, new[] { layer.OffsetX, layer.OffsetY, layer.HorzParalax });
        // RepeatX was never set, so it keeps the value a new layer starts with, which is true.
        Assert.True(layer.RepeatX);
        Assert.False(layer.RepeatY);
    }

    [Fact]
    public void EffectLayerTypeBringsItsOverridesAndIsKept()
    {
        MapBuilder builder = Builder();
        builder.CreateEffectLayer("Fx");
        builder.SetEffectLayer(0);
        // The first registered effect type; the layer stores its class name.
        MapEffectInfo effect = MapEffects.MapEffectTypes[0];
        builder.EffectLayers[0].EffectType = effect.ClassType.Name;
        // Reporting the change selects the layer through the callback. After saving and loading,
        // the layer's overrides have the type the effect declares.
        builder.EffectLayerModified();
        Assert.Same(builder.EffectLayers[0], s_selected);

        SaveAndOpen(builder);
        Assert.Equal(effect.ClassType.Name, builder.EffectLayers.Single().EffectType);
        Assert.IsType(effect.OverridesType, builder.EffectLayers[0].EffectOverrides);
    }

    [Fact]
    public void MapPropertiesAreEditedAndSaved()
    {
        MapBuilder builder = Builder();
        builder.SelectMapProperties();
        // Chosen from the property grid's drop-down, which lists stored paths.
        PropertyDescriptor song = TypeDescriptor.GetProperties(s_selected)["Song"];
        // The converter's standard values are the entries of the drop-down, and the first one that
        // contains Title is chosen.
        song.SetValue(s_selected, song.Converter.GetStandardValues().Cast<string>().First(value => value.Contains("Title")));

        SaveAndOpen(builder);
        builder.SelectMapProperties();
        // The value is kept as the stored path, with a backslash.
        Assert.Equal("Songs\\Title.mp3", ((SpriteGame.MapProperties)s_selected).Song);
    }

    [Fact]
    public void SelectionMovesCopiesAndPastesAtTheViewOffset()
    {
        MapBuilder builder = Builder();
        builder.CreateTileLayer("Tiles");
        builder.SetTileLayer(0);
        builder.SetTile(Sheet, Tile, 0);
        Load();
        // Three tiles in row 0, at x 0, 32 and 96.
        Click(0, 0);
        Click(32, 0);
        Click(96, 0);
        builder.RightClick();

        // A band over the first two, then a drag of one cell down.
        builder.SetMousePos(-4, -4);
        builder.LeftClick();
        builder.SetMousePos(40, 8);
        builder.LeftMouseUp();
        builder.SetMousePos(2, 2);
        builder.LeftClick();
        builder.SetMousePos(2, 34);
        builder.LeftMouseUp();
        // The two tiles in the band moved 32 pixels down with the drag, and the third, outside the
        // band, stayed at 0.
        Assert.Equal(new[] { 32, 32, 0 }, builder.TileLayers[0].Tiles.Select(t => t.Y));

        // The view scrolls 320 pixels right between copy and paste; drawing the grid gives its offset.
        s_control.Magnification = 2;
        s_control.CameraX = 0;
        Frame();
        builder.Copy();
        s_control.CameraX = 640;
        Frame();
        builder.Paste();
        // Paste puts the copies of the tiles at 0 and 32 at 336 and 368, shifted by the scroll
        // between copy and paste.
        Assert.Equal(new[] { 0, 32, 96, 336, 368 }, builder.TileLayers[0].Tiles.Select(t => t.X));
        // Cut removes the pasted tiles, which are still selected, and keeps them for Paste.
        builder.Cut();
        // A click on the tile at 96 selects it, and Delete then removes it.
        builder.SetMousePos(97, 1);
        builder.LeftClick();
        builder.LeftMouseUp();
        builder.Delete();
        Assert.Equal(new[] { 0, 32 }, builder.TileLayers[0].Tiles.Select(t => t.X));

        // Pasted into a layer that holds no tile of the sheet, the tiles are saved.
        builder.CreateTileLayer("Other");
        builder.SetTileLayer(1);
        // The tiles cut above are pasted again, two of them.
        builder.Paste();
        Assert.Equal(2, SaveAndOpen(builder).TileLayers[1].TileSheets.Single().Tiles.Count);
    }

    [Fact]
    public void ZoomKeepsTheViewCentreAndF2ShowsCollision()
    {
        Builder();
        s_control.Magnification = 2;
        s_control.CameraX = 100;
        s_control.CameraY = 60;
        s_control.SaveViewCenter();
        s_control.Magnification = 4;
        s_control.RestoreViewCenter();
        // The assert requires (CameraX + Width) / Magnification to stay the same. If Width were
        // 400, then (100 + 400) / 2 = 250, so CameraX must become 600 at a magnification of 4.
        Assert.Equal((100 + s_control.Width) / 2, (s_control.CameraX + s_control.Width) / 4);

        // Each scroll bar pages by the map control's extent along it.
        s_view.ClientSize = new System.Drawing.Size(700, 300);
        Assert.Equal(s_control.Height, s_view.Controls.OfType<VScrollBar>().Single().LargeChange);
        Assert.Equal(s_control.Width, s_view.Controls.OfType<HScrollBar>().Single().LargeChange);

        OverlayType overlay = s_control.Overlay;
        // F2 is fed through OnKeyDown by reflection, as a key press would be. It switches between
        // no overlay and the collision overlay, whichever was showing before.
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s_control, new object[] { new KeyEventArgs(Keys.F2) });
        Assert.Equal(overlay == OverlayType.NoOverlay ? OverlayType.ShowCollision : OverlayType.NoOverlay, s_control.Overlay);
    }

    [Fact]
    public void PlaySpawnsTheHeroAtTheStartInTheLetterboxAndStopClearsTheGame()
    {
        MapBuilder builder = Builder();
        string err;
        Assert.True(builder.Load(Path.Combine("Maps", "Level1.map"), out err), err);
        Load();
        // No game left by other tests.
        EntityManager.DestroyAllEntities(builder.Platform);
        EntityManager.FinalizeEntityDeletes(builder.Platform);
        MapManager.DestroyAllMaps(builder.Platform);
        s_control.SpawnAtStart = true;
        s_control.Letterbox = true;
        s_control.Play();
        // Polls up to 300 times, 17 ms apart (about five seconds), calling Frame between checks,
        // until an entity named Hero exists.
        for (int i = 0; i < 300 && EntityManager.FindEntity("Hero") == null; i++)
        {
            Thread.Sleep(17);
            Frame();
        }

        Assert.Equal(64, EntityManager.FindEntity("Hero").XPos);
        // With Letterbox on, the first back buffer is as wide as the game's screen resolution.
        Assert.Equal(Resolution.ScreenResWidth, ((WinPlatform)builder.Platform).Backbuffer[0].Width);
        s_control.Pause();
        s_control.Stop();
        // Stop removes every entity and the builder no longer counts as playing.
        Assert.Equal(0, EntityManager.Entities.Count);
        Assert.False(builder.Playing);
    }

    [Fact]
    public void SoundMixerWritesOpenSoundsAndLevels()
    {
        MapBuilder builder = Builder();
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        // An empty temp folder, so the mixer's save file starts out absent and is written here.
        Directory.SetCurrentDirectory(folder);

        SoundMixer mixer = new SoundMixer(builder.Platform);
        mixer.AddSound("Sounds\\Zap.wav");
        mixer.SetLevel("Sounds\\Zap.wav", 40);

        // The save file holds exactly the one sound path; the level comes back through LoadData on
        // a new mixer.
        Assert.Equal(new[] { "Sounds\\Zap.wav" }, File.ReadAllLines("Mixer.savedata"));
        SoundMixer reopened = new SoundMixer(builder.Platform);
        reopened.LoadData();
        Assert.Equal(40, reopened.GetLevel("Sounds\\Zap.wav"));
        Directory.SetCurrentDirectory(GameRun.DataDir);
    }
}
