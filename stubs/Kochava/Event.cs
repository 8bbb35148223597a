// Stand-in for the Kochava SDK (Kochava.Event): an event to send; the stand-in drops it.
namespace Kochava
{
    public class Event
    {
        public string name;
        public string currency;
        public double price;

        public Event(EventType eventType)
        {
        }

        public void setReceiptFromGooglePlayStore(string receiptData, string receiptDataSignature)
        {
        }
    }
}
