// Stand-in for UniRx (Reactive Extensions for Unity): the game only imports the namespace and uses none of it.
namespace UniRx
{
    internal static class NamespacePlaceholder
    {
    }
}
