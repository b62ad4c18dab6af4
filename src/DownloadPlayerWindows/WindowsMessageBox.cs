using System.Windows.Forms;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;

namespace DownloadPlayerWindows
{
}
