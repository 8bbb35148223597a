// Stand-in for the Kochava SDK (Kochava.EventType).
namespace Kochava
{
    public enum EventType
    {
        Purchase
    }
}
