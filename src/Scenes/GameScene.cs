/*
 * Runs one round of a tap-the-dots game as a Cocos2D layer. The constructor builds the HUD, parks
 * the menus offscreen and fills a pool of dots, then schedules UpdateGame about 30 times a second.
 * Each tick either drives the first-run tutorial or updates the dots, the score text and the
 * multiplier decay. TouchBegan scores hits, resets the multiplier on misses and ends the round
 * when a bomb dot is tapped. Pause, resume, game over and try again slide the shared menus on and
 * off screen, and IsGamePaused and IsGameOver gate both the update loop and touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2D;
using CocosDenshion;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Sakuru.Enums;
using Sakuru.Entities;
using Sakuru.Settings;

namespace Sakuru.Scenes {
    public class GameScene : CCLayer {
        #region constructor
        public CCSprite GameHud;
        public CCMenu PauseMenu;

        public CCLabelTTF GameScore;
        /// <summary>
        /// Raised by each hit's Value times Multiplier, copied into GameScore every tick and
        /// compared with Settings.BestScore in GameOver.
        /// </summary>
        public int Score;

        /// <summary>
        /// Counts down in update ticks (1/30 s each) until the next wave of dots is revived from
        /// the pool.
        /// </summary>
        public int SpawnDotTimer;
        /// <summary>
        /// Fixed pool of 30 dots built by InitDots; spawning and explosions reuse dead entries and
        /// never create new dots.
        /// </summary>
        public List<Dot> Dots;
        /// <summary>
        /// Each wave revives up to SpawnCounter + 1 dead dots.
        /// </summary>
        public int SpawnCounter;

        public CCMenu ContinueMenu;
        public CCMenu QuitMenu;
        public CCMenu TryAgainMenu;

        public bool IsGamePaused;
        public bool IsGameOver;
        /// <summary>
        /// Holds last tick's pad state so the back button acts once per press, not on every tick it
        /// is held.
        /// </summary>
        public GamePadState PreviousGamePadState;

        public CCSprite GameOverDialog;
        public CCMenu AudioMenu;
        public bool IsAudioEnabled;

        public bool TutorialPlayed;
        /// <summary>
        /// Each flag steps the score label's font size by 6 per tick in UpdateDots and clears
        /// itself once the target size is reached.
        /// </summary>
        public bool IncreaseFontSize;
        public bool DecreaseFontSize;

        public CCLabelTTF TutorialTitle;
        public CCLabelTTF TutorialTip;

        /// <summary>
        /// Tutorial gates: the first dot becomes tappable after a delay, and the second and third
        /// only after the first is tapped.
        /// </summary>
        public bool CanPlayerTapFirstDot;
        public bool CanPlayerTapNextDots;

        public int CanPlayerTapFirstDotTimer;
        public int CanPlayerTapNextDotsTimer;
        public int TutorialCompletedTimer;

        public bool DidPlayerTapFirstDot;
        public bool DidPlayerTapNextDots;

        public Dot TutorialFirstDot;
        public Dot TutorialSecondDot;
        public Dot TutorialThirdDot;

        public AppSettings Settings;
        
        // score multiplier
        public CCLabelTTF GameMultiplier;
        /// <summary>
        /// Never below 1: it drops only while above 1 and a miss sets it back to 1, so 20 *
        /// Multiplier is never zero.
        /// </summary>
        public int Multiplier;
        /// <summary>
        /// Progress toward the next multiplier level; the goal is 20 * Multiplier.
        /// </summary>
        public int ScoreToIncreaseMultiplier;

        /// <summary>
        /// Twelve progress-ring sprites; indexes 0 to 11 map to 0 to 100 percent of the goal, and
        /// one is shown at a time.
        /// </summary>
        public List<CCSprite> MultiplierCircles;
        /// <summary>
        /// Ticks left before progress decays; every hit sets it back to 100.
        /// </summary>
        public int DecreaseMultiplierTimer;

        public GameScene() {
            Settings = new AppSettings();
            TouchEnabled = true;

            // add background
            CCSprite background = new CCSprite("background/game_background");

            // add hud elements
            GameHud = new CCSprite("sprite/lower_btn_bar");

            GameScore = new CCLabelTTF("0", "MarkerFelt", 24);

            GameMultiplier = new CCLabelTTF("X 1", "MarkerFelt", 18);

            CCMenuItemImage pauseItem = new CCMenuItemImage("button/pause", "button/pause", PauseGameItemPressed);
            PauseMenu = new CCMenu(pauseItem);

            // add continue game menu
            CCMenuItemImage continueItem = new CCMenuItemImage("button/continue_button", "button/continue_button", ContinueGameItemPressed);
            ContinueMenu = new CCMenu(continueItem);

            // add quit game menu
            CCMenuItemImage quitItem = new CCMenuItemImage("button/quit_button", "button/quit_button", QuitGameItemPressed);
            QuitMenu = new CCMenu(quitItem);

            // add try again menu
            CCMenuItemImage tryAgainItem = new CCMenuItemImage("button/tryagain_button", "button/tryagain_button", TryAgainGameItemPressed);
            TryAgainMenu = new CCMenu(tryAgainItem);

            // add audio menu
            CCMenuItemImage audioItem = new CCMenuItemImage("button/audio_on_button", "button/audio_on_button", AudioItemPressed);

            IsAudioEnabled = Settings.IsAudioEnabled;
            TutorialPlayed = Settings.TutorialPlayed;

            if (!IsAudioEnabled) {
                audioItem.NormalImage = new CCSprite("button/audio_off_button");
            }

            AudioMenu = new CCMenu(audioItem);
            
            // add gameover dialog
            GameOverDialog = new CCSprite("sprite/gameover");

            // position elements
			background.Position = new CCPoint(Sakuru.GameWidth / 2, 586.8f);

			// HUD pieces start 163 above the top edge and slide down to their resting y of
			// GameHeight - 32.6 once the actions below run.
			GameHud.Position = new CCPoint(Sakuru.GameWidth / 2 - 28, Sakuru.GameHeight + 163);
			PauseMenu.Position = new CCPoint(Sakuru.GameWidth - 56, Sakuru.GameHeight + 163);
			GameScore.Position = new CCPoint(56, Sakuru.GameHeight + 163);
			GameMultiplier.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight + 163);

			// Continue and try again share one spot off the left edge, and quit waits off the
			// right; only x changes when they slide in or out.
			ContinueMenu.Position = new CCPoint(-140, Sakuru.GameHeight / 2 - 163);
			TryAgainMenu.Position = new CCPoint(-140, Sakuru.GameHeight / 2 - 163);
			QuitMenu.Position = new CCPoint(Sakuru.GameWidth + 140, Sakuru.GameHeight / 2 - 277.1f);

			GameOverDialog.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight + 326);

			AudioMenu.Position = new CCPoint(Sakuru.GameWidth + 140, Sakuru.GameHeight / 2);

			AddChild(background, 0);

			AddChild(GameHud, 2);
			AddChild(PauseMenu, 2);
			AddChild(GameScore, 2);
			AddChild(GameMultiplier, 2);

			AddChild(ContinueMenu, 2);
			AddChild(TryAgainMenu, 2);
			AddChild(QuitMenu, 2);

			AddChild(GameOverDialog, 2);

			AddChild(AudioMenu, 2);

			// initialize variables
			Score = 0;
			Multiplier = 1;
			ScoreToIncreaseMultiplier = 0;

			// A first wave comes after about 50 ticks, and decay waits 100 ticks after the first
			// hit.
			SpawnDotTimer = 50;
			DecreaseMultiplierTimer = 100;

			InitDots();
			InitMultiplierCircles();

			// A value of 1 makes the first wave revive two dots.
			SpawnCounter = 1;
            
            IsGamePaused = false;
            IsGameOver = false;

            // run actions
            GameHud.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2 - 28, Sakuru.GameHeight - 32.6f)));
			PauseMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth - 56, Sakuru.GameHeight - 32.6f)));
			GameScore.RunAction(new CCMoveTo(0.5f, new CCPoint(56, Sakuru.GameHeight - 32.6f)));
			GameMultiplier.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight - 32.6f)));
			 
			// Every timer in this class counts these ticks, so 30 ticks are about one second.
			Schedule(UpdateGame, 1f / 30);

            // Pool dots are not updated while the tutorial runs, so the first round only starts
            // once the tutorial is finished.
            if (TutorialPlayed == false) {
                LoadTutorial();
            }
        }

        /// <summary>
        /// QuitMenu serves both the pause and the game-over screens, so this leaves the round from
        /// either one.
        /// </summary>
        private void QuitGameItemPressed(object obj) {
            CCDirector.SharedDirector.ReplaceScene(MainMenuScene.Scene());
        }

        private void ContinueGameItemPressed(object obj) {
            ResumeGame();
        }

        /// <summary>
        /// Reverses PauseGame; the flag clears at once, so dots and touches resume while the menus
        /// are still sliding away.
        /// </summary>
        private void ResumeGame() {
            IsGamePaused = false;

            CCMenuItemImage menuPause = (CCMenuItemImage)PauseMenu.Children[0];
            menuPause.RunAction(new CCScaleTo(0.5f, 1f));

			PauseMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth - 56, Sakuru.GameHeight - 32.6f)));
			AudioMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth + 140, AudioMenu.Position.Y)));

			ContinueMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(-140, ContinueMenu.Position.Y)));
			QuitMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth + 140, QuitMenu.Position.Y)));
		}

        /// <summary>
        /// While paused the pause button sits enlarged among the pause menus, and this check makes
        /// tapping it again do nothing.
        /// </summary>
        private void PauseGameItemPressed(object obj) {
            if (!IsGamePaused) {
                PauseGame();
            }
        }

        /// <summary>
        /// The 1.5 s delay leaves time for the 0.5 s slides and for the font to shrink from 96 to
        /// 24 (12 ticks of 6) before MakeTransition swaps in a fresh GameScene.
        /// </summary>
        private void TryAgainGameItemPressed(object obj) {
            TryAgainMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(-140, TryAgainMenu.Position.Y)));
			QuitMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth + 140, QuitMenu.Position.Y)));
			GameOverDialog.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight + 326)));
			
			DecreaseFontSize = true;

			GameScore.RunAction(new CCMoveTo(0.5f, new CCPoint(56, Sakuru.GameHeight - 32.6f)));
			ScheduleOnce(MakeTransition, 1.5f);
        }

        /// <summary>
        /// The cast takes the sender to be the audio menu item, so its image can be swapped in
        /// place.
        /// </summary>
        private void AudioItemPressed(object menuItem) {
            CCMenuItemImage audioButton = (CCMenuItemImage)menuItem;

            if (IsAudioEnabled) {
                IsAudioEnabled = false;
                audioButton.NormalImage = new CCSprite("button/audio_off_button");
                CCSimpleAudioEngine.SharedEngine.StopBackgroundMusic();
                CCSimpleAudioEngine.SharedEngine.EffectsVolume = 0f;
            }
            else {
                IsAudioEnabled = true;
                audioButton.NormalImage = new CCSprite("button/audio_on_button");
                CCSimpleAudioEngine.SharedEngine.PlayBackgroundMusic("bgm/game", true);
                CCSimpleAudioEngine.SharedEngine.EffectsVolume = 1f;
                CCSimpleAudioEngine.SharedEngine.BackgroundMusicVolume = 1f;
            }

            // save settings
            Settings.IsAudioEnabled = IsAudioEnabled;
            Settings.SaveSettings();
        }
        #endregion

        #region update
        /// <summary>
        /// Called on the schedule set in the constructor. The back key and the pause check run
        /// first, even during game over. After that the tick drives either the tutorial or the
        /// normal round.
        /// </summary>
        public void UpdateGame(float dt) {
            // update hardware keys
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);

            // update back key
            if (gamePadState.Buttons.Back == ButtonState.Pressed && PreviousGamePadState.Buttons.Back == ButtonState.Released) {
                // Back resumes a paused game and otherwise leaves for the main menu, including
                // from the game-over screen.
                if (IsGamePaused) {
                    ResumeGame();
                } else {
                    CCDirector.SharedDirector.ReplaceScene(MainMenuScene.Scene());
                }
            }
            PreviousGamePadState = gamePadState;

            if (IsGamePaused) {
                return;
            }

            // Settings.PauseGame is a persisted request; it is honoured once here and then cleared
            // and saved so it does not pause again.
            if (Settings.PauseGame) {
                PauseGame();

                Settings.PauseGame = false;
                Settings.SaveSettings();
            }

            // update tutorial
            if (!TutorialPlayed) {
                if (!CanPlayerTapFirstDot && !DidPlayerTapFirstDot) {
                    // Starts at 50, so the first dot becomes tappable after 51 ticks, about 1.7 s,
                    // after its 1 s slide to the centre.
                    CanPlayerTapFirstDotTimer--;

                    if (CanPlayerTapFirstDotTimer < 0) {
                        CanPlayerTapFirstDot = true;
                    }
                }

                // Runs once, because it sets CanPlayerTapNextDots. It then slides the second and
                // third dots to 70 on either side of centre.
                if (DidPlayerTapFirstDot && CanPlayerTapFirstDot && !CanPlayerTapNextDots) {
                    CanPlayerTapNextDots = true;

                    TutorialTip.Text = "Points vary based on speed and size";

                    TutorialSecondDot.RunAction(new CCMoveTo(1, new CCPoint(Sakuru.GameWidth / 2 - 70, Sakuru.GameHeight / 2)));
                    TutorialThirdDot.RunAction(new CCMoveTo(1, new CCPoint(Sakuru.GameWidth / 2 + 70, Sakuru.GameHeight / 2)));
                }

                if (CanPlayerTapNextDots && DidPlayerTapNextDots && !TutorialPlayed) {
                    // Starts at 101, so the first decrement reaches 100 and shows the first
                    // message at once. The next two follow at 70 and 40, about a second apart, and
                    // the tutorial ends after 102 ticks.
                    TutorialCompletedTimer--;

                    if (TutorialCompletedTimer == 100) {
                        TutorialTip.Text = "Perfect! You are a master already!";
                    } 
                    
                    if (TutorialCompletedTimer == 70) {
                        TutorialTip.Text = "One more thing...";
                    } 
                    
                    if (TutorialCompletedTimer == 40) {
                        TutorialTip.Text = "Watch out for different kinds of dots!";
                    }

                    if (TutorialCompletedTimer < 0) {
                        TutorialTitle.RunAction(new CCFadeOut(1));
                        TutorialTip.RunAction(new CCFadeOut(1));

                        // Once this is set, the next tick takes the else branch and the normal
                        // round with pool dots begins.
                        TutorialPlayed = true;
                        Settings.TutorialPlayed = true;
                        Settings.SaveSettings();
                    }
                }

                UpdateTutorialDots();
            } else {
                UpdateDots();
                UpdateScore();
                UpdateMultiplier();
            }
        }

        public void UpdateDots() {
            // From 24, twelve steps of 6 reach 96; the tick after that clamps and clears the flag.
            // This runs before the game-over return so the label can still grow after GameOver and
            // shrink after try again.
            if (IncreaseFontSize && GameScore.FontSize < 96) {
                GameScore.FontSize += 6;
            } 
            else if (IncreaseFontSize){
                GameScore.FontSize = 96;
                IncreaseFontSize = false;
            }

            if (DecreaseFontSize && GameScore.FontSize > 24) {
                GameScore.FontSize -= 6;
            } 
            else if (DecreaseFontSize) {
                GameScore.FontSize = 24;
                DecreaseFontSize = false;
            }

            if (IsGameOver || IsGamePaused) {
                return;
            }

            // Set when any live dot reports Exploded after its own UpdateDot this tick.
            var isAnyExploding = false;

            foreach (var dot in Dots) {
                dot.UpdateDot();

                CheckForDotCollisions(dot);

                if (dot.IsAlive && dot.Exploded) {
                    isAnyExploding = true;
                }
            }

            // When any live dot has exploded, every dot is killed. Then 17 dots are re-created in
            // a row across the middle: counter goes from 15 down to -1, so x runs from 476 down to
            // 28. Every other dot flies up, the rest down.
            if (isAnyExploding) {
                // Killing every dot frees all slots, so the loop below takes the first 17 pool
                // entries.
                foreach (var dot in Dots) {
                    dot.KillDot();
                }

                int counter = 16;

                foreach (var dot in Dots) {
                    if (!dot.IsAlive && counter >= 0) {
                        counter--;
                        bool directionUp = counter % 2 == 0;

                        dot.ResetFromExplosiveDot(directionUp);
                        dot.Position = new CCPoint(56 + counter * 28, Sakuru.GameHeight / 2);
                    }
                }

                // After an explosion the next wave waits for a freshly rolled delay.
                SpawnDotTimer = Sakuru.Random.Next(150);
            }

            SpawnDotTimer--;

            if (SpawnDotTimer < 0) {
                int counter = 0;

                foreach (var dot in Dots) {
                    // counter starts at 0 and increments on each revive, so SpawnCounter 1 revives
                    // at most two dots (counter 0 and 1 pass, 2 stops). Fewer are revived if the
                    // pool has fewer dead dots.
                    if (!dot.IsAlive && counter <= SpawnCounter) {
                        counter++;
                        dot.ResetDot();

                        if (dot.Type == DotType.Timer) {
                            CheckForTimerDots(dot);
                        }

                        // Re-rolled only when a dot is revived; if the pool has no dead dot, the
                        // timer stays negative and a wave is tried again next tick.
                        SpawnDotTimer = Sakuru.Random.Next(150);
                    }
                }

                // Wave size grows by Sakuru.Random.Next(2) per wave and is capped so a wave never
                // exceeds 11 dots.
                SpawnCounter += Sakuru.Random.Next(2);

                if (SpawnCounter > 10) {
                    SpawnCounter = 10;
                }
            }
        }

        /// <summary>
        /// Tutorial dots sit outside the Dots pool, so they get no collision pushes, spawns or
        /// explosion resets.
        /// </summary>
        public void UpdateTutorialDots() {
            TutorialFirstDot.UpdateDot();
            TutorialSecondDot.UpdateDot();
            TutorialThirdDot.UpdateDot();
        }

        public void UpdateScore() {
            GameScore.Text = Score.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Decay runs only while there is progress; at multiplier 1 with progress 0 it stays idle
        /// until the next hit.
        /// </summary>
        public void UpdateMultiplier() {
            if (ScoreToIncreaseMultiplier > 0) {
                DecreaseMultiplierTimer--;

                if (DecreaseMultiplierTimer < 0) {
                    DecreaseMultiplierTimer = 100;
                    // With no hit for 101 ticks (TouchBegan resets the timer to 100), progress
                    // loses 2 * Multiplier.
                    ScoreToIncreaseMultiplier -= 2 * Multiplier;

                    // Underflow drops one level and refills to the new level's full goal. For
                    // example, X3 with progress 4 goes to -2, then 0, then X2 with progress 40, so
                    // the ring shows full.
                    if (ScoreToIncreaseMultiplier < 0) {
                        ScoreToIncreaseMultiplier = 0;

                        if (Multiplier > 1) {
                            Multiplier--;
                            ScoreToIncreaseMultiplier = 20 * Multiplier;
                        }

                        GameMultiplier.Text = "X " + Multiplier.ToString();
                    }

                    int goal = 20 * Multiplier;
                    // Integer math: progress 30 at X2 gives goal 40 and percent 75.
                    int percent = ScoreToIncreaseMultiplier * 100 / goal;

                    if (percent > 100) {
                        percent = 100;
                    }

                    // Maps 0 to 100 percent onto ring indexes 0 to 11; 75 gives 825 / 100 = 8.
                    int circle = percent * 11 / 100;

                    foreach (CCSprite sprite in MultiplierCircles) {
                        sprite.Visible = false;
                    }

                    MultiplierCircles.ElementAt(circle).Visible = true;
                }
            }
        }

        /// <summary>
        /// Every pool dot starts dead and hidden; UpdateDots revives them through ResetDot or
        /// ResetFromExplosiveDot.
        /// </summary>
        public void InitDots() {
            Dots = new List<Dot>(30);

            for (int i = 0; i < 30; i++) {
                Dot dot = new Dot();
                dot.IsAlive = false;
                dot.Visible = false;

                Dots.Add(dot);
                AddChild(dot);
            }
        }

        /// <summary>
        /// Drawn at z 6, above the HUD bar at z 2, and centred where the multiplier label sits.
        /// </summary>
        public void InitMultiplierCircles() {
            MultiplierCircles = new List<CCSprite>(12);

            for (int i = 0; i < 12; i++) {
                CCSprite sprite = new CCSprite($"sprite/multiplier_circle_{i + 1}");
                sprite.Scale = 0.45f;
                sprite.Visible = false;
                sprite.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight - 32);

                MultiplierCircles.Add(sprite);
                AddChild(sprite, 6);
            }

            // Only the empty ring is shown at start, fading in over 2 s.
            CCSprite sprite0 = MultiplierCircles.ElementAt(0);
            sprite0.Opacity = 0;
            sprite0.Visible = true;
            sprite0.RunAction(new CCFadeIn(2));
        }
        #endregion

        #region game events
        /// <summary>
        /// Setting IsGameOver stops dot updates and touches. The schedule keeps running, so the
        /// back key and the score-label growth still work.
        /// </summary>
        public void GameOver() {
            IsGameOver = true;

            PauseMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth - 56, Sakuru.GameHeight + 163)));
			TryAgainMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, TryAgainMenu.Position.Y)));
			QuitMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, QuitMenu.Position.Y)));
			GameOverDialog.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight - 163)));
			GameScore.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight - 326)));
			IncreaseFontSize = true;

			// Settings is written only when the round beats the stored best.
			if (Score > Settings.BestScore) {
                Settings.BestScore = Score;

                Settings.SaveSettings();
            }
		}

        /// <summary>
        /// Replaces this scene with a fresh GameScene, so all round state starts over from the
        /// constructor.
        /// </summary>
        public void MakeTransition(float dt) {
            CCDirector.SharedDirector.ReplaceScene(Scene());
        }
        #endregion

        #region touch events
        public override void OnEnter()
        {
            base.OnEnter();

            AccelerometerEnabled = false;
            this.TouchEnabled = true;

            // OneByOne mode passes each touch to TouchBegan separately; its return value decides
            // whether the layer claims that touch.
            TouchMode = CCTouchMode.OneByOne; 
        }

        public override bool TouchBegan(CCTouch touch) {
            if (IsGameOver || IsGamePaused) {
                return false;
            }

            // Turns the view-space touch into GL coordinates and then into this layer's space, the
            // same space as the dots' bounding boxes.
            CCPoint touchLocation = ConvertToNodeSpace(CCDirector.SharedDirector.ConvertToGl(touch.LocationInView));

            // tutorial dots, can't spawn explosive dot and timer dot in tutorial...
            if (!TutorialPlayed) {
                // A tap counts only after the delay gate opens. Returning true keeps it from being
                // treated as a miss below.
                if (CanPlayerTapFirstDot && !DidPlayerTapFirstDot) {
                    CCRect rect = TutorialFirstDot.BoundingBox;

                    if (CCRect.ContainsPoint(ref rect, ref touchLocation)) {
                        DidPlayerTapFirstDot = true;
                        TutorialFirstDot.IsAlive = false;

                        CCSimpleAudioEngine.SharedEngine.PlayEffect("sound/Game Hit");

                        return true;
                    }
                }

                // The two dots may be hit in separate touches. A touch that leaves either one
                // alive falls through to the normal-dot check below.
                if (CanPlayerTapNextDots && !DidPlayerTapNextDots) {
                    CCRect rect = TutorialSecondDot.BoundingBox;
                    if (CCRect.ContainsPoint(ref rect, ref touchLocation)) {
                        TutorialSecondDot.IsAlive = false;

                        CCSimpleAudioEngine.SharedEngine.PlayEffect("sound/Game Hit");
                    }

                    rect = TutorialThirdDot.BoundingBox;
                    if (CCRect.ContainsPoint(ref rect, ref touchLocation)) {
                        TutorialThirdDot.IsAlive = false;

                        CCSimpleAudioEngine.SharedEngine.PlayEffect("sound/Game Hit");
                    }

                    if (!TutorialSecondDot.IsAlive && !TutorialThirdDot.IsAlive) {
                        DidPlayerTapNextDots = true;

                        return true;
                    }
                }
            }

            // When several live dots overlap the touch, the last one in pool order wins.
            Dot aliveDot = null;

            // normal dots
            foreach (var dot in Dots) {
                if (dot.IsAlive) {
                    CCRect rect = dot.BoundingBox;

                    if (CCRect.ContainsPoint(ref rect, ref touchLocation)) {
                        aliveDot = dot;
                    }
                }
            }

            if (aliveDot != null) {
                // Tapping a bomb ends the round and still claims the touch.
                if (aliveDot.IsBombActive) {
                    GameOver();
                } else {
                    aliveDot.IsAlive = false;
                    // Score uses the multiplier but progress does not. A Value 5 hit at X3 adds 15
                    // to Score and 5 to ScoreToIncreaseMultiplier.
                    Score += aliveDot.Value * Multiplier;

                    CCSimpleAudioEngine.SharedEngine.PlayEffect("sound/Game Hit");

                    DecreaseMultiplierTimer = 100;
                    ScoreToIncreaseMultiplier += aliveDot.Value;
                    
					// goal is a float, so the integer progress * 100 is divided in float; progress
					// 15 at X1 gives 75, and the cast below gives ring 8.
					float goal = 20 * Multiplier;
					float percent = ScoreToIncreaseMultiplier * 100 / goal;
					
					if (percent > 100) {
						percent = 100;
					}

					int circle = (int)(percent * 11 / 100);

					foreach (CCSprite sprite in MultiplierCircles) {
						sprite.Visible = false;
					}

					MultiplierCircles.ElementAt(circle).Visible = true;

					// The comparison is strict, so progress equal to the goal shows the full ring
					// without a level-up. For example, X1 with 18 plus a Value 5 hit gives 23 >
					// 20, then progress 3, X2 and the empty ring.
					if (ScoreToIncreaseMultiplier > goal) {
						ScoreToIncreaseMultiplier -= (int)goal;
						Multiplier++;

						GameMultiplier.Text = "X " + Multiplier.ToString();

						foreach (CCSprite sprite in MultiplierCircles) {
							sprite.Visible = false;
						}

						MultiplierCircles.ElementAt(0).Visible = true;
					}
                }

                return true;
            } else {
				// A touch that hits no live dot resets the multiplier and all progress.
				Multiplier = 1;

				if(ScoreToIncreaseMultiplier > 0) {
					foreach (CCSprite sprite in MultiplierCircles) {
                        sprite.Visible = false;
                    }

					MultiplierCircles.ElementAt(0).Visible = true;
				}
				
				ScoreToIncreaseMultiplier = 0;
				GameMultiplier.Text = $"X {Multiplier}";
			}

            // Returning false leaves a missed touch unclaimed by this layer.
            return false;
        }
        #endregion

        #region helper functions
        /// <summary>
        /// The pause button grows threefold and moves to the centre to join the continue, audio and
        /// quit menus. The flag set here stops both UpdateGame and TouchBegan.
        /// </summary>
        public void PauseGame() {
            CCMenuItemImage menuPause = (CCMenuItemImage)PauseMenu.Children[0];
            menuPause.RunAction(new CCScaleTo(0.5f, 3f));

            PauseMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight - 244.5f)));
            IsGamePaused = true;

            AudioMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, AudioMenu.Position.Y)));

            ContinueMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, ContinueMenu.Position.Y)));
			QuitMenu.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, QuitMenu.Position.Y)));
        }

        /// <summary>
        /// The three tutorial dots are separate from the Dots pool and are drawn at z 5, above the
        /// HUD.
        /// </summary>
        public void LoadTutorial() {
            TutorialTitle = new CCLabelTTF("tap these guys", "MarkerFelt", 22);
            TutorialTip = new CCLabelTTF("tap these guys", "MarkerFelt", 18);

            TutorialFirstDot = new Dot();
            TutorialSecondDot = new Dot();
            TutorialThirdDot = new Dot();

            TutorialFirstDot.ResetTutorialDot(0.375f);
            TutorialSecondDot.ResetTutorialDot(0.25f);
            TutorialThirdDot.ResetTutorialDot(0.5f);

            TutorialTitle.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight + 163);
            TutorialTip.Position = new CCPoint(Sakuru.GameWidth / 2, -163);

            // The first dot starts 163 below centre and slides in over 1 s. The other two wait off
            // the left and right edges until UpdateGame moves them in.
            TutorialFirstDot.Position = new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2 - 163);

            TutorialSecondDot.Position = new CCPoint(-140, Sakuru.GameHeight / 2);
            TutorialThirdDot.Position = new CCPoint(Sakuru.GameWidth + 140, Sakuru.GameHeight / 2);

            TutorialTitle.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2 + 163)));
            TutorialTip.RunAction(new CCMoveTo(0.5f, new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2 - 163)));

            TutorialFirstDot.RunAction(new CCMoveTo(1, new CCPoint(Sakuru.GameWidth / 2, Sakuru.GameHeight / 2)));

            AddChild(TutorialTitle, 5);
            AddChild(TutorialTip, 5);

            AddChild(TutorialFirstDot, 5);
            AddChild(TutorialSecondDot, 5);
            AddChild(TutorialThirdDot, 5);

            CanPlayerTapFirstDotTimer = 50;
            CanPlayerTapNextDotsTimer = 50;
            // 101 lets the first decrement land on 100, the value that shows the first completion
            // message.
            TutorialCompletedTimer = 101;
        }

        /// <summary>
        /// Called on a freshly reset dot. If it is a Timer and another live Timer exists, it is
        /// reset again and checked again. The recursion ends once ResetDot gives a non-Timer type
        /// or no other live Timer remains.
        /// </summary>
        public void CheckForTimerDots(Dot dot) {
            bool hasCollision = false;

            foreach (var other in Dots) {
                if (other.IsAlive && other != dot && other.Type == DotType.Timer && dot.Type == DotType.Timer) {
                    hasCollision = true;
                }
            }

            if (hasCollision) {
                dot.ResetDot();
                CheckForTimerDots(dot);
            }
        }

        /// <summary>
        /// For every other non-Timer dot whose box overlaps this dot, nudges that other dot 2 units
        /// on each axis where an edge overlaps. Only other moves; dot stays put.
        /// </summary>
        private void CheckForDotCollisions(Dot dot) {
            // check for collision with other dots
            foreach (var other in Dots) {
                if (other != dot && other.Type != DotType.Timer) {
                    if (other.BoundingBox.IntersectsRect(dot.BoundingBox)) {
                        int offset = 2;
                        float otherX = other.Position.X;
                        // Both spans are widened by 5 on each side. Other at x 100 and width 40
                        // spans 75 to 125; dot at x 120 and width 40 spans 95 to 145. dotMinX 95
                        // falls inside, so other moves left 2, while dotMaxX 145 is outside, so it
                        // does not move right.
                        float otherMinX = otherX - ((other.BoundingBox.Size.Width / 2) + 5);
                        float otherMaxX = otherX + ((other.BoundingBox.Size.Width / 2) + 5);
                        float dotMinX = dot.Position.X - ((dot.BoundingBox.Size.Width / 2) + 5);
                        float dotMaxX = dot.Position.X + ((dot.BoundingBox.Size.Width / 2) + 5);

                        // collided left -> move left
                        if (dotMinX >= otherMinX && dotMinX <= otherMaxX) {
                            other.Position = new CCPoint(other.Position.X - offset, other.Position.Y);
                        }

                        // collided right -> move right
                        if (dotMaxX <= otherMaxX && dotMaxX >= otherMinX) {
                            other.Position = new CCPoint(other.Position.X + offset, other.Position.Y);
                        }

                        // When both edges of a narrower dot fall inside other's span, both nudges
                        // apply on that axis and cancel out. The y checks read other's position
                        // after any x nudge.
                        float otherY = other.Position.Y;
                        float otherMinY = otherY - ((other.BoundingBox.Size.Height / 2) + 5);
                        float otherMaxY = otherY + ((other.BoundingBox.Size.Height / 2) + 5);
                        float dotMinY = dot.Position.Y - ((dot.BoundingBox.Size.Height / 2) + 5);
                        float dotMaxY = dot.Position.Y + ((dot.BoundingBox.Size.Height / 2) + 5);

                        // collided top -> move up
                        if (dotMaxY <= otherMaxY && dotMaxY >= otherMinY) {
                            other.Position = new CCPoint(other.Position.X, other.Position.Y + offset);
                        }

                        // collided bottom -> move down
                        if (dotMinY >= otherMinY && dotMinY <= otherMaxY) {
                            other.Position = new CCPoint(other.Position.X, other.Position.Y - offset);
                        }
                    }
                }
            }
        }
        #endregion

        #region static methods
        /// <summary>
        /// create a new scene to Cocos2D
        /// </summary>
        public static CCScene Scene()
        {
            CCScene scene = new CCScene();

            // Each call builds a new layer, so the constructor's full setup and the first-run
            // tutorial check run again.
            GameScene layer = new GameScene();

            scene.AddChild(layer);

            return scene;
        }
        #endregion
    }
}
