using System;

namespace Torrino.Shared.Player.Command
{
    /// <summary>
    /// A command waiting for a zone's player thread, with its parameters.
    /// </summary>
    public class ChannelCommand
    {
        public ChannelCommand(PlayerCommands command, params object[] parameters)
        {
            Command = command;
            Params = parameters;
        }

        public PlayerCommands Command { get; private set; }

        public object[] Params { get; }

        /// <summary>Held while the command is replaced, run or completed.</summary>
        public object CommandLock { get; } = new object();

        /// <summary>Marks the command done, so it is not run again.</summary>
        public void Complete()
        {
            Command = PlayerCommands.None;
        }

        public string PrintParameters()
        {
            return string.Join(", ", Params);
        }

        /// <summary>
        /// The parameter at index as a T (converted when it is stored as another type, e.g. text);
        /// defaultValue when it is missing or null. A value that cannot be converted throws, so a
        /// caller can fall back to another form of the parameter.
        /// </summary>
        public T GetParameter<T>(int index, T defaultValue)
        {
            if (index >= Params.Length || Params[index] == null)
            {
                return defaultValue;
            }

            var value = Params[index];
            if (value is T typed)
            {
                return typed;
            }

            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), value.ToString(), true);
            }

            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
