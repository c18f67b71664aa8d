/*
 * Drives the game: Init registers updaters, starts UI and sound, preloads entity files and
 * registers the dialogue and map-properties types; UpdateAssets advances loading and reloads;
 * UpdateGame runs one gameplay frame; Draw renders maps and UI; Deinit clears the pending map,
 * solution flag and checkpoints. UpdateGame runs events, entity updates and deletes in a fixed
 * order, then either waits for the win fade and swaps to the next map, or loads a pending map,
 * handles reset and compares the numbers left with the map's solution list. State passes between
 * frames and to entity draw code through Globals.
 */
using System.Collections.Generic;
using SpriteEngine;
using System;

namespace SpriteGame
{
    /// <summary>
    /// Class containing the main update loop and setup function.
    /// </summary>
    public static class GameMain
    {
        public static void Init(Platform platform)
        {
            // Runs before any LoadAsset call below, so updater registration precedes entity
            // loading.
            RegisterAll.RegisterAllUpdaters();

            UIManager.Init(platform);
            SpriteEngine.SoundManager.LoadLevels(platform);

            //Load all entities at the start of the game
            AssetLoader.LoadAsset(platform, "Entities\\Number1.entity");
            // Digits one to nine only; a value of zero uses the separate Zero entity loaded below,
            // matching NumberUtil.SpawnNumber.
            AssetLoader.LoadAsset(platform, "Entities\\Number2.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Number3.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Number4.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Number5.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Number6.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Number7.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Number8.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Number9.entity");

            // Negatives load only for -1 through -8; NumberUtil builds these names as "Negative"
            // plus the absolute value.
            AssetLoader.LoadAsset(platform, "Entities\\Negative1.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Negative2.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Negative3.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Negative4.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Negative5.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Negative6.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Negative7.entity");
            AssetLoader.LoadAsset(platform, "Entities\\Negative8.entity");

            AssetLoader.LoadAsset(platform, "Entities\\Zero.entity");

            // Vortex is what NegativeNpcUpdater spawns beside each negative; BlankCircle is the
            // backdrop NumberUtil spawns for 10 and two-digit numbers.
            AssetLoader.LoadAsset(platform, "Entities\\Vortex.entity");
            AssetLoader.LoadAsset(platform, "Entities\\BlankCircle.entity");

            AssetLoader.LoadAsset(platform, "Entities\\NegativeBlast.entity");

            AssetLoader.AddCustomAsset(new SpriteEngine.GameplayAssetLoadInfo()
            {
                AssetType = typeof(DialogAsset),
                Extension = ".dialogue"
            });

            //Register our custom properties type for maps. Maps are only loaded once, all future changes will only happen after a restart.
            MapManager.MapPropertiesType = typeof(MapProperties);
        }

        /// <summary>
        /// Drops the pending map reference and clears the solution flag and checkpoints, so a later
        /// run does not start in the solved state or with old checkpoints.
        /// </summary>
        public static void Deinit(Platform platform)
        {
            Globals.NextMap.DestroyReference();

            Globals.FoundSolution = false;

            CheckpointSystem.ClearCheckpoints();
        }

        /// <summary>
        /// Run any non-gameplay update segments of the game.
        /// </summary>
        /// <param name="platform"></param>
        public static void UpdateAssets(Platform platform)
		{
            AssetLoader.Update(platform);

            AssetManager.UpdateAssets(platform);
            AssetManager.ReloadModifiedAssets(platform);
        }

