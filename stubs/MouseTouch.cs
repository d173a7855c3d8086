// Stand-in for the phone's touch screen: each frame it hands the left mouse button's press, moves
// and release to MonoGame's TouchPanel as one touch, so that TouchPanel's own gesture engine makes
// the taps and drags the screens read.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace DSolitaire
{
    public class MouseTouch : GameComponent
    {
        const int TouchId = 1;

        static readonly MethodInfo AddEvent = typeof(TouchPanel).GetMethod("AddEvent",
            BindingFlags.Static | BindingFlags.NonPublic,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);

        [DllImport("libSDL2-2.0.so.0")]
        static extern uint SDL_GetMouseState(out int x, out int y);

        bool pressed;
        Vector2 lastPosition;

        public MouseTouch(Game game) : base(game)
        {
            TouchPanel.EnableMouseGestures = true;
        }

        public override void Update(GameTime gameTime)
        {
            int x, y;
            bool down = (SDL_GetMouseState(out x, out y) & 1) != 0 && Game.IsActive;
            Vector2 position = new Vector2(x, y);

            if (down && !pressed)
                Send(TouchLocationState.Pressed, position);
            else if (down && position != lastPosition)
                Send(TouchLocationState.Moved, position);
            else if (!down && pressed)
                Send(TouchLocationState.Released, position);

            pressed = down;
            lastPosition = position;
        }

        static void Send(TouchLocationState state, Vector2 position)
        {
            AddEvent.Invoke(null, new object[] { TouchId, state, position, true });
        }
    }
}
