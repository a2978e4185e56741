// Stand-in for the parts of Xamarin.Android that Sakuru uses (Android.App, .Content, .Content.PM,
// .OS, .Views, .Widget and the resource designer base). It holds no platform: the device stand-in
// (Device.cs) drives the activity lifecycle that Android would.
using System;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum LaunchMode
    {
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device stand-in reports a KitKat device.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Kitkat;
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Views;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        public Window Window { get; }
        public View ContentView { get; private set; }

        public Activity()
        {
            Window = new Window(new View(this));
        }

        /// <summary>
        /// Empty, and nothing checks that an override calls it; Android throws
        /// SuperNotCalledException when an override of OnCreate, OnResume or OnPause skips the base
        /// call.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        public virtual void OnWindowFocusChanged(bool hasFocus)
        {
        }

        /// <summary>
        /// Only stores the view, which never joins the window's decor view; Android places the
        /// content view inside the decor view.
        /// </summary>
        public void SetContentView(View view)
        {
            ContentView = view;
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
    }
}

namespace Android.Views
{
    using System.Collections.Generic;
    using Android.Content;

    public enum StatusBarVisibility
    {
        Visible = 0
    }

    [Flags]
    public enum SystemUiFlags
    {
        HideNavigation = 0x2,
        Fullscreen = 0x4,
        LayoutStable = 0x100,
        LayoutHideNavigation = 0x200,
        LayoutFullscreen = 0x400,
        ImmersiveSticky = 0x1000
    }

    [Flags]
    public enum GravityFlags
    {
        Bottom = 0x50
    }

    public class View
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }

        public View(Context context)
        {
        }
    }

    public class ViewGroup : View
    {
        public List<View> Children { get; } = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        /// <summary>
        /// No parent check here; Android throws IllegalStateException when the child already has a
        /// parent.
        /// </summary>
        public void AddView(View child)
        {
            Children.Add(child);
        }
    }

    public class Window
    {
        public View DecorView { get; }

        public Window(View decorView)
        {
            DecorView = decorView;
        }
    }
}

namespace Android.Widget
{
    using Android.Content;
    using Android.Views;

    public enum Orientation
    {
        Vertical = 1
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public Orientation Orientation { get; set; }
        public GravityFlags Gravity { get; private set; }

        public LinearLayout(Context context) : base(context)
        {
        }

        public void SetGravity(GravityFlags gravity)
        {
            Gravity = gravity;
        }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>The base that Xamarin gives the generated Resource class; Sakuru reads no ids.</summary>
    public class ResourceConstant
    {
    }
}
