using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Server;
using Torrino.Shared.Utilities;
using Torrino.Shared.Video;
using Torrino.Shared.Models.Common;
using Torrino.Shared.Models.Ui;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;
using Torrino.Shared.Discover;

namespace Torrino.Shared.Player.Command
{
    public class ChannelCommand
    {
        public ChannelCommand(PlayerCommands command, params object[] parameters)
        {
        }

        public PlayerCommands Command { get; set; }

        public object[] Params { get; set; }

        public object CommandLock { get; set; }

        public void Complete()
        {
            throw new NotImplementedException();
        }

        public string PrintParameters()
        {
            throw new NotImplementedException();
        }

        public T GetParameter<T>(int index, T defaultValue)
        {
            throw new NotImplementedException();
        }
    }
}
