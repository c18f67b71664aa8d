/*
 * Fades background music in and out and switches songs through a fade. FadeToSong and FadeOut only
 * set the state. Update, called repeatedly, moves FadeVal in steps and pushes it to the platform
 * volume; when a fade out reaches silence, it starts any queued song and fades it in. CurSong
 * holds the hash of the current song's name, and 0 means no song.
 */
namespace SpriteEngine
{
    public static class MusicManager
    {
        public enum FadeState
        {
            None,
            FadeIn,
            FadeOut
        };

        private const float FadeTime = 3.0f; // how long to fade in/out
        private const float FadeUpdateInterval = 0.1f;
        /// <summary>
        /// Number of Update calls between fade steps. FadeVal moves by FadeUpdateInterval per step,
        /// so a full fade between 1 and 0 takes about ten steps, roughly 180 calls.
        /// </summary>
        private const int FadeUpdateFrames = 18;

        public static bool NextSongQueued;
        public static string NextSongName;
        public static int CurSong;
        public static FadeState State;
        /// <summary>
        /// Shared by fade in and fade out and not reset when the direction changes.
        /// </summary>
        public static int FadeFrames = 0;
        public static float FadeVal = 0.0f;

        public static void FadeToSong(string song_name)
        {
            if (song_name == null || song_name.Length == 0)
            {
                FadeOut();
            }
            else
            {
                int hash = song_name.GetHashCode();
                // Asking for the song already playing only resumes fading in, also from a fade
                // out, and cancels any queued switch, so it never restarts.
                if (CurSong == hash)
                {
                    if (FadeVal < 1.0f || State == FadeState.FadeOut)
                    {
                        State = FadeState.FadeIn;
                    }
                    NextSongQueued = false;
                }
                else
                {
                    // A different song waits for the current one to fade out; Update starts it
                    // once FadeVal reaches 0.
                    NextSongName = song_name;
                    NextSongQueued = true;
                    State = FadeState.FadeOut;
                }
            }
        }

        // fade down and stop looping
        public static void FadeOut()
        {
            // Nothing happens when no song is playing or fading. Otherwise any queued song is
            // dropped, so the music just goes silent.
            if(State != FadeState.None || FadeVal != 0.0f)
            {
                State = FadeState.FadeOut;
                NextSongQueued = false;
            }
        }

        /// <summary>
        /// Switches immediately at full volume without a fade and cancels any queued song; an empty
        /// name silences the music and clears CurSong.
        /// </summary>
        public static void PlaySongNow(Platform platform, string song_name)
        {
            if (song_name == null || song_name.Length == 0)
            {
                platform.SetSongVolume(0.0f);
                NextSongQueued = false;
                CurSong = 0;
                FadeVal = 0.0f;
                State = FadeState.None;
            }
            else
            {
                platform.PlaySong(song_name);
                platform.SetSongVolume(1.0f);
                NextSongQueued = false;
                CurSong = song_name.GetHashCode();
                FadeVal = 1.0f;
                State = FadeState.None;
            }
        }

        public static void Update(Platform platform)
        {
            switch(State)
            {
                case FadeState.None:
                    break;

                case FadeState.FadeIn:

                    FadeFrames++;
                    if(FadeFrames >= FadeUpdateFrames)
                    {
                        FadeFrames = 0;

                        FadeVal += FadeUpdateInterval;
                        if (FadeVal >= 1.0f)
                        {
                            FadeVal = 1.0f;
                            State = FadeState.None;
                        }
                    }
                    // During fade in the volume is set on every call, while fade out below sets it
                    // only when a step happens.
                    platform.SetSongVolume(FadeVal);
                    break;

                case FadeState.FadeOut:

                    FadeFrames++;
                    if (FadeFrames >= FadeUpdateFrames)
                    {
                        FadeFrames = 0;

                        FadeVal -= FadeUpdateInterval;
                        if (FadeVal <= 0.0f)
                        {
                            // Example: the current song is at 1.0 and FadeToSong names another
                            // song. After about ten steps FadeVal reaches 0, and the new song
                            // starts at volume 0 and fades back in the same way.
                            if (NextSongQueued)
                            {
                                NextSongQueued = false;
                                CurSong = NextSongName.GetHashCode();
                                platform.PlaySong(NextSongName);
                                State = FadeState.FadeIn;
                            }
                            else
                            {
                                State = FadeState.None;
                                CurSong = 0;
                            }

                            FadeVal = 0.0f;
                        }
                        platform.SetSongVolume(FadeVal);
                    }
                    break;
            }
        }
    }
}
