/*
 * Options dialog with a sound toggle and three level checkboxes that act as a radio group.
 * LoadContent builds the checkboxes from the current mute setting and Solitaire.Level. Update
 * places them under the dialog's ContentPosition each frame, and HandleInput flips whichever box a
 * tap lands in or closes the dialog. Picking a level writes Solitaire.Level and then resyncs all
 * three boxes from it, so the current level's box stays checked and the others clear.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using DSolitaire.Screens;
using CarlosAg.Common;


namespace DSolitaire.Screens
{
    class OptionsScreen : DialogScreen
    {

        private CheckBox _enableSoundCheckBox;
        private CheckBox _easyCheckBox;
        private CheckBox _intermediateCheckBox;
        private CheckBox _expertCheckBox;
        
        public OptionsScreen()
            :base(Resources.Options)
        {
            // Only tap gestures are enabled, matching the single gesture type HandleInput checks.
            this.EnabledGestures = GestureType.Tap;
        }

        private void _enableSoundCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Every checkbox is wired to this handler, and whichever box raised the event, Mute
            // mirrors the sound box.
            AudioManager.Mute = !_enableSoundCheckBox.Checked;
        }


        public override void Draw(GameTime gameTime)
        {
            // The base dialog is drawn first, so the checkboxes appear on top of it in their own
            // sprite batch.
            base.Draw(gameTime);

            ScreenManager.SpriteBatch.Begin();
            _enableSoundCheckBox.Draw(this.ScreenManager.SpriteBatch);

            _easyCheckBox.Draw(this.ScreenManager.SpriteBatch);
            _intermediateCheckBox.Draw(this.ScreenManager.SpriteBatch);
            _expertCheckBox.Draw(this.ScreenManager.SpriteBatch);

            ScreenManager.SpriteBatch.End();
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;


            // The screen closes when the user presses the back button.
            if (input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out
                            playerIndex))
            {
                OnClose();
            }


            #region Handle Touch Input

            foreach (GestureSample gesture in input.Gestures)
            {
                if (gesture.GestureType == GestureType.Tap)
                {
                    Point point = gesture.Position.ToPoint();
                    // Only the first checkbox hit by a tap is toggled. A tap outside all four
                    // closes the dialog only if it lands on the close button.
                    var rectangle = _enableSoundCheckBox.Bounds;
                    if (rectangle.Contains(point))
                    {
                        // Toggling raises CheckedChanged, which updates the mute flag or the
                        // level.
                        _enableSoundCheckBox.Checked = !_enableSoundCheckBox.Checked;
                    }
                    else
                    {
                        rectangle = _easyCheckBox.Bounds;
                        if (rectangle.Contains(point))
                        {
                            _easyCheckBox.Checked = !_easyCheckBox.Checked;
                        }
                        else
                        {
                            rectangle = _intermediateCheckBox.Bounds;
                            if (rectangle.Contains(point))
                            {
                                _intermediateCheckBox.Checked = !_intermediateCheckBox.Checked;
                            }
                            else
                            {
                                rectangle = _expertCheckBox.Bounds;
                                if (rectangle.Contains(point))
                                {
                                    _expertCheckBox.Checked = !_expertCheckBox.Checked;
                                }
                                else if (GetCloseButtonBounds().Contains(point))
                                {
                                    OnClose();
                                }
                            }
                        }
                    }
                }
            }

            #endregion Handle Touch Input
        }

        public override void LoadContent()
        {
            base.LoadContent();

            _enableSoundCheckBox = new CheckBox(this.ScreenManager.Game);
            // Checked is set before any handler is attached, so the initial value raises no event
            // and plays no sound.
            _enableSoundCheckBox.Checked = !AudioManager.Mute;
            _enableSoundCheckBox.Font = this.ScreenManager.Font;
            _enableSoundCheckBox.CheckedChanged += new EventHandler(_enableSoundCheckBox_CheckedChanged);
            _enableSoundCheckBox.Text = Resources.EnableSounds;

            _easyCheckBox = new CheckBox(this.ScreenManager.Game);
            _easyCheckBox.Font = this.ScreenManager.Font;
            _easyCheckBox.CheckedChanged += new EventHandler(_enableSoundCheckBox_CheckedChanged);
            _easyCheckBox.Text = Resources.Beginner;
            _easyCheckBox.CheckedChanged += new EventHandler(LevelCheckedChanged);

            _intermediateCheckBox = new CheckBox(this.ScreenManager.Game);
            _intermediateCheckBox.Font = this.ScreenManager.Font;
            _intermediateCheckBox.CheckedChanged += new EventHandler(_enableSoundCheckBox_CheckedChanged);
            _intermediateCheckBox.Text = Resources.Intermediate;
            _intermediateCheckBox.CheckedChanged += new EventHandler(LevelCheckedChanged);

            _expertCheckBox = new CheckBox(this.ScreenManager.Game);
            _expertCheckBox.Font = this.ScreenManager.Font;
            _expertCheckBox.CheckedChanged += new EventHandler(_enableSoundCheckBox_CheckedChanged);
            _expertCheckBox.Text = Resources.Expert;
            _expertCheckBox.CheckedChanged += new EventHandler(LevelCheckedChanged);

            // The LevelCheckedChanged handlers are attached by now, so checking the current
            // level's box raises the event and writes the same level back.
            UpdateLevel();

        }

        /// <summary>
        /// Levels 1, 2 and 3 map to the beginner, intermediate and expert boxes; any other level
        /// leaves all three unchecked.
        /// </summary>
        private void UpdateLevel()
        {
            _easyCheckBox.Checked = Solitaire.Level == 1;
            _intermediateCheckBox.Checked = Solitaire.Level == 2;
            _expertCheckBox.Checked = Solitaire.Level == 3;
        }

        /// <summary>
        /// Checking a box sets its level. Unchecking one leaves the level as it was, and
        /// UpdateLevel re-checks that box, so tapping the checked box cannot clear the level.
        /// </summary>
        private void LevelCheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            if (checkBox.Checked)
            {
                if (checkBox == _easyCheckBox)
                    Solitaire.Level = 1;
                else if (checkBox == _intermediateCheckBox)
                    Solitaire.Level = 2;
                else if (checkBox == _expertCheckBox)
                    Solitaire.Level = 3;
            }
            UpdateLevel();
        }

        private void OnExit()
        {
            ScreenManager.RemoveScreen(this);
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Positions are recomputed every frame from ContentPosition, so the boxes follow the
            // dialog. Rows sit 40, 120, 180 and 240 pixels below the content top, with a wider gap
            // after the sound box.
            _enableSoundCheckBox.Position = new Vector2(ContentPosition.X + 20, ContentPosition.Y + 40);
            _easyCheckBox.Position = new Vector2(ContentPosition.X + 20, ContentPosition.Y + 120);
            _intermediateCheckBox.Position = new Vector2(ContentPosition.X + 20, ContentPosition.Y + 180);
            _expertCheckBox.Position = new Vector2(ContentPosition.X + 20, ContentPosition.Y + 240);
        }

    }
}
