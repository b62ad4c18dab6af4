/*
 * Event arguments for an interrupt item, constructed from an InterruptItem.
 */
using System;
using Torrino.Shared.Player;

namespace Torrino.Shared.EventArg
{
    public class InterruptItemEventArgs : EventArgs
    {
        public InterruptItemEventArgs(InterruptItem item)
        {
        }
    }
}
