// Stand-in for Cocos2D-XNA's actions: each changes its node over its duration as the director's
// frames step it.
using System;
using System.Linq;

namespace Cocos2D
{
    public class CCAction
    {
        protected CCNode Target;
        protected internal float Elapsed;

        public float Duration { get; protected set; }

        internal virtual bool IsDone => Elapsed >= Duration - 1e-4f;

        protected internal virtual void StartWithTarget(CCNode target)
        {
            Target = target;
            Elapsed = 0;
        }

        internal virtual void Step(float dt)
        {
            Elapsed += dt;
            Update(IsDone ? 1 : Elapsed / Duration);
        }

        /// <summary>Sets the node as it is at t, from 0 (start) to 1 (end).</summary>
        protected virtual void Update(float t)
        {
        }

        protected static float Lerp(float from, float to, float t)
        {
            return from + (to - from) * t;
        }
    }

    public class CCMoveBy : CCAction
    {
        protected CCPoint Delta;
        CCPoint start;

        public CCMoveBy(float duration, CCPoint position)
        {
            Duration = duration;
            Delta = position;
        }

        protected internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            start = target.Position;
        }

        protected override void Update(float t)
        {
            Target.Position = new CCPoint(start.X + Delta.X * t, start.Y + Delta.Y * t);
        }
    }

    /// <summary>A move by whatever separates the node, when it starts, from the position.</summary>
    public class CCMoveTo : CCMoveBy
    {
        readonly CCPoint end;

        public CCMoveTo(float duration, CCPoint position) : base(duration, position)
        {
            end = position;
        }

        protected internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            Delta = new CCPoint(end.X - target.Position.X, end.Y - target.Position.Y);
        }
    }

    public class CCScaleTo : CCAction
    {
        readonly float endX;
        readonly float endY;
        float startX;
        float startY;

        public CCScaleTo(float duration, float scale) : this(duration, scale, scale)
        {
        }

        public CCScaleTo(float duration, float scaleX, float scaleY)
        {
            Duration = duration;
            endX = scaleX;
            endY = scaleY;
        }

        protected internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            startX = target.ScaleX;
            startY = target.ScaleY;
        }

        protected override void Update(float t)
        {
            Target.ScaleX = Lerp(startX, endX, t);
            Target.ScaleY = Lerp(startY, endY, t);
        }
    }

    public class CCTintTo : CCAction
    {
        readonly CCColor3B end;
        CCColor3B start;

        public CCTintTo(float duration, byte red, byte green, byte blue)
        {
            Duration = duration;
            end = new CCColor3B(red, green, blue);
        }

        protected internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            start = ((CCSprite)target).Color;
        }

        protected override void Update(float t)
        {
            ((CCSprite)Target).Color = new CCColor3B((byte)Lerp(start.R, end.R, t), (byte)Lerp(start.G, end.G, t), (byte)Lerp(start.B, end.B, t));
        }
    }

    public class CCFadeIn : CCAction
    {
        public CCFadeIn(float duration)
        {
            Duration = duration;
        }

        protected override void Update(float t)
        {
            ((CCSprite)Target).Opacity = (byte)(255 * t);
        }
    }

    public class CCFadeOut : CCAction
    {
        public CCFadeOut(float duration)
        {
            Duration = duration;
        }

        protected override void Update(float t)
        {
            ((CCSprite)Target).Opacity = (byte)(255 * (1 - t));
        }
    }

    /// <summary>Runs its actions one after another; time left over by one goes to the next.</summary>
    public class CCSequence : CCAction
    {
        readonly CCAction[] actions;
        int current;

        public CCSequence(params CCAction[] actions)
        {
            this.actions = actions;
            Duration = actions.Sum(action => action.Duration);
        }

        internal override bool IsDone => current >= actions.Length;

        protected internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            current = 0;
            actions[0].StartWithTarget(target);
        }

        internal override void Step(float dt)
        {
            while (!IsDone)
            {
                var action = actions[current];
                action.Step(dt);
                if (!action.IsDone)
                    return;
                dt = Math.Max(0, action.Elapsed - action.Duration);
                if (++current < actions.Length)
                    actions[current].StartWithTarget(Target);
            }
        }
    }

    public class CCRepeatForever : CCAction
    {
        readonly CCAction action;

        public CCRepeatForever(CCAction action)
        {
            this.action = action;
        }

        internal override bool IsDone => false;

        protected internal override void StartWithTarget(CCNode target)
        {
            base.StartWithTarget(target);
            action.StartWithTarget(target);
        }

        internal override void Step(float dt)
        {
            action.Step(dt);
            if (action.IsDone)
            {
                var left = action.Elapsed - action.Duration;
                action.StartWithTarget(Target);
                if (left > 0)
                    action.Step(left);
            }
        }
    }
}
