/*
 * Connects the MonoGame game loop to Cocos2D. The constructor registers this object as the shared
 * application and sets up a portrait display. The launch callback fixes a 640 by 960 design
 * resolution at 60 frames per second, preloads audio, bumps a saved counter and starts the main
 * menu. The background and foreground callbacks first reread the settings, then pause or resume
 * the director and, when audio is enabled, the background music.
 */
using Cocos2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Sakuru.Settings;
using Sakuru.Scenes;
using CocosDenshion;

namespace Sakuru
{
    public class AppDelegate : CCApplication
    {
        AppSettings _settings;
        /// <summary>
        /// Set false when the app goes to the background and true when it returns; this class never
        /// reads it.
        /// </summary>
        public static bool GameResumed = false;

        public AppDelegate(Game game, GraphicsDeviceManager graphics)
            : base(game, graphics)
        {
            s_pSharedApplication = this;
            // With this off, background music is paused and resumed by hand in the two lifecycle
            // overrides below, which check the audio setting first.
            HandleMediaStateAutomatically = false;
            CCDrawManager.InitializeDisplay(game, graphics, DisplayOrientation.Portrait);
            graphics.PreferMultiSampling = true;
        }

        public override bool ApplicationDidFinishLaunching()
        {
            var pDirector = CCDirector.SharedDirector;

            pDirector.SetOpenGlView();
            pDirector.Projection = CCDirectorProjection.Projection2D;

            CCDrawManager.SetDesignResolutionSize(Sakuru.GameWidth, Sakuru.GameHeight, CCResolutionPolicy.ShowAll);
            pDirector.AnimationInterval = 1.0 / 60;

            // Preloading audio, so it doesn't create a delay when playing sfx
            CCSimpleAudioEngine.SharedEngine.PreloadBackgroundMusic ("bgm/game");
            CCSimpleAudioEngine.SharedEngine.PreloadEffect ("sound/Game Hit");

            _settings = new AppSettings ();

            // A negative counter is left as it is and nothing is saved; otherwise 0 becomes 1, for
            // example, and is written at once.
            if (_settings.RateCounter >= 0)
            {
                _settings.RateCounter++;
                _settings.SaveSettings();
            }

            var pScene = MainMenuScene.Scene();
            pDirector.RunWithScene(pScene);

            return true;
        }

        public override void ApplicationDidEnterBackground()
        {
            // if you use SimpleAudioEngine, it must be paused when the application enters the background

            GameResumed = false;
            CCDirector.SharedDirector.Pause();

            // The launch callback may not have run yet, so a null field is filled by a fresh load
            // instead.
            if (_settings == null)
                _settings = new AppSettings ();
            else
                // Read again, since the audio choice may have changed after launch.
                _settings.LoadSettings ();

            if (_settings.IsAudioEnabled)
                CCSimpleAudioEngine.SharedEngine.PauseBackgroundMusic ();
        }

        public override void ApplicationWillEnterForeground()
        {
            // if you use SimpleAudioEngine, it must resume here

            GameResumed = true;
            CCDirector.SharedDirector.Resume();

            if (_settings == null)
                _settings = new AppSettings ();
            else
                _settings.LoadSettings ();

            if (_settings.IsAudioEnabled)
                CCSimpleAudioEngine.SharedEngine.ResumeBackgroundMusic ();
        }
    }
}
