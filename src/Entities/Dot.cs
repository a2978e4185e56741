/*
 * A game sprite for one target dot. Each reset draws a random size, value, tint, movement pattern,
 * start point and bomb chance. Each UpdateDot call then moves the dot one step of that pattern,
 * and most patterns clear IsAlive once the dot passes a bound or a countdown ends. The per-type
 * update methods read only the public fields the resets stored, and the constructor runs ResetDot
 * so a new dot is ready at once. Bomb and DotSprite serve as texture sources that the resets and
 * the bomb countdown copy onto the dot itself.
 */
using System;
using Cocos2D;
using Sakuru.Enums;

namespace Sakuru.Entities
{
    public class Dot : CCSprite
    {
        /// <summary>
        /// Points for the dot: 10, 5 or 1 by size, plus the base speed of 0–4 drawn in ResetDot. A
        /// Timer dot gains 5 more at each colour step.
        /// </summary>
        public int Value;
        /// <summary>
        /// Distance moved per update on straight paths, and hundredths of a radian per update on
        /// swings. It is negative only for a FromExplosive dot sent downward.
        /// </summary>
        public int RateOfMovement;
        public bool IsAlive;
        public DotType Type;
        /// <summary>
        /// Set once a there-and-back dot reaches its turning line. From then on the dot moves only
        /// back.
        /// </summary>
        public bool TurnAround;
        /// <summary>
        /// Swing angle in radians, reset to 0 by ResetDot.
        /// </summary>
        public float CurrentAngle;
        public CCPoint CircleCenter;
        public int Radius;
        /// <summary>
        /// Set by a 3 in 10 roll at reset. The countdown in UpdateDot then turns the dot into a
        /// bomb.
        /// </summary>
        public bool WillTriggerBomb;
        public bool IsBombActive;
        public int BombTimer;
        public CCSprite Bomb;
        public CCSprite DotSprite;
        /// <summary>
        /// Countdown shared by the Idle and Timer patterns. Both start it at 100.
        /// </summary>
        public int IdleTimer;
        /// <summary>
        /// Set only by UpdateTimerDot when its countdown passes below zero.
        /// </summary>
        public bool Exploded;

        public Dot()
        {
            // The two helper sprites below are not added as children here. Only their textures are
            // used.
            InitWithFile("sprite/dot");
            Bomb = new CCSprite("sprite/dot_bomb");
            DotSprite = new CCSprite("sprite/dot");
            // Runs last because it reads DotSprite.Texture.
            ResetDot();
        }

        public void UpdateDot()
        {
            // This is set before moving, so a dot that dies during this call stays drawn until the
            // next call.
            Visible = IsAlive;
            if (!IsAlive)
                return;

            // DotType.Tutorial has no case, so a tutorial dot is not moved here.
            switch (Type)
            {
                case DotType.Up:
                    UpdateUpDot();
                    break;
                case DotType.Down:
                    UpdateDownDot();
                    break;
                case DotType.UpDown:
                    UpdateUpDownDot();
                    break;
                case DotType.DownUp:
                    UpdateDownUpDot();
                    break;
                case DotType.Left:
                    UpdateLeftDot();
                    break;
                case DotType.Right:
                    UpdateRightDot();
                    break;
                case DotType.LeftRight:
                    UpdateLeftRightDot();
                    break;
                case DotType.RightLeft:
                    UpdateRightLeftDot();
                    break;
                case DotType.SwingTopLeft:
                case DotType.SwingMidLeft:
                case DotType.SwingLowLeft: 
                    UpdateSwingLeftDot();
                    break;
                case DotType.SwingTopRight:        
                case DotType.SwingMidRight:
                case DotType.SwingLowRight:
                    UpdateSwingRightDot();
                    break;
                case DotType.Idle:
                    UpdateIdleDot();
                    break;
                case DotType.Timer:
                    UpdateTimerDot();
                    break;
                case DotType.FromExplosive:
                    UpdateFromExplosiveDot();
                    break;
            }


            // Runs after the movement, even when the movement just cleared IsAlive. Starting from
            // 100, the 101st call takes BombTimer to -1 and arms the bomb, and IsBombActive then
            // stops the countdown.
            if (WillTriggerBomb && !IsBombActive)
            {
                BombTimer--;
                if (BombTimer < 0)
                {
                    // Collapses the width to zero in 0.1 s and restores it over 0.3 s. ScaleX and
                    // ScaleY are read when the action is built, so the current scale is the one
                    // restored. The texture and tint change below apply at once.
                    RunAction(new CCSequence(new CCScaleTo(0.1f, 0.0f, ScaleY), new CCScaleTo(0.3f, ScaleX, ScaleY)));
                    Texture = Bomb.Texture;
                    // White shows the bomb texture untinted, replacing the random colour.
                    Color = CCColor3B.White;
                    IsBombActive = true;
                }
            }
        }

