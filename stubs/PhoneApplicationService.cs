// Stand-in for the phone's application service (Microsoft.Phone.Shell), which exists only on the
// phone. It keeps State for the life of the process and raises the lifecycle events the phone
// would: Launching when the game starts, Deactivated when its window loses focus, Activated when
// the focus comes back after that, and Closing when the game ends.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; } = new PhoneApplicationService();

        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public void RaiseLaunching() { Launching?.Invoke(this, new LaunchingEventArgs()); }
        public void RaiseClosing() { Closing?.Invoke(this, new ClosingEventArgs()); }
        public void RaiseActivated() { Activated?.Invoke(this, new ActivatedEventArgs()); }
        public void RaiseDeactivated() { Deactivated?.Invoke(this, new DeactivatedEventArgs()); }

        /// <summary>
        /// Plays the phone around one run of the game.
        /// </summary>
        public void Run(Game game)
        {
            bool deactivated = false;
            game.Deactivated += (sender, e) => { deactivated = true; RaiseDeactivated(); };
            game.Activated += (sender, e) =>
            {
                if (deactivated)
                {
                    deactivated = false;
                    RaiseActivated();
                }
            };
            RaiseLaunching();
            game.Run();
            RaiseClosing();
        }
    }
}
