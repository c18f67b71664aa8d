/*
 * Abstract backend through which the engine loads and draws textures, plays sounds and music,
 * reads files, queues work and polls input. Textures, vertex buffers and sound effects come back
 * as opaque objects, which the engine only hands back to the matching Bind, Draw, Play and Destroy
 * calls. TextureAsset uses the texture calls in order: LoadTexture for file data, CreateTexture on
 * that data, the width and height queries, and DestroyTexture on release.
 */
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace SpriteEngine
{
    public abstract class Platform
    {
        public abstract object LoadTexture(string texture_path);
        /// <summary>
        /// Receives what LoadTexture returned; TextureAsset then reads the size from the created
        /// texture.
        /// </summary>
        public abstract object CreateTexture(object texture_data);
        public abstract void BindTexture(object texture);
        public abstract void BindDefaultTexture();

        public abstract int GetTextureWidth(object texture);
        public abstract int GetTextureHeight(object texture);

        public abstract void DestroyTexture(object texture);

        public abstract object CreateVertexBuffer(float[] positions, float[] texcoords, int verts);
        public abstract object CreateQuadVertexBuffer(int x, int y, int w, int h, int tx, int ty, int texture_width, int texture_height, byte flags);
        public abstract void BindVertexBuffer(object buffer);
        public abstract void DestroyVertexBuffer(object buffer);

        public abstract object LoadSoundEffect(string sound_effect_path);
        public abstract object CreateSoundEffect(object sound_effect_data);
        /// <summary>
        /// EntityAsset passes volume as distance attenuation in 0 to 1 times the mixer level, and
        /// pan from SoundManager.GetPanAndAttenuation, which is at most 0.7 either way.
        /// </summary>
        public abstract void PlaySoundEffect(object sound_effect, float volume, float pan);
        public abstract void DestroySoundEffect(object sound_effect);

        public abstract void SetShader(Shader shader);
        public abstract void SetShaderColor(float r, float g, float b, float alpha);

        public abstract void DrawFrame(int x, int y, float x_scale, float x_offset, float y_scale, float y_offset, int frame_index);
        public abstract void DrawTileSheet(int x, int y, int num_tiles);
        public abstract void DrawBackground(int x, int y);
        public abstract void DrawLine(int x1, int y1, int x2, int y2, float width);
        /// <summary>
        /// Takes two corners; DrawEntityMoveBox passes end corners one past the box's end values.
        /// </summary>
        public abstract void DrawQuad(int x1, int y1, int x2, int y2);
        public abstract void DrawRectangle(int x1, int y1, int x2, int y2, float width);

        public abstract void DrawText(int x, int y, float r, float g, float b, float alpha, string text, FontType font);
        public abstract int[] GetTextDimensions(string text, FontType font, out int height);

        public abstract List<ResolutionInfo> GetAllResolutions();

        public abstract void PlaySong(string song_name);
        public abstract void SetSongVolume(float volume);

        public abstract string GetPlatformName();
        /// <summary>
        /// Takes a System.Threading.WaitCallback and the state object to pass to it.
        /// </summary>
        public abstract void QueueWorker(WaitCallback cb, object o);

        public abstract byte[] ReadAllBytes(string input_path);
        public abstract string ReadAllText(string input_path);
        public abstract string[] ReadAllLines(string input_path);
        public abstract StreamReader OpenText(string input_path);
        public abstract Stream OpenBinary(string input_path);

        /// <summary>
        /// Turns a stored path (backslash separated) into one this system opens.
        /// </summary>
        public abstract string ConvertPath(string input_path);
        public abstract void UpdateInput();
    }
}
