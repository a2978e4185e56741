using System.Linq;
using Cocos2D;
using CocosDenshion;
using Sakuru.Enums;
using Sakuru.Scenes;
using Sakuru.Settings;
using Xunit;

namespace Sakuru.Tests
{
    /// <summary>One test for each job in shared/JOBS.md, played on the device from MainActivity.</summary>
    public class JobTests : GameTest
    {
        [Fact]
        public void LaunchRunsTheMainMenuWithTheBestScoreAndCountsTheLaunch()
        {
            // RateCounter is saved as 3, so reading 4 afterwards shows that one launch added
            // exactly one.
            Save(s => { s.BestScore = 42; s.RateCounter = 3; });

            var device = Launch();
            device.Wait(0.1);

            Assert.Equal("42", Running<MainMenuScene>().BestScore.Text);
            Assert.Contains("CCLabelTTF \"42\" size 64", device.Screen());
            // A new AppSettings reads back what the game saved, as it does in every test here.
            Assert.Equal(4, new AppSettings().RateCounter);
        }

        [Fact]
        public void MainMenuShowsItsItemsWithTheBobbingMonsterAndPlaysMusic()
        {
            var device = Launch();
            var screen = device.Screen();
            // Entries with a position must match the dump's "name (x, y)" form exactly, so a moved
            // button fails here.
            foreach (var texture in new[] { "background/game_background", "sprite/sakuru_logo", "button/start_button (320, 317)", "button/audio_on_button (56, 114.1)", "sprite/main_monster (320, 788.85)" })
                Assert.Contains(texture, screen);
            Assert.Equal(("bgm/game", MusicState.Playing), (CCSimpleAudioEngine.SharedEngine.BackgroundMusic, CCSimpleAudioEngine.SharedEngine.BackgroundMusicState));

            device.Wait(3);
            // Precision 1 compares to one decimal place: after 3 s the monster should be 32.6
            // above its start at 788.85, and after 3 s more back at 788.85.
            Assert.Equal(788.85f + 32.6f, Running<MainMenuScene>().Monster.Position.Y, 1);
            device.Wait(3);
            Assert.Equal(788.85f, Running<MainMenuScene>().Monster.Position.Y, 1);
        }

        /// <summary>Taps the audio button and checks its image, the sound and the saved choice.</summary>
        static void TapAudio(Stubs.Device device, float x, float y, bool on, float musicVolume)
        {
            var audio = CCSimpleAudioEngine.SharedEngine;
            device.Tap(x, y);
            // FormattableString.Invariant prints x and y with a dot, as in 114.1, whatever the
            // culture of the machine running the tests.
            Assert.Contains(System.FormattableString.Invariant($"button/audio_{(on ? "on" : "off")}_button ({x}, {y})"), device.Screen());
            // Off must mean stopped music and effects at volume 0, and on must mean playing music
            // and effects at 1. Music volume is passed in because it differs by screen: the menu
            // caller expects 0 then 1, the pause caller 1 both times.
            Assert.Equal((on ? MusicState.Playing : MusicState.Stopped, on ? 1f : 0f, musicVolume), (audio.BackgroundMusicState, audio.EffectsVolume, audio.BackgroundMusicVolume));
            Assert.Equal(on, new AppSettings().IsAudioEnabled);
        }

        [Fact]
        public void AudioButtonOnTheMainMenuTurnsSoundOffAndOnAndSavesIt()
        {
            var device = Launch();
            // Sound starts on with no settings file, so the first tap turns it off and the second
            // back on.
            TapAudio(device, 56, 114.1f, false, 0);
            TapAudio(device, 56, 114.1f, true, 1);
        }

        [Fact]
        public void StartSlidesTheMenuAwayAndRunsTheGameWithItsHud()
        {
            var device = Launch();
            device.Tap(320, 317);
            // At 1.4 s the logo has slid up to y 1141 while the menu scene still runs; 0.2 s later
            // the game scene has replaced it.
            device.Wait(1.4);
            Assert.Contains("sprite/sakuru_logo (320, 1141)", device.Screen());
            Running<MainMenuScene>();

            device.Wait(0.2);
            Running<GameScene>();
            device.Wait(0.5);
            var screen = device.Screen();
            foreach (var item in new[] { "sprite/lower_btn_bar (292, 927.4)", "button/pause (584, 927.4)", "\"0\" size 24 (56, 927.4)", "\"X 1\" size 18 (320, 927.4)", "sprite/multiplier_circle_1 (320, 928) scale 0.45" })
                Assert.Contains(item, screen);
        }

