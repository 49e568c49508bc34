using System;

namespace ClientBuildData
{
    /// <summary>
    /// The shop's weapons are the weapons of the day: they change at the next local midnight.
    /// </summary>
    public static class ShopWeaponClock
    {
        public static DateTime GetNow()
        {
            return DateTime.Now;
        }

        public static DateTime GetShopWeaponChangeTime()
        {
            return GetNow().Date.AddDays(1);
        }
    }
}
