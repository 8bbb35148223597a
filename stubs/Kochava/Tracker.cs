// Stand-in for the Kochava SDK (Kochava.Tracker): takes the events and drops them.
namespace Kochava
{
    public static class Tracker
    {
        public static void SendEvent(string eventName)
        {
        }

        public static void SendEvent(Event kochavaEvent)
        {
        }
    }
}
