/*
 * Draws and times the game's on-screen interface from static state. Init must run first: it
 * creates the dialog quads and asset references that Draw reads. SetButtonAction stores a label
 * choice and a number per controller button, and Draw shows them on a bottom-right panel, along
 * with the puzzle description and the current dialog with its gradual text reveal. The fade
 * overlay is drawn last. FadeIn, FadeOut and SetFadedOut set the fade state, and Update steps it
 * once per call after updating the dialog manager.
 */
using System;
using SpriteEngine;

namespace SpriteGame
{
	public static class UIManager
	{
		enum FadeState
		{
			None,
			FadeIn,
			FadeOut
		}

		public enum UIControllerButton
		{
			Pickup = 0,
			Drop,
			Operator,
			Start,
			Count
		};

		// this decides the text for each button
		public enum ButtonAction
		{
			None = 0,
			Pickup,
			Drop,
			Remove,
			Insert,
			SquareRoot,
			Add,
			Reset,
		}

		/// <summary>
		/// Both arrays are indexed by UIControllerButton, with Count giving their size, and start
		/// as None and 0 for every button.
		/// </summary>
		static ButtonAction[] m_button_actions = new ButtonAction[(int)UIControllerButton.Count];
		static int[] m_button_values = new int[(int)UIControllerButton.Count];
		static object m_dialog_bkg_vertex_buffer, m_dialog_portrait_vertex_buffer;

		static AssetGameplayReference<TextureAsset> m_dialog_bkg_texture;
		static float m_fade_timer;
		static float m_fade_value;
		static float m_fade_inc;
		static FadeState m_fade_state;

		static AssetGameplayReference<SpriteAsset> m_button_bkg;
		static AssetGameplayReference<SpriteAsset> m_button_ui;
		/// <summary>
		/// Slot n holds the sprite for digit n; slot 0 is filled separately in Init.
		/// </summary>
		static AssetGameplayReference<SpriteAsset>[] m_number_sprites = new AssetGameplayReference<SpriteAsset>[10];
		/// <summary>
		/// Slot n holds the sprite for the negative value -(n+1), covering -1 to -8.
		/// </summary>
		static AssetGameplayReference<SpriteAsset>[] m_negative_sprites = new AssetGameplayReference<SpriteAsset>[8];

		public static float FadeValue { get { return m_fade_value; } }


		public static void Init( Platform platform )
		{
			// The dialog box quad is 320x80 and the portrait quad 54x54, matching the offsets used
			// when drawing dialog.
			m_dialog_bkg_vertex_buffer = platform.CreateQuadVertexBuffer( 0, 0, 320, 80, 0, 0, 320, 80, 0 );
			m_dialog_portrait_vertex_buffer = platform.CreateQuadVertexBuffer( 0, 0, 54, 54, 0, 0, 54, 54, 0 );

			m_dialog_bkg_texture.CreateReference( platform, "UI\\DialogueBox.png" );

			// The platform name prefixes the file name, so each platform loads its own button art.
			m_button_ui.CreateReference( platform, "Sprites\\" + platform.GetPlatformName() + "Buttons.sprite" );
			m_button_bkg.CreateReference( platform, "Sprites\\button_bkg.sprite" );
			// Start shows the reset label until SetButtonAction changes it.
			m_button_actions[(int)UIControllerButton.Start] = ButtonAction.Reset;
			for( int i = 1; i < 10; ++i )
			{
				m_number_sprites[i].CreateReference( platform, "Sprites\\Number" + i.ToString() + ".sprite" );
			}
			for( int i = 1; i < 9; ++i )
			{
				// Negative1 to Negative8 go into slots 0 to 7, matching the Math.Abs(value) - 1
				// lookup in DrawNumber.
				m_negative_sprites[i - 1].CreateReference( platform, "Sprites\\Negative" + i.ToString() + ".sprite" );
			}
			m_number_sprites[0].CreateReference( platform, "Sprites\\Zero.sprite" );
		}

		public static void SetButtonAction( UIControllerButton button, ButtonAction action, int value )
		{
			m_button_actions[(int)button] = action;
			m_button_values[(int)button] = value;
		}