        /// <summary>
        /// Run the main gameplay cycle.
        /// </summary>
        /// <param name="platform"></param>
		public static void UpdateGame(Platform platform)
		{
            //global init step — resets values used by the event system
            EventSystem.FrameInit();

            EntityManager.UpdateEntities(platform);

            //process events once entities are updated, and before any entities have been deleted
            EventSystem.ProcessEvents(platform);

            //finalize entity deletes
            EntityManager.FinalizeEntityDeletes(platform);

            MapManager.UpdateMaps();

            UIManager.Update(platform);

            MusicManager.Update(platform);

            // May be null; each use below checks it first.
            MapProperties props = Globals.GetMapProperties();
            // While unsolved the song follows the current map; once solved this is skipped so the
            // fade-out started on the winning frame is not replaced by a new song.
            if (props != null && !Globals.FoundSolution)
            {
                MusicManager.FadeToSong(props.Song);
            }

            if (Globals.FoundSolution)
            {
                //change to a new map given the appropriate conditions
                if (props != null && props.NextMap != null && props.NextMap.Length > 0 && UIManager.FadeValue == 1.0f)
                {
                    EntityManager.DestroyAllEntities(platform);
                    EntityManager.FinalizeEntityDeletes(platform);
                    MapManager.DestroyAllMaps(platform);

                    Globals.FoundSolution = false;
                    Globals.DisableUI = false;
                    CutsceneManager.CutsceneActive = false;

                    // Only swaps the reference; the map itself is created on a later frame by the
                    // branch below once no map is loaded and all assets are in.
                    Globals.NextMap.DestroyReference();
                    Globals.NextMap.CreateReference(platform, props.NextMap);

                    CheckpointSystem.ClearCheckpoints();
                }
            }
            else
            {
                if (MapManager.LoadedMaps.Count == 0 && AssetLoader.AllAssetsLoaded)
                {
                    // With an index of -1 nothing is created this frame and the check repeats next
                    // frame.
                    if (Globals.NextMap.GetAssetIndex() != -1)
                    {
                        MapManager.CreateMap(Globals.NextMap.GetAssetIndex(), platform);
                        UIManager.FadeIn(3.0f);
                        // Ends the frame right after creating the map, skipping reset handling and
                        // the solution check for this frame.
                        return;
                    }
                }

                if (Input.ResetPressed && !Globals.FoundSolution)
                {
                    // Reset prefers the most recent checkpoint; without one it rebuilds the first
                    // loaded map from scratch.
                    if (CheckpointSystem.Checkpoints.Count > 0)
                    {
                        CheckpointSystem.ReturnToLastCheckpoint(platform);
                    }
                    else
                    {
                        if (MapManager.LoadedMaps.Count > 0)
                        {
                            //reset the current level
                            MapManager.LoadedMaps[0].DestroyMapEntities(platform);  //destroy the entities that don't have a save state
                            EntityManager.DestroyAllEntities(platform); //destroy the entities that do have a save state, and would come back after entities are loaded 
                            EntityManager.FinalizeEntityDeletes(platform);
                            MapManager.LoadedMaps[0].CreateMapEntities(platform);

                            // Forcing the fully faded-out state first makes every reset fade in
                            // over 3.0 from the same starting point.
                            UIManager.SetFadedOut();
                            UIManager.FadeIn(3.0f);
                        }
                    }

                }

                //login other gameplay loop stuff; a cutscene such as the title screen is left by its own updater
                if (props != null && !CutsceneManager.CutsceneActive)
                {
                    // numbers_list, Globals.SolutionList and the list props.Numbers returned are
                    // one object, so the in-place Sort below also reorders the goal numbers
                    // GoalNpcUpdater draws.
                    List<int> numbers_list = props.Numbers;

                    Globals.SolutionList = numbers_list;

                    Globals.CurrentNumbersList = new List<GlobalNumber>();

                    bool good = false;
                    bool bad_number = false;

                    // A placeholder so setting Goal below needs no null check when the map has no
                    // GoalNpcState entity.
                    GoalNpcState goal = new GoalNpcState(); 

                    List<GlobalNumber> leftover_numbers = new List<GlobalNumber>();
                    for (int i = 0; i < EntityManager.Entities.Count; i++)
                    {
                        EntityState entity = EntityManager.Entities[i];
                        if (entity.GetType() == typeof(NumberNpcState))
                        {
                            NumberNpcState num_state = entity as NumberNpcState;
                            GlobalNumber global = new GlobalNumber();
                            global.Value = num_state.Props.Number;
                            global.Alpha = 1.0f;
                            leftover_numbers.Add(global);
                        }

                        if (entity.GetType() == typeof(NegativeNpcState))
                        {
                            // Any negative on the map sets bad_number; negatives also join the
                            // leftover list with the number from their properties.
                            bad_number = true;
                            NegativeNpcState neg_state = entity as NegativeNpcState;
                            GlobalNumber global = new GlobalNumber();
                            global.Value = neg_state.Props.Number;
                            global.Alpha = 1.0f;
                            leftover_numbers.Add(global);
                        }

                        if (entity.GetType() == typeof(ZeroNpcState))
                        {
                            ZeroNpcState zero_state = entity as ZeroNpcState;

                            // Blank zeros are skipped; other zeros count as value 0 and keep the
                            // alpha of their entity.
                            if (!zero_state.Props.IsBlank)
                            {
                                GlobalNumber global = new GlobalNumber();
                                global.Value = 0;
                                global.Alpha = zero_state.Alpha;
                                leftover_numbers.Add(global);
                            }
                        }

                        if (entity.GetType() == typeof(GoalNpcState))
                        {
                            goal = entity as GoalNpcState;
                        }
                    }

                    // Published before sorting, but it is the same list object sorted below, so
                    // GoalNpcUpdater shows it sorted whenever the counts match.
                    Globals.CurrentNumbersList = leftover_numbers;

                    // Matching is a multiset comparison: with equal counts both lists are sorted
                    // and compared position by position. Example: goal {3, 1} and leftovers 1, 3
                    // both become [1, 3] and match; leftovers 1, 4 fail at the second position.
                    if (numbers_list.Count == leftover_numbers.Count)
                    {
                        //sort both lists
                        numbers_list.Sort();

                        leftover_numbers.Sort(new Comparison<GlobalNumber>(
                        delegate(GlobalNumber s1, GlobalNumber s2)
                        {
                            return s1.Value.CompareTo(s2.Value);
                        }
                        ));

                        // good stays true only if every position matches; the break leaves it
                        // false at the first mismatch.
                        for (int i = 0; i < numbers_list.Count; i++)
                        {
                            if (leftover_numbers[i].Value == numbers_list[i])
                            {
                                good = true;
                            }
                            else
                            {
                                good = false;
                                break;
                            }
                        }

                        //we want to win when there's no numbers, except if there's an evil bad number
                        if (numbers_list.Count == 0 && bad_number == false)
                        {
                            // Reached with an empty goal only when no leftover number was found,
                            // since any negative or non-blank zero would have raised the leftover
                            // count above zero.
                            good = true;
                        }
                    }

                    // On success the goal text is set, screen and music fade out, and
                    // FoundSolution switches later frames to the map-change branch above.
                    if (good)
                    {
                        
                        goal.Goal = "GOOD JORB YOU DID IT!";

                        UIManager.FadeOut(5.0f);
                        MusicManager.FadeOut();

                        Globals.FoundSolution = true;
                    }
                }
            }
		}



        /// <summary>
        /// Function to run draw functions. To be done after you've finishing any pixel drawing functions that require full resolution.
        /// </summary>
        /// <param name="platform"></param>
        public static void Draw(int camera_x, int camera_y, int res_width, int res_height, Platform platform)
        {
            // Stored globally because entity draw code such as GoalNpcUpdater.Draw subtracts these
            // to get screen positions.
            Globals.CameraX = camera_x;
            Globals.CameraY = camera_y;

            MapManager.Draw(camera_x, camera_y, res_width, res_height, platform);
            UIManager.Draw(platform, camera_x, camera_y, res_width, res_height);
        }

        /// <summary>
        /// Places the hero at the position of the entity FindEntity returns for "HeroSpawner", or
        /// at (220, 0) when there is none, on layer 0.
        /// </summary>
        public static EntityState SpawnHero(Platform platform)
        {
            int x = 220;
            int y = 0;
            EntityState spawner_state = EntityManager.FindEntity("HeroSpawner");
            if (spawner_state != null)
            {
                x = spawner_state.XPos;
                y = spawner_state.YPos;
            }

            EntityState hero_state = EntityManager.CreateEntity("Hero", x, y, 0, null, platform);

            return hero_state;
        }
        
    }
}