        [Fact]
        public void FirstPlayTeachesTheDotsOnceAndSavesIt()
        {
            var device = Launch();
            var game = StartGame(device);
            Assert.Equal("tap these guys", game.TutorialTitle.Text);

            // A tap at the first dot's height right away must not count, since the assertion
            // expects DidPlayerTapFirstDot still false.
            device.Tap(320, game.TutorialFirstDot.Position.Y);
            Assert.False(game.DidPlayerTapFirstDot);
            device.Wait(1.5);
            device.Tap(320, 480);
            device.Wait(1.1);
            Assert.Equal("Points vary based on speed and size", game.TutorialTip.Text);
            Assert.Contains("Dot sprite/dot (250, 480) scale 0.25", device.Screen());
            // Both tutorial dots on y 480 are tapped, at x 250 and 390, which brings the Perfect
            // tip.
            device.Tap(250, 480);
            device.Tap(390, 480);
            device.Wait(0.1);
            Assert.Equal("Perfect! You are a master already!", game.TutorialTip.Text);
            device.Wait(1);
            Assert.Equal("One more thing...", game.TutorialTip.Text);
            device.Wait(1);
            Assert.Equal("Watch out for different kinds of dots!", game.TutorialTip.Text);
            // Before the last 1.4 s the tutorial must not be saved yet; only after the tips end
            // does TutorialPlayed become true.
            Assert.False(new AppSettings().TutorialPlayed);
            device.Wait(1.4);
            Assert.True(new AppSettings().TutorialPlayed);

            device.Wait(2);
            Assert.Contains(game.Dots, dot => dot.IsAlive);
            device.Back();
            device.Wait(0.1);
            // Back leads to the menu, and a second start must skip the tutorial, so TutorialTitle
            // is null.
            Assert.Null(StartGame(device).TutorialTitle);
        }

        [Fact]
        public void TappingADotScoresItsValueTimesTheMultiplierAndAMissResetsIt()
        {
            Save(s => s.TutorialPlayed = true);
            var device = Launch();
            var game = StartGame(device);
            // With multiplier 2 a dot worth 7 adds 14 to the score, while
            // ScoreToIncreaseMultiplier grows by the plain 7.
            game.Multiplier = 2;
            // Bombs are excluded because tapping one ends the game.
            var dot = WaitForDot(device, game, d => !d.IsBombActive);

            device.Tap(dot.Position.X, dot.Position.Y);
            Assert.False(dot.IsAlive);
            Assert.Equal(dot.Value * 2, game.Score);
            Assert.Equal(dot.Value, game.ScoreToIncreaseMultiplier);
            device.Wait(0.1);
            Assert.Contains($"\"{dot.Value * 2}\" size 24", device.Screen());

            // (5, 5) lies outside the area where WaitForDot accepts dots, and is used as a miss
            // that must bring back X 1 with no progress.
            device.Tap(5, 5);
            Assert.Equal((1, 0, "X 1"), (game.Multiplier, game.ScoreToIncreaseMultiplier, game.GameMultiplier.Text));
        }

        [Fact]
        public void TappingABombEndsTheGameAndSavesABetterScore()
        {
            Save(s => { s.TutorialPlayed = true; s.BestScore = 5; });
            var device = Launch();
            var game = StartGame(device);
            var bomb = WaitForDot(device, game, d => d.IsBombActive);
            Assert.Equal("sprite/dot_bomb", bomb.Texture.Name);
            // A score of 9 beats the saved best of 5, so game over must save 9.
            game.Score = 9;

            device.Tap(bomb.Position.X, bomb.Position.Y);
            device.Wait(0.6);
            Assert.True(game.IsGameOver);
            var screen = device.Screen();
            foreach (var item in new[] { "sprite/gameover (320, 797)", "button/tryagain_button (320, 317)", "button/quit_button (320, 202.9)", "\"9\" size 96 (320, 634)" })
                Assert.Contains(item, screen);
            Assert.Equal(9, new AppSettings().BestScore);
        }