        public void ResetDot()
        {
            IsAlive = true;
            // Restores the plain texture in case the dot was armed as a bomb before.
            Texture = DotSprite.Texture;
            // Size, value and colour are set first so the type resets below, such as
            // ResetTimerDot, can override them.
            SetSizeAndValue();
            SetDotColor();
            // Next(17) yields 0–16, and 16 falls to the default. Up is therefore twice as likely
            // (2/17) as each other pattern. Tutorial and FromExplosive are never picked here.
            var typeRand = Sakuru.Random.Next(17);
            switch (typeRand)
            {
                case 0:
                    ResetUpDot();
                    break;
                case 1:
                    ResetDownDot();
                    break;
                case 2:
                    ResetUpDownDot();
                    break;
                case 3:
                    ResetDownUpDot();
                    break;
                case 4:
                    ResetLeftDot();
                    break;
                case 5:
                    ResetRightDot();
                    break;
                case 6:
                    ResetLeftRightDot();
                    break;
                case 7:
                    ResetRightLeftDot();
                    break;
                case 8:
                    ResetSwingTopLeftDot();
                    break;
                case 9:
                    ResetSwingMidLeftDot();
                    break;
                case 10:
                    ResetSwingLowLeftDot();
                    break;
                case 11:
                    ResetSwingTopRightDot();
                    break;
                case 12:
                    ResetSwingMidRightDot();
                    break;
                case 13:
                    ResetSwingLowRightDot();
                    break;
                case 14:
                    ResetIdleDot();
                    break;
                case 15:
                    ResetTimerDot();
                    break;
                default:
                    ResetUpDot();
                    break;
            }
            // Each type reset left RateOfMovement at 0–4 (0 for Idle and Timer). That base is
            // added to the value, then raised by 5, so moving dots travel at 5–9. Example: a
            // 0.25-scale dot (Value 10) with base 3 ends with Value 13 and speed 8.
            Value += RateOfMovement;
            RateOfMovement += 5;
            TurnAround = false;
            // Swing resets do not set Position. With the angle at 0, the first swing update places
            // the dot at CircleCenter plus (Radius, 0).
            CurrentAngle = 0;
            Exploded = false;
            // Values 0–2 of Next(10) give a 3 in 10 chance of arming a bomb.
            var bombRand = Sakuru.Random.Next(10);
            switch (bombRand)
            {
                case 0:
                case 1:
                case 2:
                    IsBombActive = false;
                    WillTriggerBomb = true;
                    BombTimer = 100;
                    break;
                default:
                    IsBombActive = false;
                    WillTriggerBomb = false;
                    break;
            }

        }

        /// <summary>
        /// Sets up a still dot with a caller-chosen scale, zero value and no bomb. Position is not
        /// changed. RateOfMovement gains 5 on top of its current value instead of being redrawn.
        /// </summary>
        public void ResetTutorialDot(float dotScale)
        {
            IsAlive = true;
            Texture = DotSprite.Texture;
            Scale = dotScale;
            SetDotColor();
            Value = 0;
            RateOfMovement += 5;
            TurnAround = false;
            Exploded = false;
            IsBombActive = false;
            WillTriggerBomb = false;
            // The parameterless overload only sets Type to Tutorial.
            ResetTutorialDot();
        }

        public void KillDot()
        {
            // Only clears the flag. The next UpdateDot call hides the sprite.
            IsAlive = false;
        }

        /// <summary>
        /// Sets up a small dot (scale 0.25, value 1) that flies straight up or down from its
        /// current Position, which is not set here.
        /// </summary>
        public void ResetFromExplosiveDot(bool directionUp)
        {
            IsAlive = true;
            Texture = DotSprite.Texture;
            Scale = 0.25f;
            SetDotColor();
            Value = 1;
            // Must come before the ±5 step, because it overwrites RateOfMovement with 0–4. Going
            // up gives 5 to 9. Going down gives -5 to -1, which UpdateFromExplosiveDot adds to Y,
            // moving the dot downward.
            ResetFromExplosiveDot();
            if (directionUp)
                RateOfMovement += 5;
            else
                RateOfMovement -= 5;
            TurnAround = false;
            Exploded = false;

            // Same 3 in 10 bomb chance as ResetDot.
            var bombRand = Sakuru.Random.Next(10);
            switch (bombRand)
            {
                case 0:
                case 1:
                case 2:
                    IsBombActive = false;
                    WillTriggerBomb = true;
                    BombTimer = 100;
                    break;
                default:
                    IsBombActive = false;
                    WillTriggerBomb = false;
                    break;
            }

        }

