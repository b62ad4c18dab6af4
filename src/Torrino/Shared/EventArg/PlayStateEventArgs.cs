/*
 * Carries a PlayerState to play-state handlers; it is read-only after construction.
 */
using System;
using Torrino.Shared.Player;

namespace Torrino.Shared.EventArg
{
    public class PlayStateEventArgs : EventArgs
    {
        public PlayStateEventArgs(PlayerState state)
        {
            State = state;
        }

        public PlayerState State { get; }
    }
}