        [Fact]
        public void TimerDotGrowsChangesColourAndBreaksEveryDotIntoFragments()
        {
            Save(s => s.TutorialPlayed = true);
            var device = Launch();
            var game = StartGame(device);
            var timer = WaitForDot(device, game, d => d.Type == DotType.Timer);
            // The timer dot found must sit at the screen centre, (320, 480).
            Assert.Equal(new CCPoint(320, 480), timer.Position);
            var value = timer.Value;

            // IdleTimer counts down: by 34 the dot must be yellow, and by 4 red, worth 15 more and
            // scaled above 1.
            WaitUntil(device, () => timer.IdleTimer <= 34);
            Assert.Equal((255, 255, 0), (timer.Color.R, timer.Color.G, timer.Color.B));
            WaitUntil(device, () => timer.IdleTimer <= 4);
            Assert.Equal((255, 0, 0), (timer.Color.R, timer.Color.G, timer.Color.B));
            Assert.Equal(value + 15, timer.Value);
            Assert.True(timer.Scale > 1);

            WaitUntil(device, () => timer.Type != DotType.Timer);
            var fragments = game.Dots.Where(d => d.IsAlive).ToList();
            // The timer breaks into 17 fragments at x = 476 - 28·i, from 476 down to 28, with some
            // moving each way.
            Assert.Equal(17, fragments.Count);
            Assert.All(fragments, d => Assert.Equal(DotType.FromExplosive, d.Type));
            Assert.Equal(Enumerable.Range(0, 17).Select(i => 476f - 28 * i), fragments.Select(d => d.Position.X));
            Assert.Contains(fragments, d => d.RateOfMovement > 0);
            Assert.Contains(fragments, d => d.RateOfMovement < 0);
        }

        [Fact]
        public void TryAgainClearsTheGameOverScreenAndStartsAFreshGame()
        {
            Save(s => s.TutorialPlayed = true);
            var device = Launch();
            var game = StartGame(device);
            game.Score = 12;
            // GameOver is called directly, so no bomb has to appear.
            game.GameOver();
            device.Wait(0.6);

            device.Tap(320, 317);
            device.Wait(0.6);
            var screen = device.Screen();
            // 0.6 s after try again, the old HUD still shows 12 while the game-over items slide
            // away, try again to x -140 and the sprite to y 1286; a second later a new GameScene
            // runs with score 0.
            Assert.Contains("\"12\" size 24 (56, 927.4)", screen);
            Assert.Contains("button/tryagain_button (-140, 317)", screen);
            Assert.Contains("sprite/gameover (320, 1286)", screen);
            device.Wait(1);
            var fresh = Running<GameScene>();
            Assert.NotSame(game, fresh);
            Assert.Equal((0, "0"), (fresh.Score, fresh.GameScore.Text));
        }

        [Fact]
        public void PauseFreezesTheGameUntilContinueAndQuitReturnsToTheMenu()
        {
            Save(s => { s.TutorialPlayed = true; s.BestScore = 31; });
            var device = Launch();
            var game = StartGame(device);
            // Idle and Timer dots are excluded so that the position check below has a dot expected
            // to move.
            WaitForDot(device, game, d => d.Type != DotType.Idle && d.Type != DotType.Timer);

            game.Multiplier = 3;
            game.ScoreToIncreaseMultiplier = 5;
            // A timer of 0 would let the multiplier decay on the next update, so (3, 5) unchanged
            // after a second shows the pause holds it.
            game.DecreaseMultiplierTimer = 0;
            device.Tap(584, 927);
            device.Wait(0.6);
            // This tap while paused must not count as a miss that resets the multiplier.
            device.Tap(5, 5);
            var screen = device.Screen();
            foreach (var item in new[] { "button/pause (320, 715.5) scale 3", "button/audio_on_button (320, 480)", "button/continue_button (320, 317)", "button/quit_button (320, 202.9)" })
                Assert.Contains(item, screen);
            var positions = game.Dots.Select(d => d.Position).ToList();
            device.Wait(1);
            Assert.Equal(positions, game.Dots.Select(d => d.Position));
            Assert.Equal((3, 5), (game.Multiplier, game.ScoreToIncreaseMultiplier));

            device.Tap(320, 317);
            device.Wait(0.6);
            Assert.Contains("button/pause (584, 927.4)", device.Screen());
            Assert.NotEqual(positions, game.Dots.Select(d => d.Position));

            device.Tap(584, 927);
            device.Wait(0.6);
            // Quit sits at (320, 202.9) in the dump; 203 falls on it.
            device.Tap(320, 203);
            device.Wait(0.1);
            Assert.Equal("31", Running<MainMenuScene>().BestScore.Text);
        }