        public void UpdateFromExplosiveDot()
        {
            // RateOfMovement carries the sign, so one step serves both directions, and either
            // bound kills the dot.
            Position = new CCPoint(Position.X, Position.Y + RateOfMovement);
            if (Position.Y > 1304.0f || Position.Y < -163.0f)
            {
                IsAlive = false;
            }
        }

        public void UpdateUpDot()
        {
            // Starts at Y -7 to 0 and dies above 1304.
            Position = new CCPoint(Position.X, Position.Y + RateOfMovement);
            if (Position.Y > 1304.0f)
            {
                IsAlive = false;
            }
        }

        public void UpdateDownDot()
        {
            // Starts at Y 1141 to 1148 and dies below -163.
            Position = new CCPoint(Position.X, Position.Y - RateOfMovement);
            if (Position.Y < -163.0f)
            {
                IsAlive = false;
            }
        }

        public void UpdateUpDownDot()
        {
            // The dot climbs while under 815. The first call that finds it at or above 815 sets
            // TurnAround and, in that same call, steps it back down. Example: from Y 0 at speed 7,
            // the 117th call reaches 819 and the 118th flags and moves to 812.
            if (Position.Y < 815.0f && !TurnAround)
                Position = new CCPoint(Position.X, Position.Y + RateOfMovement);
            else
            {
                if (!TurnAround)
                    TurnAround = true;
            }
            if (TurnAround)
                Position = new CCPoint(Position.X, Position.Y - RateOfMovement);
            if (Position.Y < -163.0f)
            {
                IsAlive = false;
            }
        }

        public void UpdateDownUpDot()
        {
            // Mirror of UpdateUpDownDot: it descends until Y is at most 65.2, then climbs until it
            // passes 1304.
            if (Position.Y > 65.2f && !TurnAround)
                Position = new CCPoint(Position.X, Position.Y - RateOfMovement);
            else
            {
                if (!TurnAround)
                    TurnAround = true;
            }
            if (TurnAround)
                Position = new CCPoint(Position.X, Position.Y + RateOfMovement);

            if (Position.Y > 1304.0f)
            {
                IsAlive = false;
            }
        }

        public void UpdateLeftDot()
        {
            // Starts at X 1120 to 1127 and dies past -140.
            Position = new CCPoint(Position.X - RateOfMovement, Position.Y);
            if (Position.X < -140.0f)
            {

                IsAlive = false;
            }
        }

        public void UpdateRightDot()
        {
            // Starts at X -7 to 0 and dies past 1120.
            Position = new CCPoint(Position.X + RateOfMovement, Position.Y);
            if (Position.X > 1120.0f)
            {

                IsAlive = false;
            }
        }

        public void UpdateLeftRightDot()
        {
            // Moves left until X is at most 56, then right.
            if (Position.X > 56.0f && !TurnAround)
                Position = new CCPoint(Position.X - RateOfMovement, Position.Y);
            else
            {
                if (!TurnAround)
                    TurnAround = true;
            }
            if (TurnAround)
                Position = new CCPoint(Position.X + RateOfMovement, Position.Y);
            // The TurnAround guard matters because the dot spawns at X 1120–1127. For example,
            // from 1127 at speed 5 the first step leaves it at 1122, which already passes the 1120
            // test.
            if (TurnAround && Position.X > 1120.0f)
            {
                IsAlive = false;
            }
        }

        public void UpdateRightLeftDot()
        {
            // Heads right until X reaches 560, then left until it passes -140. It spawns at -7 to
            // 0, so no guard is needed.
            if (Position.X < 560.0f && !TurnAround)
                Position = new CCPoint(Position.X + RateOfMovement, Position.Y);
            else
            {
                if (!TurnAround)
                    TurnAround = true;
            }
            if (TurnAround)
                Position = new CCPoint(Position.X - RateOfMovement, Position.Y);
            if (Position.X < -140.0f)
            {
                IsAlive = false;
            }
        }

