// Stand-in for Cocos2D-XNA's scene graph: nodes with their children, actions and schedules,
// layers, scenes, sprites, labels, menus and textures. Nothing is drawn; the device stand-in lists
// what a frame would show.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;

namespace Cocos2D
{
    public class CCNode
    {
        readonly List<CCAction> actions = new List<CCAction>();
        readonly List<Timer> timers = new List<Timer>();

        /// <summary>In drawing order: by z-order, then in the order they were added.</summary>
        public List<CCNode> Children { get; } = new List<CCNode>();
        public CCNode Parent { get; private set; }
        public int ZOrder { get; private set; }
        public CCPoint Position { get; set; }
        public CCPoint AnchorPoint { get; set; }
        public CCSize ContentSize { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float Rotation { get; set; }
        public bool Visible { get; set; } = true;

        public float Scale
        {
            get { return ScaleX; }
            set { ScaleX = ScaleY = value; }
        }

        /// <summary>The box in the parent's space, from position, anchor point, size and scale.</summary>
        public CCRect BoundingBox
        {
            get
            {
                float width = ContentSize.Width * ScaleX, height = ContentSize.Height * ScaleY;
                return new CCRect(Position.X - AnchorPoint.X * width, Position.Y - AnchorPoint.Y * height, width, height);
            }
        }

        public void AddChild(CCNode child)
        {
            AddChild(child, 0);
        }

        /// <summary>
        /// Unlike Cocos2D, this stub neither rejects a child that already has a parent nor calls
        /// OnEnter on a child added to a running node.
        /// </summary>
        public void AddChild(CCNode child, int zOrder)
        {
            child.Parent = this;
            child.ZOrder = zOrder;
            var index = Children.Count;
            while (index > 0 && Children[index - 1].ZOrder > zOrder)
                index--;
            Children.Insert(index, child);
        }

        /// <summary>
        /// Cocos2D calls OnExit on a child removed from a running node; this stub calls none, and
        /// with cleanup it only clears the child's actions and timers.
        /// </summary>
        public void RemoveChild(CCNode child, bool cleanup)
        {
            if (!Children.Remove(child))
                return;
            child.Parent = null;
            if (cleanup)
            {
                child.StopAllActions();
                child.timers.Clear();
            }
        }

        public virtual void OnEnter()
        {
            foreach (var child in Children.ToArray())
                child.OnEnter();
        }

        public void RunAction(CCAction action)
        {
            action.StartWithTarget(this);
            actions.Add(action);
        }

        public void StopAllActions()
        {
            actions.Clear();
        }

        public void Schedule(Action<float> selector, float interval)
        {
            timers.Add(new Timer { Selector = selector, Interval = interval, Repeat = true });
        }

        public void ScheduleOnce(Action<float> selector, float delay)
        {
            timers.Add(new Timer { Selector = selector, Interval = delay });
        }

        /// <summary>
        /// Rotation is left out here, in ConvertToWorldSpace and in BoundingBox, while Cocos2D's
        /// transforms include it, so points on a rotated node come out different.
        /// </summary>
        public CCPoint ConvertToNodeSpace(CCPoint worldPoint)
        {
            var point = Parent == null ? worldPoint : Parent.ConvertToNodeSpace(worldPoint);
            return new CCPoint((point.X - Position.X) / ScaleX + AnchorPoint.X * ContentSize.Width,
                (point.Y - Position.Y) / ScaleY + AnchorPoint.Y * ContentSize.Height);
        }

        public CCPoint ConvertToWorldSpace(CCPoint nodePoint)
        {
            var point = new CCPoint(Position.X + (nodePoint.X - AnchorPoint.X * ContentSize.Width) * ScaleX,
                Position.Y + (nodePoint.Y - AnchorPoint.Y * ContentSize.Height) * ScaleY);
            return Parent == null ? point : Parent.ConvertToWorldSpace(point);
        }

        internal void StepActions(float dt)
        {
            foreach (var action in actions.ToArray())
            {
                if (!actions.Contains(action))
                    continue;
                action.Step(dt);
                if (action.IsDone)
                    actions.Remove(action);
            }
        }

        /// <summary>A timer fires once its interval has passed, with the time since it last fired.</summary>
        internal void StepTimers(float dt)
        {
            foreach (var timer in timers.ToArray())
            {
                timer.Elapsed += dt;
                if (timer.Elapsed < timer.Interval - 1e-4f || !timers.Contains(timer))
                    continue;
                if (!timer.Repeat)
                    timers.Remove(timer);
                var elapsed = timer.Elapsed;
                timer.Elapsed = 0;
                timer.Selector(elapsed);
            }
        }

        class Timer
        {
            public Action<float> Selector;
            public float Interval;
            public float Elapsed;
            public bool Repeat;
        }
    }

