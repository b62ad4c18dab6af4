/*
 * Handler signature for the MasterVolume command; the command's first value arrives in ExtraData.
 */
namespace Torrino.Shared.Server
{
    public delegate int MasterVolumeChanged(object sender, PlayerEventArgs e);
}
