// Stand-in for the Game of Whales SDK (GameOfWhales): there are no special offers here, and purchases and
// notification requests are dropped.
using UnityEngine;

public class GameOfWhales : MonoBehaviour
{
    private static GameOfWhales _instance;

    public static GameOfWhales Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameOfWhales();
            }
            return _instance;
        }
    }

    public static string GetCurrentStore()
    {
        return string.Empty;
    }

    public static void Init(string store)
    {
    }

    public void RegisterForNotifications()
    {
    }

    public SpecialOffer GetSpecialOffer(string product)
    {
        return null;
    }

    public void InAppPurchased(string sku, float price, string currency, string transactionID, string receipt)
    {
    }
}