    public class CCScene : CCNode
    {
    }

    public class CCLayer : CCNode
    {
        public bool TouchEnabled { get; set; }
        public bool AccelerometerEnabled { get; set; }
        public CCTouchMode TouchMode { get; set; }

        /// <summary>Returns true to claim the touch.</summary>
        public virtual bool TouchBegan(CCTouch touch)
        {
            return false;
        }
    }

    public class CCTexture2D
    {
        static readonly Dictionary<string, CCTexture2D> loaded = new Dictionary<string, CCTexture2D>();

        /// <summary>The name it was loaded by, as in Content/NAME.png.</summary>
        public string Name { get; }
        public CCSize ContentSize { get; }

        CCTexture2D(string name, CCSize contentSize)
        {
            Name = name;
            ContentSize = contentSize;
        }

        /// <summary>Reads the size from the PNG header under the game's content folder.</summary>
        internal static CCTexture2D Load(string name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, CCApplication.s_pSharedApplication.Game.Content.RootDirectory, name + ".png");
            if (loaded.TryGetValue(path, out var texture))
                return texture;
            if (!File.Exists(path))
                throw new FileNotFoundException("No texture " + name + " at " + path, path);
            var header = new byte[24];
            using (var file = File.OpenRead(path))
                file.ReadExactly(header);
            var size = new CCSize(BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20)));
            return loaded[path] = new CCTexture2D(name, size);
        }
    }

    public class CCSprite : CCNode
    {
        public CCTexture2D Texture { get; set; }
        public CCColor3B Color { get; set; } = CCColor3B.White;
        public byte Opacity { get; set; } = 255;

        public CCSprite()
        {
            AnchorPoint = CCPoint.AnchorMiddle;
        }

        public CCSprite(string fileName) : this()
        {
            InitWithFile(fileName);
        }

        /// <summary>Takes the texture and its size.</summary>
        public bool InitWithFile(string fileName)
        {
            Texture = CCTexture2D.Load(fileName);
            ContentSize = Texture.ContentSize;
            return true;
        }
    }

    public class CCLabelTTF : CCSprite
    {
        public string Text { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }

        /// <summary>
        /// No text is measured, so the label keeps a zero ContentSize and no texture, where Cocos2D
        /// sizes it to the rendered text.
        /// </summary>
        public CCLabelTTF(string text, string fontName, float fontSize)
        {
            Text = text;
            FontName = fontName;
            FontSize = fontSize;
        }
    }

    public class CCMenuItemImage : CCNode
    {
        readonly Action<object> selector;
        CCSprite normalImage;

        /// <summary>The image shown, which also gives the item its size.</summary>
        public CCSprite NormalImage
        {
            get { return normalImage; }
            set
            {
                normalImage = value;
                ContentSize = value.ContentSize;
            }
        }

        /// <summary>
        /// The selected image is ignored and never loaded; Cocos2D shows it while the item is
        /// pressed.
        /// </summary>
        public CCMenuItemImage(string normalImage, string selectedImage, Action<object> selector)
        {
            AnchorPoint = CCPoint.AnchorMiddle;
            NormalImage = new CCSprite(normalImage);
            this.selector = selector;
        }

        internal void Activate()
        {
            selector(this);
        }
    }

    public class CCMenu : CCNode
    {
        public CCMenu(params CCMenuItemImage[] items)
        {
            foreach (var item in items)
                AddChild(item);
        }
    }
}
