namespace Torrino.Shared.Server
{
    /// <summary>
    /// It returns a string, so with several handlers attached only the last handler's result
    /// reaches the caller.
    /// </summary>
    public delegate string SubmitNetworkInformation(object sender, PlayerEventArgs e);
}
