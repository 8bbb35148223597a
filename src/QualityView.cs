/*
 * Lights one of five quality images named quallity1 to quallity5.
 */
using UnityEngine.UI;

internal class QualityView : ExtMonoBeh
{
    private readonly Image[] _quality = new Image[5];

    private void Awake()
    {
        for (int i = 0; i < _quality.Length; i++)
        {
            _quality[i] = this.GetChild<Image>("quallity" + (i + 1));
        }
    }

    public void Setup(int quality)
    {
        for (int i = 0; i < _quality.Length; i++)
        {
            if (_quality[i] != null)
            {
                // The index is zero-based, so quality 0 shows quallity1, and a value outside 0 to
                // 4 hides all five.
                _quality[i].enabled = quality == i;
            }
        }
    }
}
