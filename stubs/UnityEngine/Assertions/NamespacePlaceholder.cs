// Stand-in for the Unity engine (namespace UnityEngine.Assertions): src imports the namespace but uses
// nothing from it. A namespace is only visible from another assembly when it holds a type, and an
// internal one is enough for `using UnityEngine.Assertions;` to compile.
namespace UnityEngine.Assertions
{
    internal static class NamespacePlaceholder
    {
    }
}
