namespace Torrino.Shared.Models.Response
{
    public static class NamespaceAnchor
    {
    }
}
