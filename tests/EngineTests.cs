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
