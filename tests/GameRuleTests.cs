/*
 * Game rules are checked on the Data levels through GameRun. The tests cover entity creation from
 * an entity file plus JSON overrides, checkpoint restore, reuse of reference slots, spatial
 * collision on the map's far edges, and the window's own update loop carrying the hero to the next
 * map's spawner. Every test shares the static engine state that GameRun.Start rebuilds, and the
 * assembly turns off parallel runs for that reason.
 */
using System;
using Microsoft.Xna.Framework;
using SpriteEngine;
using SpriteGame;
using Xunit;

public class GameRuleTests
{
    [Fact]
    public void EntityFileWithOverrideJsonKeepsItsUpdatersDefaults()
    {
        GameRun.Start("Maps\\Level1.map");
        // The override JSON sets only X and MoveDistance, so every other field must still come
        // from Floater.entity.
        FloaterState floater = EntityManager.CreateEntity("Entities\\Floater.entity", 1, "{\"X\":30,\"MoveDistance\":8}", GameRun.Platform) as FloaterState;
        Assert.Equal(30, floater.XPos);
        Assert.Equal(0, floater.YPos);
        // Velocity and hold time come from Floater.entity's defaults.
        Assert.Equal(400, floater.Velocity);
        Assert.Equal(100, floater.MaxHoldFrames);
        // The expected value is integer arithmetic: 128 * 8 = 1024, and 1024 / 400 gives 2.
        Assert.Equal(128 * 8 / 400, floater.MoveBackFrames);

        // A number faces the way its overrides name.
        for (int direction = -1; direction <= 1; direction += 2)
        {
            // Each of the two directions, -1 and 1, is checked on four freshly created numbers.
            for (int i = 0; i < 4; i++)
            {
                NumberNpcState number = EntityManager.CreateEntity("Entities\\Number3.entity", 1, "{\"InitialDirection\":" + direction + "}", GameRun.Platform) as NumberNpcState;
                Assert.Equal(direction, number.DirectionFacing);
            }
        }
    }

    [Fact]
    public void CheckpointRestoresFloatersAndNpcsThatStillTalk()
    {
        GameRun.Start("Maps\\Level1.map");
        GameRun.Frames(10);
        // A checkpoint is taken at frame 10, play runs 10 more frames, and the return must bring
        // back exactly one Floater and two Npc entities.
        CheckpointSystem.CreateCheckpoint(GameRun.Platform);
        GameRun.Frames(10);
        CheckpointSystem.ReturnToLastCheckpoint(GameRun.Platform);
        Assert.Equal(1, GameRun.Count("Floater"));
        Assert.Equal(2, GameRun.Count("Npc"));

        // At x 140 stands the NPC that the dialog tests talk to, so one pickup press shows that
        // the restored NPCs still respond.
        GameRun.WalkTo(140);
        GameRun.Hold(ref Input.Pickup, ref Input.PickupPressed, 1);
        Assert.True(DialogManager.HasDialog());
    }

    [Fact]
    public void ReferenceSlotsAreFreedSoALongSessionDoesNotRunOut()
    {
        GameRun.Start("Maps\\Level1.map");
        EntityReference reference = new EntityReference();
        // More distinct targets than the 256 slots.
        for (int i = 0; i < 300; i++)
        {
            // The target indices 1000 to 1299 are all distinct, so the loop passes the slot count
            // only if DestroyReference gives each slot back.
            reference.CreateReference(1000 + i);
            reference.DestroyReference();
        }
        // The slots must still resolve a real entity after all that churn.
        reference.CreateReference(GameRun.Hero);
        Assert.Same(GameRun.Hero, reference.GetEntityState());
        reference.DestroyReference();
    }

    [Fact]
    public void CollisionOnTheMapsRightAndBottomEdgeIsFound()
    {
        SpatialDB db = new SpatialDB();
        // The map runs 1024 by 2048 pixels, and the edge box fills its last column and row.
        db.Init(new Sprite.SpriteFrameDataBox { StartX = 0, StartY = 0, EndX = 1023, EndY = 2047 });
        SpatialDBBox edge = new SpatialDBBox();
        edge.Box = new TestBox { StartX = 1000, StartY = 2000, EndX = 1023, EndY = 2047 };
        db.AddBox(ref edge);

        // The hit box reaches past the map bounds, to 1030 and 2050. The miss box lies inside the
        // map but clear of the edge box.
        TestBox hit = new TestBox { StartX = 1020, StartY = 2040, EndX = 1030, EndY = 2050 };
        TestBox miss = new TestBox { StartX = 1000, StartY = 1000, EndX = 1010, EndY = 1010 };
        Assert.True(db.CheckCollision(ref hit));
        Assert.False(db.CheckCollision(ref miss));
    }

    /// <summary>
    /// The subclass makes the window's protected LoadContent and Update callable, and each Tick
    /// passes 0.02 seconds of elapsed game time.
    /// </summary>
    class GameWindow : SpriteGameWin.GameMain
    {
        public void Load() { LoadContent(); }
        public void Tick() { Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.02))); }
    }

    [Fact]
    public void GameProgramRespawnsTheHeroAtTheNextMapsSpawner()
    {
        GameRun.Start("Maps\\TitleMap.map");
        // After Clear the platform stays set up but holds no maps or entities, so the hero can
        // only come back through the window's own update loop.
        GameRun.Clear();
        GameWindow game = new GameWindow();
        game.Load();
        for (int i = 0; i < 600 && GameRun.Hero == null; i++)
            game.Tick();
        Assert.Equal(96, GameRun.Hero.XPos);

        // The title's press: the level is won and the screen has faded.
        Globals.FoundSolution = true;
        UIManager.SetFadedOut();
        // The loop waits, for at most 600 ticks, until a map is loaded, its properties list a
        // number and a hero exists.
        for (int i = 0; i < 600 && !(MapManager.LoadedMaps.Count > 0 && GameRun.Map.Numbers.Count > 0 && GameRun.Hero != null); i++)
            game.Tick();
        // One more tick runs a whole update with the new hero in place before positions are
        // compared.
        game.Tick();
        Assert.Equal(64, GameRun.Hero.XPos);
        // The sound listener follows the hero's x position.
        Assert.Equal(GameRun.Hero.XPos, SoundManager.ListenerX);
        GameRun.Clear();
    }
}
