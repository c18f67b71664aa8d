/*
 * End-to-end play on the Data levels runs through GameRun's frame loop and the SpriteGame.Input
 * flags. The tests cover the title leading into the first level and its song, hero movement and
 * debug movement, carrying and combining numbers, machines and checkpoint reset, negatives and
 * fading zeros, NPC dialog, mixer sound levels and collision drawing, and the platform's composite
 * passes. Each test starts with GameRun.Start, which resets the shared static state. Fixed frame
 * counts and capped loops serve as the time limits for things that happen over several frames.
 */
using System.Collections.Generic;
using SpriteEngine;
using SpriteGame;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Runs frames, for at most 1200, until a map is loaded whose properties list the goal number
    /// and a hero exists. The method asserts nothing itself, so a timeout shows up in the
    /// assertions that follow.
    /// </summary>
    static void WaitForMap(int goal)
    {
        for (int i = 0; i < 1200 && !(MapManager.LoadedMaps.Count > 0 && GameRun.Map.Numbers.Contains(goal) && GameRun.Hero != null); i++)
            GameRun.Frames(1);
    }

    [Fact]
    public void TitleWaitsForAButtonThenFadesToTheFirstLevelWithItsSong()
    {
        GameRun.Start("Maps\\TitleMap.map");
        GameRun.Frames(60);
        Assert.False(Globals.FoundSolution);
        Assert.True(Globals.DisableUI);

        // A one-frame jump press is the button the title screen waits for.
        GameRun.Hold(ref Input.Jump, ref Input.JumpPressed, 1);
        Assert.True(Globals.FoundSolution);
        WaitForMap(5);

        Assert.Equal(new List<int> { 5 }, GameRun.Map.Numbers);
        Assert.False(Globals.DisableUI);
        // The hero stands at Level1's spawner, not at the fallback spot.
        Assert.Equal(64, GameRun.Hero.XPos);
        GameRun.Frames(120);
        // MusicManager keys its song by the path's string GetHashCode, while the platform keeps
        // SpriteHash.FileNameHash of the same path, so the two checks use different hashes.
        Assert.Equal("Songs\\Level.mp3".GetHashCode(), MusicManager.CurSong);
        Assert.Equal(Sprite.SpriteHash.FileNameHash("Songs\\Level.mp3"), GameRun.Platform.SongHash);
    }

    [Fact]
    public void HeroWalksJumpsAndDebugMovesUpAndDown()
    {
        GameRun.Start("Maps\\Level1.map");
        GameRun.Frames(30);
        int x = GameRun.Hero.XPos, y = GameRun.Hero.YPos;
        // Hold with 20 frames runs 21 frames, with right held for the first 20, and the hero must
        // move more than 20 pixels and face right.
        GameRun.Hold(ref Input.Right, ref Input.RightPressed, 20);
        Assert.True(GameRun.Hero.XPos > x + 20);
        Assert.False(GameRun.Hero.FlipX);

        // A cutscene that holds left walks the hero back left.
        int right_x = GameRun.Hero.XPos;
        // The cutscene flags move the hero without any Input flag set.
        CutsceneManager.CutsceneActive = CutsceneManager.HeroLeft = true;
        GameRun.Frames(20);
        CutsceneManager.CutsceneActive = CutsceneManager.HeroLeft = false;
        Assert.True(GameRun.Hero.XPos < right_x - 20);
        Assert.True(GameRun.Hero.FlipX);

        // Holding jump for 5 frames must lift the hero more than 10 pixels. After 120 more frames
        // the hero must be back at the starting height.
        GameRun.Hold(ref Input.Jump, ref Input.JumpPressed, 5);
        Assert.True(GameRun.Hero.YPos < y - 10);
        GameRun.Frames(120);
        Assert.Equal(y, GameRun.Hero.YPos);

        // F1's debug move: up and crouch move the hero through the air.
        Globals.DebugMove = true;
        // Up is held for 10 of Hold's 11 frames and the hero rises 30 pixels, which is 3 pixels
        // per held frame. Crouch held for 5 frames then brings it down 15 pixels.
        GameRun.Hold(ref Input.Up, ref Input.UpPressed, 10);
        Assert.Equal(y - 30, GameRun.Hero.YPos);
        GameRun.Hold(ref Input.Crouch, ref Input.CrouchPressed, 5);
        Assert.Equal(y - 15, GameRun.Hero.YPos);
    }

    [Fact]
    public void NumbersAreCarriedDroppedAndAddedToWinTheLevel()
    {
        GameRun.Start("Maps\\Level1.map");
        HeroState hero = GameRun.Hero;
        // PickUp fills the first hand and then the second, and a carried number's UpdateParent is
        // the hero.
        NumberNpcState two = GameRun.PickUp("Number2");
        NumberNpcState three = GameRun.PickUp("Number3");
        Assert.Equal(two.EntityIndex, hero.CarryingEntityFirst.GetEntityIndex());
        Assert.Equal(three.EntityIndex, hero.CarryingEntitySecond.GetEntityIndex());
        Assert.Equal("Number3", three.Props.Name);
        Assert.Equal(hero.EntityIndex, three.UpdateParent.GetEntityIndex());

        // The drop empties the second hand and frees the 3, which is then picked up again.
        GameRun.Hold(ref Input.Drop, ref Input.DropPressed, 2);
        Assert.Equal(-1, hero.CarryingEntitySecond.GetEntityIndex());
        Assert.Equal(-1, three.UpdateParent.GetEntityIndex());
        GameRun.PickUp("Number3");

        // The operator press must remove both carried numbers and leave one 5, the Level1 goal
        // that sets FoundSolution.
        GameRun.Hold(ref Input.Operator, ref Input.OperatorPressed, 2);
        Assert.Equal(0, GameRun.Count("Number2") + GameRun.Count("Number3"));
        Assert.Equal(1, GameRun.Count("Number5"));
        Assert.True(Globals.FoundSolution);

        // The next map's goal is 3.
        WaitForMap(3);
        Assert.Equal(new List<int> { 3 }, GameRun.Map.Numbers);
    }

    [Fact]
    public void MachinesTakeInsertedNumbersAndResetReturnsToTheCheckpoint()
    {
        GameRun.Start("Maps\\Level2.map");
        // The 4 wanders and, pulled into the negative, would leave a third 3.
        EntityManager.DestroyEntity(GameRun.Platform, GameRun.Find("Number4").EntityIndex);
        EntityState root = GameRun.Find("SquareRoot");
        // The 9 is dropped 20 pixels right of SquareRoot's position, and after 120 frames the 9
        // must be gone and two 3s counted.
        GameRun.PickUp("Number9");
        GameRun.WalkTo(root.XPos + 20);
        GameRun.Hold(ref Input.Drop, ref Input.DropPressed, 2);
        GameRun.Frames(120);
        Assert.Equal(0, GameRun.Count("Number9"));
        Assert.Equal(2, GameRun.Count("Number3"));

        // P goes back to the checkpoint taken as the 9 went in, with the 9 in hand.
        GameRun.Hold(ref Input.Reset, ref Input.ResetPressed, 2);
        Assert.Equal(0, GameRun.Count("Number3"));
        Assert.Equal("Number9", (GameRun.Hero.CarryingEntityFirst.GetEntityState() as NumberNpcState).Props.Name);

        // The 9 is dropped again to bring back the two 3s. Each 3 is then dropped at a different
        // spot, 4 and 70 pixels right of Subtraction's position, and in the end no 3 may remain
        // and at least one Zero must exist.
        GameRun.Hold(ref Input.Drop, ref Input.DropPressed, 2);
        GameRun.Frames(120);
        EntityState subtraction = GameRun.Find("Subtraction");
        GameRun.PickUp("Number3");
        GameRun.WalkTo(subtraction.XPos + 4);
        GameRun.Hold(ref Input.Drop, ref Input.DropPressed, 2);
        GameRun.PickUp("Number3");
        GameRun.WalkTo(subtraction.XPos + 70);
        GameRun.Hold(ref Input.Drop, ref Input.DropPressed, 2);
        GameRun.Frames(60);
        Assert.Equal(0, GameRun.Count("Number3"));
        Assert.True(GameRun.Count("Zero") > 0);
    }

    [Fact]
    public void NegativesPullNumbersZerosFadeAndFloatersMove()
    {
        GameRun.Start("Maps\\Level2.map");
        // The 4 carried near the negative is pulled in and the two leave a 3.
        GameRun.PickUp("Number4");
        GameRun.WalkTo(GameRun.Find("Negative1").XPos - 120);
        GameRun.Hold(ref Input.Drop, ref Input.DropPressed, 2);
        GameRun.Frames(300);
        Assert.Equal(0, GameRun.Count("Number4") + GameRun.Count("Negative1"));
        Assert.Equal(1, GameRun.Count("Number3"));
        // The zero waits, then fades away as it is drawn.
        GameRun.Frames(900);
        Assert.Equal(0, GameRun.Count("Zero"));

        // Start is called again partway through to check Floater movement on Level1.
        GameRun.Start("Maps\\Level1.map");
        EntityState floater = GameRun.Find("Floater");
        int x = floater.XPos;
        GameRun.Frames(60);
        Assert.NotEqual(x, floater.XPos);
    }

    [Fact]
    public void IdleNpcsTalkWithTypedPagedDialogAndPortraits()
    {
        GameRun.Start("Maps\\Level1.map");
        GameRun.WalkTo(140);
        GameRun.Hold(ref Input.Pickup, ref Input.PickupPressed, 1);
        // Pup's box opens with its name and portrait. Its DisplayPos must grow over the next 20
        // frames as the text is typed.
        DialogDisplay display = new DialogDisplay();
        Assert.True(DialogManager.GetCurrentDisplay(ref display));
        Assert.Equal("Pup", display.Name);
        Assert.Equal("UI\\Portraits\\Npc.png", display.Portrait.AssetPath);
        int shown = display.DisplayPos;
        GameRun.Frames(20);
        DialogManager.GetCurrentDisplay(ref display);
        Assert.True(display.DisplayPos > shown);

        // The first press shows the whole box, the next one closes it.
        GameRun.Hold(ref Input.Pickup, ref Input.PickupPressed, 1);
        DialogManager.GetCurrentDisplay(ref display);
        // After the first press DisplayPos equals the character count of all the lines joined
        // together.
        Assert.Equal(string.Join("", display.Lines).Length, display.DisplayPos);
        GameRun.Hold(ref Input.Pickup, ref Input.PickupPressed, 1);
        Assert.False(DialogManager.HasDialog());

        // The other NPC reads its lines from a .dialogue file.
        GameRun.WalkTo(740);
        GameRun.Hold(ref Input.Pickup, ref Input.PickupPressed, 1);
        GameRun.Frames(5);
        Assert.True(DialogManager.GetCurrentDisplay(ref display));
        Assert.Equal("Old Dog", display.Name);
    }

    [Fact]
    public void SoundLevelsComeFromTheMixerAndF2DrawsTheCollision()
    {
        GameRun.Start("Maps\\Level1.map");
        // Land.wav is expected at the 0.6 level, and None.wav at the full level of 1.0.
        Assert.Equal(0.6f, SoundManager.GetLevel(Sprite.SpriteHash.FileNameHash("Sounds\\Land.wav")));
        Assert.Equal(1.0f, SoundManager.GetLevel(Sprite.SpriteHash.FileNameHash("Sounds\\None.wav")));
        Assert.NotEmpty(Collision.StaticCollision);
        // Collision drawing must only finish without throwing.
        Collision.DrawCollision(GameRun.Platform);
    }

    [Fact]
    public void CompositeTakesTheTargetJustDrawnWhateverShaderIsCurrent()
    {
        GameRun.Start("Maps\\Level1.map");
        GameRun.Frames(1);
        // A shader other than the composite one is made current, so each DrawComposite must set
        // its own texture parameter.
        GameRun.Platform.SetShader(Shader.DefaultAlpha);

        // Each composite reads the target just drawn and draws on into the other one.
        GameRun.Platform.DrawComposite();
        // Two composites in a row must alternate between Backbuffer 0 and Backbuffer 1.
        Assert.Same(GameRun.Platform.Backbuffer[0], GameRun.Platform.CompositeShader.Parameters["CompositeTexture"].GetValueTexture2D());
        GameRun.Platform.DrawComposite();
        Assert.Same(GameRun.Platform.Backbuffer[1], GameRun.Platform.CompositeShader.Parameters["CompositeTexture"].GetValueTexture2D());
    }
}
