/*
 * Fills one arena room list entry from a JSON node, showing team size and free slots, and keeps
 * the room ID for later lookup.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ArenaRoomItem : MonoBehaviour
{
    private Text _caption;
    private Text _open;

    public int RoomId { get; private set; }

    private void Awake()
    {
        if (_caption != null)
            return;

        _caption = Helper.GetChild<Text>(gameObject, "txt_caption");
        _open = Helper.GetChild<Text>(gameObject, "txt_open");
    }

    public void Setup(utils.JSONNode data)
    {
        if (data == null)
            return;

        var cap = data.GetInt("Capacity");
        // Capacity is split evenly between two sides, so a capacity of 6 shows "3x3"; integer
        // division drops an odd remainder.
        _caption.text = cap / 2 + "x" + cap / 2;
        _open.text = string.Format(Lang.Get("players"), data.GetInt("Empty"), cap);
        RoomId = data.GetInt("ID");
    }
}
