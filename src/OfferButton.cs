/*
 * Shows the nearest special offer with a countdown, and hides itself when there is none or the
 * main tutorial is running; when the offer expires it looks for the next one.
 */
using UnityEngine.UI;

internal class OfferButton : ExtMonoBeh
{
    private Text _timer;
    private SpecialOffer _offer;
    private int _finishTime;

    private void Awake()
    {
        _timer = GetChild<Text>("txt_time_offer");
    }

    public void Setup()
    {
        _offer = null;
        if (!Tutorial.Instance.IsMainTutorial)
        {
            _offer = OfferManager.GetNearestOffer();
            if (_offer != null)
            {
                // Converts the offer end to seconds since the Unix epoch so it compares with
                // UnixTimeStamp.TimeStamp.
                _finishTime = (int)_offer.finishedAt.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;
            }
        }

        Visible = _offer != null;
    }

    private void Update()
    {
        if (_offer != null)
        {
            // Once the end time passes, Setup runs again to pick the next offer or hide the
            // button.
            if (_finishTime < UnixTimeStamp.TimeStamp)
            {
                Setup();
            }
            else
            {
                _timer.text = UnixTimeStamp.GetDottedTimeSpan(_finishTime, true);
            }
        }
    }
}
