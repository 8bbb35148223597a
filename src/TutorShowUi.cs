/*
 * Tutorial step that shows again the elements TutorHideUi hid, matching them by GameObject name.
 * Each object it restores is removed from the shared HidedElements list. Names that are not in the
 * list are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using utils;

class TutorShowUi : TutorAction
{
    private List<string> _elements = new List<string>();

    public TutorShowUi(JSONNode node)
    {
        JSONArray array = node.GetArray("Elements");
        for (int i = 0; i < array.Count; i++)
        {
            _elements.Add(array[i].Value);
        }
    }

    public override void DoStart()
    {
        base.DoStart();
        foreach (string element in _elements)
        {
            string elementName = element;
            // Only the first hidden object with that name is restored and removed from the list.
            GameObject child = TutorHideUi.HidedElements.FirstOrDefault(x => x.name == elementName);
            if (child != null)
            {
                TutorHideUi.HidedElements.Remove(child);
                child.SetActive(true);
            }
        }
    }
}
