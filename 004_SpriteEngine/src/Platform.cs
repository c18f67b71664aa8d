using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace SpriteEngine
{
    /// <summary>
    /// Everything the engine needs from the host for textures, sound, drawing, text and files.
    /// Handles are opaque objects owned by the platform.
    /// </summary>
    public interface Platform
    {
        /// <summary>
        /// Returns raw data that may be loaded off the main thread; CreateTexture turns it into a
        /// usable texture.
        /// </summary>
        object LoadTexture(string texture_path);
        object CreateTexture(object texture_data);
        void BindTexture(object texture);
        void BindDefaultTexture();

        int GetTextureWidth(object texture);
        int GetTextureHeight(object texture);

        void DestroyTexture(object texture);

        object CreateVertexBuffer(float[] positions, float[] texcoords, int verts);
        object CreateQuadVertexBuffer(int x, int y, int w, int h, int tx, int ty, int texture_width, int texture_height, byte flags);
        void BindVertexBuffer(object buffer);
        void DestroyVertexBuffer(object buffer);

        object LoadSoundEffect(string sound_effect_path);
        object CreateSoundEffect(object sound_effect_data);
        /// <summary>
        /// Volume and pan come from SoundManager, which yields volume from 0 to 1 and pan of about
        /// plus or minus 0.5.
        /// </summary>
        void PlaySoundEffect(object sound_effect, float volume, float pan);
        void DestroySoundEffect(object sound_effect);

        void SetShader(Shader shader);
        void SetShaderColor(float r, float g, float b, float alpha);

        void DrawFrame(int x, int y, float x_scale, float x_offset, float y_scale, float y_offset, int frame_index);
        void DrawTileSheet(int x, int y, int num_tiles);
        void DrawBackground(int x, int y);
        void DrawLine(int x1, int y1, int x2, int y2, float width);
        void DrawQuad(int x1, int y1, int x2, int y2);

        void DrawText(int x, int y, float r, float g, float b, float alpha, string text, FontType font);
        int[] GetTextDimensions(string text, FontType font, out int height);

        List<ResolutionInfo> GetAllResolutions();

        void PlaySong(string song_name);
        void SetSongVolume(float volume);

        string GetPlatformName();
        /// <summary>
        /// Queues background work for the host to run.
        /// </summary>
        void QueueWorker(WaitCallback cb, object o);

        byte[] ReadAllBytes(string input_path);
        string ReadAllText(string input_path);
        /// <summary>
        /// SoundManager reads the mixer file through this, so the platform decides where files are
        /// found.
        /// </summary>
        string[] ReadAllLines(string input_path);
        StreamReader OpenText(string input_path);
        Stream OpenBinary(string input_path);
    }
}
