/*
 * Carries a command's zone index and, for MasterVolume, the command's first value.
 */
using System;

namespace Torrino.Shared.Server
{
    public class PlayerEventArgs : EventArgs
    {
        public int Channel { get; set; }

        public object ExtraData { get; set; }
    }
}
