namespace DownloadPlayerWindows
{
}