		public static void Draw( Platform platform, int camera_x, int camera_y, int res_width, int res_height )
		{
			// With the interface disabled the fade is still drawn, so screen transitions keep
			// working.
			bool disable_ui = Globals.DisableUI;
			if( disable_ui )
			{
				DrawFade( platform, camera_x, camera_y, res_width, res_height );
				return;
			}


			platform.SetShader( Shader.Glow );
			platform.SetShaderColor( 1.0f, 1.0f, 1.0f, 1.0f );

			MapProperties map_props = Globals.GetMapProperties();
			if( map_props != null )
			{
				platform.DrawText( 20, 50, 1.0f, 1.0f, 1.0f, 1.0f, map_props.PuzzleNumberDescription, FontType.Dialog );
			}

			// ui buttons
			SpriteAsset button_bkg_asset = m_button_bkg.GetAsset();
			SpriteAsset button_ui_asset = m_button_ui.GetAsset();
			if ( button_bkg_asset.SuccessfullyLoaded && button_ui_asset.SuccessfullyLoaded )
			{
				// The panel is placed so its first frame touches the bottom-right corner, e.g. a
				// 320x240 screen with a 120x60 frame puts it at camera + (200, 180).
				int bkg_x = camera_x + res_width - button_bkg_asset.GetAnim( 0 )[0].FrameWidth;
				int bkg_y = camera_y + res_height - button_bkg_asset.GetAnim( 0 )[0].FrameHeight;
				button_bkg_asset.BindAnimFrame( platform, 0, 0 );
				platform.DrawFrame( bkg_x, bkg_y, 1.0f, 0.0f, 1.0f, 0.0f, 0 );

				for ( UIControllerButton b = UIControllerButton.Pickup; b < UIControllerButton.Count; ++b )
				{
					// These starting values go by ref to GetAnchorPosition, and the panel position
					// is then added, so each button's anchor is treated as an offset from the
					// panel.
					int draw_x = camera_x + res_width - 200;
					int draw_y = camera_y + res_height - 200;
					switch ( b )
					{
						case UIControllerButton.Pickup:
							{
								button_bkg_asset.GetAnchorPosition( "Pickup", ref draw_x, ref draw_y, 0, 0 );
								draw_x += bkg_x;
								draw_y += bkg_y;
								button_ui_asset.BindAnimFrame( platform, "Pickup", 0 );
								platform.DrawFrame( draw_x + 30, draw_y, 1.0f, 0.0f, 1.0f, 0.0f, 0 );
							}break;
						case UIControllerButton.Drop:
							{
								button_bkg_asset.GetAnchorPosition( "Drop", ref draw_x, ref draw_y, 0, 0 );
								draw_x += bkg_x;
								draw_y += bkg_y;
								button_ui_asset.BindAnimFrame( platform, "Drop", 0 );
								platform.DrawFrame( draw_x + 30, draw_y, 1.0f, 0.0f, 1.0f, 0.0f, 0 );
							}break;
						case UIControllerButton.Operator:
							{
								button_bkg_asset.GetAnchorPosition( "Operator", ref draw_x, ref draw_y, 0, 0 );
								draw_x += bkg_x;
								draw_y += bkg_y;
								button_ui_asset.BindAnimFrame( platform, "Operator", 0 );
								platform.DrawFrame( draw_x + 30, draw_y, 1.0f, 0.0f, 1.0f, 0.0f, 0 );
							}
							break;
						case UIControllerButton.Start:
							{
								button_bkg_asset.GetAnchorPosition( "Start", ref draw_x, ref draw_y, 0, 0 );
								draw_x += bkg_x;
								draw_y += bkg_y;
								button_ui_asset.BindAnimFrame( platform, "Start", 0 );
								platform.DrawFrame( draw_x + 30, draw_y, 1.0f, 0.0f, 1.0f, 0.0f, 0 );
							}break;
					}

					// DrawText is given camera-relative coordinates here, while DrawFrame gets
					// positions that include the camera.
					int tx = draw_x + 70 - camera_x;
					int ty = draw_y - camera_y;
					int value = m_button_values[(int)b];

					float text_alpha = 1.0f;
					// A button whose value is 0 gets a half-transparent label; the reset label
					// ignores this and is always fully opaque.
					if( value == 0 )
						text_alpha = 0.5f;

					switch ( m_button_actions[(int)b] )
					{
						case ButtonAction.Pickup:
							platform.DrawText( tx, ty, 1.0f, 1.0f, 1.0f, text_alpha, "Pickup", FontType.Dialog );
							break;
						case ButtonAction.Drop:
							platform.DrawText( tx, ty, 1.0f, 1.0f, 1.0f, text_alpha, "Drop", FontType.Dialog );
							break;
						case ButtonAction.Remove:
							platform.DrawText( tx, ty, 1.0f, 1.0f, 1.0f, text_alpha, "Remove", FontType.Dialog );
							break;
						case ButtonAction.Insert:
							platform.DrawText( tx, ty, 1.0f, 1.0f, 1.0f, text_alpha, "Insert", FontType.Dialog );
							break;
						case ButtonAction.SquareRoot:
							platform.DrawText( tx, ty, 1.0f, 1.0f, 1.0f, text_alpha, "SqareRoot", FontType.Dialog );
							break;
						case ButtonAction.Add:
							platform.DrawText( tx, ty, 1.0f, 1.0f, 1.0f, text_alpha, "Add", FontType.Dialog );
							break;
						case ButtonAction.Reset:
							platform.DrawText( tx, ty, 1.0f, 1.0f, 1.0f, 1.0f, "Go Back", FontType.Dialog );
							platform.DrawText( tx, ty + 12, 1.0f, 1.0f, 1.0f, 1.0f, "One Step", FontType.Dialog );
							break;
					}
					// Restore the shader after text drawing, because DrawNumber relies on
					// the Glow shader.
					platform.SetShader( Shader.Glow );
					platform.SetShaderColor( 1.0f, 1.0f, 1.0f, 1.0f );
					// draw the value of each button next to it
					if( value != 0 )
					{
						// Values of 10 or more are drawn as tens digit, a plus sign and ones
						// digit, so 23 shows as 2 + 3; smaller values, including negatives, are
						// drawn as one sprite.
						if( value >= 10 )
						{
							DrawNumber( platform, draw_x + 70, draw_y + 20, value / 10 );
							platform.DrawText( draw_x - camera_x + 92, draw_y - camera_y + 20, 1.0f, 1.0f, 1.0f, 1.0f, "+", FontType.Dialog );
							DrawNumber( platform, draw_x + 100, draw_y + 20, value % 10 );
						}
						else
						{
							DrawNumber( platform, draw_x + 80, draw_y + 20, value );
						}
					}
				}
			}

			DialogDisplay display = new DialogDisplay();
			// When this returns false no dialog is active and only the fade follows.
			bool success = DialogManager.GetCurrentDisplay( ref display );
			if ( success )
			{
				TextureAsset asset = m_dialog_bkg_texture.GetAsset();
				// The box is drawn only once its background and any portrait have loaded, so a
				// half-loaded dialog never appears.
				if ( asset.SuccessfullyLoaded &&
					( display.Portrait == null || display.Portrait.SuccessfullyLoaded ))
				{
					platform.BindTexture( asset.Texture );
					platform.BindVertexBuffer( m_dialog_bkg_vertex_buffer );
					platform.DrawBackground( camera_x + 50, camera_y );

					if ( display.Portrait != null )
					{
						platform.BindTexture( display.Portrait.Texture );
						platform.BindVertexBuffer( m_dialog_portrait_vertex_buffer );
						platform.DrawBackground( camera_x + 63, camera_y + 13 );
					}

					// DisplayPos counts characters revealed so far across all lines; at 0 only the
					// box and portrait are drawn.
					if ( display.DisplayPos > 0 )
					{
						int text_start_x = 80;
						int text_start_y = 15;
						if ( display.Portrait != null )
							text_start_x += 50;
						
						// A name takes the first row, 5 pixels further left, and pushes the text
						// lines down by one line height.
						if ( display.Name.Length > 0 )
						{
							platform.DrawText( text_start_x - 5, text_start_y, 1.0f, 1.0f, 1.0f, 1.0f, display.Name, FontType.Dialog );
							text_start_y += display.LineHeight;
						}

						int line_pos = 0;
						for ( int i = 0; i < display.Lines.Length; ++i )
						{
							int len = display.Lines[i].Length;
							// Fully revealed lines are drawn whole; the first line reaching
							// DisplayPos is cut and the loop stops, e.g. lines of 10 and 8
							// characters at DisplayPos 14 draw the first line and 4 characters of
							// the second.
							if ( line_pos + len < display.DisplayPos )
							{
								platform.DrawText( text_start_x, text_start_y + ( i * display.LineHeight ), 1.0f, 1.0f, 1.0f, 1.0f, display.Lines[i], FontType.Dialog );
							}
							else
							{
								int render_len = display.DisplayPos - line_pos;
								string render_text = display.Lines[i].Substring( 0, render_len );
								platform.DrawText( text_start_x, text_start_y + ( i * display.LineHeight ), 1.0f, 1.0f, 1.0f, 1.0f, render_text, FontType.Dialog );
								break;
							}
							line_pos += len;
						}

					}

				}
			}

			DrawFade( platform, camera_x, camera_y, res_width, res_height );
		}

