/*
 * Carries no data; it is raised when the service sends the Restart command.
 */
using System;

namespace Torrino.Shared.Server
{
    public class RestartOsEventArgs : EventArgs
    {
    }
}
