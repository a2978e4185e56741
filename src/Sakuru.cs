/*
 * Configures the MonoGame game: a full-screen portrait back buffer synced to the display refresh.
 * It also holds static fields shared across the program: the game instance, a 640 by 960 design
 * size and one random generator. The Cocos2D application runs inside it as a component.
 */
using System;
using Microsoft.Xna.Framework;

namespace Sakuru
{
    public class Sakuru : Game
    {
        public static Microsoft.Xna.Framework.Game Game;
        public static float GameWidth = 640;
        public static float GameHeight = 960;

        public static Random Random = new Random ();

        public Sakuru()
        {
            var graphics = new GraphicsDeviceManager (this);
            Content.RootDirectory = "Content";

            Game = this;

            var width = graphics.PreferredBackBufferWidth;
            var height = graphics.PreferredBackBufferHeight;

            // Swaps the sizes when the default is landscape, so 800 by 480 becomes 480 by 800.
            if (width > height)
            {
                graphics.PreferredBackBufferWidth = height;
                graphics.PreferredBackBufferHeight = width;
            }

            graphics.IsFullScreen = true;
            graphics.SupportedOrientations = DisplayOrientation.Portrait;

            graphics.PreparingDeviceSettings += graphics_PreparingDeviceSettings;

            // Create a new CCApplication and add it to our component holder
            var app = new AppDelegate (this, graphics);
            this.Components.Add (app);
        }

        void graphics_PreparingDeviceSettings (object sender, PreparingDeviceSettingsEventArgs e)
        {
            e.GraphicsDeviceInformation.PresentationParameters.PresentationInterval = Microsoft.Xna.Framework.Graphics.PresentInterval.One;
        }

    }
}
