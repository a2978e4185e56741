/*
 * Checks single pieces of the game's logic by setting fields on a running GameScene or Dot and
 * calling one update directly: settings parsing, launch counting, the multiplier, batch spawning,
 * bomb arming, dot values and movement, and overlap nudging. Play starts a game with the tutorial
 * skipped, and KillAll marks every dot dead so that a following UpdateDots starts from an empty
 * field. Fixed seeds for Sakuru.Random make the spawning results repeatable.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Cocos2D;
using Sakuru.Entities;
using Sakuru.Enums;
using Sakuru.Scenes;
using Sakuru.Settings;
using Xunit;

namespace Sakuru.Tests
{
    /// <summary>The rules that the jobs rest on, each case a fault it would catch.</summary>
    public class RuleTests : GameTest
    {
        static GameScene Play()
        {
            Save(s => s.TutorialPlayed = true);
            return StartGame(Launch());
        }

        static void KillAll(GameScene game)
        {
            // Only IsAlive is cleared; the Dot objects stay in game.Dots, and the tests below
            // revive and reuse them.
            foreach (var dot in game.Dots)
                dot.IsAlive = false;
        }

        [Fact]
        public void SettingsLoadTakesTrueInAnyCaseSkipsUnknownNamesAndStopsAtABadNumber()
        {
            var settings = new AppSettings();
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(storage.CreateFile("settings.txt")))
                writer.Write("audioEnabled\nTRUE\nwarningShown\nyes\ncolour\nblue\nbestscore\n12\nrateCounter\nmany\ntutorialPlayed\ntrue\n");

            Assert.Throws<FormatException>(() => settings.LoadSettings());
            Assert.True(settings.IsAudioEnabled);
            Assert.False(settings.WasWarningShown);
            // The failed number leaves RateCounter at 0.
            Assert.Equal((12, 0), (settings.BestScore, settings.RateCounter));
            Assert.False(settings.TutorialPlayed);
        }

        [Fact]
        public void ANegativeLaunchCountIsLeftAlone()
        {
            Save(s => s.RateCounter = -1);
            // The launch count must stay at -1 instead of rising to 0.
            Launch();
            Assert.Equal(-1, new AppSettings().RateCounter);
        }

        [Fact]
        public void MultiplierCarriesProgressPastTheGoalButNotAtIt()
        {
            Save(s => s.TutorialPlayed = true);
            var device = Launch();
            var game = StartGame(device);
            var dot = WaitForDot(device, game, d => !d.IsBombActive);
            // The goal is 20: reaching exactly 20 keeps X 1 with progress 20 and circle 11
            // showing; going 3 past gives X 2 with the 3 carried over and circle 0 showing.
            game.ScoreToIncreaseMultiplier = 20 - dot.Value;
            device.Tap(dot.Position.X, dot.Position.Y);
            Assert.Equal((1, 20), (game.Multiplier, game.ScoreToIncreaseMultiplier));
            Assert.True(game.MultiplierCircles[11].Visible);

            dot = WaitForDot(device, game, d => !d.IsBombActive);
            game.ScoreToIncreaseMultiplier = 23 - dot.Value;
            device.Tap(dot.Position.X, dot.Position.Y);
            Assert.Equal((2, 3, "X 2"), (game.Multiplier, game.ScoreToIncreaseMultiplier, game.GameMultiplier.Text));
            Assert.True(game.MultiplierCircles[0].Visible);
        }

        [Fact]
        public void IdleProgressDecaysAStepDownToTheFullGoalBelowAndStopsAtX1()
        {
            var game = Play();
            game.Multiplier = 3;
            game.ScoreToIncreaseMultiplier = 1;
            game.DecreaseMultiplierTimer = 0;
            // With the timer at 0, one update drops X 3 to X 2 with progress 40, shown by circle
            // 11; at X 1 progress goes to 0 and the multiplier stays 1.
            game.UpdateMultiplier();
            Assert.Equal((2, 40, "X 2"), (game.Multiplier, game.ScoreToIncreaseMultiplier, game.GameMultiplier.Text));
            Assert.True(game.MultiplierCircles[11].Visible);

            game.Multiplier = 1;
            game.ScoreToIncreaseMultiplier = 1;
            game.DecreaseMultiplierTimer = 0;
            game.UpdateMultiplier();
            Assert.Equal((1, 0), (game.Multiplier, game.ScoreToIncreaseMultiplier));
        }

        [Fact]
        public void ABatchSpawnsSpawnCounterPlusOneDotsUpToTheCap()
        {
            var game = Play();
            KillAll(game);
            game.SpawnCounter = 3;
            game.SpawnDotTimer = 0;
            // A batch makes SpawnCounter + 1 dots: a counter of 3 gives 4.
            game.UpdateDots();
            Assert.Equal(4, game.Dots.Count(d => d.IsAlive));

            KillAll(game);
            game.SpawnCounter = 10;
            game.SpawnDotTimer = 0;
            // With this seed the batch's last roll would grow the counter to 11.
            Sakuru.Random = new Random(1);
            game.UpdateDots();
            // At the cap, a counter of 10 gives 11 dots, and the counter stays 10.
            Assert.Equal(11, game.Dots.Count(d => d.IsAlive));
            Assert.Equal(10, game.SpawnCounter);
        }

        [Fact]
        public void SpawningNeverMakesASecondTimerDot()
        {
            var game = Play();
            var timer = game.Dots[0];
            // Dots[0] is made the one timer dot, with IdleTimer 1000 so that it does not run out
            // during the loop.
            timer.ResetTimerDot();
            timer.IdleTimer = 1000;
            // 20 batches of 11 dots roll a timer dot many times over.
            for (var batch = 0; batch < 20; batch++)
            {
                KillAll(game);
                timer.IsAlive = true;
                game.SpawnCounter = 10;
                game.SpawnDotTimer = 0;
                game.UpdateDots();
                // Each batch must leave this dot as the only live timer.
                Assert.Equal(new[] { timer }, game.Dots.Where(d => d.IsAlive && d.Type == DotType.Timer));
            }
        }

        [Fact]
        public void ADotMarkedAsABombArmsOnTheHundredAndFirstUpdate()
        {
            var dot = Play().Dots[0];
            dot.ResetIdleDot();
            dot.IdleTimer = 1000;
            dot.IsAlive = true;
            dot.WillTriggerBomb = true;
            dot.IsBombActive = false;
            // With BombTimer 100, 100 updates leave the dot unarmed and the 101st arms it, with
            // the bomb texture and a white colour.
            dot.BombTimer = 100;
            for (var i = 0; i < 100; i++)
                dot.UpdateDot();
            Assert.False(dot.IsBombActive);

            dot.UpdateDot();
            Assert.True(dot.IsBombActive);
            Assert.Equal(("sprite/dot_bomb", 255, 255, 255), (dot.Texture.Name, dot.Color.R, dot.Color.G, dot.Color.B));
        }

        [Fact]
        public void ADotIsWorthItsSizeValuePlusItsRateAndMovesAtTheRatePlusFive()
        {
            Play();
            var dots = Enumerable.Range(0, 300).Select(_ => new Dot()).Where(d => d.Type != DotType.Timer).ToList();
            Assert.All(dots, dot =>
            {
                // Scale 0.5 is worth 1, 0.375 worth 5 and any other 10; the value adds rate minus
                // 5, so rates 5 to 9 give values 1 to 14; scale 0.375 at rate 7, for example, is
                // worth 7.
                var sizeValue = dot.Scale == 0.5f ? 1 : dot.Scale == 0.375f ? 5 : 10;
                Assert.InRange(dot.RateOfMovement, 5, 9);
                Assert.Equal(sizeValue + dot.RateOfMovement - 5, dot.Value);
            });
            Assert.Contains(dots, d => d.Value == 14);
            Assert.Contains(dots, d => d.Value == 1);
        }

        [Fact]
        public void DotsMoveByTheirType()
        {
            var dot = Play().Dots[0];
            dot.IsAlive = true;
            dot.WillTriggerBomb = false;
            dot.ResetUpDownDot();
            dot.RateOfMovement = 10;
            dot.Position = new CCPoint(100, 810);
            // An up-down dot at rate 10 is back at its start after two updates.
            dot.UpdateDot();
            dot.UpdateDot();
            Assert.Equal(new CCPoint(100, 810), dot.Position);

            dot.ResetUpDot();
            dot.RateOfMovement = 5;
            dot.Position = new CCPoint(100, 1300);
            // An up dot at y 1300 dies after one update.
            dot.UpdateDot();
            Assert.False(dot.IsAlive);

            dot.IsAlive = true;
            dot.ResetSwingLowLeftDot();
            dot.RateOfMovement = 10;
            dot.Radius = 100;
            // One update takes the angle from 0.1 below π/2 to π/2, landing at (0, 100) on radius
            // 100.
            dot.CurrentAngle = (float)Math.PI / 2 - 0.1f;
            dot.UpdateDot();
            Assert.Equal(0, dot.Position.X, 3);
            Assert.Equal(100, dot.Position.Y, 3);

            while (dot.IsAlive)
                dot.UpdateDot();
            // After the low-left swing dies, ResetDot is repeated until it rolls SwingMidLeft,
            // whose first update must leave it alive.
            while (dot.Type != DotType.SwingMidLeft)
                dot.ResetDot();
            dot.UpdateDot();
            Assert.True(dot.IsAlive);
        }

        [Fact]
        public void OverlappingDotsAreNudgedApart()
        {
            var game = Play();
            KillAll(game);
            // SpawnDotTimer 100 keeps this update from spawning a batch, so only the two dots
            // move.
            game.SpawnDotTimer = 100;
            var (a, b) = (game.Dots[0], game.Dots[1]);
            foreach (var dot in new[] { a, b })
            {
                dot.ResetIdleDot();
                dot.Scale = 0.5f;
                dot.IsAlive = true;
                dot.WillTriggerBomb = false;
            }
            a.Position = new CCPoint(300, 600);
            b.Position = new CCPoint(320, 600);
            game.UpdateDots();
            // Two idle dots of scale 0.5, 20 apart on x, are each pushed 2 away from the other.
            Assert.Equal((298f, 600f, 322f, 600f), (a.Position.X, a.Position.Y, b.Position.X, b.Position.Y));
        }
    }
}