		public static void DrawFade( Platform platform, int camera_x, int camera_y, int res_width, int res_height )
		{
			// A black quad with alpha equal to the fade value is stretched 10000 pixels past the
			// camera corner to cover the screen.
			if( m_fade_value > 0.0f )
			{
				platform.SetShader( Shader.Quad );
				platform.SetShaderColor( 0.0f, 0.0f, 0.0f, m_fade_value );

				platform.DrawQuad( camera_x, camera_y, 
				camera_x + 10000, camera_y + 10000 );
			}
		}

		public static void FadeIn( float timer )
		{
			m_fade_state = FadeState.FadeIn;

			// Starting the timer from the current fade value keeps a partly faded screen from
			// restarting the fade from the beginning.
			m_fade_timer = m_fade_value * timer; // for correct update when already a bit faded
			// A full fade takes 60*timer Update calls, e.g. timer 0.5 gives a step of 1/30 and 30
			// calls; a timer of 0 gives an infinite step, so the next Update finishes at once.
			m_fade_inc = 1.0f / ( 60.0f * timer );
		}

		public static void FadeOut( float timer )
		{
			m_fade_state = FadeState.FadeOut;

			m_fade_timer = ( 1.0f - m_fade_value ) * timer; // for correct update when already a bit faded
			m_fade_inc = 1.0f / ( 60.0f * timer );
		}

