#region Using Statements
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

using SpriteEngine;
using SpriteGame;
using SpritePlatformWin;

namespace SpriteGameWin
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class GameMain : Game
    {
		GraphicsDeviceManager graphics;

		WinPlatform platform;
		ResolutionInfo stretched_res_info;
		ResolutionInfo squared_res_info;
		EntityReference hero_reference;

		bool initial_asset_load = false;
		bool show_collision = false;
		bool use_square_res = false;

		bool holding_f1 = false;
		bool holding_f2 = false;
		bool holding_f4 = false;

        int camera_x = 0;
        int camera_y = 0;

        double update_time = 0.0;

		string default_map;

        /**************************************************************************
         * public interface
         **************************************************************************/

        public GameMain()
        {
            graphics = new GraphicsDeviceManager( this );

            platform = new WinPlatform();

            //Resolution test

            Resolution.FindBestResolution( platform, out squared_res_info );

            // The stretched resolution starts as a copy of the best square one and is then
            // adjusted in place, so both share the same base values.
            stretched_res_info = squared_res_info;

            Resolution.CreateStretchResolution( platform, ref stretched_res_info );

            // The back buffer always uses the square size; F4 only changes how the render target
            // is transferred in Draw.
            graphics.PreferredBackBufferWidth = squared_res_info.Width;
            graphics.PreferredBackBufferHeight = squared_res_info.Height;
            graphics.IsFullScreen = false;
            // After a device reset, texture assets are reloaded through Reset, since device
            // resources are lost.
            graphics.DeviceReset += new System.EventHandler<System.EventArgs>( Reset );

            Content.RootDirectory = Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
			try
			{
				//Get starting map
				
				default_map = "Maps\\TitleMap.map";
                
                try
                {
				    // A non-empty DefaultMap.txt replaces the title map as the starting map; a
				    // missing or unreadable file keeps the default.
				    string map_string = File.ReadAllText( "DefaultMap.txt" );
				    if( map_string != null && map_string.Length > 0 )
				    {
					    default_map = map_string;
				    }
                }
                catch( Exception )
                {
                    //aw...
                }

				//Setup platform

				platform.Setup( GraphicsDevice, Content );
				// Setup must come before any asset loading, since the loaders are given the
				// platform.
				platform.ClearColor = Color.CornflowerBlue;

				//Init game: registers the updaters before any entity asset loads

				SpriteGame.GameMain.Init( platform );

				//Load entities

				AssetLoader.LoadAsset( platform, "Entities\\Hero.entity" );

				//Load map

				AssetLoader.LoadAsset( platform, default_map );
			}
			catch( Exception exception )
			{
				// Nothing can run without this content, so the failure is reported and ends the game.
				Console.WriteLine( exception.ToString() );
				throw;
			}
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update( GameTime gameTime )
        {
            // F4 chooses between the square and stretched resolutions; Draw uses the same choice.
            ResolutionInfo current_resolution = use_square_res ? squared_res_info : stretched_res_info ;
			
			//Check for exit

			GamePadState gamePadState = GamePad.GetState( PlayerIndex.One );

			if( gamePadState.Buttons.Back == ButtonState.Pressed )
			{
				Exit();
			}

			//Update game

			try
			{
				SpriteGame.GameMain.UpdateAssets( platform );

				// Each toggle flips once per press; the holding flag stops it flipping every frame
				// while the key stays down.
				if( Keyboard.GetState().IsKeyDown( Keys.F1 ) )
				{
					if( !holding_f1 )
					{
						holding_f1 = true;

						Globals.DebugMove = !Globals.DebugMove;
					}
				}
				else
				{
					holding_f1 = false;
				}

				if( Keyboard.GetState().IsKeyDown( Keys.F2 ) )
				{
					if( !holding_f2 )
					{
						holding_f2 = true;

						show_collision = !show_collision;
					}
				}
				else
				{
					holding_f2 = false;
				}

				if( Keyboard.GetState().IsKeyDown( Keys.F4 ) )
				{
					if( !holding_f4 )
					{
						holding_f4 = true;

						use_square_res = !use_square_res;
					}
				}
				else
				{
					holding_f4 = false;
				}

				// The map and hero are only created once the asset loader reports everything
				// loaded; until then only loading advances, and Draw skips the game.
				if( !initial_asset_load )
				{
					if( AssetLoader.AllAssetsLoaded )
					{
						//Create map

						MapManager.CreateMap( default_map, platform );

                        //Reset counter

                        update_time = 0.0;

						//Mark as loaded

						initial_asset_load = true;

						//Create player

						hero_reference.CreateReference( SpriteGame.GameMain.SpawnHero( platform ) );

						EntityManager.UpdateEntities( platform );
					}
				}
				else if( AssetLoader.AllAssetsLoaded )
				{					
                    //Check for end of frame

                    const double tick = 0.016666666666;
                    // The reference can come back null once the hero entity is gone, so the hero
                    // is looked up by name and respawned only if none exists, once a map is there
                    // to hold its spawner.
                    EntityState player_state = hero_reference.GetEntityState();

					if( player_state == null && MapManager.LoadedMaps.Count > 0 )
					{
						player_state = EntityManager.FindEntity( "Hero" );

						if( player_state == null )
						{
							player_state = SpriteGame.GameMain.SpawnHero( platform );
							hero_reference.CreateReference( player_state );
						}
						else
						{
							hero_reference.CreateReference( player_state );
						}
					}

                    update_time += gameTime.ElapsedGameTime.TotalSeconds;

                    // Runs one fixed step per whole tick that has passed, so game logic keeps 60
                    // updates per second whatever the draw rate; leftover time carries to the next
                    // frame. E.g. 0.040 s elapsed gives two updates and leaves about 0.0067 s.
                    while( update_time > tick )
                    {
                        //Give input

                        platform.UpdateInput();

					    //Update entities

					    SpriteGame.GameMain.UpdateGame( platform );

                        //Check for end of frame

                        update_time -= tick;
                    }

					//Figure out camera location

					Matrix screen_transform = Matrix.Identity;

					// Centres the camera on the hero with a fixed offset, so the hero sits
					// slightly off the exact screen centre; between maps, with no hero, the camera
					// and listener stay where they were.
					if( player_state != null )
					{
						camera_x = player_state.XPos - Resolution.ScreenResWidth / 2 + 10;
						camera_y = player_state.YPos - Resolution.ScreenResHeight / 2 + 30;

						// Sounds pan and fade by their distance from the hero.
						SoundManager.ListenerX = player_state.XPos;
						SoundManager.ListenerY = player_state.YPos;
					}

                    // Scales pixels to clip space using the selected resolution; the negative Y
                    // scale flips screen coordinates so Y grows downward.
                    screen_transform.M11 = 1.0f / ( current_resolution.ResWidth / ( current_resolution.Multiplyer * 2 ) );
                    screen_transform.M22 = -1.0f / ( current_resolution.ResHeight / ( current_resolution.Multiplyer * 2 ) );
					
					// Shifts by the camera position in clip units, where the screen spans 2 units;
					// for a 320 wide screen and camera_x 160 the offset is -1 - 1 = -2.
					screen_transform.M41 = -1.0f - (float)( camera_x * 2 ) / (float)Resolution.ScreenResWidth;
					screen_transform.M42 = 1.0f + (float)( camera_y * 2 ) / (float)Resolution.ScreenResHeight;
					
					// Both shaders get the same transform so sprites and lines stay aligned.
					platform.DefaultShader.Parameters[ "ScreenTransform" ].SetValue( screen_transform );
					platform.LineShader.Parameters[ "ScreenTransform" ].SetValue( screen_transform );

					//Init font

					platform.FontScaleX = 1.0f;
					platform.FontScaleY = 1.0f;
				}
			}
			catch( Exception e )
			{
				string message = e.ToString();
				Console.WriteLine( message );
			}

            base.Update( gameTime );
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw( GameTime gameTime )
        {
            ResolutionInfo actual_res = use_square_res ? squared_res_info : stretched_res_info ;
            
            try
			{
                GraphicsDevice.RasterizerState = Microsoft.Xna.Framework.Graphics.RasterizerState.CullNone;

				// Render targets are prepared every frame, even during loading, so the transfer
				// below always has a target to copy.
				platform.SetupRenderTargets( Resolution.ScreenResWidth, Resolution.ScreenResHeight );

				if( initial_asset_load )
				{
					//Draw game

					SpriteGame.GameMain.Draw( camera_x, camera_y, Resolution.ScreenResWidth, Resolution.ScreenResHeight, platform );

					//Draw collision specifically

					if( show_collision )
					{
						Collision.DrawCollision( platform );
					}
				}

				// The scene is drawn at the fixed screen resolution and then scaled to the window
				// with the selected resolution.
				platform.TransferToMainRenderTarget( ref actual_res );
            }
            catch( Exception e )
            {
                string s = e.ToString();
                Console.WriteLine( s );
            }

            base.Draw( gameTime );
        }

        void Reset( object o, System.EventArgs e )
        {
            //In the case of device reset, make sure we recreate any initial things related to the device

            SpriteEngine.AssetManager.TextureAssets.ReloadAssets( platform );
        }
    }
}
