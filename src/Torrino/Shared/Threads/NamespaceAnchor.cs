namespace Torrino.Shared.Threads
{
    public static class NamespaceAnchor
    {
    }
}
