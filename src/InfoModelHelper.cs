using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Weapon stats by level, and the level and part count the player holds. The Weapon table keeps
/// one comma-list entry per level, level 1 first; the up_part_count and up_price lists hold the
/// cost of going from each level to the next, so the last level has no entry. Owned guns are the
/// parallel lists list_own_guns, list_own_guns_level and list_own_guns_count.
/// </summary>
public static class InfoModelHelper
{
    /// <summary>
    /// Position of the item in list_own_guns, or -1 when it is not owned.
    /// </summary>
    private static int GetWeaponIndex(ItemInfoModel item)
    {
        return StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns, ",").IndexOf(item.ID);
    }

    /// <summary>
    /// The owned level, or the item's start level when it is not owned.
    /// </summary>
    public static int GetWeaponLevel(ItemInfoModel item)
    {
        int index = GetWeaponIndex(item);
        if (index < 0)
        {
            return item.level;
        }
        return int.Parse(StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns_level, ",")[index]);
    }

    /// <summary>
    /// Parts held for the item, 0 when it is not owned.
    /// </summary>
    public static int GetWeaponCount(ItemInfoModel item)
    {
        int index = GetWeaponIndex(item);
        if (index < 0)
        {
            return 0;
        }
        return int.Parse(StringHelper.GetSplitList(GameContextModel.Instance.list_own_guns_count, ",")[index]);
    }

    /// <summary>
    /// Parts needed to reach the next level; 0 at the max level.
    /// </summary>
    public static int GetWeaponCurrentLevelUpPartCount(ItemInfoModel item)
    {
        return GetNextLevelCost(GetWeapon(item).up_part_count, GetWeaponLevel(item));
    }

    /// <summary>
    /// Price of the next level; 0 at the max level.
    /// </summary>
    public static int GetWeaponCurrentLevelUpPrice(ItemInfoModel item)
    {
        return GetNextLevelCost(GetWeapon(item).up_price, GetWeaponLevel(item));
    }

    public static int GetWeaponDmgByLevel(ItemInfoModel item, int level)
    {
        return int.Parse(GetEntry(GetWeapon(item).dmg_list, level));
    }

    public static float GetWeaponCriByLevel(ItemInfoModel item, int level)
    {
        return float.Parse(GetEntry(GetWeapon(item).cri_list, level));
    }

    public static float GetWeaponDistanceByLevel(ItemInfoModel item, int level)
    {
        return float.Parse(GetEntry(GetWeapon(item).distance_list, level));
    }

    public static float GetWeaponFrequencyByLevel(ItemInfoModel item, int level)
    {
        return float.Parse(GetEntry(GetWeapon(item).frequency_list, level));
    }

    public static float GetWeaponColdTimeByLevel(ItemInfoModel item, int level)
    {
        return float.Parse(GetEntry(GetWeapon(item).cold_time_list, level));
    }

    public static int GetWeaponCartByLevel(ItemInfoModel item, int level)
    {
        return int.Parse(GetEntry(GetWeapon(item).cart_list, level));
    }

    public static int GetWeaponCurrentLevelDmg(ItemInfoModel item)
    {
        return GetWeaponDmgByLevel(item, GetWeaponLevel(item));
    }

    public static int GetWeaponCurrentLevelDmg(WeaponInfoModel weapon)
    {
        return GetWeaponCurrentLevelDmg(GetItem(weapon));
    }

    public static float GetWeaponCurrentLevelCri(WeaponInfoModel weapon)
    {
        ItemInfoModel item = GetItem(weapon);
        return GetWeaponCriByLevel(item, GetWeaponLevel(item));
    }

    public static float GetWeaponCurrentLevelDistance(WeaponInfoModel weapon)
    {
        ItemInfoModel item = GetItem(weapon);
        return GetWeaponDistanceByLevel(item, GetWeaponLevel(item));
    }

    public static float GetWeaponCurrentLevelFrequency(WeaponInfoModel weapon)
    {
        ItemInfoModel item = GetItem(weapon);
        return GetWeaponFrequencyByLevel(item, GetWeaponLevel(item));
    }

    public static float GetWeaponCurrentLevelColdTime(WeaponInfoModel weapon)
    {
        ItemInfoModel item = GetItem(weapon);
        return GetWeaponColdTimeByLevel(item, GetWeaponLevel(item));
    }

    public static int GetWeaponCurrentLevelCart(WeaponInfoModel weapon)
    {
        ItemInfoModel item = GetItem(weapon);
        return GetWeaponCartByLevel(item, GetWeaponLevel(item));
    }

    private static WeaponInfoModel GetWeapon(ItemInfoModel item)
    {
        return StaticDataManager.Instance.Weapon.Data.Where(e => e.ID == item.Weapon_ID).First();
    }

    /// <summary>
    /// The item row of a weapon: the owned one when the player holds it, else the first row.
    /// Supports are never in list_own_guns, so they take their first row's level.
    /// </summary>
    private static ItemInfoModel GetItem(WeaponInfoModel weapon)
    {
        List<ItemInfoModel> items = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.Weapon_ID == weapon.ID).ToList();
        ItemInfoModel owned = items.FirstOrDefault(e => GetWeaponIndex(e) >= 0);
        return owned != null ? owned : items.First();
    }

    private static string GetEntry(string list, int level)
    {
        return StringHelper.GetSplitList(list, ",")[level - 1];
    }

    private static int GetNextLevelCost(string list, int level)
    {
        List<string> costs = StringHelper.GetSplitList(list, ",");
        return level - 1 < costs.Count ? int.Parse(costs[level - 1]) : 0;
    }
}
