/*
 * Renders the game through XNA into one of two off-screen render targets, then copies the finished
 * image to the window inside a letterbox viewport. It also supplies texture loading, audio, text,
 * file access and input polling to the engine. Setup must run first: it loads fonts and effects
 * and builds the fixed vertex buffers, depth states and sprite batch that later calls use. Each
 * frame, SetupRenderTargets sizes and clears the targets, SetShader picks the effect, pass and
 * blend state that the Draw methods then apply, DrawComposite swaps targets, and
 * TransferToMainRenderTarget draws the last target to the screen. Textures, vertex buffers and
 * sounds go back to the engine as plain objects, which the matching Bind, Draw and Destroy methods
 * cast back to their XNA types.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Sprite;
using SpriteEngine;
using SpriteGame;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace SpritePlatformWin
{
	/// <summary>
	/// Handles passed back in by the engine are cast with 'as', so a handle of the wrong type
	/// becomes null and fails at its first use.
	/// </summary>
	public class WinPlatform : Platform
	{
		public Effect		DefaultShader;
		public Effect		LetterboxShader;
		public Effect		LineShader;
		public Effect		CompositeShader;
		/// <summary>
		/// SetShader sets CurrentShader, CurrentShaderType and CurrentShaderPass together. Every
		/// Draw method applies CurrentShader's first technique at CurrentShaderPass, and
		/// SetShaderColor picks its parameter by CurrentShaderType.
		/// </summary>
		public Effect		CurrentShader;
		/// <summary>
		/// A 1x1 texture bound by BindDefaultTexture when a draw has no image of its own; Setup
		/// writes its single texel.
		/// </summary>
		public Texture2D	DefaultTexture;
		public Shader		CurrentShaderType;
		public int 			CurrentShaderPass;

		/// <summary>
		/// Two targets of the same size: drawing goes into Backbuffer[CurBackbuffer], and
		/// DrawComposite reads that one while switching drawing to the other.
		/// </summary>
		public RenderTarget2D[]	Backbuffer = new RenderTarget2D[2];
		public Color		ClearColor = Color.CornflowerBlue;
		/// <summary>
		/// Index, 0 or 1, of the target being drawn into; SetupRenderTargets resets it to 0 each
		/// frame.
		/// </summary>
		private int 		CurBackbuffer = 0;
		/// <summary>
		/// Packed size key (height &lt;&lt; 16) + width of the current targets. It is 0 until the
		/// targets are first made, so the first SetupRenderTargets call with any nonzero size
		/// creates them.
		/// </summary>
		private int			CurBackbufferSize = 0;

		public GraphicsDevice	GraphicsDevice;
		public VertexBuffer		LineVertexBuffer;
		public VertexBuffer		CompositeVertexBuffer;
		public SpriteFont		DialogFont;
		public SpriteFont		GoalFont;

		/// <summary>
		/// Built once in Setup: DepthAlways passes every fragment and writes depth, while
		/// DepthEqual and DepthNotEqual test against existing depth without writing it.
		/// </summary>
		public DepthStencilState DepthDisabled;
		public DepthStencilState DepthAlways;
		public DepthStencilState DepthEqual;
		public DepthStencilState DepthNotEqual;

		public SpriteBatch		SpriteBatch;
		/// <summary>
		/// Pixel scales for text positions, read by DrawText; only FontScaleX also scales the
		/// glyphs.
		/// </summary>
		public float			FontScaleX;
		public float			FontScaleY;

		/// <summary>
		/// Game-set multiplier on each song's own level. SongHash stays 0 until PlaySong starts a
		/// song, and then identifies that song to SoundManager.GetLevel.
		/// </summary>
		public float			SongVolume = 1.0f;
		public int		SongHash = 0;

		/// <summary>
		/// Must run before any other member, since every draw, texture and buffer call uses the
		/// device, effects and buffers set here.
		/// </summary>
		public void Setup( GraphicsDevice graphics_device, ContentManager content_manager )
		{
			GraphicsDevice = graphics_device;
			string shader_content_path = "";
			string font_content_path = "";
			try
			{
				DialogFont			= content_manager.Load<SpriteFont>( font_content_path + "DialogFont" );
				GoalFont			= content_manager.Load<SpriteFont>( font_content_path + "GoalFont" );
				LetterboxShader		= content_manager.Load<Effect>( shader_content_path + "LetterboxShader" );
				LineShader			= content_manager.Load<Effect>( shader_content_path + "LineShader" );
				DefaultShader		= content_manager.Load<Effect>( shader_content_path + "DefaultShader" );
				CompositeShader 	= content_manager.Load<Effect>( shader_content_path + "CompositeShader" );
				CurrentShader 		= DefaultShader;
				CurrentShaderType	= Shader.Default;
				CurrentShaderPass	= 0;
			}
			catch( Exception e ) 
			{
				System.Console.WriteLine( e.ToString() );
				DefaultShader	= null;
			}

			DefaultTexture 		= new Texture2D( GraphicsDevice, 1, 1, false, SurfaceFormat.Color );

			// Line geometry spans x from -1 to 1 and y from 0 to 1 in triangle-strip order.
			// DrawLine and DrawQuad place it only through LineShader parameters, so this buffer is
			// never rebuilt.
			LineVertexBuffer	= new VertexBuffer( GraphicsDevice, typeof( VertexPosition ), 4, BufferUsage.None );
			VertexPosition[] data = new VertexPosition[4];
			data[0].Position	= new Vector3(  1.0f,  0.0f, 0.0f );
			data[1].Position	= new Vector3( -1.0f,  0.0f, 0.0f );
			data[2].Position	= new Vector3(  1.0f,  1.0f, 0.0f );
			data[3].Position	= new Vector3( -1.0f,  1.0f, 0.0f );
			LineVertexBuffer.SetData( data );

			// One 32-bit value fills the single texel of DefaultTexture.
			uint[]tex_data = new uint[1];
			tex_data[0] = 0xFFFF00FF;
			DefaultTexture.SetData( tex_data );

			DepthDisabled		= new DepthStencilState();
			DepthDisabled.DepthBufferEnable = false;

			DepthAlways			= new DepthStencilState();
			DepthAlways.DepthBufferEnable = true;
			DepthAlways.DepthBufferWriteEnable = true;
			DepthAlways.DepthBufferFunction = CompareFunction.Always;

			DepthEqual			= new DepthStencilState();
			DepthEqual.DepthBufferEnable = true;
			DepthEqual.DepthBufferWriteEnable = false;
			DepthEqual.DepthBufferFunction = CompareFunction.Equal;

			DepthNotEqual		= new DepthStencilState();
			DepthNotEqual.DepthBufferEnable = true;
			DepthNotEqual.DepthBufferWriteEnable = false;
			DepthNotEqual.DepthBufferFunction = CompareFunction.NotEqual;


			// Full-screen quad in clip space for compositing. Position y = -1 (bottom) gets v = 1
			// and y = 1 gets v = 0, so row 0 of a render target lands at the top of the screen;
			// the vertex order fits a two-triangle strip.
			VertexPositionTexture[] composite_data = new VertexPositionTexture[4];
			composite_data[0].Position			= new Vector3( -1.0f, -1.0f, 0.0f );
			composite_data[0].TextureCoordinate	= new Vector2( 0.0f, 1.0f );
			composite_data[1].Position			= new Vector3(  1.0f, -1.0f, 0.0f );
			composite_data[1].TextureCoordinate	= new Vector2( 1.0f, 1.0f );
			composite_data[2].Position			= new Vector3( -1.0f,  1.0f, 0.0f );
			composite_data[2].TextureCoordinate	= new Vector2( 0.0f, 0.0f );
			composite_data[3].Position			= new Vector3(  1.0f,  1.0f, 0.0f );
			composite_data[3].TextureCoordinate	= new Vector2( 1.0f, 0.0f );
			CompositeVertexBuffer	= new VertexBuffer( GraphicsDevice, typeof( VertexPositionTexture ), 4, BufferUsage.None );
			CompositeVertexBuffer.SetData( composite_data );

			// Used only by DrawText.
			SpriteBatch = new SpriteBatch( GraphicsDevice );
		}

		/// <summary>
		/// Runs at the start of a frame. The targets are rebuilt only when the size changes, but
		/// drawing always restarts in Backbuffer[0] with a full viewport and a clear to ClearColor.
		/// </summary>
		public void SetupRenderTargets( int w, int h )
		{
			// Example: 1280 x 720 gives (720 << 16) + 1280 = 47187200. Sizes stay distinct as long
			// as the width fits in 16 bits.
			int size = ( h << 16 ) + w;
			if( CurBackbufferSize != size )
			{
				// Both targets are always created together, so checking Backbuffer[0] is enough to
				// know that Backbuffer[1] exists.
				if( Backbuffer[0] != null )
				{
					Backbuffer[0].Dispose();
					Backbuffer[1].Dispose();
				}
				Backbuffer[0] = new RenderTarget2D( GraphicsDevice, w, h );
				Backbuffer[1] = new RenderTarget2D( GraphicsDevice, w, h );
				CurBackbufferSize = size;
			}
			CurBackbuffer = 0;
			GraphicsDevice.SetRenderTarget( Backbuffer[0] );
			GraphicsDevice.Viewport = new Viewport( 0, 0, w, h );
		    GraphicsDevice.Clear( ClearColor );
		}

		/// <summary>
		/// Binds the current target as CompositeTexture, applies the composite pass chosen by
		/// CurrentShaderPass, then flips CurBackbuffer and makes the other target the draw target.
		/// No draw happens here; the next full-screen draw reads the old target and writes the new
		/// one, so source and destination are always different targets.
		/// </summary>
		public void DrawComposite()
		{
			GraphicsDevice.SetVertexBuffer( CompositeVertexBuffer );
			CompositeShader.Parameters["CompositeTexture"].SetValue( Backbuffer[CurBackbuffer] );
			CompositeShader.Techniques[0].Passes[CurrentShaderPass].Apply();

			CurBackbuffer = CurBackbuffer == 0 ? 1 : 0;
			GraphicsDevice.SetRenderTarget( Backbuffer[CurBackbuffer] );
			GraphicsDevice.SetVertexBuffer( CompositeVertexBuffer );
		}

		/// <summary>
		/// Unbinds the render targets so drawing goes to the window. It then draws
		/// Backbuffer[CurBackbuffer] once, stretched over the viewport, with composite pass 0
		/// regardless of CurrentShaderPass.
		/// </summary>
		public void TransferToMainRenderTarget( ref ResolutionInfo res_info )
		{
			GraphicsDevice.SetRenderTarget( null );
			// Clears to black only when the viewport doesn't cover the whole screen, so the area
			// outside it starts black. Example: a viewport of 1280 x 720 at y = 60 on a 1280 x 840
			// screen triggers the clear.
			if( !( res_info.VpX == 0 && res_info.VpY == 0 &&
				   res_info.VpWidth == res_info.Width && res_info.VpHeight == res_info.Height ) )
			{
			    GraphicsDevice.Clear( Microsoft.Xna.Framework.Color.Black );
			}
			GraphicsDevice.Viewport = new Viewport( res_info.VpX, res_info.VpY, res_info.VpWidth, res_info.VpHeight );
		    GraphicsDevice.SetVertexBuffer( CompositeVertexBuffer );
		    CompositeShader.Parameters["CompositeTexture"].SetValue( Backbuffer[CurBackbuffer] );
		    CompositeShader.Techniques[0].Passes[0].Apply();

			GraphicsDevice.DrawPrimitives( PrimitiveType.TriangleStrip, 0, 2 );
		}

		/// <summary>
		/// Decodes the first PNG frame into a TexturePlatformData whose uint pixels sit in memory
		/// as R, G, B, A, the order SurfaceFormat.Color uses, so CreateTexture can upload them
		/// unchanged. After the conversion below only Bgra32 and Bgr24 remain, so the 32-bit branch
		/// handles Bgra32 and the else branch handles Bgr24.
		/// </summary>
		public override Object LoadTexture( string texture_path )
		{
			Stream file = OpenBinary( texture_path );
			PngBitmapDecoder decoder = new PngBitmapDecoder( file, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default );
			BitmapSource bmp = decoder.Frames[0];
			// Palettized, grayscale, 16 bits per channel and other formats keep their own layout,
			// so they are converted to 32-bit B,G,R,A first.
			if( bmp.Format != System.Windows.Media.PixelFormats.Bgra32 && bmp.Format != System.Windows.Media.PixelFormats.Bgr24 )
			{
				bmp = new FormatConvertedBitmap( bmp, System.Windows.Media.PixelFormats.Bgra32, null, 0 );
			}
			if( bmp.Format.BitsPerPixel == 32 )
			{
				int pixel_count = bmp.PixelWidth * bmp.PixelHeight;
				uint [] pixel_data = new uint[bmp.PixelWidth * bmp.PixelHeight];
				// The stride is PixelWidth * 4 bytes: one uint per pixel with no row padding.
				bmp.CopyPixels( pixel_data, bmp.PixelWidth * 4, 0 );
				// A Bgra32 pixel read as a little-endian uint is 0xAARRGGBB. Swapping byte 0 and
				// byte 2 gives 0xAABBGGRR, which sits in memory as R, G, B, A; for example,
				// 0x80112233 becomes 0x80332211.
				for( int i=0; i<pixel_count; ++i )
				{
					uint pixel_value = pixel_data[i];
					uint rb		= ( pixel_value & 0x00FF0000 ) >> 16;
					uint g		= ( pixel_value & 0x000000FF ) << 16;
					pixel_value	= ( pixel_value & 0xFF00FF00 ) | rb | g;
					pixel_data[i] = pixel_value;
				}
				TexturePlatformData texture_data = new TexturePlatformData();
				texture_data.Width	= bmp.PixelWidth;
				texture_data.Height	= bmp.PixelHeight;
				texture_data.PixelData	= pixel_data;
				file.Close();
				file.Dispose();
				return texture_data;
			}
			else
			{
				// The 24-bit B,G,R format is read as tightly packed 3-byte pixels with a stride of
				// PixelWidth * 3.
				int pixel_count = bmp.PixelWidth * bmp.PixelHeight;
				byte [] pixel_data = new byte[bmp.PixelWidth * bmp.PixelHeight * 3];
				bmp.CopyPixels( pixel_data, bmp.PixelWidth * 3, 0 );
				uint [] intpixel_data = new uint[bmp.PixelWidth * bmp.PixelHeight];
				int main_idx = 0, int_idx = 0;
				// Bytes arrive in B, G, R order, so the first byte goes to bits 16-23 and the
				// third to bits 0-7. With alpha forced to 0xFF, the uint is 0xFFBBGGRR, the same
				// memory order as the 32-bit branch; for example, bytes 10, 20, 30 give
				// 0xFF0A141E.
				for( int i=0; i<pixel_count; ++i )
				{
					uint r = pixel_data[main_idx];
					uint g = pixel_data[main_idx + 1];
					uint b = pixel_data[main_idx + 2];
					uint pixel_value = 0xFF000000 | ( r << 16 ) | ( g << 8 ) | b;
					intpixel_data[int_idx] = pixel_value;
					main_idx += 3;
					int_idx += 1;
				}
				TexturePlatformData texture_data = new TexturePlatformData();
				texture_data.Width	= bmp.PixelWidth;
				texture_data.Height	= bmp.PixelHeight;
				texture_data.PixelData	= intpixel_data;
				file.Close();
				file.Dispose();
				return texture_data;

			}
		}
		
		/// <summary>
		/// Uploads pixels from LoadTexture into a non-mipmapped Color texture. The PixelData length
		/// must equal Width * Height for SetData to accept it.
		/// </summary>
		public override Object CreateTexture( Object texture_data )
		{
			TexturePlatformData data	= ( TexturePlatformData )texture_data;
			Texture2D texture			= new Texture2D( GraphicsDevice, data.Width, data.Height, false, SurfaceFormat.Color );
			texture.SetData( data.PixelData );
			return texture;
		}

		/// <summary>
		/// Sets SpriteTexture on whichever effect SetShader last chose. A texture bound under one
		/// effect isn't seen after SetShader switches to a different Effect object, so it must be
		/// bound again.
		/// </summary>
		public override void BindTexture( Object texture )
		{
			CurrentShader.Parameters["SpriteTexture"].SetValue( texture as Texture2D );
		}

		public override void BindDefaultTexture()
		{
			CurrentShader.Parameters["SpriteTexture"].SetValue( DefaultTexture );
		}
		
		public override int GetTextureWidth( Object texture )
		{
			Texture2D tex = texture as Texture2D;
			return tex.Width;
		}

		public override int GetTextureHeight( Object texture )
		{
			Texture2D tex = texture as Texture2D;
			return tex.Height;
		}
		
		public override void DestroyTexture( Object texture )
		{
			Texture2D tex = texture as Texture2D;
			tex.Dispose();
		}
		
		/// <summary>
		/// positions and texcoords hold interleaved x, y pairs, so each needs at least 2 *
		/// vert_count floats; z is always 0.
		/// </summary>
		public override Object CreateVertexBuffer( float [] positions, float [] texcoords, int vert_count )
		{
			VertexBuffer buffer = new VertexBuffer( GraphicsDevice, VertexPositionTexture.VertexDeclaration, vert_count, BufferUsage.None );
			VertexPositionTexture [] vert_data = new VertexPositionTexture[vert_count];
			for( int i=0; i<vert_count; ++i )
			{
				vert_data[i].Position.X				= positions[i*2];
				vert_data[i].Position.Y				= positions[i*2+1];
				vert_data[i].Position.Z				= 0.0f;
				vert_data[i].TextureCoordinate.X	= texcoords[i*2];
				vert_data[i].TextureCoordinate.Y	= texcoords[i*2+1];
			}
			buffer.SetData( vert_data );
			return buffer;
		}

		/// <summary>
		/// Builds one sprite quad with its top-left corner at the origin; DrawFrame later supplies
		/// the position through SpritePosition. The texture coordinates cover the w x h cell at
		/// (tx, ty), with half a texel added to the start edge only. Example: tx = 16 and w = 16 on
		/// a 64-wide texture give u0 = 16.5 / 64 ≈ 0.258 and u1 = 32 / 64 = 0.5.
		/// </summary>
		public override Object CreateQuadVertexBuffer( int x, int y, int w, int h, int tx, int ty, int texture_width, int texture_height, byte flags )
		{
			float sx = tx;
			float sy = ty;
			float sw = w;
			float sh = h;
			float u0 = ( ( sx + 0.5f ) / texture_width );
			float v0 = ( ( sy + 0.5f ) / texture_height );
			float u1 = ( ( sx + sw ) / texture_width );
			float v1 = ( ( sy + sh ) / texture_height );
			// Flag values 1 and 2 each reverse one texture axis. When flag 4 is also set, the quad
			// is turned a quarter, so the axes trade places: 1 reverses v instead of u, and 2
			// reverses u instead of v.
			if( ( flags & 1 ) != 0 )
			{
				if( ( flags & 4 ) != 0 )
				{
					float swap = v0; v0 = v1; v1 = swap;
				}
				else
				{
					float swap = u0; u0 = u1; u1 = swap;
				}
			}
			if( ( flags & 2 ) != 0 )
			{
				if( ( flags & 4 ) != 0 )
				{
					float swap = u0; u0 = u1; u1 = swap;
				}
				else
				{
					float swap = v0; v0 = v1; v1 = swap;
				}
			}
			VertexPositionTexture [] vert_data = new VertexPositionTexture[4];
			// With flag 4 the quad is h wide and w tall. Moving along x changes v, and moving
			// along y runs u from u1 to u0, which turns the image a quarter instead of mirroring
			// it.
			if( ( flags & 4 ) != 0 )
			{
				vert_data[0].Position.X				= 0.0f;
				vert_data[0].Position.Y				= 0.0f;
				vert_data[0].Position.Z				= 0.0f;
				vert_data[0].TextureCoordinate.X	= u1;
				vert_data[0].TextureCoordinate.Y	= v0;
				vert_data[1].Position.X				= 0.0f;
				vert_data[1].Position.Y				= w;
				vert_data[1].Position.Z				= 0.0f;
				vert_data[1].TextureCoordinate.X	= u0;
				vert_data[1].TextureCoordinate.Y	= v0;
				vert_data[2].Position.X				= h;
				vert_data[2].Position.Y				= 0.0f;
				vert_data[2].Position.Z				= 0.0f;
				vert_data[2].TextureCoordinate.X	= u1;
				vert_data[2].TextureCoordinate.Y	= v1;
				vert_data[3].Position.X				= h;
				vert_data[3].Position.Y				= w;
				vert_data[3].Position.Z				= 0.0f;
				vert_data[3].TextureCoordinate.X	= u0;
				vert_data[3].TextureCoordinate.Y	= v1;
			}
			else
			{
				vert_data[0].Position.X				= 0.0f;
				vert_data[0].Position.Y				= 0.0f;
				vert_data[0].Position.Z				= 0.0f;
				vert_data[0].TextureCoordinate.X	= u0;
				vert_data[0].TextureCoordinate.Y	= v0;
				vert_data[1].Position.X				= 0.0f;
				vert_data[1].Position.Y				= h;
				vert_data[1].Position.Z				= 0.0f;
				vert_data[1].TextureCoordinate.X	= u0;
				vert_data[1].TextureCoordinate.Y	= v1;
				vert_data[2].Position.X				= w;
				vert_data[2].Position.Y				= 0.0f;
				vert_data[2].Position.Z				= 0.0f;
				vert_data[2].TextureCoordinate.X	= u1;
				vert_data[2].TextureCoordinate.Y	= v0;
				vert_data[3].Position.X				= w;
				vert_data[3].Position.Y				= h;
				vert_data[3].Position.Z				= 0.0f;
				vert_data[3].TextureCoordinate.X	= u1;
				vert_data[3].TextureCoordinate.Y	= v1;
			}
			VertexBuffer buffer = new VertexBuffer( GraphicsDevice, VertexPositionTexture.VertexDeclaration, 4, BufferUsage.None );
			buffer.SetData( vert_data );
			return buffer;
		}

		/// <summary>
		/// Replaces whatever buffer SetShader bound, such as LineVertexBuffer for Line and Quad.
		/// </summary>
		public override void BindVertexBuffer( Object buffer )
		{
			GraphicsDevice.SetVertexBuffer( buffer as VertexBuffer );
		}

		public override void DestroyVertexBuffer( Object buffer )
		{
			VertexBuffer vb = buffer as VertexBuffer;
			vb.Dispose();
		}
		
		/// <summary>
		/// Only the raw file bytes are read here; CreateSoundEffect turns them into a SoundEffect.
		/// </summary>
		public override Object LoadSoundEffect( string sound_effect_path )
		{
			return ReadAllBytes( sound_effect_path );
		}

		/// <summary>
		/// SoundEffect.FromStream decodes the bytes as a wave file and throws on data in another
		/// format.
		/// </summary>
		public override Object CreateSoundEffect( Object sound_effect_data )
		{
			byte [] data			= ( byte [] )sound_effect_data;
			MemoryStream stream		= new MemoryStream( data );
			SoundEffect sound_effect = SoundEffect.FromStream( stream );
			return sound_effect;
		}
		
		/// <summary>
		/// Pitch is fixed at 0. Volume (0 to 1) and pan (-1 to 1) go straight to SoundEffect.Play.
		/// </summary>
		public override void PlaySoundEffect( Object sound_effect, float volume, float pan )
		{
			SoundEffect se = sound_effect as SoundEffect;
			se.Play( volume, 0.0f, pan );
		}
		
		public override void DestroySoundEffect( Object sound_effect )
		{
			SoundEffect se = sound_effect as SoundEffect;
			se.Dispose();
		}

		/// <summary>
		/// Each case picks the effect, the pass index into Techniques[0].Passes and the blend state
		/// that later Draw calls apply, so DefaultShader needs passes 0 to 2. A Shader value with
		/// no case leaves the effect, pass and blend state as they were but still records the new
		/// type.
		/// </summary>
		public override void SetShader( Shader shader )
		{
			switch( shader )
			{
				case Shader.Default:
				{
					GraphicsDevice.BlendState	= BlendState.Opaque;
					CurrentShader				= DefaultShader;
					CurrentShaderPass			= 0;
					break;
				}
				case Shader.DefaultAlpha:
				{
					GraphicsDevice.BlendState	= BlendState.NonPremultiplied;
					CurrentShader				= DefaultShader;
					CurrentShaderPass			= 1;
					break;
				}
				// Also resets SpriteFlip to (0, 0, 1, 1), meaning no offset and unit scale.
				// DrawBackground doesn't set SpriteFlip, so without this reset a flip left by an
				// earlier DrawFrame would carry over.
				case Shader.Background:
				{
					GraphicsDevice.BlendState	= BlendState.Opaque;
					CurrentShader 				= DefaultShader;
					CurrentShader.Parameters["SpriteFlip"].SetValue( new Vector4( 0,0,1,1 ) );
					CurrentShaderPass			= 0;
					break;
				}
				case Shader.Letterbox:
				{
					GraphicsDevice.BlendState	= BlendState.Opaque;
					CurrentShader 				= LetterboxShader;
					CurrentShaderPass			= 0;
					break;
				}
				// Line and Quad share LineShader and its fixed LineVertexBuffer, bound here once,
				// so DrawLine, DrawRectangle and DrawQuad need no buffer of their own. Drawing
				// sprites afterwards needs another BindVertexBuffer.
				case Shader.Line:
				case Shader.Quad:
				{
					GraphicsDevice.SetVertexBuffer( LineVertexBuffer );
					GraphicsDevice.SamplerStates[0]= SamplerState.LinearClamp;
					GraphicsDevice.BlendState	= BlendState.AlphaBlend;
					CurrentShader				= LineShader;
					CurrentShaderPass			= 0;
					break;
				}
			    case Shader.Glow:
			    {
			        GraphicsDevice.BlendState   = BlendState.NonPremultiplied;
			        CurrentShader               = DefaultShader;
			        CurrentShaderPass           = 2;
			        break;
			    }
			}
			CurrentShaderType	= shader;
		}

		/// <summary>
		/// Only DefaultAlpha and Glow (through SpriteColor) and Line and Quad (through LineColor)
		/// take a color. For any other shader type the call does nothing, so the shader must be set
		/// first.
		/// </summary>
		public override void SetShaderColor( float r, float g, float b, float alpha )
		{
			switch( CurrentShaderType )
			{
				case Shader.DefaultAlpha:
				case Shader.Glow:
				{
					CurrentShader.Parameters["SpriteColor"].SetValue( new Vector4( r, g, b, alpha ) );
					break;
				}
				case Shader.Line:
				case Shader.Quad:
				{
					CurrentShader.Parameters["LineColor"].SetValue( new Vector4( r, g, b, alpha ) );
					break;
				}
			}
		}

		/// <summary>
		/// frame_index selects a quad inside the bound buffer at 4 vertices per frame, so frame 3
		/// starts at vertex 12 and draws 2 strip triangles. SpriteFlip is packed as (x_offset,
		/// y_offset, x_scale, y_scale).
		/// </summary>
		public override void DrawFrame( int x, int y, float x_scale, float x_offset, float y_scale, float y_offset, int frame_index )
		{
			CurrentShader.Parameters["SpriteFlip"].SetValue( new Vector4( x_offset, y_offset, x_scale, y_scale ) );
			CurrentShader.Parameters["SpritePosition"].SetValue( new Vector2( x, y ) );
			CurrentShader.Techniques[0].Passes[CurrentShaderPass].Apply();

			GraphicsDevice.DrawPrimitives( PrimitiveType.TriangleStrip, frame_index * 4, 2 );
		}

		/// <summary>
		/// Draws the first quad of the bound buffer, using whatever SpriteFlip was last set.
		/// </summary>
		public override void DrawBackground( int x, int y )
		{
			CurrentShader.Parameters["SpritePosition"].SetValue( new Vector2( x, y ) );
			CurrentShader.Techniques[0].Passes[CurrentShaderPass].Apply();

			GraphicsDevice.DrawPrimitives( PrimitiveType.TriangleStrip, 0, 2 );
		}

		/// <summary>
		/// Tiles are drawn as a triangle list with 6 vertices per tile and no sharing: 10 tiles
		/// draw 20 triangles from vertices 0 to 59. SpriteFlip is reset first so that an earlier
		/// DrawFrame's flip doesn't carry over.
		/// </summary>
		public override void DrawTileSheet( int x, int y, int num_tiles )
		{
			CurrentShader.Parameters["SpriteFlip"].SetValue( new Vector4( 0,0,1,1 ) );
			CurrentShader.Parameters["SpritePosition"].SetValue( new Vector2( x, y ) );
			CurrentShader.Techniques[0].Passes[CurrentShaderPass].Apply();

			GraphicsDevice.DrawPrimitives( PrimitiveType.TriangleList, 0, num_tiles * 2 );
		}

		/// <summary>
		/// Expects SetShader(Line) or SetShader(Quad) first, so that LineShader and
		/// LineVertexBuffer are bound. The normal is the direction turned a quarter and scaled to
		/// width: from (0, 0) to (10, 0) with width 2 gives direction (10, 0), length 10 and normal
		/// (0, -2). Equal endpoints give length 0, and the 0 / 0 divisions make the normal NaN.
		/// </summary>
		public override void DrawLine( int x1, int y1, int x2, int y2, float width )
		{
			float fx1 = (float)x1;
			float fy1 = (float)y1;
			float fx2 = (float)x2;
			float fy2 = (float)y2;

			float dx = fx2-fx1;
			float dy = fy2-fy1;

			float length = (float)Math.Sqrt( dx * dx + dy * dy );
			float nx = dy / length * width;
			float ny = -dx / length * width;
			CurrentShader.Parameters["LineDirection"].SetValue( new Vector2( dx, dy ) );
			CurrentShader.Parameters["LineNormal"].SetValue( new Vector2( nx, ny ) );
			CurrentShader.Parameters["LineBasePosition"].SetValue( new Vector4( fx1, fy1, 0.0f, 1.0f ) );
			CurrentShader.Techniques[0].Passes[CurrentShaderPass].Apply();

			// Alpha Blend
			GraphicsDevice.DrawPrimitives( PrimitiveType.TriangleStrip, 0, 2 );
		}

		/// <summary>
		/// Four separate line draws in the order top, right, bottom, left, each with the same
		/// width.
		/// </summary>
		public override void DrawRectangle( int x1, int y1, int x2, int y2, float width )
		{
			DrawLine( x1, y1, x2, y1, width );
			DrawLine( x2, y1, x2, y2, width );
			DrawLine( x2, y2, x1, y2, width );
			DrawLine( x1, y2, x1, y1, width );
		}

		/// <summary>
		/// Fills the rectangle as a thick vertical line: the base is the midpoint of the top edge,
		/// the direction runs down the height, and the normal is half the width. Example: corners
		/// (30, 60) and (10, 20) give base (20, 20), direction (0, 40) and normal (10, 0). Because
		/// of Min and Max, the corners may come in any order.
		/// </summary>
		public override void DrawQuad( int x1, int y1, int x2, int y2 )
		{
			float xmin = System.Math.Min( x1, x2 );
			float ymin = System.Math.Min( y1, y2 );
			float xmax = System.Math.Max( x1, x2 );
			float ymax = System.Math.Max( y1, y2 );
			CurrentShader.Parameters["LineDirection"].SetValue( new Vector2( 0.0f, ymax - ymin ) );
			CurrentShader.Parameters["LineNormal"].SetValue( new Vector2( ( xmax - xmin ) / 2.0f, 0.0f ) );
			CurrentShader.Parameters["LineBasePosition"].SetValue( new Vector4( ( xmax + xmin ) / 2.0f, ymin, 0.0f, 1.0f ) );
			CurrentShader.Techniques[0].Passes[CurrentShaderPass].Apply();

			// Alpha Blend
			GraphicsDevice.DrawPrimitives( PrimitiveType.TriangleStrip, 0, 2 );
		}

		/// <summary>
		/// Fonts are made at four times their drawn size. DrawText divides its glyph scale by this
		/// factor, and GetTextDimensions divides its measurements by it.
		/// </summary>
		public const float FontUpsample = 4.0f;

		/// <summary>
		/// Any font type other than Dialog and Goal falls back to DialogFont.
		/// </summary>
		public SpriteFont GetFont( FontType font )
		{
			switch( font )
			{
				case FontType.Dialog:		return DialogFont;
				case FontType.Goal:			return GoalFont;
			}
			return DialogFont;
		}

		/// <summary>
		/// Draws a black copy one unit down and right, then the colored text on top, both in one
		/// Immediate batch so they come out in that order. Positions scale by FontScaleX and
		/// FontScaleY, and glyphs by FontScaleX / FontUpsample: FontScaleX = 2 gives a glyph scale
		/// of 0.5. The batch sets its own blend, sampler, depth and rasterizer states on the
		/// device.
		/// </summary>
		public override void DrawText( int x, int y, float r, float g, float b, float alpha, string text, FontType font )
		{
			SpriteBatch.Begin( SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone );
			float font_scale = FontScaleX / FontUpsample;
			Vector2 xy1		= new Vector2(  x     * FontScaleX,  y     * FontScaleY );
			Vector2 xy2		= new Vector2( (x+1) * FontScaleX, (y+1) * FontScaleY );
			SpriteBatch.DrawString( GetFont( font ), text, xy2, new Color( 0.0f,0.0f,0.0f,alpha ), 0.0f, new Vector2( 0.0f, 0.0f ), font_scale, SpriteEffects.None, 0.0f );
			SpriteBatch.DrawString( GetFont( font ), text, xy1, new Color( r,g,b,alpha ),         0.0f, new Vector2( 0.0f, 0.0f ), font_scale, SpriteEffects.None, 0.0f );
			SpriteBatch.End();
		}

		/// <summary>
		/// Returns the width of every prefix of the text rather than of each character:
		/// dimensions[i] is the width of text[0..i] divided by FontUpsample, so for "ab" entry 1
		/// holds the width of both letters. height is the tallest prefix measured, and an empty
		/// string gives an empty array with height 0. Each prefix is measured from the start, so
		/// the work grows with the square of the length.
		/// </summary>
		public override int [] GetTextDimensions( string text, FontType font, out int height )
		{
			int len = text.Length;
			int [] dimensions = new int[len];
			StringBuilder builder = new StringBuilder( len );
			SpriteFont f = GetFont( font );
			height = 0;
			for( int i=0; i<len; ++i )
			{
				builder.Append( text[i] );
				Vector2 dim = f.MeasureString( builder );
				dimensions[i] = ( int )( dim.X / FontUpsample );
				height = Math.Max( height, ( int )( dim.Y / FontUpsample ) );
			}
			return dimensions;
		}

		/// <summary>
		/// Adds one entry per adapter display mode, in adapter order, with no merging of repeated
		/// sizes. Only Width and Height come from the mode; each entry goes to
		/// Resolution.FindOverlapForResolution by ref before it is added.
		/// </summary>
		public override List<ResolutionInfo> GetAllResolutions()
		{
			List<ResolutionInfo> list = new List<ResolutionInfo>();
			foreach( DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes )
			{
				ResolutionInfo res_info = new ResolutionInfo();
				res_info.Width	= mode.Width;
				res_info.Height	= mode.Height;
				Resolution.FindOverlapForResolution( ref res_info );
				list.Add( res_info );
			}
			return list;
		}

		public override void PlaySong( string song_path )
		{
			FrameworkDispatcher.Update();

			// The path is resolved against the current directory. A missing file returns without
			// stopping the playing song or changing SongHash.
			string full_path = ConvertPath( Environment.CurrentDirectory + "\\" + song_path );
			if( !File.Exists( full_path ) )
				return;

			// Song is built through its non-public instance constructor taking (string, string,
			// int), given a fixed name, the full path and 0. If no such constructor exists,
			// GetConstructor returns null and the Invoke call throws.
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			Type[] types = { 	typeof( string ),
								typeof( string ),
								typeof( int ) };
			ConstructorInfo constructorInfoObj = typeof( Song ).GetConstructor( flags, null, types, null );

			object[] parameters = new object[] { "name", full_path, 0 };
			Song song = ( Song )constructorInfoObj.Invoke( parameters );
			// The song repeats until another plays. Its volume is its own level times SongVolume,
			// for example 0.8 * 0.5 = 0.4; SongHash is kept so that SetSongVolume can recompute
			// this.
			MediaPlayer.Play( song );
			MediaPlayer.IsRepeating = true;

			SongHash = SpriteHash.FileNameHash( song_path );
			float level = SoundManager.GetLevel( SongHash ) * SongVolume;
			MediaPlayer.Volume = level;
		}

		public override void SetSongVolume( float volume )
		{
			// Until a song has started, the volume is only stored; PlaySong applies it.
			SongVolume = volume;
			if( SongHash != 0 )
			{
				MediaPlayer.Volume = SoundManager.GetLevel( SongHash ) * SongVolume;
			}
		}

		public override string GetPlatformName()
		{
			return "Xbox";
		}

		/// <summary>
		/// Returns at once; cb runs later on a thread-pool thread with o as its argument.
		/// </summary>
		public override void QueueWorker( WaitCallback cb, Object o )
		{
			ThreadPool.QueueUserWorkItem( cb, o );
		}

		public override string ConvertPath( string inp )
		{
			// Stored paths use backslashes; this system's separator may differ.
			return inp.Replace( '\\', Path.DirectorySeparatorChar );
		}

		/// <summary>
		/// Each file helper below passes its path through ConvertPath first, so callers can keep
		/// backslash paths.
		/// </summary>
		public override byte [] ReadAllBytes( string input_path )
		{
			return File.ReadAllBytes( ConvertPath( input_path ) );
		}

		public override string ReadAllText( string input_path )
		{
			return File.ReadAllText( ConvertPath( input_path ) );
		}

		public override string [] ReadAllLines( string input_path )
		{
			return File.ReadAllLines( ConvertPath( input_path ) );
		}

		public override StreamReader OpenText( string input_path )
		{
			return File.OpenText( ConvertPath( input_path ) );
		}

		/// <summary>
		/// The caller owns the returned stream and must close it, as LoadTexture does.
		/// </summary>
		public override Stream OpenBinary( string input_path )
		{
			return File.OpenRead( ConvertPath( input_path ) );
		}

		/// <summary>
		/// Polls gamepad one, keyboard, mouse and touch once per call and maps them onto the shared
		/// Input flags. For each action, the held flag follows the current state, and the Pressed
		/// flag is true only on the first call where the action is held. Held on two calls in a
		/// row, Pressed reads true and then false; a release clears both flags. Calling this more
		/// than once per frame would clear a Pressed flag before the game reads it.
		/// </summary>
		public override void UpdateInput()
		{
			GamePadState pad			= GamePad.GetState(PlayerIndex.One);
			KeyboardState keyboard		= Keyboard.GetState();
			MouseState mouse			= Mouse.GetState();
			TouchCollection touch		= TouchPanel.GetState();

			if( keyboard.IsKeyDown( Keys.Space ) || keyboard.IsKeyDown( Keys.H ) || pad.Buttons.A == ButtonState.Pressed )
			{
			    Input.JumpPressed = !Input.Jump;
			    Input.Jump = true;
			}
			else
			{
			    Input.Jump = false;
			    Input.JumpPressed = false;
			}

			// HasFlag(ButtonState.Pressed) is true exactly when the button is down, since Released
			// is 0 and Pressed is 1. The right button picks up here and the left button drops
			// below.
			if( mouse.RightButton.HasFlag( ButtonState.Pressed ) || keyboard.IsKeyDown( Keys.J ) || pad.Buttons.X == ButtonState.Pressed )
			{
			    Input.PickupPressed = !Input.Pickup;
			    Input.Pickup = true;
			}
			else
			{
			    Input.Pickup = false;
			    Input.PickupPressed = false;
			}

			if( mouse.LeftButton.HasFlag( ButtonState.Pressed ) || keyboard.IsKeyDown( Keys.L ) || pad.Buttons.Y == ButtonState.Pressed )
			{
			    Input.DropPressed = !Input.Drop;
			    Input.Drop = true;
			}
			else
			{
			    Input.Drop = false;
			    Input.DropPressed = false;
			}

			if( keyboard.IsKeyDown( Keys.K ) || pad.Buttons.B == ButtonState.Pressed )				
			{
			    Input.OperatorPressed = !Input.Operator;
			    Input.Operator = true;
			}
			else
			{
			    Input.Operator = false;
			    Input.OperatorPressed = false;
			}

			// The horizontal stick needs only 0.2 of deflection while the vertical needs 0.8, so a
			// diagonal push registers as left or right well before it registers as crouch or up.
			if( keyboard.IsKeyDown( Keys.A ) || pad.ThumbSticks.Left.X < -0.2f )
			{
			    Input.LeftPressed = !Input.Left;
			    Input.Left = true;
			}
			else
			{
			    Input.Left = false;
			    Input.LeftPressed = false;
			}

			if( keyboard.IsKeyDown( Keys.D ) || (pad.ThumbSticks.Left.X > 0.2f) )
			{
			    Input.RightPressed = !Input.Right;
			    Input.Right = true;
			}
			else
			{
			    Input.Right = false;
			    Input.RightPressed = false;
			}

			if( keyboard.IsKeyDown( Keys.S ) || (pad.ThumbSticks.Left.Y < -0.8f) )
			{
			    Input.CrouchPressed = !Input.Crouch;
			    Input.Crouch = true;
			}
			else
			{
			    Input.Crouch = false;
			    Input.CrouchPressed = false;
			}

			if( keyboard.IsKeyDown( Keys.W ) || (pad.ThumbSticks.Left.Y > 0.8f) )
			{
			    Input.UpPressed = !Input.Up;
			    Input.Up = true;
			}
			else
			{
			    Input.Up = false;
			    Input.UpPressed = false;
			}

			// Any active touch point also counts as Reset.
			if( keyboard.IsKeyDown( Keys.P ) || (pad.Buttons.RightShoulder == ButtonState.Pressed) || touch.Count > 0 )
			{
			    Input.ResetPressed = !Input.Reset;
			    Input.Reset = true;
			}
			else
			{
			    Input.Reset = false;
			    Input.ResetPressed = false;
			}

		}
	}
}
