/*
 * Handler signature that returns the status entries sent at each check-in; with several handlers,
 * only the last one's list is returned.
 */
using System;
using System.Collections.Generic;
using Torrino.Shared.Web;

namespace Torrino.Shared.Server
{
    public delegate List<PlayerMessage> CreateStatusMessage(object sender, EventArgs e);
}
