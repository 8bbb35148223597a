/*
 * Lists arena rooms. Showing the screen hides all three room slots and pushes a list request to
 * Server. Update then polls Server each frame and fills the slots from the "Rooms" array of the
 * reply. Clicking a slot hides this screen and opens the battle room screen with that slot's
 * RoomId.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using StaticData;

class ChoiceRoom : GuiScreen
{
    private readonly List<ArenaRoomItem> _rooms = new List<ArenaRoomItem>();

    public override void OnBtnClick(Button btn)
    {
        if (btn.name.StartsWith("item"))
        {
            // Slot buttons are named item1 to item3, but _rooms starts at index 0, so one is
            // subtracted: item2 maps to _rooms[1].
            int id = Helper.Parse(btn.name) - 1;
            Visible = false;
            _manager.SwitchScreen("battle_room  " + _rooms[id].RoomId);
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    protected override void OnStart()
    {
        base.OnStart();

        _rooms.Add(GetChild<ArenaRoomItem>("item1"));
        _rooms.Add(GetChild<ArenaRoomItem>("item2"));
        _rooms.Add(GetChild<ArenaRoomItem>("item3"));

    }

    public override void OnShow()
    {
        base.OnShow();

        Server.Instance.Push(@"{""List"":true}");

        foreach (ArenaRoomItem item in _rooms)
            item.gameObject.SetActive(false);
    }

    void Update()
    {
        Server.Instance.DoUpdate();


        if (Server.Instance.HaveData)
        {

            utils.JSONNode data = Server.Instance.GetData();

            // A reply carrying a non-empty "Auth" value is skipped, and the slots keep their
            // current state.
            if (!string.IsNullOrEmpty(data.GetKey("Auth", string.Empty)))
                return;

            utils.JSONArray array = (utils.JSONArray)data.GetArray("Rooms");

            // Bounded by both counts: with two rooms in the reply, item3 stays hidden from OnShow,
            // and rooms past the third are dropped.
            for (int i = 0; (i < array.Count) && (i < _rooms.Count); i++)
            {
                _rooms[i].gameObject.SetActive(true);
                _rooms[i].Setup((utils.JSONNode)array[i]);
            }

        }
    }
}
