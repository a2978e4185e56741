using System.IO.IsolatedStorage;
using System.Linq;
using Cocos2D;
using Sakuru.Entities;
using Sakuru.Scenes;
using Sakuru.Settings;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sakuru.Tests
{
    /// <summary>Each test starts with no settings file and launches MainActivity on the device.</summary>
    public abstract class GameTest
    {
        protected GameTest()
        {
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storage.FileExists("settings.txt"))
                    storage.DeleteFile("settings.txt");
            }
            Sakuru.Random = new System.Random(7);
        }

        protected static Device Launch()
        {
            return Device.Launch(typeof(MainActivity).Assembly);
        }

        protected static void Save(System.Action<AppSettings> change)
        {
            var settings = new AppSettings();
            change(settings);
            settings.SaveSettings();
        }

        protected static T Running<T>() where T : CCLayer
        {
            return Assert.IsType<T>(CCDirector.SharedDirector.RunningScene.Children[0]);
        }

        /// <summary>Launches, taps start and waits until the game scene runs with its HUD in place.</summary>
        protected static GameScene StartGame(Device device)
        {
            device.Wait(0.5);
            device.Tap(320, 317);
            device.Wait(2);
            return Running<GameScene>();
        }

        /// <summary>Plays with no taps, a game tick at a time, until done, for 100 s at most.</summary>
        protected static void WaitUntil(Device device, System.Func<bool> done)
        {
            for (var tick = 0; !done(); tick++)
            {
                if (tick == 3000)
                    throw new Xunit.Sdk.XunitException("waited 100 s in vain");
                device.Wait(1.0 / 30);
            }
        }

        /// <summary>Waits for a live dot on screen, clear of the others, that matches.</summary>
        protected static Dot WaitForDot(Device device, GameScene game, System.Func<Dot, bool> match)
        {
            Dot found = null;
            WaitUntil(device, () => (found = game.Dots.FirstOrDefault(d => d.IsAlive && OnScreen(d) && match(d) && !game.Dots.Any(o => o != d && o.IsAlive && Overlaps(o, d)))) != null);
            return found;
        }

        static bool OnScreen(Dot dot)
        {
            return dot.Position.X > 40 && dot.Position.X < 600 && dot.Position.Y > 40 && dot.Position.Y < 880;
        }

        static bool Overlaps(Dot other, Dot dot)
        {
            var box = other.BoundingBox;
            var at = dot.Position;
            return CCRect.ContainsPoint(ref box, ref at);
        }

        protected static string Line(Device device, string text)
        {
            return device.Screen().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Contains(text));
        }
    }
}
