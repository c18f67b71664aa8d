using System.IO;
using SpriteEngine;
using Xunit;

public class EngineTests
{
    static TestBox Rotate(byte flags)
    {
        // A 4x2 box in the top left corner of a 16x8 tile.
        TestBox box = new TestBox { StartX = 0, StartY = 0, EndX = 3, EndY = 1 };
        TileRotater.RotateCollisionBox(ref box, 16, 8, flags);
        return box;
    }

    [Fact]
    public void TileRotaterRotatesAndFlipsCollisionByFlagBits()
    {
        Assert.Equal(new TestBox { StartX = 12, StartY = 0, EndX = 15, EndY = 1 }, Rotate((byte)SpriteFrameFlags.MirrorHorz));
        Assert.Equal(new TestBox { StartX = 0, StartY = 6, EndX = 3, EndY = 7 }, Rotate((byte)SpriteFrameFlags.MirrorVert));
        // Rotated, the tile is 8x16 and the box stands on its left edge at the bottom.
        Assert.Equal(new TestBox { StartX = 0, StartY = 12, EndX = 1, EndY = 15 }, Rotate((byte)SpriteFrameFlags.AllowRotate));
        // Flips after a rotation mirror within the rotated size.
        Assert.Equal(new TestBox { StartX = 6, StartY = 0, EndX = 7, EndY = 3 },
            Rotate((byte)(SpriteFrameFlags.AllowRotate | SpriteFrameFlags.MirrorHorz | SpriteFrameFlags.MirrorVert)));
        // The animated bit leaves the box alone.
        Assert.Equal(Rotate(0), Rotate((byte)SpriteFrameFlags.Animated));
    }

    [Fact]
    public void EventBoxesMirrorInTheirFrameAndEdgeBoxesStayInTheirBuckets()
    {
        // A facing-left and upside-down entity's 4x7 event box in a 32x48 frame keeps its size.
        TestBox box = new TestBox { StartX = 2, StartY = 3, EndX = 5, EndY = 9 };
        EventSystem.FlipBox(ref box, 32, 48, true, true);
        Assert.Equal(new TestBox { StartX = 26, StartY = 38, EndX = 29, EndY = 44 }, box);

        // A map five buckets wide; boxes reach more than a bucket past its top and left edges.
        SpatialDB db = new SpatialDB();
        db.Init(new Sprite.SpriteFrameDataBox { StartX = 0, StartY = 0, EndX = 5119, EndY = 2047 });
        SpatialDBBox above = new SpatialDBBox();
        above.Box = new TestBox { StartX = 100, StartY = -1500, EndX = 110, EndY = 10 };
        db.AddBox(ref above);
        SpatialDBBox left = new SpatialDBBox();
        left.Box = new TestBox { StartX = -1500, StartY = 1100, EndX = 10, EndY = 1110 };
        db.AddBox(ref left);
        TestBox hit = new TestBox { StartX = 0, StartY = -2000, EndX = 105, EndY = 5 };
        TestBox hit_left = new TestBox { StartX = -3000, StartY = 1105, EndX = 5, EndY = 1105 };
        TestBox miss = new TestBox { StartX = 0, StartY = -2000, EndX = 10, EndY = 5 };
        Assert.True(db.CheckCollision(ref hit));
        Assert.True(db.CheckCollision(ref hit_left));
        Assert.False(db.CheckCollision(ref miss));
    }

    /// <summary>An updater with no Update method, which RegisterUpdater allows.</summary>
    public static class StillUpdater
    {
        public static EntityState Initialize(EntityProperties props, EntityOverrides overrides, Platform platform)
        {
            return new EntityState();
        }
    }

    [Fact]
    public void EntitiesWithoutAnUpdateRunAndResetEntitiesKeepTheirPlace()
    {
        GameRun.Start("Maps\\Level1.map");
        if (EntityManager.GetUpdaterInfoIndex("StillUpdater") == -1)
            EntityManager.RegisterUpdater(typeof(StillUpdater), typeof(EntityProperties), typeof(EntityOverrides));
        EntityState floater = GameRun.Find("Floater");
        int x = floater.XPos;
        floater.UpdaterIndex = EntityManager.GetUpdaterInfoIndex("StillUpdater");
        GameRun.Frames(30);
        Assert.Equal(x, floater.XPos);

        EntityState number = GameRun.Find("Number2");
        number.LayerOrder = 7;
        number.FlipX = true;
        EntityOverrides overrides = EntityManager.GetDefaultOverridesForUpdater(AssetManager.EntityAssets[number.EntityPropsIndex].Props, 40, 50);
        EntityManager.ResetEntity(number.EntityIndex, 40, 50, overrides, GameRun.Platform);
        EntityState reset = EntityManager.Entities[number.EntityIndex];
        Assert.NotSame(number, reset);
        Assert.Equal(7, reset.LayerOrder);
        Assert.True(reset.FlipX);
        Assert.Equal(number.GUID, reset.GUID);
    }

