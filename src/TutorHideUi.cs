/*
 * Tutorial step that hides named children of the tutorial UI. Before hiding, it shows again
 * everything the previous hide step hid. The hidden objects are kept in a static list shared with
 * TutorShowUi, which can re-show single entries. If the UI or its current screen is not ready yet,
 * the step retries on each update until the work succeeds.
 */
using System.Collections.Generic;
using UnityEngine;
using utils;

class TutorHideUi : TutorAction
{
    /// <summary>
    /// Shared across all instances; holds the objects hidden by the latest successful run, minus
    /// any that TutorShowUi has removed.
    /// </summary>
    public static List<GameObject> HidedElements = new List<GameObject>();
    private bool _finished;
    /// <summary>
    /// Element names read in order from the Elements array.
    /// </summary>
    private readonly List<string> _elements = new List<string>();

    public TutorHideUi(JSONNode node)
    {
        JSONArray array = node.GetArray("Elements");
        for (int i = 0; i < array.Count; i++)
        {
            _elements.Add(array[i].Value);
        }
    }

    public override bool IsFinished()
    {
        return _finished;
    }

    public override void DoStart()
    {
        base.DoStart();
        // If this guard fails, _finished stays false and DoUpdate calls DoStart again on the next
        // frame.
        if (Tutorial.Instance.UI != null && Tutorial.Instance.UI.GetCurScreen() != null)
        {
            // Restores the previous hide step's objects; the null check skips entries whose Unity
            // objects have since been destroyed.
            foreach (GameObject hidedElement in HidedElements)
            {
                if (hidedElement != null)
                {
                    hidedElement.SetActive(true);
                }
            }

            // A fresh list replaces the old one, so objects restored above are no longer tracked.
            HidedElements = new List<GameObject>();

            foreach (string element in _elements)
            {
                // Names with no matching RectTransform under the UI root are skipped without
                // error.
                RectTransform child = Helper.GetChild<RectTransform>(Tutorial.Instance.UI.gameObject, element);
                if (child != null)
                {
                    HidedElements.Add(child.gameObject);
                    child.gameObject.SetActive(false);
                }
            }

            IslandScreenManager islandScreenManager =
                Tutorial.Instance.UI as IslandScreenManager;
            if (islandScreenManager != null)
            {
                // On the island screen, any selected building is also deselected.
                islandScreenManager.OnSelectBuilding(null);
            }            
            _finished = true;
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (!_finished)
        {
            DoStart();
        }
    }
}
