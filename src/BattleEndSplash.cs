/*
 * Shows the win or loss panel with a signed rating change and plays a matching Animator state.
 */
using UnityEngine;
using UnityEngine.UI;

class BattleEndSplash : ExtMonoBeh
{
    public GameObject Victory;
    public GameObject Defeat;

    private string _state;

    public void Setup(bool win, int stars, int rating)
    {
        Victory.SetActive(win);
        Defeat.SetActive(!win);
        GetChild<Text>("ratingText").text = rating != 0 ? Helper.Signed(rating) : string.Empty;
        GetChild<Image>("ratingMedal").enabled = rating != 0;
        // A rating takes precedence over stars, and stars apply only to wins, clamped to 1..3. A
        // win with 0 stars and no rating plays splashVictoryStars1; a defeat without a rating
        // plays splashDefeat.
        _state = "splash" + (win ? "Victory" : "Defeat");
        if (rating != 0) {
            _state += "Rating";
        }
        else if (win) {
            if(stars == 0){
                stars = 1;
            }
            if(stars > 3) {
                stars = 3;
            }
            _state += "Stars" + stars;
        }
        GetComponent<Animator>().Play(_state);
    }

    public void JumpToEndState()
    {
        GetComponent<Animator>().Play(_state + "_end");
    }
}
