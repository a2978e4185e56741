/*
 * Hosts the game on Android. The activity is fixed to portrait and kept as a single instance. It
 * builds the game object, puts the game's view in a frame layout and starts the loop
 * asynchronously. It then hides the system bars again whenever its window regains focus.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;

using Microsoft.Xna.Framework;
using Android.Content.PM;

namespace Sakuru
{
    /// <summary>
    /// Listing keyboard changes in ConfigurationChanges keeps Android from recreating the activity,
    /// and so the game, when a keyboard is attached or hidden.
    /// </summary>
    [Activity (Label = "sakuru"
        , MainLauncher = true
        , Icon = "@drawable/icon"
        , Theme="@style/Theme.NoTitleBar"
        , AlwaysRetainTaskState=true
        , ScreenOrientation = ScreenOrientation.Portrait
        ,LaunchMode=LaunchMode.SingleInstance,
        ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class MainActivity : Microsoft.Xna.Framework.AndroidGameActivity
    {

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate (bundle);

            var g = new Sakuru();

            var mFrame = new FrameLayout(this);
            // The game's drawing surface is taken from its service container as an Android View.
            mFrame.AddView (g.Services.GetService<View> ());

                SetContentView(mFrame);
          
                var _adLayout = new LinearLayout (this) { Orientation = Orientation.Vertical };
                _adLayout.SetGravity (GravityFlags.Bottom);

                g.Run(GameRunBehavior.Asynchronous);
         
        }

        public override void OnWindowFocusChanged (bool hasFocus)
        {
            base.OnWindowFocusChanged (hasFocus);

            if (hasFocus)
            {
                var decorView = Window.DecorView;
                // The immersive sticky flag needs API level 19 (KitKat), so older versions skip
                // the call and keep the default bars.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    decorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.Fullscreen | SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.HideNavigation | SystemUiFlags.ImmersiveSticky);
                }
            }
        }

    }
}
