// Stand-in for the UnityEngine.UI namespace (the engine's uGUI is not shipped here): two scripts
// import it without using any of its types, so the namespace only needs to exist.
namespace UnityEngine.UI
{
    internal static class NamespaceAnchor { }
}