		/// <summary>
		/// Jumps straight to full black and cancels any fade in progress.
		/// </summary>
		public static void SetFadedOut()
		{
			m_fade_state = FadeState.None;
			m_fade_value = 1.0f;
		}
		
		/// <summary>
		/// Valid values run from -8 to 9: the digit sprites are looked up by absolute value and
		/// negatives then switch to the negative sprites.
		/// </summary>
		public static void DrawNumber( Platform platform, int x, int y, int value, float alpha = 1.0f )
		{
			SpriteAsset asset = m_number_sprites[Math.Abs( value )].GetAsset();
			if( value < 0 )
			{
				asset = m_negative_sprites[Math.Abs(value) - 1].GetAsset();
			}

			// The animation index returned by binding is the one passed to DrawFrame.
			int anim_index = asset.BindAnimFrame( platform, 0, 0 );

			platform.SetShaderColor( 1.0f, 1.0f, 1.0f, alpha );

			platform.DrawFrame( x, y, 1.0f, 0.0f, 1.0f, 0.0f, anim_index );
		}

		public static void Update( Platform platform )
		{
			DialogManager.Update( platform );

			switch( m_fade_state )
			{
				case FadeState.FadeIn:
					{
						// Fading in lowers the overlay alpha; it clamps at 0 and returns to None
						// so later calls leave it alone.
						m_fade_value -= m_fade_inc;
						if ( m_fade_value <= 0.0f )
						{
							m_fade_value = 0.0f;
							m_fade_state = FadeState.None;
						}
					}
					break;
				case FadeState.FadeOut:
					{
						// Fading out raises the alpha, clamping at 1 and then stopping.
						m_fade_value += m_fade_inc;
						if ( m_fade_value >= 1.0f )
						{
							m_fade_value = 1.0f;
							m_fade_state = FadeState.None;
						}
					}
					break;
			}
		}

	}
}
