using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace DSolitaire
{
    /// <summary>
    /// Reads the game pads, the keyboard and the touch gestures once a frame, and tells which
    /// buttons went down since the frame before. The Escape key stands for the phone's Back button.
    /// </summary>
    public class InputState
    {
        const int MaxInputs = 4;

        readonly GamePadState[] currentGamePadStates = new GamePadState[MaxInputs];
        readonly GamePadState[] lastGamePadStates = new GamePadState[MaxInputs];
        public KeyboardState CurrentKeyboardState;
        public KeyboardState LastKeyboardState;

        /// <summary>
        /// The gestures made since the last Update.
        /// </summary>
        public readonly List<GestureSample> Gestures = new List<GestureSample>();

        public void Update()
        {
            LastKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState();
            for (int i = 0; i < MaxInputs; i++)
            {
                lastGamePadStates[i] = currentGamePadStates[i];
                currentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }

            Gestures.Clear();
            while (TouchPanel.IsGestureAvailable)
            {
                Gestures.Add(TouchPanel.ReadGesture());
            }
        }

        /// <summary>
        /// True when the button went down this frame on the controlling player's pad, or on any pad
        /// when controllingPlayer is null; playerIndex tells whose.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            if (button == Buttons.Back &&
                CurrentKeyboardState.IsKeyDown(Keys.Escape) && LastKeyboardState.IsKeyUp(Keys.Escape))
            {
                return true;
            }

            for (int i = 0; i < MaxInputs; i++)
            {
                if (controllingPlayer.HasValue && (int)controllingPlayer.Value != i)
                    continue;

                if (currentGamePadStates[i].IsButtonDown(button) && lastGamePadStates[i].IsButtonUp(button))
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }
            return false;
        }
    }
}
