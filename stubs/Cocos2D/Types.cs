// Stand-in for Cocos2D-XNA's value types: points, sizes, rectangles, colours, touches and the
// settings enums that Sakuru names.
using System;

namespace Cocos2D
{
    public struct CCPoint
    {
        public static readonly CCPoint AnchorMiddle = new CCPoint(0.5f, 0.5f);

        public float X;
        public float Y;

        public CCPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>The unit vector at the angle, in radians.</summary>
        public static CCPoint ForAngle(float angle)
        {
            return new CCPoint((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }

    public struct CCSize
    {
        public float Width;
        public float Height;

        public CCSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct CCRect
    {
        public CCPoint Origin;
        public CCSize Size;

        public CCRect(float x, float y, float width, float height)
        {
            Origin = new CCPoint(x, y);
            Size = new CCSize(width, height);
        }

        public float MinX => Origin.X;
        public float MaxX => Origin.X + Size.Width;
        public float MinY => Origin.Y;
        public float MaxY => Origin.Y + Size.Height;

        /// <summary>Edges count as inside.</summary>
        public static bool ContainsPoint(ref CCRect rect, ref CCPoint point)
        {
            return point.X >= rect.MinX && point.X <= rect.MaxX && point.Y >= rect.MinY && point.Y <= rect.MaxY;
        }

        public bool IntersectsRect(CCRect rect)
        {
            return !(MaxX < rect.MinX || rect.MaxX < MinX || MaxY < rect.MinY || rect.MaxY < MinY);
        }
    }

    public struct CCColor3B
    {
        public static readonly CCColor3B White = new CCColor3B(255, 255, 255);
        public static readonly CCColor3B Green = new CCColor3B(0, 255, 0);

        public byte R;
        public byte G;
        public byte B;

        public CCColor3B(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
    }

    public class CCTouch
    {
        /// <summary>Where the finger is, in view coordinates: y grows downwards.</summary>
        public CCPoint LocationInView { get; }

        public CCTouch(CCPoint locationInView)
        {
            LocationInView = locationInView;
        }
    }

    public enum CCTouchMode
    {
        OneByOne
    }

    public enum CCResolutionPolicy
    {
        ShowAll
    }

    public enum CCDirectorProjection
    {
        Projection2D
    }
}
