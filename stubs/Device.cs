// Stand-in for the Android device that Sakuru runs on: it launches the MainLauncher activity as
// Android does, lets time pass in the director's frames, takes taps, the back key, home and
// return, and lists what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Cocos2D;
using CocosDenshion;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Stubs
{
    public class Device
    {
        Activity activity;
        bool inForeground;
        int backFrames;

        /// <summary>
        /// A cold start of the app in the assembly: a fresh process, so the director, the audio
        /// engine and the keys start anew; then its MainLauncher activity is created, resumed and
        /// given the window focus.
        /// </summary>
        public static Device Launch(Assembly app)
        {
            var type = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            CCDirector.SharedDirector = new CCDirector();
            CCSimpleAudioEngine.SharedEngine = new CCSimpleAudioEngine();
            GamePad.Back = false;
            var device = new Device { activity = (Activity)Activator.CreateInstance(type) };
            device.activity.PerformCreate(null);
            device.Return();
            return device;
        }

        /// <summary>Seconds pass in frames of the director's AnimationInterval.</summary>
        public void Wait(double seconds)
        {
            var game = (activity as AndroidGameActivity)?.Game;
            var frames = (int)Math.Round(seconds / CCDirector.SharedDirector.AnimationInterval);
            for (var i = 0; i < frames; i++)
            {
                game?.Tick();
                if (backFrames > 0 && --backFrames == 0)
                    GamePad.Back = false;
            }
        }

        /// <summary>A tap at x, y in the game's coordinates (y up), taken at once.</summary>
        public void Tap(float x, float y)
        {
            if (inForeground)
                CCDirector.SharedDirector.Tap(new CCPoint(x, CCDrawManager.DesignResolutionSize.Height - y));
        }

        /// <summary>The back key, held down as a finger does for the first 0.1 s of the waits that follow.</summary>
        public void Back()
        {
            if (!inForeground)
                return;
            GamePad.Back = true;
            backFrames = (int)Math.Round(0.1 / CCDirector.SharedDirector.AnimationInterval);
        }

        public void Home()
        {
            if (!inForeground)
                return;
            inForeground = false;
            activity.OnWindowFocusChanged(false);
            activity.PerformPause();
        }

        public void Return()
        {
            if (inForeground)
                return;
            inForeground = true;
            activity.PerformResume();
            activity.OnWindowFocusChanged(true);
        }

        /// <summary>
        /// A line for each visible node of the running scene, indented under its parent: its kind,
        /// texture or text, position on the screen, and scale, colour and opacity where they are
        /// not the default.
        /// </summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            if (!inForeground)
                screen.AppendLine("(the app is in the background)");
            var scene = CCDirector.SharedDirector.RunningScene;
            if (scene != null)
                List(scene, 0, screen);
            return screen.ToString();
        }

        static void List(CCNode node, int depth, StringBuilder screen)
        {
            if (!node.Visible)
                return;
            screen.Append(' ', depth * 2).Append(node.GetType().Name);
            if (node is CCLabelTTF label)
                screen.Append(" \"").Append(label.Text).Append("\" size ").Append(Number(label.FontSize));
            else if (node is CCSprite sprite)
                screen.Append(' ').Append(sprite.Texture?.Name);
            else if (node is CCMenuItemImage item)
                screen.Append(' ').Append(item.NormalImage.Texture.Name);
            var at = node.Parent == null ? node.Position : node.Parent.ConvertToWorldSpace(node.Position);
            screen.Append(" (").Append(Number(at.X)).Append(", ").Append(Number(at.Y)).Append(')');
            if (node.ScaleX != 1 || node.ScaleY != 1)
                screen.Append(" scale ").Append(node.ScaleX == node.ScaleY ? Number(node.ScaleX) : Number(node.ScaleX) + "x" + Number(node.ScaleY));
            if (node is CCSprite rgba)
            {
                if (rgba.Color.R != 255 || rgba.Color.G != 255 || rgba.Color.B != 255)
                    screen.Append(" colour ").Append(rgba.Color.R).Append(',').Append(rgba.Color.G).Append(',').Append(rgba.Color.B);
                if (rgba.Opacity != 255)
                    screen.Append(" opacity ").Append(rgba.Opacity);
            }
            screen.AppendLine();
            foreach (var child in node.Children)
                List(child, depth + 1, screen);
        }

        static string Number(float value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