    [Fact]
    public void SongAskedForAgainBeforeItsFadeOutStepKeepsPlaying()
    {
        GameRun.Start("Maps\\Level1.map");
        MusicManager.PlaySongNow(GameRun.Platform, "Songs\\Title.mp3");
        MusicManager.FadeToSong("Songs\\Level.mp3");
        MusicManager.FadeToSong("Songs\\Title.mp3");
        for (int i = 0; i < 400; i++)
            MusicManager.Update(GameRun.Platform);
        Assert.Equal("Songs\\Title.mp3".GetHashCode(), MusicManager.CurSong);
        Assert.Equal(1.0f, MusicManager.FadeVal);
        // Silence, as at start, so the level's song starts again for the next run.
        MusicManager.PlaySongNow(GameRun.Platform, "");
    }

    [Fact]
    public void MapTilesAndAssetsWithBlankOrMissingPartsLoadAndAreFreed()
    {
        GameRun.Start("Maps\\Level1.map");
        GameRun.Clear();
        string dir = Path.Combine(Path.GetTempPath(), "EngineTests") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(dir);
        // Tiles.tilesheet with 32x16 frames; its first frame's collision box is 32x32.
        File.WriteAllText(dir + "Tall.tilesheet", File.ReadAllText("TileSheets/Tiles.tilesheet").Replace("\"TileHeight\" : 32", "\"TileHeight\" : 16"));
        // Goal.sprite with a null texture before its own.
        File.WriteAllText(dir + "Blank.sprite", File.ReadAllText("Sprites/Goal.sprite").Replace("\"Textures\" : [", "\"Textures\" : [ { \"TextureFile\" : \"\", \"TileWidth\" : 64, \"TileHeight\" : 32 },"));
        File.Copy("Images/Tiles.png", dir + "Fresh.png", true);

        // A runtime map: a 90-degree tile, then a mirrored one on the same texture, a color-only
        // background and a blank entity entry.
        Sprite.MapData data = new Sprite.MapData();
        data.MapBounds = new Sprite.SpriteFrameDataBox { StartX = 0, StartY = 0, EndX = 1023, EndY = 511 };
        Sprite.MapDataTileSheet sheet = new Sprite.MapDataTileSheet { TileSheetFile = dir + "Tall.tilesheet" };
        long frame = 4909306271124946944; // column 0, row 0 of Images\Tiles.png
        sheet.Tiles.Add(new Sprite.MapDataTile { FrameHash = frame, FrameFlags = (byte)SpriteFrameFlags.AllowRotate, X = 0, Y = 0 });
        sheet.Tiles.Add(new Sprite.MapDataTile { FrameHash = frame, FrameFlags = (byte)SpriteFrameFlags.MirrorHorz, X = 64, Y = 0 });
        Sprite.MapDataTileLayer layer = new Sprite.MapDataTileLayer();
        layer.TileSheets.Add(sheet);
        data.TileLayers.Add(layer);
        data.BackgroundLayers.Add(new Sprite.MapDataImageLayer { ImageFile = "" });
        data.LoadEntities.Add("");
        MapAsset map = AssetManager.MapAssets[AssetLoader.FakeLoadMap(data)];

        Asset[] freed = {
            AssetManager.SpriteAssets[AssetLoader.LoadAsset(GameRun.Platform, dir + "Blank.sprite")],
            AssetManager.TextureAssets[AssetLoader.LoadAsset(GameRun.Platform, dir + "Fresh.png")],
            AssetManager.TileSheetAssets[AssetLoader.LoadAsset(GameRun.Platform, dir + "Missing.tilesheet")],
            AssetManager.SpriteAssets[AssetLoader.LoadAsset(GameRun.Platform, dir + "Missing.sprite")],
            AssetManager.EntityAssets[AssetLoader.LoadAsset(GameRun.Platform, dir + "Missing.entity")] };
        GameRun.Load();

        // The mirrored tile flips within its own 32 pixel width, not the rotated tile's 16.
        MapManager.CreateMap("FakeMap", GameRun.Platform);
        TestBox mirrored = new TestBox { StartX = 85, StartY = 0, EndX = 90, EndY = 1 };
        TestBox swapped = new TestBox { StartX = 50, StartY = 0, EndX = 55, EndY = 1 };
        Assert.True(Collision.CheckIntersection(ref mirrored));
        Assert.False(Collision.CheckIntersection(ref swapped));

        // Freeing them compacts every list and remaps the blank entries, and releases only
        // what was taken.
        Asset first_sprite = AssetManager.SpriteAssets[0], first_texture = AssetManager.TextureAssets[0];
        int first_sprite_refs = first_sprite.RefCount, first_texture_refs = first_texture.RefCount;
        foreach (Asset asset in freed)
            asset.DecRef();
        GameRun.Load();
        Assert.Equal(first_sprite_refs, first_sprite.RefCount);
        Assert.Equal(first_texture_refs, first_texture.RefCount);
        Assert.Equal(-1, map.Images[0]);

        MapManager.DestroyAllMaps(GameRun.Platform);
        map.DecRef();
        GameRun.Load();
        Directory.Delete(dir, true);
    }
}

public class AssetRemapTests
{
    [Fact]
    public void EntityAssetStillLoadingIsSkippedWhenListsCompact()
    {
        // An entity asset whose file has not been read yet, as when a level change frees assets
        // while the next map's entities load.
        EntityAsset loading = new EntityAsset();
        loading.RemapSounds(new int[0]);
        loading.RemapEntities(new int[0]);
    }
}
