/*
 * Movement patterns a Dot can take. ResetDot picks randomly among all but the last two.
 */
namespace Sakuru.Enums
{
    public enum DotType
    {
        Up,
        Down,
        UpDown,
        DownUp,
        Left,
        Right,
        LeftRight,
        RightLeft,
        SwingTopLeft,
        SwingTopRight,
        SwingMidLeft,
        SwingMidRight,
        SwingLowLeft,
        SwingLowRight,
        Idle,
        Timer,
        Tutorial,
        FromExplosive
    }
}
