using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteEngine;
using SpriteGame;
using SpritePlatformWin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Joins the game's parts on Data/ as 006 GameMain does: WinPlatform over the XNA stand-in,
/// SpriteGame.GameMain.Init before the hero and map assets, MapManager, the hero at its spawner,
/// then one SpriteGame.GameMain.UpdateGame and Draw a frame with input set through SpriteGame.Input.
/// </summary>
static class GameRun
{
    public static readonly string DataDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "Data"));
    public static WinPlatform Platform;

    public static void Start(string map)
    {
        Directory.SetCurrentDirectory(DataDir);
        if (Platform == null)
        {
            Platform = new WinPlatform();
            PresentationParameters parameters = new PresentationParameters { BackBufferWidth = 640, BackBufferHeight = 480, DeviceWindowHandle = new Form().Handle };
            Platform.Setup(new GraphicsDevice(GraphicsAdapter.DefaultAdapter, GraphicsProfile.Reach, parameters), new ContentManager(null, DataDir));
            SpriteGame.GameMain.Init(Platform);
            AssetLoader.LoadAsset(Platform, "Entities\\Hero.entity");
        }
        else
        {
            Clear();
        }
        AssetLoader.LoadAsset(Platform, map);
        Load();
        MapManager.CreateMap(map, Platform);
        SpriteGame.GameMain.SpawnHero(Platform);
        EntityManager.UpdateEntities(Platform);
    }

    /// <summary>Removes the entities and maps and the state a level leaves behind.</summary>
    public static void Clear()
    {
        EntityManager.DestroyAllEntities(Platform);
        EntityManager.FinalizeEntityDeletes(Platform);
        MapManager.DestroyAllMaps(Platform);
        SpriteGame.GameMain.Deinit(Platform);
        DialogManager.Clear();
        Globals.DisableUI = CutsceneManager.CutsceneActive = Globals.DebugMove = false;
    }

    public static void Load()
    {
        do
        {
            SpriteGame.GameMain.UpdateAssets(Platform);
            Thread.Sleep(1);
        } while (!AssetLoader.AllAssetsLoaded);
    }

    /// <summary>Runs fixed updates; a hero gone with a new map is spawned again, as 006 does.</summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Load();
            if (Hero == null && MapManager.LoadedMaps.Count > 0)
            {
                SpriteGame.GameMain.SpawnHero(Platform);
            }
            SpriteGame.GameMain.UpdateGame(Platform);
            Platform.SetupRenderTargets(Resolution.ScreenResWidth, Resolution.ScreenResHeight);
            SpriteGame.GameMain.Draw(0, 0, Resolution.ScreenResWidth, Resolution.ScreenResHeight, Platform);
        }
    }

    /// <summary>Holds a button for some frames, its Pressed flag set on the first only.</summary>
    public static void Hold(ref bool held, ref bool pressed, int frames)
    {
        held = pressed = true;
        Frames(1);
        pressed = false;
        Frames(frames - 1);
        held = false;
        Frames(1);
    }

    public static HeroState Hero { get { return EntityManager.FindEntity("Hero") as HeroState; } }

    public static MapProperties Map { get { return Globals.GetMapProperties(); } }

    public static EntityState Find(string name)
    {
        return EntityManager.FindEntity(name);
    }

    public static int Count(string name)
    {
        int count = 0;
        for (int i = 0; i < EntityManager.Entities.Count; i++)
        {
            if (AssetManager.EntityAssets[EntityManager.Entities[i].EntityPropsIndex].Props.Name == name)
                count++;
        }
        return count;
    }

    public static void WalkTo(int x)
    {
        for (int i = 0; i < 600 && Math.Abs(Hero.XPos - x) > 3; i++)
        {
            Input.Right = Hero.XPos < x;
            Input.Left = !Input.Right;
            Frames(1);
        }
        Input.Right = Input.Left = false;
        Frames(10);
    }

    /// <summary>Walks up to a free number of that name and presses pickup until one is in hand.</summary>
    public static NumberNpcState PickUp(string name)
    {
        for (int attempt = 0; attempt < 8; attempt++)
        {
            NumberNpcState number = null;
            for (int i = 0; i < EntityManager.Entities.Count && number == null; i++)
            {
                NumberNpcState candidate = EntityManager.Entities[i] as NumberNpcState;
                if (candidate != null && candidate.Props.Name == name && candidate.UpdateParent.GetEntityIndex() == -1)
                    number = candidate;
            }
            // Numbers wander, so the walk is tried again until the hand is filled.
            int first = Hero.CarryingEntityFirst.GetEntityIndex(), second = Hero.CarryingEntitySecond.GetEntityIndex();
            WalkTo(number.XPos - 4);
            Hold(ref Input.Pickup, ref Input.PickupPressed, 2);
            Frames(20);
            if (Hero.CarryingEntitySecond.GetEntityIndex() != second)
                return Hero.CarryingEntitySecond.GetEntityState() as NumberNpcState;
            if (Hero.CarryingEntityFirst.GetEntityIndex() != first)
                return Hero.CarryingEntityFirst.GetEntityState() as NumberNpcState;
        }
        return null;
    }
}
