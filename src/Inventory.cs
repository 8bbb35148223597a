/*
 * Drives the inventory screen. It gathers the player's equipment, pets and potions into a cached,
 * ordered list and lays them out as pooled item slots filtered by the selected tab. It pads the
 * grid with empty slots and shows capacity, new-item badges and the enlarge price. Tapping a slot
 * calls OnInfo, which records the selection and opens a popup. OnBtnClick then acts on that
 * selection to sell, equip, craft, use or inspect it, or buys capacity. Most actions end by
 * calling OnShow again, which rebuilds the layout from DataStorage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class Inventory : GuiScreen
{
    /// <summary>
    /// Static and public, so any code can set it. When true, the next OnShow rebuilds _equips and
    /// resets this flag to false. Without it the list is rebuilt only while it is empty.
    /// </summary>
    public static bool ForceRefresh;
    private Text _capacity;
    private GameObject _sampleItem;
    /// <summary>
    /// The enlarge panel opened by btn_buy and the overflow panel shown for the "overflow" tag
    /// offer the same enlargement at the same price, and every OnShow refreshes their texts.
    /// </summary>
    private Image _resizePanel;
    private Text _resizePrice;
    private Text _resizeVal;
    private Text _resizeCapacity;
    private Image _overPanel;
    private Text _overVal;
    private Text _overPrice;
    private Text _overCapacity;
    /// <summary>
    /// Tab highlights. UpdateTabs activates the one matching _selTab, and OnShow reads their
    /// activeSelf as the filter, so these objects also hold the filter state.
    /// </summary>
    private GameObject _allToggle;
    private GameObject _armorToggle;
    private GameObject _weaponToggle;
    private GameObject _bottleToggle;
    private GameObject _petToggle;
    /// <summary>
    /// Badges for tabs holding entries still flagged IsNew. UpdateNewItemNotifs recomputes them
    /// from scratch.
    /// </summary>
    private Image _allToggleNotic;
    private Image _armorToggleNotic;
    private Image _weaponToggleNotic;
    private Image _bottleToggleNotic;
    private Image _petToggleNotic;
    /// <summary>
    /// Capacity bar. The fill is the used/capacity ratio, and the full overlay shows once used
    /// reaches capacity.
    /// </summary>
    private Image _pbFill;
    private Image _pbFull;
    private ScrollRect _scroller;
    /// <summary>
    /// Tab index: 0 all, 1 armor, 2 weapon, 3 potion, 4 pet.
    /// </summary>
    private int _selTab;
    /// <summary>
    /// Slot last tapped, which OnBtnClick acts on. Most actions reset it to null, and OnShow keeps
    /// popups open only while it is set.
    /// </summary>
    private InventoryItem _selItem;
    /// <summary>
    /// Pool of slot views cloned from _sampleItem. It only grows: OnShow hides the slots it does
    /// not fill instead of destroying them.
    /// </summary>
    private readonly List<InventoryItem> _items = new List<InventoryItem>();
    /// <summary>
    /// Cached ordered entries: equipment by CompareEquips, then pets, then potions. It is not
    /// rebuilt on every show; see ForceRefresh.
    /// </summary>
    private List<UserData.UserEquip> _equips = new List<UserData.UserEquip>();

    protected override void OnStart()
    {
        base.OnStart();
        this._capacity = this.GetChild<Text>("txt_capacity");
        this._sampleItem = this.GetChild<InventoryItem>("item").gameObject;
        this._sampleItem.SetActive(false);
        this._resizePrice = this.GetChild<Text>("txt_price_val");
        this._resizeVal = this.GetChild<Text>("txt_buy");
        this._resizeCapacity = this.GetChild<Text>("txt_capacity_resize");
        this._resizePanel = this.GetChild<Image>("resize");
        this._resizePanel.gameObject.SetActive(false);
        this._overVal = this.GetChild<Text>("txt_buy_over");
        this._overCapacity = this.GetChild<Text>("txt_capacity_overflow");
        this._overPanel = this.GetChild<Image>("overflow");
        this._overPrice = this.GetChild<Text>("txt_price_val_over");
        this._overPanel.gameObject.SetActive(false);
        this._allToggle = this.GetChild<Image>("pic_item_all").gameObject;
        this._armorToggle = this.GetChild<Image>("pic_item0").gameObject;
        this._weaponToggle = this.GetChild<Image>("pic_item1").gameObject;
        this._bottleToggle = this.GetChild<Image>("pic_item2").gameObject;
        this._petToggle = this.GetChild<Image>("pic_item3").gameObject;
        this._allToggleNotic = this.GetChild<Image>("ico_notification_all");
        this._armorToggleNotic = this.GetChild<Image>("ico_notification_0");
        this._weaponToggleNotic = this.GetChild<Image>("ico_notification_1");
        this._bottleToggleNotic = this.GetChild<Image>("ico_notification_2");
        this._petToggleNotic = this.GetChild<Image>("ico_notification_3");
        this._scroller = this.GetChild<ScrollRect>("scroller");
        this._pbFill = this.GetChild<Image>("pb_fill");
        this._pbFull = this.GetChild<Image>("pb_full");
        this._allToggleNotic.enabled = false;
        this._armorToggleNotic.enabled = false;
        this._weaponToggleNotic.enabled = false;
        this._bottleToggleNotic.enabled = false;
        this._petToggleNotic.enabled = false;
    }

    /// <summary>
    /// Returns the pooled slot at idx, cloning a new one when the pool is short. Indexes must be
    /// asked for in ascending order without gaps, because a new clone is appended at the end rather
    /// than stored at idx. OnInfo is subscribed only at creation, so reused slots are never
    /// subscribed twice.
    /// </summary>
    private InventoryItem GetItem(int idx)
    {
        if (idx >= this._items.Count)
        {
            var item = Helper.Clone<InventoryItem>(this._sampleItem);
            item.OnInfo += this.OnInfo;
            this._items.Add(item);
            return item;
        }
        return this._items[idx];
    }

    /// <summary>
    /// Sort comparer that decides on the first field that differs: Type ascending, then WeaponType,
    /// MinUnitLevel and Avatar descending, Quality ascending, Count descending, and last ID
    /// descending. Each step returns a plain difference, so only its sign matters. For example,
    /// levels 10 and 5 give 5 - 10 = -5, which places the level 10 item first. It reads Equip on
    /// both arguments, so only equipment entries may be passed.
    /// </summary>
    private int CompareEquips(UserData.UserEquip equip0, UserData.UserEquip equip1)
    {
        if (equip0.Equip.Type != equip1.Equip.Type)
            return (int) equip0.Equip.Type - (int) equip1.Equip.Type;
        if (equip0.Equip.WeaponType != equip1.Equip.WeaponType)
            return (int) equip1.Equip.WeaponType - (int) equip0.Equip.WeaponType;
        if (equip0.Equip.MinUnitLevel != equip1.Equip.MinUnitLevel)
            return equip1.Equip.MinUnitLevel - equip0.Equip.MinUnitLevel;
        if (equip0.Equip.Avatar != equip1.Equip.Avatar)
            return equip1.Equip.Avatar - equip0.Equip.Avatar;
        if (equip0.Equip.Quality != equip1.Equip.Quality)
            return equip0.Equip.Quality - equip1.Equip.Quality;
        if (equip0.Count != equip1.Count)
            return equip1.Count - equip0.Count;
        return equip1.Equip.ID - equip0.Equip.ID;
    }

    /// <summary>
    /// Shows only the highlight whose index matches _selTab. A value outside 0 to 4 leaves all five
    /// hidden.
    /// </summary>
    private void UpdateTabs()
    {
        this._allToggle.SetActive(this._selTab == 0 ? true : false);
        this._armorToggle.SetActive(this._selTab == 1 ? true : false);
        this._weaponToggle.SetActive(this._selTab == 2 ? true : false);
        this._bottleToggle.SetActive(this._selTab == 3 ? true : false);
        this._petToggle.SetActive(this._selTab == 4 ? true : false);
    }

    /// <summary>
    /// Closes both item popups and the btn_hide_popup button used to dismiss them.
    /// </summary>
    private void HidePopups()
    {
        this.GetNode("popup_all").SetActive(false);
        this.GetNode("popup_pot").SetActive(false);
        this.GetNode("btn_hide_popup").SetActive(false);
    }

    public override void OnShow()
    {
        base.OnShow();
        // A popup for a slot that is still selected survives a refresh. Otherwise any leftover
        // popup is closed.
        if (this._selItem == null)
            this.HidePopups();
        // The toggles must match _selTab before the loop below, because the filters read their
        // activeSelf.
        this.UpdateTabs();
        // The template is active while slots are cloned from it, so clones copy an active object.
        // It is hidden again after layout.
        this._sampleItem.SetActive(true);
        // Opening the screen empties the three pending new-item lists and saves. The save runs
        // only when at least one list had entries.
        if ((Options.Instance.InventarNewEquips.Count > 0) ||
            (Options.Instance.InventarNewPotions.Count > 0) ||
            (Options.Instance.InventarNewPets.Count > 0))
        {
            Options.Instance.InventarNewEquips.Clear();
            Options.Instance.InventarNewPotions.Clear();
            Options.Instance.InventarNewPets.Clear();
            Saver.DoSave();
        }
        // On first show or with ForceRefresh set, the list is rebuilt from DataStorage.Inventory.
        // Otherwise later changes there are not picked up. Sorted equipment comes first, then pets
        // ordered by Avatar, then potions ordered by Potion.Type.
        if ((this._equips.Count == 0) || ForceRefresh)
        {
            ForceRefresh = false;
            this._equips = DataStorage.Inventory.Where(x => x.Type == StaticData.BagItemType.Equip).ToList();
            this._equips.Sort(this.CompareEquips);
            var pets = DataStorage.Inventory.Where(x => x.Type == StaticData.BagItemType.Pet);
            pets = pets.OrderBy(x => x.Pet.Avatar);
            this._equips.AddRange(pets);
            var pots = DataStorage.Inventory.Where(x => x.Type == StaticData.BagItemType.Potion);
            pots = pots.OrderBy(x => x.Potion.Type);
            this._equips.AddRange(pots);
        }
        this.UpdateNewItemNotifs();
        // idx counts the slots filled so far and is the next pool index.
        int idx = 0;
        foreach (var equip in this._equips)
        {
            {//equipiped
                // Only copies not held by units get slots. With Count 3 and one unit for which
                // HaveEquip is true, 3 - 1 = 2 slots are filled, each with count 1. An item held
                // by as many units as it has copies is skipped. Each unit counts once, however it
                // holds the item.
                if (equip.Equip != null)
                {
                    int equipID = equip.Equip.ID;
                    int countEquiped = DataStorage.UserUnits.Count(x => x.HaveEquip(equipID));
                    if (equip.Count <= countEquiped)
                        continue;
                    // On a specific tab, armor shows only on the armor tab, and main-hand or
                    // off-hand items only on the weapon tab. Other equipment types pass these
                    // checks.
                    if (this._allToggle.activeSelf == false)
                    {
                        if (this._armorToggle.activeSelf == false && equip.Equip.Type == StaticData.EquipType.Armor)
                            continue;
                        if (this._weaponToggle.activeSelf == false)
                        {
                            if (equip.Equip.Type == StaticData.EquipType.MainHand || equip.Equip.Type == StaticData.EquipType.OffHand)
                                continue;
                        }
                    }
                    for (int i = 0; i < equip.Count - countEquiped; i++)
                    {
                        var item = this.GetItem(idx);
                        item.Setup(equip, 1);
                        item.gameObject.SetActive(true);
                        idx++;
                    }
                    // Equipment entries stop here and never reach the pet or potion branches.
                    continue;
                }
            }
            // Pets show only on the pet tab or the all tab, one slot per pet.
            if (equip.Pet != null)
            {
                if (this._petToggle.activeSelf == true || this._allToggle.activeSelf == true)
                {
                    for (int i = 0; i < equip.Count; i++)
                    {
                        InventoryItem item = this.GetItem(idx);
                        item.Setup(equip, 1);
                        item.gameObject.SetActive(true);
                        ++idx;
                    }
                    continue;
                }
            }
            // Potions are split into stacks. Each slot gets the count still remaining, and the
            // count then drops by StackSize. With Count 25 and StackSize 10, slots are set up with
            // 25, 15 and 5, three in all.
            if (equip.Potion != null)
            {
                if (this._bottleToggle.activeSelf == true || this._allToggle.activeSelf == true)
                {
                    var cnt = equip.Count;
                    while (cnt > 0)
                    {
                        var item = this.GetItem(idx);
                        item.Setup(equip, cnt);
                        item.gameObject.SetActive(true);
                        idx++;
                        cnt = cnt - equip.Potion.StackSize;
                    }
                }
            }
        }
        // Pads the grid. The filled count rounds up to the next multiple of three, and an exact
        // multiple gains a full extra three: 7 gives 7 + 2 = 9, and 9 gives 12. The result is then
        // raised to the capacity if that is larger, and to at least 21.
        int idxMax = idx + (3 - (idx % 3));
        idxMax = Math.Max(idxMax, DataStorage.UserRes.Inventory);
        if (idxMax < 21)
            idxMax = 21;
        // Padding slots are set up with no entry. OnInfo treats a slot whose UserEquip is null as
        // empty and shows a hint for it.
        for (; idx < idxMax; ++idx)
        {
            InventoryItem item;
            if (idx >= this._items.Count)
            {
                item = Helper.Clone<InventoryItem>(this._sampleItem);
                item.OnInfo += this.OnInfo;
                this._items.Add(item);
            }
            else
                item = this._items[idx];
            item.gameObject.SetActive(true);
            item.Setup(null, 1);
        }
        // Slots past the last used index are hidden, not removed, so a later show can reuse them.
        for (int i = idx; i < this._items.Count; ++i)
        {
            this._items[i].gameObject.SetActive(false);
        }
        this._sampleItem.SetActive(false);
        // The capacity text and bar use the unequipped count from DataStorage, not the slots laid
        // out above, so tab filtering does not change them.
        var itemCount = DataStorage.CountUnequipedItems();
        this._capacity.text = itemCount + "/" + DataStorage.UserRes.Inventory;
        this._pbFill.fillAmount = (float)itemCount/DataStorage.UserRes.Inventory;
        this._pbFull.enabled = itemCount >= DataStorage.UserRes.Inventory;
        this._resizeCapacity.text = itemCount + "/" + DataStorage.UserRes.Inventory;
        this._resizeVal.text = string.Format(Lang.Get("inventory_resize"), DataStorage.Constants["InventoryEnlargeCount"]);
        // The price grows with each enlargement already bought. Enlargements = (capacity - start)
        // / step, and price = cost * 2 * enlargements. With start 30, step 5, cost 10 and capacity
        // 40: (40 - 30) / 5 = 2, and 10 * 2 * 2 = 40. At the starting capacity the product is 0,
        // so the base cost applies. The btn_yes branch repeats this formula, so the two must
        // change together.
        int countEnlarge = (DataStorage.UserRes.Inventory - Helper.Parse(DataStorage.Constants["InventoryStartCapacity"])) / Helper.Parse(DataStorage.Constants["InventoryEnlargeCount"]);
        int price = Helper.Parse(DataStorage.Constants["InventoryUpgradeCost"]) * (2 * countEnlarge);
        if (price == 0)
            price = Helper.Parse(DataStorage.Constants["InventoryUpgradeCost"]);
        this._resizePrice.text = price.ToString();
        this._overVal.text = string.Format(Lang.Get("inventory_resize"), DataStorage.Constants["InventoryEnlargeCount"]);
        this._overCapacity.text = itemCount + "/" + DataStorage.UserRes.Inventory;
        this._overPrice.text = price.ToString();
        // Both buy buttons hide once capacity reaches the configured maximum.
        this.GetButton("btn_buy").Obj.gameObject.SetActive(DataStorage.UserRes.Inventory < Helper.Parse(DataStorage.Constants["InventoryMaxCapacity"]));
        this.GetButton("btn_over_yes").Obj.gameObject.SetActive(DataStorage.UserRes.Inventory < Helper.Parse(DataStorage.Constants["InventoryMaxCapacity"]));
        // With the "overflow" tag the overflow panel opens at once, together with the dismiss
        // button.
        this._overPanel.gameObject.SetActive(this._showTag == "overflow");
        if (this._showTag == "overflow")
            this.GetNode("btn_hide_popup").SetActive(true);
        // In craft mode with the extra tutorial active, this finds the first inventory entry with
        // at least three copies not held by units. If that entry belongs to another tab, the tab
        // switches and OnShow is re-entered. The re-entered call meets the same entry with the tab
        // now matching, so it recurses at most once.
        if (this._showTag == "craft")
        {
            if (Tutorial.Instance.HaveDopTutors)
            {
                for (int i = 0; i < DataStorage.Inventory.Count; i++)
                {
                    var eq = DataStorage.Inventory[i];
                    if (eq.Equip != null && eq.Count >= 3)
                    {
                        var index = eq.Equip.ID;
                        int countEquiped = DataStorage.UserUnits.Count(x => x.HaveEquip(index));

                        if (eq.Count - countEquiped >= 3)
                        {
                            if (eq.Equip.Type == StaticData.EquipType.Armor && this._selTab != 1)
                            {
                                this._selTab = 1;
                                this.OnShow();
                                return;
                            }
                            else if ((eq.Equip.Type == StaticData.EquipType.MainHand || eq.Equip.Type == StaticData.EquipType.OffHand) && this._selTab != 2)
                            {
                                this._selTab = 2;
                                this.OnShow();
                                return;
                            }
                            // The first slot whose equipment title matches has its bkg child
                            // renamed to bkg_craft, and the search ends.
                            for (int j = 0; j < this._items.Count; j++)
                            {
                                if (this._items[j].Equip.Title == eq.Equip.Title)
                                {
                                    this._items[j].transform.Find("bkg").name = "bkg_craft";
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tap handler for every slot. An empty slot only shows a hint. Otherwise the entry loses its
    /// new flag and the badges are recomputed. In craft mode the tapped equipment or pet id goes to
    /// CraftWindow and the screen moves back; outside it, the matching popup opens at the slot.
    /// </summary>
    private void OnInfo(InventoryItem item)
    {
        this._selItem = item;
        if (this._selItem.UserEquip == null)
        {
            this.ShowHint("popup_inventory_hint", item.transform.position);
            return;
        }
        this._selItem.UserEquip.IsNew = false;
        this.UpdateNewItemNotifs();
        if (this._showTag == "craft")
        {
            if (item.Equip != null)
                CraftWindow.EquipId = item.Equip.ID;
            if (item.Pet != null)
                CraftWindow.PetId = item.Pet.ID;
            this._manager.MoveScreenBack();
            return;
        }
        var node = this.GetNode("popup_all");
        if (item.Potion != null)
            node = this.GetNode("popup_pot");
        this.GetNode("btn_hide_popup").SetActive(true);
        node.SetActive(true);
        node.transform.position = item.transform.position;
        // The popup mirrors toward the screen centre. A slot on the left half gets scaleX 1 and
        // one on the right half gets -1; the lower half gets scaleY -1 and the upper half 1. The
        // body child gets the same scale, so its net scale stays 1 and its contents are never
        // flipped.
        var screenPos = Camera.main.WorldToScreenPoint(item.transform.position);
        var scaleX = screenPos.x < Screen.width * .5f ? 1 : -1;
        var scaleY = screenPos.y < Screen.height * .5f ? -1 : 1;
        node.transform.localScale = new Vector3(scaleX, scaleY, 1);
        Helper.GetChild<Image>(node, "body").transform.localScale = new Vector3(scaleX, scaleY, 1);
        if (item.Equip != null)
        {
            this.GetNode("btn_hide_popup").SetActive(true);
            var equip = item.Equip;
            Helper.GetChild<Text>(node, "txt_sell_price").text = equip.SellPrice.ToString();
            // Equipment names are wrapped in a per-quality format looked up by item_quality
            // followed by the quality value.
            string key = "item_quality" + equip.Quality;
            Helper.GetChild<Text>(node, "txt_name").text = string.Format(Lang.Get(key), Lang.Get(equip.Title));
            return;
        }
        if (item.Potion != null)
        {
            this.GetNode("btn_hide_popup").SetActive(true);
            var pot = item.Potion;
            Helper.GetChild<Text>(node, "txt_sell_price").text = pot.SellPrice.ToString();
            Helper.GetChild<Text>(node, "txt_name").text = Lang.Get(pot.Title);
            return;
        }
        if (item.Pet != null)
        {
            this.GetNode("btn_hide_popup").SetActive(true);
            var pet = item.Pet;
            Helper.GetChild<Text>(node, "txt_sell_price").text = pet.SellPrice.ToString();
            Helper.GetChild<Text>(node, "txt_name").text = Lang.Get(pet.Title);
        }
    }

    /// <summary>
    /// All badges go off first. Then each IsNew entry lights its category badge and the all badge.
    /// Equipment other than armor, main-hand or off-hand lights only the all badge.
    /// </summary>
    private void UpdateNewItemNotifs()
    {
        this._allToggleNotic.enabled = false;
        this._weaponToggleNotic.enabled = false;
        this._armorToggleNotic.enabled = false;
        this._bottleToggleNotic.enabled = false;
        this._petToggleNotic.enabled = false;
        foreach (var userEquip in DataStorage.Inventory)
        {
            if (userEquip.IsNew)
            {
                if (userEquip.Equip != null && userEquip.Equip.Type == StaticData.EquipType.Armor)
                    this._armorToggleNotic.enabled = true;
                if (userEquip.Equip != null)
                {
                    if (userEquip.Equip.Type == StaticData.EquipType.MainHand || userEquip.Equip.Type == StaticData.EquipType.OffHand)
                        this._weaponToggleNotic.enabled = true;
                }
                if (userEquip.Potion != null)
                    this._bottleToggleNotic.enabled = true;
                if (userEquip.Pet != null)
                    this._petToggleNotic.enabled = true;
                this._allToggleNotic.enabled = true;
            }
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        MessagesController.Hide();
    }

    /// <summary>
    /// Dispatches on the button name. Item actions read _selItem, which OnInfo sets. Most actions
    /// clear it afterwards, but early returns after a warning keep it.
    /// </summary>
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_hide_popup")
        {
            this.HidePopups();
            this._overPanel.gameObject.SetActive(false);
            this._resizePanel.gameObject.SetActive(false);
        
            // When opened as an overflow prompt, dismissing leaves the screen. Otherwise only the
            // badges are refreshed.
            if (this._showTag == "overflow")
            {
                this._manager.MoveScreenBack();
            }
            else
            {
                this.UpdateNewItemNotifs();
            }
        }
        else if (btn.name == "btn_info")
        {
            // Opens a detail screen through a command string of screen name, kind and id. An entry
            // with neither equipment nor potion is treated as a pet.
            if (this._selItem.UserEquip.Equip != null)
            {
                this._manager.SwitchScreen("popup_info Equip " + this._selItem.UserEquip.Equip.ID);
            }
            else if (this._selItem.UserEquip.Potion != null)
            {
                this._manager.SwitchScreen("popup_info Potion " + this._selItem.UserEquip.Potion.ID);
            }
            else
            {
                this._manager.SwitchScreen("pet_skin  " + this._selItem.UserEquip.Pet.ID);
            }
        }
        else if (btn.name == "btn_sell")
        {
            // The entry is copied to a local, and _selItem is cleared before the confirmation. The
            // callback therefore sells the entry chosen now, and then redraws.
            this.GetNode("btn_hide_popup").SetActive(false);
            var priceText = string.Empty;
            if (this._selItem.UserEquip.Equip != null)
            {
                var equip = this._selItem.UserEquip.Equip;
                priceText = string.Format(Lang.Get("sell_equip_confirm"), Lang.Get(equip.Title), equip.SellPrice);
            }
            else if (this._selItem.UserEquip.Potion != null)
            {
                var equip = this._selItem.UserEquip.Potion;
                priceText = string.Format(Lang.Get("sell_equip_confirm"), Lang.Get(equip.Title), equip.SellPrice);
            }
            else
            {
                var pet = this._selItem.UserEquip.Pet;
                priceText = string.Format(Lang.Get("sell_equip_confirm"), Lang.Get(pet.Title), pet.SellPrice);
            }
            var userEq = this._selItem.UserEquip;
            this._selItem = null;
            MessagesController.ShowConfirm(priceText, () =>
            {
                new CmdEquipSell(userEq).DoIt();
                this.OnShow();
            });
        }
        else if (btn.name == "btn_equip_on")
        {
            // Main-hand equipment needs a unit whose model takes that weapon type. Other equipment
            // needs a captain on the first ship. If either is missing, a warning shows and the
            // method returns, leaving the popup and selection as they are.
            if (this._selItem.Equip != null)
            {
                if (this._selItem.Equip.Type == StaticData.EquipType.MainHand)
                {
                    var max =
                        DataStorage.UserUnits.FirstOrDefault(x => x.Model.MainHandType == _selItem.Equip.WeaponType);
                    if (max == null)
                    {
                        MessagesController.ShowMessage(Lang.Get("warning_item_setup2"), 3);
                        return;
                    }
                    this._manager.SwitchScreen("unit_info_user equip " + this._selItem.Equip.ID);
                }
                else
                {
                    var max = DataStorage.UserShips[0].GetCaptain();
                    if (max == null)
                    {
                        MessagesController.ShowMessage(Lang.Get("warning_item_setup2"), 3);
                        return;
                    }
                    this._manager.SwitchScreen("unit_info_user equip " + this._selItem.Equip.ID);
                }
            }
            else
            {
                this._manager.SwitchScreen("unit_info_user pet " + this._selItem.Pet.ID);
            }
            this.HidePopups();
            this._selItem = null;
        }
        else if (btn.name == "btn_craft")
        {
            // Refused while DataStorage.Crafts has entries. The ids are set before CanUpgrade and
            // are zeroed again if it fails, so a refused attempt leaves CraftWindow without a
            // selection.
            if (DataStorage.Crafts.Count > 0)
            {
                MessagesController.ShowMessage(Lang.Get("warning_item_upgrade"), 3);
                return;
            }
            CraftWindow.EquipId = this._selItem.Equip == null ? 0 : this._selItem.Equip.ID;
            CraftWindow.PetId = this._selItem.Pet == null ? 0 : this._selItem.Pet.ID;
            bool canUpgrade = CraftWindow.CanUpgrade();
            if (!canUpgrade)
            {
                MessagesController.ShowMessage(Lang.Get("craft_desc1"), 3);
                CraftWindow.EquipId = 0;
                CraftWindow.PetId = 0;
                return;
            }
            this._selItem = null;
            this._manager.SwitchScreen("craft");
        }
        else if (btn.name == "btn_use")
        {
            // Voodoo potions open a unit picker instead of being drunk here. Other potions are
            // refused while energy is at or above the cap.
            if (this._selItem.Potion.Type == StaticData.PotionType.Voodoo)
            {
                this._manager.SwitchScreen("voodoo_units  " + this._selItem.Potion.ID);
            }
            else
            {
                int energy = DataStorage.UserRes.GetEnergy();
                int energyCap = DataStorage.UserProgress.GetEnergyCap();
                if (energy >= energyCap)
                {
                    MessagesController.ShowMessage(Lang.Get("warning_potion_full_energy"), 3);
                    this._selItem = null;
                    return;
                }
                this.HidePopups();
                new CmdDrinkPotion(this._selItem.Potion).DoIt();
                this.OnShow();
            }
            this._selItem = null;
        }
        else if (btn.name != "btn_improve")
        {
            // Reached for every button except btn_improve, which this method ignores entirely,
            // base handler included.
            if (btn.name == "btn_close_resize" || btn.name == "btn_no")
            {
                this.GetNode("btn_hide_popup").SetActive(false);
                this._resizePanel.gameObject.SetActive(false);
                this.OnShow();
            }
            else if (btn.name == "btn_over_no")
            {
                this.GetNode("btn_hide_popup").SetActive(false);
                this._overPanel.gameObject.SetActive(false);
            }
            else if (btn.name == "btn_close_over")
            {
                this._manager.MoveScreenBack();
            }
            else if (btn.name == "btn_buy")
            {
                // Clearing the tag makes a later confirmed purchase redraw this screen instead of
                // moving back. It also keeps the overflow panel from reopening on refresh.
                if (btn.name == "btn_buy")
                {
                    this.GetNode("btn_hide_popup").SetActive(false);
                    this._showTag = string.Empty;
                }
                this._overPanel.gameObject.SetActive(false);
                this._resizePanel.gameObject.SetActive(true);
            }
            else if (btn.name == "btn_yes" || btn.name == "btn_over_yes")
            {
                this.GetNode("btn_hide_popup").SetActive(false);
                this._resizePanel.gameObject.SetActive(false);
                int countEnlarge = (DataStorage.UserRes.Inventory - Helper.Parse(DataStorage.Constants["InventoryStartCapacity"])) / Helper.Parse(DataStorage.Constants["InventoryEnlargeCount"]);
                int price = Helper.Parse(DataStorage.Constants["InventoryUpgradeCost"]) * (2 * countEnlarge);
                if (price == 0)
                    price = Helper.Parse(DataStorage.Constants["InventoryUpgradeCost"]);
                // The funds check uses the price recomputed here, not the displayed text.
                if (DataStorage.UserRes.Real < price)
                {
                    MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
                    return;
                }
                new CmdEnlargeInventory().DoIt();
                // After buying, an overflow prompt closes. Otherwise the screen redraws with the
                // larger capacity.
                if (this._showTag == "overflow")
                {
                    this._manager.MoveScreenBack();
                }
                else
                {
                    this.OnShow();
                }
            }
            else if (btn.name.StartsWith("btn_item"))
            {
                // Tab 0 is the all tab, so the number read from the name is shifted by one. This
                // lines the buttons up with the pic_item0 to pic_item3 toggles on tabs 1 to 4.
                if (btn.name == "btn_item_all")
                {
                    this.SetFilter(0);
                }
                else
                {
                    this.SetFilter(Helper.Parse(btn.name) + 1);
                }
            }
            else
            {
                // Leaving by a close button clears the new flag on every inventory entry before
                // the base handler runs.
                if (btn.name == "btn_close" || btn.name == "btn_close_bkg")
                {
                    foreach (var userEquip in DataStorage.Inventory)
                    {
                        userEquip.IsNew = false;
                    }
                }
                base.OnBtnClick(btn);
            }
        }
    }

    /// <summary>
    /// Selects a tab, scrolls the list back to its start and rebuilds the layout for that tab.
    /// </summary>
    public void SetFilter(int val)
    {
        this._selTab = val;
        this._scroller.horizontalNormalizedPosition = 0f;
        this.UpdateTabs();
        this.OnShow();
    }
}
