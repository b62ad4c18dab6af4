namespace Torrino.Shared.Tasks
{
    public static class NamespaceAnchor
    {
    }
}
