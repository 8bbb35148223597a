/*
 * Each frame after data loads, shows the scenery object for the player's current act, counting
 * acts from 1.
 */
using UnityEngine;

internal class GorizontView : ExtMonoBeh
{
    [SerializeField]
    private GameObject[] _acts;

    private void Update()
    {
        if (!DataLoader.IsLoaded)
        {
            return;
        }

        for (int i = 0; i < _acts.Length; i++)
        {
            _acts[i].SetActive(DataStorage.UserProgress.Act == i + 1);
        }

        // Acts beyond the array keep the last object visible; with three objects and Act 5 the
        // loop hides all three and this shows the third.
        if (DataStorage.UserProgress.Act >= _acts.Length)
        {
            _acts[_acts.Length - 1].SetActive(true);
        }
    }
}