        [Fact]
        public void AudioButtonWhilePausedTurnsSoundOffAndOnAndSavesIt()
        {
            Save(s => s.TutorialPlayed = true);
            var device = Launch();
            // Audio is turned off on the menu first, so the pause menu's first tap turns it on;
            // music volume stays 1 both times.
            device.Tap(56, 114);
            StartGame(device);
            device.Tap(584, 927);
            device.Wait(0.6);

            TapAudio(device, 320, 480, true, 1);
            TapAudio(device, 320, 480, false, 1);
        }

        [Fact]
        public void BackLeavesAGameForTheMenuAndResumesAPausedOne()
        {
            Save(s => s.TutorialPlayed = true);
            var device = Launch();
            var game = StartGame(device);
            device.Tap(584, 927);
            // Back just after tapping pause must resume the game rather than leave it.
            device.Back();
            device.Wait(0.5);
            Assert.False(game.IsGamePaused);
            Running<GameScene>();

            // A second back, with the game running, leaves for the menu.
            device.Back();
            device.Wait(0.1);
            Running<MainMenuScene>();
        }

        [Fact]
        public void HomePausesTheDirectorAndMusicAndReturnRebuildsTheBestScore()
        {
            Save(s => { s.BestScore = 8; s.IsAudioEnabled = false; });
            var device = Launch();
            // Audio was saved as off, so this tap turns it on and the music can be seen pausing
            // and playing again.
            device.Tap(56, 114);
            StartGame(device);
            device.Back();
            device.Wait(0.1);
            Assert.Contains("\"8\" size 64 (320, 440)", device.Screen());

            device.Home();
            Assert.True(CCDirector.SharedDirector.IsPaused);
            Assert.Equal(MusicState.Paused, CCSimpleAudioEngine.SharedEngine.BackgroundMusicState);
            device.Return();
            Assert.False(CCDirector.SharedDirector.IsPaused);
            Assert.Equal(MusicState.Playing, CCSimpleAudioEngine.SharedEngine.BackgroundMusicState);
            device.Wait(0.1);
            // The best score label reads 8 at y 440 before Home and at 414.8 just after Return.
            Assert.Contains("\"8\" size 64 (320, 414.8)", device.Screen());
        }

        [Fact]
        public void SettingsSurviveARestartAndAStoredPauseRequestPausesOnce()
        {
            var device = Launch();
            // Save loads the settings before changing them, so this audio-off choice and the
            // launch count of 1 survive with the new best score and pause request.
            device.Tap(56, 114);
            Save(s => { s.BestScore = 17; s.PauseGame = true; });

            device = Launch();
            Assert.Contains("button/audio_off_button", device.Screen());
            Assert.Contains("\"17\" size 64", device.Screen());
            Assert.Equal((MusicState.Stopped, 0f), (CCSimpleAudioEngine.SharedEngine.BackgroundMusicState, CCSimpleAudioEngine.SharedEngine.EffectsVolume));
            // Two launches give a count of 2, which also shows that Save kept the first one.
            Assert.Equal(2, new AppSettings().RateCounter);

            var game = StartGame(device);
            // The stored PauseGame makes the new game start paused and is then cleared, so it
            // pauses only once; continue at (320, 317) resumes play.
            Assert.True(game.IsGamePaused);
            Assert.False(new AppSettings().PauseGame);
            device.Tap(320, 317);
            device.Wait(0.2);
            Assert.False(game.IsGamePaused);
        }
    }
}
