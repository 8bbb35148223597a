// Stand-in for DOTween (namespace DG.Tweening): src names only the namespace, in
// using lines; this internal placeholder type makes the namespace exist for them.
namespace DG.Tweening
{
    internal static class NamespacePlaceholder
    {
    }
}
