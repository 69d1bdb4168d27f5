// Stand-in for DOTween (DG.Tweening): only imported by the game, never called, so the namespace is empty.
namespace DG.Tweening
{
    // A namespace is only seen from another assembly when it holds a type; an internal one is enough.
    internal static class NamespaceMarker
    {
    }
}
