// Stand-in for XNA 4's audio and media (Microsoft.Xna.Framework.Audio and Media): nothing is
// played; sound data is read and the player keeps its settings.
using System;
using System.IO;

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        public static void Update() { }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect : IDisposable
    {
        byte[] m_data;

        public static SoundEffect FromStream(Stream stream)
        {
            MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            SoundEffect sound_effect = new SoundEffect();
            sound_effect.m_data = memory.ToArray();
            return sound_effect;
        }

        public bool Play(float volume, float pitch, float pan) { return true; }
        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Song
    {
        public readonly string Name;
        readonly string m_file_name;

        /// <summary>WinPlatform.PlaySong finds this constructor by reflection.</summary>
        Song(string name, string file_name, int duration) { Name = name; m_file_name = file_name; }
    }

    public static class MediaPlayer
    {
        static Song s_song;

        public static float Volume = 1.0f;
        public static bool IsRepeating;

        public static void Play(Song song) { s_song = song; }
    }
}
