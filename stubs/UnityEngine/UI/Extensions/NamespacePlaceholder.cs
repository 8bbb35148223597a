// Stand-in for Unity UI Extensions (namespace UnityEngine.UI.Extensions): src imports the namespace but
// uses nothing from it. A namespace is only visible from another assembly when it holds a type, and an
// internal one is enough for `using UnityEngine.UI.Extensions;` to compile.
namespace UnityEngine.UI.Extensions
{
    internal static class NamespacePlaceholder
    {
    }
}