        public void UpdateSwingLeftDot()
        {
            // The angle grows by 0.01 radian per unit of speed, so a speed-5 dot turns 0.05 radian
            // per update. ForAngle gives the unit vector (cos, sin), which is scaled by Radius and
            // added to the edge centre.
            CurrentAngle += 0.01f * RateOfMovement;
            Position = CcpAdd(CcpMult(CCPoint.ForAngle(CurrentAngle), Radius), CircleCenter);
            // Converts the angle to degrees so the sprite spins as it swings.
            Rotation = CurrentAngle * 180.0f / (float)Math.PI;
            // 32.6 radians is about 5.2 turns. At speed 5 that takes roughly 650 updates.
            if (CurrentAngle > 32.6f)
                IsAlive = false;
        }

        public void UpdateSwingRightDot()
        {
            // Same as the left swing with the angle falling, so the dot goes round the circle the
            // other way.
            CurrentAngle -= 0.01f * RateOfMovement;
            Position = CcpAdd(CcpMult(CCPoint.ForAngle(CurrentAngle), Radius), CircleCenter);
            Rotation = CurrentAngle * 180.0f / (float)Math.PI;
            if (CurrentAngle < -32.6f)
                IsAlive = false;
        }

        public void UpdateIdleDot()
        {
            // From 100, the dot stays in place for 101 calls and is then cleared.
            IdleTimer--;
            if (IdleTimer < 0)
            {
                IsAlive = false;
            }
        }

        public void UpdateTimerDot()
        {
            IdleTimer--;
            // Exact checks at 70, 40 and 10 tint the dot green, yellow, then red over 0.1 s, each
            // adding 5 points, 15 in all.
            if (IdleTimer == 70)
            {
                RunAction(new CCTintTo(0.1f, 0, 255, 0));
                Value += 5;
            }
            if (IdleTimer == 40)
            {
                RunAction(new CCTintTo(0.1f, 255, 255, 0));
                Value += 5;
            }
            if (IdleTimer == 10)
            {
                RunAction(new CCTintTo(0.1f, 255, 0, 0));
                Value += 5;
            }
            // Only flags Exploded. IsAlive stays true, and the countdown and growth go on in later
            // calls.
            if (IdleTimer < 0)
            {
                Exploded = true;
            }
            // Grows on every call. From 0.25 it reaches about 1.51 by the 101st call, when the
            // timer passes below zero.
            Scale += 0.0125f;
        }

        public void SetDotColor()
        {
            // Next(5) gives 0–4, so each of the five tints has a 1 in 5 chance.
            var colorRand = Sakuru.Random.Next(5);
            switch (colorRand)
            {
                case 0:
                    Color = new CCColor3B(140, 224, 001);
                    break;
                case 1:
                    Color = new CCColor3B(255, 218, 000);
                    break;
                case 2:
                    Color = new CCColor3B(234, 043, 112);
                    break;
                case 3:
                    Color = new CCColor3B(255, 108, 000);
                    break;
                default:
                    Color = new CCColor3B(147, 045, 255);
                    break;
            }
        }

        public void SetSizeAndValue()
        {
            // Next(3) gives 0–2, each with a 1 in 3 chance. Smaller dots are worth more: 0.25
            // gives 10, 0.375 gives 5, 0.5 gives 1.
            var sizeRand = Sakuru.Random.Next(3);
            switch (sizeRand)
            {
                case 0:
                    Scale = 0.375f;
                    Value = 5;
                    break;
                case 1:
                    Scale = 0.25f;
                    Value = 10;
                    break;
                case 2:
                    Scale = 0.5f;
                    Value = 1;
                    break;
                default:
                    Scale = 0.375f;
                    Value = 5;
                    break;
            }
        }

        public void ResetTutorialDot()
        {
            Type = DotType.Tutorial;
        }

