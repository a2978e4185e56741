// Stand-in for CocosDenshion's audio engine: it keeps the music's state and both volumes, reads
// no sound file and plays nothing, and writes a line to standard output for each sound that it
// would play, pause, resume or stop.
using System;
using System.Globalization;

namespace CocosDenshion
{
    public enum MusicState
    {
        Stopped,
        Playing,
        Paused
    }

    public class CCSimpleAudioEngine
    {
        public static CCSimpleAudioEngine SharedEngine { get; internal set; } = new CCSimpleAudioEngine();

        public string BackgroundMusic { get; private set; }
        public bool BackgroundMusicLoops { get; private set; }
        public MusicState BackgroundMusicState { get; private set; }
        public float BackgroundMusicVolume { get; set; } = 1;
        public float EffectsVolume { get; set; } = 1;

        /// <summary>No file is read, so there is nothing to load ahead.</summary>
        public void PreloadBackgroundMusic(string name)
        {
        }

        public void PreloadEffect(string name)
        {
        }

        public void PlayBackgroundMusic(string name, bool loop)
        {
            BackgroundMusic = name;
            BackgroundMusicLoops = loop;
            SetMusicState(MusicState.Playing, loop ? "plays, looping," : "plays");
        }

        public void PauseBackgroundMusic()
        {
            if (BackgroundMusicState == MusicState.Playing)
                SetMusicState(MusicState.Paused, "pauses");
        }

        public void ResumeBackgroundMusic()
        {
            if (BackgroundMusicState == MusicState.Paused)
                SetMusicState(MusicState.Playing, "resumes");
        }

        public void StopBackgroundMusic()
        {
            if (BackgroundMusicState != MusicState.Stopped)
                SetMusicState(MusicState.Stopped, "stops");
        }

        public void PlayEffect(string name)
        {
            Write("effect " + name + " plays", EffectsVolume);
        }

        void SetMusicState(MusicState state, string change)
        {
            BackgroundMusicState = state;
            Write("music " + BackgroundMusic + " " + change, BackgroundMusicVolume);
        }

        static void Write(string sound, float volume)
        {
            Console.WriteLine("[audio] " + sound + " at volume " + volume.ToString(CultureInfo.InvariantCulture));
        }
    }
}
