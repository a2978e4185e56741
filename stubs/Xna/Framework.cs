// Stand-in for MonoGame for Android (Microsoft.Xna.Framework, .Graphics, .Input): the game, its
// components and services, the graphics device settings and the back key. Nothing is drawn; the
// device stand-in (Device.cs) steps the frames and raises the lifecycle that Android would.
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public enum GameRunBehavior
    {
        Asynchronous
    }

    [Flags]
    public enum DisplayOrientation
    {
        Portrait = 4
    }

    public enum PlayerIndex
    {
        One
    }

    public class ContentManager
    {
        public string RootDirectory { get; set; } = "";
    }

    public class GameServiceContainer
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            // A second service of the same type replaces the first in this stub, where MonoGame's
            // AddService throws an ArgumentException for a type already added.
            services[type] = provider;
        }

        public T GetService<T>() where T : class
        {
            return services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }
    }

    public class GameComponent
    {
        public Game Game { get; }

        public GameComponent(Game game)
        {
            Game = game;
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Components update with no GameTime here, unlike MonoGame's Update(GameTime), so a
        /// component learns nothing of elapsed time from this call.
        /// </summary>
        public virtual void Update()
        {
        }
    }

    public class Game
    {
        /// <summary>The activity being created when the game is made, as on Android.</summary>
        public static AndroidGameActivity Activity { get; internal set; }

        public ContentManager Content { get; } = new ContentManager();
        public List<GameComponent> Components { get; } = new List<GameComponent>();
        public GameServiceContainer Services { get; } = new GameServiceContainer();

        public event EventHandler<EventArgs> Activated;
        public event EventHandler<EventArgs> Deactivated;

        internal GraphicsDeviceManager GraphicsDeviceManager;
        bool isActive;

        public Game()
        {
            Services.AddService(typeof(View), new View(Activity));
            if (Activity != null)
                Activity.Game = this;
        }

        /// <summary>
        /// Makes the graphics device and initializes the components. Asynchronous running returns
        /// here, and the device steps the frames afterwards.
        /// </summary>
        public void Run(GameRunBehavior runBehavior)
        {
            GraphicsDeviceManager?.CreateDevice();
            foreach (var component in Components.ToArray())
                component.Initialize();
        }

        /// <summary>One frame: every component is updated.</summary>
        internal void Tick()
        {
            // A frame here only updates the components; nothing is drawn, unlike MonoGame, whose
            // frame also draws.
            foreach (var component in Components.ToArray())
                component.Update();
        }

        internal void SetActive(bool active)
        {
            if (isActive == active)
                return;
            isActive = active;
            (active ? Activated : Deactivated)?.Invoke(this, EventArgs.Empty);
        }
    }

    public class GraphicsDeviceInformation
    {
        public PresentationParameters PresentationParameters { get; } = new PresentationParameters();
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public GraphicsDeviceInformation GraphicsDeviceInformation { get; } = new GraphicsDeviceInformation();
    }

    public class GraphicsDeviceManager
    {
        public int PreferredBackBufferWidth { get; set; } = 800;
        public int PreferredBackBufferHeight { get; set; } = 480;
        public bool IsFullScreen { get; set; }
        public bool PreferMultiSampling { get; set; }
        public DisplayOrientation SupportedOrientations { get; set; }

        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        public GraphicsDeviceManager(Game game)
        {
            game.GraphicsDeviceManager = this;
        }

        internal void CreateDevice()
        {
            PreparingDeviceSettings?.Invoke(this, new PreparingDeviceSettingsEventArgs());
        }
    }

    /// <summary>The activity that hosts a game: its resume and pause activate and deactivate it.</summary>
    public class AndroidGameActivity : Activity
    {
        internal Game Game;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Game.Activity = this;
            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
            Game?.SetActive(true);
        }

        protected override void OnPause()
        {
            base.OnPause();
            Game?.SetActive(false);
        }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public enum PresentInterval
    {
        One
    }

    public class PresentationParameters
    {
        public PresentInterval PresentationInterval { get; set; }
    }
}

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    public struct GamePadButtons
    {
        public ButtonState Back { get; internal set; }
    }

    public struct GamePadState
    {
        public GamePadButtons Buttons { get; internal set; }
    }

    public static class GamePad
    {
        /// <summary>True while the back key is held down.</summary>
        internal static bool Back;

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState { Buttons = new GamePadButtons { Back = Back ? ButtonState.Pressed : ButtonState.Released } };
        }
    }
}
