// Stand-in for Cocos2D-XNA's director, draw manager and application: the application is a game
// component that runs one director frame each update, and the director runs the schedules and
// actions of the running scene and hands taps to its menus and touch layers.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Cocos2D
{
    public class CCApplication : GameComponent
    {
        protected internal static CCApplication s_pSharedApplication;

        /// <summary>Sakuru turns this off and pauses its music itself.</summary>
        public bool HandleMediaStateAutomatically { get; set; } = true;

        public CCApplication(Game game, GraphicsDeviceManager graphics) : base(game)
        {
            s_pSharedApplication = this;
            game.Activated += (sender, e) => ApplicationWillEnterForeground();
            game.Deactivated += (sender, e) => ApplicationDidEnterBackground();
        }

        public override void Initialize()
        {
            ApplicationDidFinishLaunching();
        }

        public override void Update()
        {
            CCDirector.SharedDirector.MainLoop();
        }

        public virtual bool ApplicationDidFinishLaunching()
        {
            return false;
        }

        public virtual void ApplicationDidEnterBackground()
        {
        }

        public virtual void ApplicationWillEnterForeground()
        {
        }
    }

    public static class CCDrawManager
    {
        public static CCSize DesignResolutionSize { get; private set; }

        /// <summary>Nothing is drawn, so there is no display to set up.</summary>
        public static void InitializeDisplay(Game game, GraphicsDeviceManager graphics, DisplayOrientation supportedOrientations)
        {
        }

        public static void SetDesignResolutionSize(float width, float height, CCResolutionPolicy resolutionPolicy)
        {
            DesignResolutionSize = new CCSize(width, height);
        }
    }

    public class CCDirector
    {
        CCScene nextScene;

        public static CCDirector SharedDirector { get; internal set; } = new CCDirector();

        /// <summary>The length of one frame, in seconds.</summary>
        public double AnimationInterval { get; set; } = 1.0 / 60;
        public CCDirectorProjection Projection { get; set; }
        public CCScene RunningScene { get; private set; }
        public bool IsPaused { get; private set; }

        public void SetOpenGlView()
        {
        }

        public void RunWithScene(CCScene scene)
        {
            nextScene = null;
            RunningScene = scene;
            scene.OnEnter();
        }

        /// <summary>The new scene takes over at the next frame.</summary>
        public void ReplaceScene(CCScene scene)
        {
            nextScene = scene;
        }

        public void Pause()
        {
            IsPaused = true;
        }

        public void Resume()
        {
            IsPaused = false;
        }

        /// <summary>From view coordinates (y down) to GL coordinates (y up) on the design size.</summary>
        public CCPoint ConvertToGl(CCPoint point)
        {
            return new CCPoint(point.X, CCDrawManager.DesignResolutionSize.Height - point.Y);
        }

        internal void MainLoop()
        {
            if (nextScene != null)
                RunWithScene(nextScene);
            if (IsPaused || RunningScene == null)
                return;
            var dt = (float)AnimationInterval;
            var nodes = Nodes(RunningScene, false);
            foreach (var node in nodes)
                node.StepActions(dt);
            foreach (var node in nodes)
                node.StepTimers(dt);
        }

        /// <summary>
        /// A visible menu whose item holds the point takes the tap first; otherwise the touch goes
        /// to the touch-enabled layers until one claims it.
        /// </summary>
        internal void Tap(CCPoint locationInView)
        {
            if (RunningScene == null)
                return;
            var point = ConvertToGl(locationInView);
            var nodes = Nodes(RunningScene, true);
            foreach (var menu in nodes.OfType<CCMenu>())
            {
                var local = menu.ConvertToNodeSpace(point);
                foreach (var item in menu.Children.OfType<CCMenuItemImage>().Where(item => item.Visible))
                {
                    var box = item.BoundingBox;
                    if (CCRect.ContainsPoint(ref box, ref local))
                    {
                        item.Activate();
                        return;
                    }
                }
            }
            var touch = new CCTouch(locationInView);
            foreach (var layer in nodes.OfType<CCLayer>())
            {
                if (layer.TouchEnabled && layer.TouchBegan(touch))
                    return;
            }
        }

        static List<CCNode> Nodes(CCNode root, bool visibleOnly)
        {
            var nodes = new List<CCNode>();
            var stack = new Stack<CCNode>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                if (visibleOnly && !node.Visible)
                    continue;
                nodes.Add(node);
                for (var i = node.Children.Count - 1; i >= 0; i--)
                    stack.Push(node.Children[i]);
            }
            return nodes;
        }
    }
}
