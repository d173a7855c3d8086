/*
 * Runs the Solitaire game inside the phone service's lifecycle, with MouseTouch turning the mouse
 * into touches.
 */
using Microsoft.Phone.Shell;

namespace DSolitaire
{
    static class Program
    {
        static void Main()
        {
            using (var game = new Solitaire())
            {
                game.Components.Add(new MouseTouch(game));
                PhoneApplicationService.Current.Run(game);
            }
        }
    }
}