        public void ResetFromExplosiveDot()
        {
            Type = DotType.FromExplosive;
            // Base speed 0–4, later shifted by ±5 in ResetFromExplosiveDot.
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetUpDot()
        {
            Type = DotType.Up;
            // positionRand picks one of eight lanes 20 apart (X 56 to 196) and sets the start Y to
            // 0 to -7.
            var positionRand = Sakuru.Random.Next(8);
            Position = new CCPoint(20 * positionRand + 56.0f, 0 - positionRand);
            // Base speed 0–4. ResetDot adds 5 after this returns.
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetDownDot()
        {
            Type = DotType.Down;
            var positionRand = Sakuru.Random.Next(8);
            // Same lanes as ResetUpDot, starting at Y 1141 to 1148.
            Position = new CCPoint(20 * positionRand + 56.0f, 1141.0f + positionRand);
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetUpDownDot()
        {
            Type = DotType.UpDown;
            var positionRand = Sakuru.Random.Next(8);
            Position = new CCPoint(20 * positionRand + 56.0f, 0 - positionRand);
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetDownUpDot()
        {
            Type = DotType.DownUp;
            var positionRand = Sakuru.Random.Next(8);
            Position = new CCPoint(20 * positionRand + 56.0f, 1141.0f + positionRand);
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetLeftDot()
        {
            Type = DotType.Left;
            var positionRand = Sakuru.Random.Next(8);
            // Starts at X 1120 to 1127 in one of eight rows 20 apart (Y 97.8 to 237.8).
            Position = new CCPoint(1120.0f + positionRand, 20 * positionRand + 97.8f);
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetRightDot()
        {
            Type = DotType.Right;
            var positionRand = Sakuru.Random.Next(8);
            // Rows as in ResetLeftDot, starting at X -7 to 0.
            Position = new CCPoint(0 - positionRand, 20 * positionRand + 97.8f);
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetLeftRightDot()
        {
            Type = DotType.LeftRight;
            var positionRand = Sakuru.Random.Next(8);
            Position = new CCPoint(1120.0f + positionRand, 20 * positionRand + 97.8f);
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetRightLeftDot()
        {
            Type = DotType.RightLeft;
            var positionRand = Sakuru.Random.Next(8);
            Position = new CCPoint(0 - positionRand, 20 * positionRand + 97.8f);
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetSwingTopLeftDot()
        {
            Type = DotType.SwingTopLeft;
            // The centre sits at X 0 on the top edge, and the radius is 100 to 199.
            CircleCenter = new CCPoint(0, Sakuru.GameHeight);
            Radius = Sakuru.Random.Next(100) + 100;
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetSwingMidLeftDot()
        {
            Type = DotType.SwingMidLeft;
            CircleCenter = new CCPoint(0, Sakuru.GameHeight / 2);
            Radius = Sakuru.Random.Next(100) + 100;
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetSwingLowLeftDot()
        {
            Type = DotType.SwingLowLeft;
            CircleCenter = new CCPoint(0, 0);
            Radius = Sakuru.Random.Next(100) + 100;
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetSwingTopRightDot()
        {
            Type = DotType.SwingTopRight;
            // The centre sits at X GameWidth, so the right swings circle about points on the right
            // edge.
            CircleCenter = new CCPoint(Sakuru.GameWidth, Sakuru.GameHeight);
            Radius = Sakuru.Random.Next(100) + 100;
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetSwingMidRightDot()
        {
            Type = DotType.SwingMidRight;
            CircleCenter = new CCPoint(Sakuru.GameWidth, Sakuru.GameHeight / 2);
            Radius = Sakuru.Random.Next(100) + 100;
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetSwingLowRightDot()
        {
            Type = DotType.SwingLowRight;
            CircleCenter = new CCPoint(Sakuru.GameWidth, 0);
            Radius = Sakuru.Random.Next(100) + 100;
            RateOfMovement = Sakuru.Random.Next(5);
        }

        public void ResetIdleDot()
        {
            Type = DotType.Idle;
            var positionRandX = Sakuru.Random.Next(8);
            var positionRandY = Sakuru.Random.Next(8);
            // One cell of an 8 by 8 grid spaced 20 apart: X 84 to 224, Y 97.8 to 237.8.
            Position = new CCPoint(20 * positionRandX + 84.0f, 20 * positionRandY + 97.8f);
            RateOfMovement = 0;
            IdleTimer = 100;
        }

        public void ResetTimerDot()
        {
            Type = DotType.Timer;
            // Centred, green and at scale 0.25, overriding the size and tint ResetDot chose just
            // before. The 100 countdown drives UpdateTimerDot.
            Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2);
            RateOfMovement = 0;
            IdleTimer = 100;
            Color = CCColor3B.Green;
            Scale = 0.25f;
        }

        /// <summary>
        /// Component-wise vector helpers used to place a swinging dot.
        /// </summary>
        static CCPoint CcpMult(CCPoint v, float s)
        {
            return new CCPoint(v.X * s, v.Y * s);
        }

        static CCPoint CcpAdd(CCPoint v1, CCPoint v2)
        {
            return new CCPoint(v1.X + v2.X, v1.Y + v2.Y);
        }
    }
}
