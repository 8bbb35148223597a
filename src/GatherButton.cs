/*
 * Gather button with two looks: yellow, the default set in Awake, and red. Each look tints the
 * icon and swaps the matching child objects. SetupReward passes a reward to the child item only
 * when its type or value changed, then turns the item's effects off.
 */
using UnityEngine;
using UnityEngine.UI;

internal class GatherButton : ExtMonoBeh
{
    [SerializeField]
    private GameObject _yellow;
    [SerializeField]
    private GameObject _red;

    private Image _icon;
    private RewardItem _reward;

    private void Awake()
    {
        _icon = GetComponent<Image>();
        _reward = GetChild<RewardItem>("item");
        SetYellow();
    }

    public void SetYellow()
    {
        _icon.color = Color.white;
        if (_yellow != null)
            _yellow.SetActive(true);
        if (_red != null)
            _red.SetActive(false);
    }

    public void SetRed()
    {
        _icon.color = new Color(1, 0.6f, 0.6f);
        if (_yellow != null)
            _yellow.SetActive(false);
        if (_red != null)
            _red.SetActive(true);
    }

    public bool IsRed
    {
        get
        {
            // Red is read from the red object's active state, so it is false when no red object is
            // assigned.
            return _red != null && _red.activeSelf;
        }
    }

    public void SetupReward(StaticData.RewardType type, int val)
    {
        if (_reward != null)
        {
            if (_reward.Value != val || _reward.Type != type)
            {
                _reward.Setup(type, val);
                _reward.ShowFxses(false);
            }
        }
    }
}
