/*
 * A menu layer that shows the background, logo, a bobbing monster, the saved best score, a play
 * button and an audio toggle. The constructor reads AppSettings once for the best score and the
 * audio state. The toggle writes the new state back to AppSettings. Play slides the elements away
 * and, after a delay, replaces the scene with GameScene. A 30 Hz update rebuilds the score label
 * whenever AppDelegate.GameResumed is set.
 */
using CocosDenshion;
using Cocos2D;
using Microsoft.Xna.Framework.Input;
using Sakuru.Settings;

namespace Sakuru.Scenes
{
    public class MainMenuScene : CCLayer
    {
        public CCSprite Background;
        public CCSprite Title;
        public CCSprite Monster;
        public CCLabelTTF BestScore;
        public CCMenu MainMenu;
        public CCMenu AudioMenu;
        public bool IsAudioEnabled;
        public AppSettings Settings;

        private int bestScore;

        public MainMenuScene()
        {
            // The best score is cached in bestScore. The saved audio flag picks the button image
            // and decides whether music starts.
            Settings = new AppSettings();
            bestScore = Settings.BestScore;

            Background = new CCSprite("background/game_background");
            
            Title = new CCSprite("sprite/sakuru_logo");

            Monster = new CCSprite("sprite/main_monster");

            var playGameItem = new CCMenuItemImage("button/start_button", "button/start_button", PlayGameItemPressed);

            var removeAdItem = new CCMenuItemImage("button/hate_ads_monster", "button/hate_ads_monster", RemoveAdItemPressed);

            var audioItem = new CCMenuItemImage("button/audio_on_button", "button/audio_on_button", AudioItemPressed);
            IsAudioEnabled = Settings.IsAudioEnabled;
            if (!IsAudioEnabled)
                audioItem.NormalImage = new CCSprite("button/audio_off_button");

            // InvariantCulture formats the score the same under every device locale.
            BestScore = new CCLabelTTF(bestScore.ToString(System.Globalization.CultureInfo.InvariantCulture), "MarkerFelt", 64.0f);
            BestScore.AnchorPoint = CCPoint.AnchorMiddle;
            BestScore.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2 - 40.0f);

            MainMenu = new CCMenu(playGameItem);

            AudioMenu = new CCMenu(audioItem);

            Background.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2 - 309.7f);
            Title.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2 + 48.9f);
            MainMenu.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2 - 163.0f);
            AudioMenu.Position = new CCPoint(56.0f, 114.1f);
            Monster.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight - 171.15f);

            AddChild(Background);
            AddChild(Title);
            AddChild(MainMenu);
            AddChild(AudioMenu);
            AddChild(Monster);
            AddChild(BestScore);
            // The monster rises 32.6 and comes back over 6 s per cycle, with no net drift, until
            // PlayGameItemPressed stops it.
            Monster.RunAction(new CCRepeatForever(new CCSequence(new CCMoveBy(3.0f, new CCPoint(0, 32.6f)), new CCMoveBy(3.0f, new CCPoint(0, -32.6f)))));

				// With audio off, music is not started and effect volume is zeroed, matching the
				// off branch of AudioItemPressed.
				if (IsAudioEnabled)
					CCSimpleAudioEngine.SharedEngine.PlayBackgroundMusic ("bgm/game", true);
				else
					CCSimpleAudioEngine.SharedEngine.EffectsVolume = 0.0f;

            Schedule(UpdateMainMenu, 1.0f/30.0f);
        }

        public void UpdateMainMenu(float dt)
        {
            // Clearing the shared static flag first makes the rebuild run once per resume. The new
            // label uses the cached bestScore; Settings is not reread.
            if (AppDelegate.GameResumed)
            {
                AppDelegate.GameResumed = false;
                RemoveChild(BestScore, true);
                BestScore = new CCLabelTTF(bestScore.ToString(System.Globalization.CultureInfo.InvariantCulture), "MarkerFelt", 64.0f);
                BestScore.AnchorPoint = CCPoint.AnchorMiddle;
                BestScore.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2 - 65.2f);
                AddChild(BestScore);
            }
        }
        void RemoveAdItemPressed(object menuItem)
        {
        }

        void AudioItemPressed(object menuItem)
        {
            // The menu passes in the pressed item. In this code only the audio button is wired to
            // this handler.
            var audioButton = (CCMenuItemImage) menuItem;

            if (IsAudioEnabled)
            {
                IsAudioEnabled = false;
                audioButton.NormalImage = new CCSprite("button/audio_off_button");
                CCSimpleAudioEngine.SharedEngine.StopBackgroundMusic();
                CCSimpleAudioEngine.SharedEngine.EffectsVolume = 0.0f;
                CCSimpleAudioEngine.SharedEngine.BackgroundMusicVolume = 0.0f;
            }
            else
            {
                IsAudioEnabled = true;
                audioButton.NormalImage = new CCSprite("button/audio_on_button");
                CCSimpleAudioEngine.SharedEngine.PlayBackgroundMusic("bgm/game", true);
                CCSimpleAudioEngine.SharedEngine.EffectsVolume = 1.0f;
                CCSimpleAudioEngine.SharedEngine.BackgroundMusicVolume = 1.0f;
            }

            // The state is saved on every toggle, so the next MainMenuScene starts with it.
            Settings.IsAudioEnabled = IsAudioEnabled;
            Settings.SaveSettings();
        }

        void PlayGameItemPressed(object obj)
        {
            // Stops the endless bob first; otherwise the repeating moves would keep acting
            // alongside the CCMoveTo below.
            Monster.StopAllActions();
            AudioMenu.RunAction(new CCMoveTo(1.0f, new CCPoint(-56.0f, AudioMenu.Position.Y)));
            Monster.RunAction(new CCMoveTo(1.0f, new CCPoint(Monster.Position.X, 1141.0f)));
            Title.RunAction(new CCMoveTo(1.0f, new CCPoint(Title.Position.X, 1141.0f)));
            MainMenu.RunAction(new CCMoveTo(1.0f, new CCPoint(MainMenu.Position.X, 1141.0f)));
            Background.RunAction(new CCMoveTo(1.0f, new CCPoint(Background.Position.X, 586.8f)));
            BestScore.RunAction(new CCFadeOut(1.0f));
            IsAudioEnabled = true;
            // All moves last 1 s, so the 1.5 s delay lets them finish before the scene is swapped.
            ScheduleOnce(MakeTransition, 1.5f);
        }

        public void MakeTransition(float dt)
        {
            CCDirector.SharedDirector.ReplaceScene(GameScene.Scene());
        }

        public static CCScene Scene()
        {
            // Wraps a new menu layer in a scene the director can run or switch to.
            var scene = new CCScene();

            var layer = new MainMenuScene();

            // add layer as a child to scene
            scene.AddChild(layer);

            return scene;
        }
    }
}
