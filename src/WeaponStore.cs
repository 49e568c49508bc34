/*
 * Holds the view state for a screen where the player manages owned guns and support items: the
 * owned lists, which items sit in two gun slots and two support slots, the selected or dragged
 * item, page positions and an upgrade preview. Execute dispatches on the action type string, and
 * most cases change fields and then yield EmitChange so bound views refresh. Player data lives in
 * GameContextModel as comma-separated strings: owned gun IDs, new-gun indices, levels, part counts
 * and support counts. Cases parse these strings, edit them by position and join them back.
 * UpdateWeapons and UpdateSupports rebuild the per-slot tuples from those strings and from the
 * equipped fields, which the view-entry case and the drop cases set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 视图数据管理类
/// </summary>
public class WeaponStore : UFStore<WeaponStore>
{
    /// <summary>
    /// Per-slot tuple rebuilt by UpdateWeapons with six parts: equipped flag, 2 for an owned gun or
    /// 1 for an empty slot, slot index, new flag, level, and whether an upgrade is available. Empty
    /// slots hold false, 1, index, false, 0, false.
    /// </summary>
    [Binding]
    List<System.Tuple<bool, int, int, bool, int, bool>> weaponState = new List<System.Tuple<bool, int, int, bool, int, bool>>();
    [Binding]
    public bool isSupport = false;
    /// <summary>
    /// One tuple per support item in static-data order: equipped flag, index into supports, and the
    /// owned count found at the same position in list_own_supports_num.
    /// </summary>
    [Binding]
    List<System.Tuple<bool, int, int>> supportState = new List<System.Tuple<bool, int, int>>();
    /// <summary>
    /// Owned guns, one entry per ID in list_own_guns, in that order. An ID listed twice gives two
    /// entries holding the same static ItemInfoModel, so a tile is identified by its position, not
    /// by its item.
    /// </summary>
    [Binding]
    List<ItemInfoModel> weapons;
    [Binding]
    List<ItemInfoModel> supports;
    /// <summary>
    /// Item shown in the detail panel, set by the select and start-drag cases. selectedItemIndex is
    /// its position in weapons or supports, and it is the index used when writing back into the
    /// per-gun and per-support lists.
    /// </summary>
    [Binding]
    ItemInfoModel selectedItem;
    [Binding]
    int selectedItemIndex;
    [Binding]
    int selectedWeaponLevel;
    [Binding]
    int selectedWeaponCount;
    [Binding]
    int selectedWeaponUpgradeCount;
    /// <summary>
    /// Gains from the next level for the selected gun: damage, crit, distance, frequency, the
    /// cooldown change as a positive value rounded to one decimal, and cart. It is rebuilt only
    /// when enough parts are owned and the level is not max; otherwise it keeps its last value.
    /// </summary>
    [Binding]
    Tuple<int, float, float, float, float, int> selectedWeaponUpgradeData;
    [Binding]
    int selectedWeaponUpgradePrice;
    /// <summary>
    /// True when the level equals the number of entries in the weapon's dmg_list. With "10,15,20",
    /// level 3 is max.
    /// </summary>
    [Binding]
    bool selectedWeaponLevelIsMax;
    [Binding]
    WeaponInfoModel selectedWeapon;
    /// <summary>
    /// False only when both the selected item and its index match an equipped slot.
    /// </summary>
    [Binding]
    bool selectedItemIsUnequiped;
    /// <summary>
    /// Zero-based pages. weaponPage runs from 0 to pageLimited, and supportPage runs from 0 to 1.
    /// </summary>
    [Binding]
    int weaponPage;
    [Binding]
    int supportPage;
    /// <summary>
    /// Item carried by the drag in progress, with its index below. The drop cases clear both.
    /// </summary>
    [Binding]
    ItemInfoModel dragedItem;
    [Binding]
    int dragedItemIndex;
    /// <summary>
    /// Whether the support detail box is open. The support drop case only equips while this is
    /// true.
    /// </summary>
    [Binding]
    bool isShowSupportBox;

    /// <summary>
    /// Items in the two gun slots and the two support slots. A gun slot holds null when its hero ID
    /// is empty.
    /// </summary>
    [Binding]
    ItemInfoModel equipedHandgunItem;
    [Binding]
    ItemInfoModel equipedOtherGunItem01;
    [Binding]
    ItemInfoModel equipedSupportItem01;
    [Binding]
    ItemInfoModel equipedSupportItem02;

    /// <summary>
    /// Positions of the equipped items in weapons or supports. An empty gun slot stores 0, so every
    /// check also tests the item for null. IndexOf gives -1 when the equipped ID is not among the
    /// owned guns.
    /// </summary>
    [Binding]
    int equipedHandgunItemIndex;
    [Binding]
    int equipedOtherGunItemIndex01;
    [Binding]
    int equipedSupportItemIndex01;
    [Binding]
    int equipedSupportItemIndex02;

    /// <summary>
    /// Static item whose ID equals the selected support's buy_price_type.
    /// </summary>
    [Binding]
    ItemInfoModel supportPriceType;

    /// <summary>
    /// Display order of weapon slot indices: new guns, then equipped guns, then the rest, each
    /// group by rank descending, then the empty slots.
    /// </summary>
    [Binding]
    List<int> weaponOrder = new List<int>();

    /// <summary>
    /// Slot count of the weapon grid, recomputed by UpdateWeapons as the next multiple of 4 above
    /// the owned count. 5 guns give 8 slots and 8 guns give 12, so at least one empty slot always
    /// remains.
    /// </summary>
    int limit = 31;

    /// <summary>
    /// Highest weapon page index, equal to the owned count divided by 4. 5 guns give 1 (pages 0 and
    /// 1); 8 guns give 2, covering the 12 slots.
    /// </summary>
    [Binding]
    int pageLimited = 1;

    /// <summary>
    /// Index buckets refilled on each UpdateWeapons call and concatenated into weaponOrder when
    /// ordering is requested.
    /// </summary>
    List<int> news = new List<int>(), equipeds = new List<int>(), unequipeds = new List<int>(), emptys = new List<int>();

    /// <summary>
    /// 更新武器状态
    /// </summary>
    /// <param name="isOrder">是否更新顺序</param>
    void UpdateWeapons(bool isOrder = true)
    {
        // With isOrder false the previous weaponOrder is kept, so selecting, dropping or upgrading
        // refreshes flags without reshuffling the tiles.
        if (isOrder)
        {
            weaponOrder.Clear();
        }
        List<string> weaponIds = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns, ",");
        // Each owned ID maps to the first static item with that ID; First throws if an ID has no
        // entry.
        weapons = weaponIds.Select(e => StaticDataManager.Instance.ItemInfo.Data.Where(x => x.ID == e).First()).ToList();

        weaponState.Clear();
        // Entries are slot indices written as text, not item IDs, and they are matched against
        // i.ToString().
        List<string> newGuns = StringHelper.GetSplitList(GameContextModel.Instance.list_new_guns, ",");
        news.Clear();
        equipeds.Clear();
        unequipeds.Clear();
        emptys.Clear();
        // Integer division rounds down before 4 is added: 7 guns give 4 + 4 = 8 slots and a page
        // limit of 1.
        limit = ((weapons.Count / 4) * 4) + 4;
        pageLimited = weapons.Count / 4;
        for (int i = 0; i < limit; i++)
        {
            if (i < weapons.Count)
            {
                bool isEquiped = false;
                // A match needs a filled slot and an equal index, because duplicate IDs give equal
                // items at different positions.
                if (equipedHandgunItem != null && i == equipedHandgunItemIndex)
                {
                    isEquiped = true;
                }
                else if (equipedOtherGunItem01 != null && i == equipedOtherGunItemIndex01)
                {
                    isEquiped = true;
                }
                bool isNew = newGuns.Contains(i.ToString());
                // The new mark takes precedence, so a gun that is both new and equipped lands in
                // the new bucket.
                if (isNew)
                {
                    news.Add(i);
                }
                else if (isEquiped)
                {
                    equipeds.Add(i);
                }
                else
                {
                    unequipeds.Add(i);
                }
                // The last part is true when the owned parts reach the current part requirement
                // and that requirement is nonzero.
                weaponState.Add(new Tuple<bool, int, int, bool, int, bool>(isEquiped, 2, i, isNew, InfoModelHelper.GetWeaponLevel(weapons[i]), InfoModelHelper.GetWeaponCount(weapons[i]) >= InfoModelHelper.GetWeaponCurrentLevelUpPartCount(weapons[i]) && InfoModelHelper.GetWeaponCurrentLevelUpPartCount(weapons[i]) != 0));
            }
            else
            {
                emptys.Add(i);
                // Padding slots fill the grid up to limit and always sort last.
                weaponState.Add(new Tuple<bool, int, int, bool, int, bool>(false, 1, i, false, 0, false));
            }
        }
        // LINQ OrderByDescending is stable, so guns of equal rank keep their index order within
        // each bucket.
        if (isOrder)
        {
            // 优先级排序
            news = news.OrderByDescending(e => weapons[e].rank).ToList();
            equipeds = equipeds.OrderByDescending(e => weapons[e].rank).ToList();
            unequipeds = unequipeds.OrderByDescending(e => weapons[e].rank).ToList();

            weaponOrder.AddRange(news);
            weaponOrder.AddRange(equipeds);
            weaponOrder.AddRange(unequipeds);
            weaponOrder.AddRange(emptys);
        }
    }

    // 更新支援道具状态
    void UpdateSupports()
    {
        // supports holds every static item of type "support" in table order, not only owned ones.
        // The count list is read by position, so it needs at least one entry per support or
        // indexing throws.
        supportState.Clear();
        supports = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "support").ToList();
        List<int> supportsNum = GameContextModel.Instance.list_own_supports_num.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => int.Parse(e)).ToList();
        for (int i = 0; i < supports.Count; i++)
        {
            bool isEquiped = false;
            // Same rule as for guns: the slot must be filled and the index must match.
            if (equipedSupportItem01 != null && i == equipedSupportItemIndex01)
            {
                isEquiped = true;
            }
            else if (equipedSupportItem02 != null && i == equipedSupportItemIndex02)
            {
                isEquiped = true;
            }
            supportState.Add(new Tuple<bool, int, int>(isEquiped, i, supportsNum[i]));
        }
    }

    /// <summary>
    /// Each case updates fields and usually yields EmitChange. A case that breaks early on missing
    /// props, or that never emits, leaves views unrefreshed. Every path ends with yield return 0.
    /// </summary>
    public override IEnumerator Execute(UFAction action)
    {
        switch (action.Type)
        {
            // Resets selection, pages, mode and drag without emitting a change.
            case "Action_WeaponStateClear":
                selectedItem = null;
                weaponPage = 0;
                supportPage = 0;
                isSupport = false;
                isShowSupportBox = false;
                dragedItem = null;
                break;
            // Clears only the selection and the weapon page, with no emit.
            case "Action_KeepWeapon":
                selectedItem = null;
                weaponPage = 0;
                break;
            // Entry into the weapon view. It loads owned guns, supports and equipped slots from
            // GameContextModel, refreshes the preview for a gun that is still selected, rebuilds
            // both state lists with ordering, and emits.
            case "Action_HandleViewInside_UI_weapon01":
                AndroidJavaManager.CloseFeatureView();
                dragedItem = null;
                List<string> weaponIds = GameContextModel.Instance.list_own_guns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                weapons = weaponIds.Select(e => StaticDataManager.Instance.ItemInfo.Data.Where(x => x.ID == e).First()).ToList();

                supports = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.type == "support").ToList();

                // An empty gun ID leaves the slot null with index 0. Otherwise IndexOf returns the
                // first owned position of that item, or -1 if the gun is not owned.
                if (string.IsNullOrEmpty(GameContextModel.Instance.hero_gun1_ID))
                {
                    equipedHandgunItem = null;
                    equipedHandgunItemIndex = 0;
                }
                else
                {
                    equipedHandgunItem = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == GameContextModel.Instance.hero_gun1_ID).First();
                    equipedHandgunItemIndex = weapons.IndexOf(equipedHandgunItem);
                }
                if (string.IsNullOrEmpty(GameContextModel.Instance.hero_gun2_ID))
                {
                    equipedOtherGunItem01 = null;
                    equipedOtherGunItemIndex01 = 0;
                }
                else
                {
                    equipedOtherGunItem01 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == GameContextModel.Instance.hero_gun2_ID).First();
                    equipedOtherGunItemIndex01 = weapons.IndexOf(equipedOtherGunItem01);
                }
                // Support slots have no empty check, so each support ID must match a static item
                // or First throws.
                equipedSupportItem01 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == GameContextModel.Instance.hero_support1_ID).First();
                equipedSupportItemIndex01 = supports.IndexOf(equipedSupportItem01);
                equipedSupportItem02 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == GameContextModel.Instance.hero_support2_ID).First();
                equipedSupportItemIndex02 = supports.IndexOf(equipedSupportItem02);

                // Recomputes the cached level, price, part counts and preview so that values
                // changed elsewhere show on entry. This applies only to a selected gun.
                if (selectedItem != null && selectedItem.type == "weapon" && selectedWeapon != null)
                {
                    selectedWeaponLevel = InfoModelHelper.GetWeaponLevel(selectedItem);
                    selectedWeaponLevelIsMax = selectedWeaponLevel == StringHelper.GetSplitList(selectedWeapon.dmg_list, ",").Count;
                    selectedWeaponUpgradePrice = InfoModelHelper.GetWeaponCurrentLevelUpPrice(selectedItem);
                    selectedWeaponCount = InfoModelHelper.GetWeaponCount(selectedItem);
                    selectedWeaponUpgradeCount = InfoModelHelper.GetWeaponCurrentLevelUpPartCount(selectedItem);
                    if (selectedWeaponCount >= selectedWeaponUpgradeCount && !selectedWeaponLevelIsMax)
                    {
                        // Each part is next level minus current level. A cooldown going from 2.0
                        // to 1.7 is stored as 0.3.
                        selectedWeaponUpgradeData = new Tuple<int, float, float, float, float, int>(
                        InfoModelHelper.GetWeaponDmgByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponDmgByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponCriByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponCriByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponDistanceByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponDistanceByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponFrequencyByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponFrequencyByLevel(selectedItem, selectedWeaponLevel),
                        (float)Math.Round(Mathf.Abs(InfoModelHelper.GetWeaponColdTimeByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponColdTimeByLevel(selectedItem, selectedWeaponLevel)), 1),
                        InfoModelHelper.GetWeaponCartByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponCartByLevel(selectedItem, selectedWeaponLevel));
                    }
                }

                // The ordered rebuild runs after the equipped fields are set, because
                // UpdateWeapons compares slot indices against them.
                UpdateWeapons();
                UpdateSupports();
                // total_power is updated only when both gun slots are filled, as the sum of their
                // current-level damage.
                if (equipedHandgunItem != null && equipedOtherGunItem01 != null)
                {
                    GameContextModel.Instance.total_power = InfoModelHelper.GetWeaponCurrentLevelDmg(equipedHandgunItem) + InfoModelHelper.GetWeaponCurrentLevelDmg(equipedOtherGunItem01);
                }
                yield return EmitChange();
                break;
            // Only refreshes the bound views.
            case "Action_WeaponShowOther":
                yield return EmitChange();
                break;
            case "Action_WeaponShowBottomWeapon":
                // Switches the grid to guns, closes any selection, drag and support box, and
                // resets both pages.
                isSupport = false;
                selectedItem = null;
                dragedItem = null;
                isShowSupportBox = false;
                supportPage = 0;
                weaponPage = 0;
                yield return EmitChange();
                break;
            case "Action_WeaponShowBottomSupport":
                // Switches the grid to supports, with the same resets as the gun tab.
                isSupport = true;
                selectedItem = null;
                dragedItem = null;
                isShowSupportBox = false;
                supportPage = 0;
                weaponPage = 0;
                yield return EmitChange();
                break;
            case "Action_SelectWeapon":
                // Both props keys are required; without them nothing changes and no change is
                // emitted.
                if (!action.Props.ContainsKey("SelectWeapon"))
                    break;
                if (!action.Props.ContainsKey("SelectWeaponIndex"))
                    break;

                selectedItem = action.Props["SelectWeapon"] as ItemInfoModel;
                selectedItemIndex = (int)action.Props["SelectWeaponIndex"];
                // Gun stats come from the Weapon table row whose ID equals the item's Weapon_ID;
                // First throws if there is none.
                selectedWeapon = StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == selectedItem.Weapon_ID).First();
                selectedWeaponLevel = InfoModelHelper.GetWeaponLevel(selectedItem);
                selectedWeaponLevelIsMax = selectedWeaponLevel == StringHelper.GetSplitList(selectedWeapon.dmg_list, ",").Count;
                selectedWeaponUpgradePrice = InfoModelHelper.GetWeaponCurrentLevelUpPrice(selectedItem);
                selectedWeaponCount = InfoModelHelper.GetWeaponCount(selectedItem);
                selectedWeaponUpgradeCount = InfoModelHelper.GetWeaponCurrentLevelUpPartCount(selectedItem);
                if (selectedWeaponCount >= selectedWeaponUpgradeCount && !selectedWeaponLevelIsMax)
                {
                    selectedWeaponUpgradeData = new Tuple<int, float, float, float, float, int>(
                        InfoModelHelper.GetWeaponDmgByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponDmgByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponCriByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponCriByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponDistanceByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponDistanceByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponFrequencyByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponFrequencyByLevel(selectedItem, selectedWeaponLevel),
                        (float)Math.Round(Mathf.Abs(InfoModelHelper.GetWeaponColdTimeByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponColdTimeByLevel(selectedItem, selectedWeaponLevel)), 1),
                        InfoModelHelper.GetWeaponCartByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponCartByLevel(selectedItem, selectedWeaponLevel));
                }

                {
                    // Selecting clears the gun's new mark. Its index is removed from
                    // list_new_guns, and weapons are rebuilt without reordering, so the tile loses
                    // its flag in place.
                    List<string> newGuns = GameContextModel.Instance.list_new_guns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (newGuns.Contains(selectedItemIndex.ToString()))
                    {
                        newGuns.Remove(selectedItemIndex.ToString());
                        GameContextModel.Instance.list_new_guns = string.Join(",", newGuns.ToArray());
                        UpdateWeapons(false);
                    }
                }

                isShowSupportBox = false;
                isSupport = false;
                // && binds tighter than ||, so this reads as (item and index match the handgun
                // slot) or (item and index match the other gun slot).
                if (selectedItem == equipedHandgunItem && selectedItemIndex == equipedHandgunItemIndex || selectedItem == equipedOtherGunItem01 && selectedItemIndex == equipedOtherGunItemIndex01)
                {
                    selectedItemIsUnequiped = false;
                }
                else
                {
                    selectedItemIsUnequiped = true;
                }
                yield return EmitChange();
                break;
            case "Action_SelectSuppport":
                if (!action.Props.ContainsKey("SelectSuppport"))
                    break;
                if (!action.Props.ContainsKey("SelectSuppportIndex"))
                    break;

                selectedItem = action.Props["SelectSuppport"] as ItemInfoModel;
                selectedItemIndex = (int)action.Props["SelectSuppportIndex"];
                // Support items are also resolved through Weapon_ID, so each one needs a Weapon
                // row.
                selectedWeapon = StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == selectedItem.Weapon_ID).First();
                // The currency used to buy this support is looked up as the item whose ID is
                // buy_price_type.
                supportPriceType = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == selectedItem.buy_price_type).First();

                isShowSupportBox = true;
                isSupport = true;
                if (selectedItem == equipedSupportItem01 && selectedItemIndex == equipedSupportItemIndex01 || selectedItem == equipedSupportItem02 && selectedItemIndex == equipedSupportItemIndex02)
                {
                    selectedItemIsUnequiped = false;
                }
                else
                {
                    selectedItemIsUnequiped = true;
                }
                yield return EmitChange();
                break;
            case "Action_WeaponChangePageLeft":
                // Paging left stops at page 0 in either grid.
                if (isSupport)
                {
                    supportPage--;
                    if (supportPage < 0)
                    {
                        supportPage = 0;
                    }
                }
                else
                {
                    weaponPage--;
                    if (weaponPage < 0)
                    {
                        weaponPage = 0;
                    }
                }
                yield return EmitChange();
                break;
            case "Action_WeaponChangePageRight":
                if (isSupport)
                {
                    supportPage++;
                    // The support grid is capped at page 1 and the weapon grid at pageLimited. 9
                    // guns give a pageLimited of 2, so weaponPage stops at 2.
                    if (supportPage > 1)
                    {
                        supportPage = 1;
                    }
                }
                else
                {
                    weaponPage++;
                    if (weaponPage > pageLimited)
                    {
                        weaponPage = pageLimited;
                    }
                }
                yield return EmitChange();
                break;
            case "Action_StartDragWeaponItem":
                if (!action.Props.ContainsKey("DragedItem"))
                    break;
                if (!action.Props.ContainsKey("DragedItemIndex"))
                    break;

                dragedItem = action.Props["DragedItem"] as ItemInfoModel;
                dragedItemIndex = (int)action.Props["DragedItemIndex"];

                // Starting a drag also selects the gun and runs the same stat refresh as
                // Action_SelectWeapon.
                selectedItem = dragedItem;
                selectedItemIndex = dragedItemIndex;
                selectedWeapon = StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == selectedItem.Weapon_ID).First();
                selectedWeaponLevel = InfoModelHelper.GetWeaponLevel(selectedItem);
                selectedWeaponLevelIsMax = selectedWeaponLevel == StringHelper.GetSplitList(selectedWeapon.dmg_list, ",").Count;
                selectedWeaponUpgradePrice = InfoModelHelper.GetWeaponCurrentLevelUpPrice(selectedItem);
                selectedWeaponCount = InfoModelHelper.GetWeaponCount(selectedItem);
                selectedWeaponUpgradeCount = InfoModelHelper.GetWeaponCurrentLevelUpPartCount(selectedItem);
                if (selectedWeaponCount >= selectedWeaponUpgradeCount && !selectedWeaponLevelIsMax)
                {
                    selectedWeaponUpgradeData = new Tuple<int, float, float, float, float, int>(
                        InfoModelHelper.GetWeaponDmgByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponDmgByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponCriByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponCriByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponDistanceByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponDistanceByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponFrequencyByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponFrequencyByLevel(selectedItem, selectedWeaponLevel),
                        (float)Math.Round(Mathf.Abs(InfoModelHelper.GetWeaponColdTimeByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponColdTimeByLevel(selectedItem, selectedWeaponLevel)), 1),
                        InfoModelHelper.GetWeaponCartByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponCartByLevel(selectedItem, selectedWeaponLevel));
                }
                isShowSupportBox = false;
                // Set to true whether or not the dragged gun is already equipped.
                selectedItemIsUnequiped = true;
                {
                    List<string> newGuns = GameContextModel.Instance.list_new_guns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (newGuns.Contains(selectedItemIndex.ToString()))
                    {
                        newGuns.Remove(selectedItemIndex.ToString());
                        GameContextModel.Instance.list_new_guns = string.Join(",", newGuns.ToArray());
                        UpdateWeapons(false);
                    }
                }
                yield return EmitChange();
                break;
            case "Action_CancelDragWeaponItem":
                // Drop handling runs only while a drag item exists. The slot objects are found by
                // tag on every drop, and the distances are measured in world space.
                if (UIDragDropRoot.DragingItem)
                {
                    var obj1 = GameObject.FindGameObjectWithTag("OtherGunBox1");
                    var obj2 = GameObject.FindGameObjectWithTag("HandgunBox");
                    var l1 = (obj1.transform.position - UIDragDropRoot.DragingItem.transform.position).magnitude;
                    var l2 = (obj2.transform.position - UIDragDropRoot.DragingItem.transform.position).magnitude;
                    // If the item is within 0.5 of both slots, the closer slot wins and a tie goes
                    // to the handgun slot. For example, l1 0.3 and l2 0.4 equip the other-gun
                    // slot, while l1 0.6 and l2 0.2 equip the handgun slot.
                    if (l1 < 0.5f && l2 < 0.5f)
                    {
                        if (l1 < l2)
                        {
                            equipedOtherGunItem01 = dragedItem;
                            equipedOtherGunItemIndex01 = dragedItemIndex;
                            // Persists the new gun ID and clears current_gun.
                            GameContextModel.Instance.hero_gun2_ID = equipedOtherGunItem01.ID;
                            selectedItemIsUnequiped = false;
                            GameContextModel.Instance.current_gun = string.Empty;
                        }
                        else
                        {
                            equipedHandgunItem = dragedItem;
                            equipedHandgunItemIndex = dragedItemIndex;
                            GameContextModel.Instance.hero_gun1_ID = equipedHandgunItem.ID;
                            selectedItemIsUnequiped = false;
                            GameContextModel.Instance.current_gun = string.Empty;
                        }
                    }
                    else if (l1 < 0.5f)
                    {
                        equipedOtherGunItem01 = dragedItem;
                        equipedOtherGunItemIndex01 = dragedItemIndex;
                        GameContextModel.Instance.hero_gun2_ID = equipedOtherGunItem01.ID;
                        selectedItemIsUnequiped = false;
                        GameContextModel.Instance.current_gun = string.Empty;
                    }
                    else if (l2 < 0.5f)
                    {
                        equipedHandgunItem = dragedItem;
                        equipedHandgunItemIndex = dragedItemIndex;
                        GameContextModel.Instance.hero_gun1_ID = equipedHandgunItem.ID;
                        selectedItemIsUnequiped = false;
                        GameContextModel.Instance.current_gun = string.Empty;
                    }
                }
                // Drag state is cleared on every drop, even when no slot is hit. The unordered
                // rebuild then moves the equipped flags to the new slot.
                dragedItem = null;
                dragedItemIndex = 0;
                isShowSupportBox = false;

                UpdateWeapons(false);
                yield return EmitChange();
                break;
            case "Action_StartDragSupportItem":
                if (!action.Props.ContainsKey("DragedItem"))
                    break;
                if (!action.Props.ContainsKey("DragedItemIndex"))
                    break;

                // Mirrors the gun drag for supports: it selects the item, resolves its currency
                // item and opens the support box.
                dragedItem = action.Props["DragedItem"] as ItemInfoModel;
                dragedItemIndex = (int)action.Props["DragedItemIndex"];
                selectedItem = dragedItem;
                selectedItemIndex = dragedItemIndex;
                supportPriceType = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == selectedItem.buy_price_type).First();
                isShowSupportBox = true;
                selectedItemIsUnequiped = true;
                selectedWeapon = StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == selectedItem.Weapon_ID).First();
                yield return EmitChange();
                break;
            case "Action_CancelDragSupportItem":
                // Support drops equip only while the box is open, with the same 0.5 rule:
                // SupportBox1 wins only when strictly closer.
                if (isShowSupportBox && UIDragDropRoot.DragingItem)
                {
                    var obj1 = GameObject.FindGameObjectWithTag("SupportBox1");
                    var obj2 = GameObject.FindGameObjectWithTag("SupportBox2");
                    var l1 = (obj1.transform.position - UIDragDropRoot.DragingItem.transform.position).magnitude;
                    var l2 = (obj2.transform.position - UIDragDropRoot.DragingItem.transform.position).magnitude;
                    if (l1 < 0.5f && l2 < 0.5f)
                    {
                        if (l1 < l2)
                        {
                            equipedSupportItem01 = dragedItem;
                            equipedSupportItemIndex01 = dragedItemIndex;
                            GameContextModel.Instance.hero_support1_ID = equipedSupportItem01.ID;
                            selectedItemIsUnequiped = false;
                        }
                        else
                        {
                            equipedSupportItem02 = dragedItem;
                            equipedSupportItemIndex02 = dragedItemIndex;
                            GameContextModel.Instance.hero_support2_ID = equipedSupportItem02.ID;
                            selectedItemIsUnequiped = false;
                        }
                    }
                    else if (l1 < 0.5f)
                    {
                        equipedSupportItem01 = dragedItem;
                        equipedSupportItemIndex01 = dragedItemIndex;
                        GameContextModel.Instance.hero_support1_ID = equipedSupportItem01.ID;
                        selectedItemIsUnequiped = false;
                    }
                    else if (l2 < 0.5f)
                    {
                        equipedSupportItem02 = dragedItem;
                        equipedSupportItemIndex02 = dragedItemIndex;
                        GameContextModel.Instance.hero_support2_ID = equipedSupportItem02.ID;
                        selectedItemIsUnequiped = false;
                    }
                }
                dragedItem = null;
                dragedItemIndex = 0;
                // The support box stays open after a drop, unlike the gun drop, which closes it.
                isShowSupportBox = true;
                UpdateSupports();
                yield return EmitChange();
                break;
            case "Action_BuySupport":
                if (!action.Props.ContainsKey("BuySupport_Num"))
                    break;
                // Adds the bought quantity to the count at selectedItemIndex, so a support must be
                // selected first. With "3,0,5", index 2 and a purchase of 10, the list becomes
                // "3,0,15".
                int num = (int)action.Props["BuySupport_Num"];
                List<string> nums = StringHelper.GetSplitList(GameContextModel.Instance.list_own_supports_num, ",");
                nums[selectedItemIndex] = (int.Parse(nums[selectedItemIndex]) + num).ToString();
                GameContextModel.Instance.list_own_supports_num = StringHelper.JoinList(nums, ",");

                UpdateSupports();
                yield return EmitChange();
                break;
            case "Action_UpgradeWeapon":
                // Parts are checked against the cached selection values, so these must be current
                // for the selected weapon; a weapon at max level needs 0 parts and is not upgraded.
                if (selectedWeaponCount >= selectedWeaponUpgradeCount && !selectedWeaponLevelIsMax)
                {
                    // The level is raised before the table check below. For example, with 7 parts,
                    // a requirement of 5 and level 2 of three dmg entries, the level becomes 3 and
                    // the count 2, both written at selectedItemIndex; IsMax turns true and the
                    // preview is not rebuilt.
                    selectedWeaponLevel++;
                    if (selectedWeaponLevel <= StringHelper.GetSplitList(selectedWeapon.dmg_list, ",").Count)
                    {
                        selectedWeaponCount = selectedWeaponCount - selectedWeaponUpgradeCount;
                        var levels = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns_level, ",").Select(e => int.Parse(e)).ToList();
                        var counts = StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns_count, ",").Select(e => int.Parse(e)).ToList();
                        counts[selectedItemIndex] = selectedWeaponCount;
                        levels[selectedItemIndex] = selectedWeaponLevel;
                        GameContextModel.Instance.list_own_guns_level = StringHelper.JoinList(levels, ",");
                        GameContextModel.Instance.list_own_guns_count = StringHelper.JoinList(counts, ",");

                        // Price and part requirement are queried only after the new level and
                        // count have been written back.
                        selectedWeaponUpgradePrice = InfoModelHelper.GetWeaponCurrentLevelUpPrice(selectedItem);
                        selectedWeaponUpgradeCount = InfoModelHelper.GetWeaponCurrentLevelUpPartCount(selectedItem);
                    }
                    else
                    {
                        // Reached only when the stored level already exceeded the table length.
                        // With three entries and a stored level of 4, the level becomes 2.
                        selectedWeaponLevel = StringHelper.GetSplitList(selectedWeapon.dmg_list, ",").Count - 1;
                    }
                    selectedWeaponLevelIsMax = selectedWeaponLevel == StringHelper.GetSplitList(selectedWeapon.dmg_list, ",").Count;
                    if (selectedWeaponCount >= selectedWeaponUpgradeCount && !selectedWeaponLevelIsMax)
                    {
                        selectedWeaponUpgradeData = new Tuple<int, float, float, float, float, int>(
                        InfoModelHelper.GetWeaponDmgByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponDmgByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponCriByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponCriByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponDistanceByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponDistanceByLevel(selectedItem, selectedWeaponLevel),
                        InfoModelHelper.GetWeaponFrequencyByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponFrequencyByLevel(selectedItem, selectedWeaponLevel),
                        (float)Math.Round(Mathf.Abs(InfoModelHelper.GetWeaponColdTimeByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponColdTimeByLevel(selectedItem, selectedWeaponLevel)), 1),
                        InfoModelHelper.GetWeaponCartByLevel(selectedItem, selectedWeaponLevel + 1) - InfoModelHelper.GetWeaponCartByLevel(selectedItem, selectedWeaponLevel));
                    }

                    // The unordered rebuild refreshes the level and upgrade flags on the tiles.
                    // The counter then feeds CheckAchievement.
                    UpdateWeapons(false);
                    GameContextModel.Instance.st_weapon_upgrade++;
                    GameContextModel.Instance.CheckAchievement();
                    yield return EmitChange();
                }
                break;
            case "Action_UpdateCurrencyNum":
                // A currency change refreshes this store only when the router's previous view is
                // "UI_weapon01".
                if (UIRouter.Instance.GetPrevShow() == "UI_weapon01")
                {
                    yield return EmitChange();
                }
                break;
        }
        // Final yield reached by every case, including those that break early.
        yield return 0;
    }

    /// <summary>
    /// Supplies no initial entries; the fields start from their declared initializers.
    /// </summary>
    public override Dictionary<string, object> GetInitState()
    {
        return new Dictionary<string, object>()
        {
            
        };
    }
}
