// Stand-in for Unity (UnityEngine.Audio, UnityEngine.Rendering): namespaces the game imports but uses nothing from.
namespace UnityEngine.Audio
{
    // A namespace is only seen from another assembly when it holds a type; an internal one is enough.
    internal static class NamespaceMarker
    {
    }
}

// UnityEngine.Rendering is already seen through UnityEngine.Rendering.PostProcessing's types.
namespace UnityEngine.Rendering
{
}
