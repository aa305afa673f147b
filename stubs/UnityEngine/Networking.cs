// Stand-in for the Unity engine (not Unity's code), written for this project. The scripts have a
// `using UnityEngine.Networking;` but use nothing from it: this internal class only makes the
// namespace exist so that the directive compiles.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}
