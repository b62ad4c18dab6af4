/*
 * Carries one log line to LogChangedEvent handlers: the source thread and the message without its
 * zone prefix.
 */
using System;

namespace Torrino.Shared.Logging
{
    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(SourceThread name, string message)
        {
            Name = name;
            Message = message;
        }

        public SourceThread Name { get; }

        public string Message { get; }
    }
}
