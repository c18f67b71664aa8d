/*
 * Draws one texture as a full-screen background layer of a map. The overrides carry the image path
 * for editing, Initialize takes a reference to that texture, and Draw builds a screen-sized quad
 * the first time and rebuilds it whenever the resolution changes. Draw does nothing until the
 * texture has loaded. Destroy releases the texture reference and any vertex buffer that was
 * created.
 */
using SpriteEngine;
using System.ComponentModel;

namespace SpriteGame
{
	/// <summary>
	/// ExpandableObjectConverter lets a property grid show these overrides as an expandable nested
	/// object.
	/// </summary>
	[TypeConverterAttribute( typeof( ExpandableObjectConverter ) )]
	public class FullscreenTextureMapEffectOverrides : MapEffectOverrides
	{
		private string m_image_file;

		[TypeConverterAttribute( typeof( TextureTypeConverter ) )]
		public string ImageFile { get { return m_image_file; } set { m_image_file = value; } }
	}

	public class FullscreenTextureMapEffect : MapEffect
	{
		private AssetGameplayReference<TextureAsset> m_image;
		private object m_vertex_buffer;

		public void Initialize( Map map, Platform platform, object overrides )
		{
			FullscreenTextureMapEffectOverrides props = overrides as FullscreenTextureMapEffectOverrides;

			m_image.CreateReference( platform, props.ImageFile );
		}

		public void Destroy( Map map, Platform platform )
		{
			m_image.DestroyReference();

			if( m_vertex_buffer != null )
			{
				platform.DestroyVertexBuffer( m_vertex_buffer );
			}
		}

		public void Update( Map map, Platform platform )
		{

		}

		private int m_vertex_buffer_size = 0;
		public void Draw( Map map, int camera_x, int camera_y, int res_width, int res_height, Platform platform )
		{
			TextureAsset asset = m_image.GetAsset();
			if ( !asset.SuccessfullyLoaded )
			{
				return;
			}

			// Packs height into the high 16 bits and width into the low bits, so 1920x1080 gives
			// (1080<<16)+1920 = 70780800; the key stays unique only while the width is below
			// 65536, and its starting value of 0 forces a build on the first draw.
			int new_size = ( res_height << 16 ) + res_width;
			if ( m_vertex_buffer_size != new_size )
			{
				if ( m_vertex_buffer != null )
				{
					platform.DestroyVertexBuffer( m_vertex_buffer );
				}
				// The old buffer is destroyed before being replaced, so only one quad buffer is
				// held at a time.
				m_vertex_buffer = platform.CreateQuadVertexBuffer( 0, 0, res_width, res_height, 0, 0, res_width, res_height, 0 );
				m_vertex_buffer_size = new_size;
			}

			platform.SetShader( Shader.Glow );
			platform.BindVertexBuffer( m_vertex_buffer );
			platform.BindTexture( asset.Texture );
			platform.DrawBackground( camera_x, camera_y );
		}
	}
}
