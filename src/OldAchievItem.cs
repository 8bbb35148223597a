/*
 * Row in an achievement list, filled either from the player's achievement with its progress and
 * claim state, or from a bare model shown as not started. OnRewardClick passes the stored user
 * achievement to OnReward.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

internal class OldAchievItem : ExtMonoBeh
{
    private UserData.UserAchiev _achiev;
    private AchievModel _model;

    [SerializeField]
    private GameObject _rewardBlock;

    public Text _number;
    public Text _name;
    public Text _desc;
    public Text _rewardSkull;
    public Text _progressVal;
    public Slider _progress;
    public GameObject _done;
    public GameObject _gray;
    public Button _takeReward;
    public Image _doneBkg;
    public Image _progressBkg;

    public Action<UserData.UserAchiev> OnReward;

    public void OnRewardClick()
    {
        if (OnReward != null)
        {
            // After the model-only Setup, _achiev is null, so the listener receives null.
            OnReward(_achiev);
        }
    }

    public void Setup(int idx, UserData.UserAchiev achiev)
    {
        _achiev = achiev;
        _model = achiev.Model;
        _name.text = Lang.Get(_model.Title);
        _desc.text = Lang.Get(_model.Description);
        _rewardSkull.text = _model.RewardReal.ToString();
        _doneBkg.enabled = achiev.Done;
        _progressBkg.enabled = !achiev.Done;

        _rewardBlock.SetActive(!achiev.Done);
        // The label never shows more than the target; with target 5 and progress 7 it reads 5/5.
        int val = Math.Min(_achiev.Value, _model.Value);
        // Division achievements show as a single step: 1/1 once the target is reached and 0/1
        // before.
        if (_model.Type == "Division")
        {
            _progress.maxValue = _model.Value;
            if (val >= _model.Value)
            {
                _progressVal.text = "1/1";
            }
            else
            {
                _progressVal.text = "0/1";
            }
        }
        else
        {
            _progress.maxValue = _model.Value;
            _progressVal.text = val + "/" + _model.Value;
        }

        _progress.value = _achiev.Value;
        _number.text = idx.ToString();
        _done.SetActive(achiev.Done);
        // Exactly one state shows: done, gray while progress is below target, or the claim button
        // when the target is reached but not yet claimed.
        _gray.SetActive(!achiev.Done && _achiev.Value < _model.Value);
        _takeReward.gameObject.SetActive(!achiev.Done && !(_achiev.Value < _model.Value));
    }

    public void Setup(int idx, AchievModel achiev)
    {
        _achiev = null;
        _model = achiev;
        _number.text = idx.ToString();
        _name.text = Lang.Get(_model.Title);
        _desc.text = Lang.Get(_model.Description);
        _rewardSkull.text = _model.RewardReal.ToString();
        if (_model.Type == "Division")
        {
            // In the model-only row a Division achievement uses a one-step slider.
            _progress.maxValue = 1;
            _progressVal.text = "0/1";
        }
        else
        {
            _progress.maxValue = _model.Value;
            _progressVal.text = "0/" + _model.Value;
        }

        _progress.value = 0;
        _done.SetActive(false);
        _gray.SetActive(true);
        _takeReward.gameObject.SetActive(false);
    }
}
