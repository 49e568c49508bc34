/*
 * Charges in-game currency for purchase-type actions before letting them continue down the
 * middleware chain. Each recognized action type reads an item model, and sometimes a price or
 * count, from action.Props and checks the balance in the matching currency on GameContextModel. On
 * success it records purchase analytics, plays the spend sound, deducts the price and only then
 * runs Next. On a shortfall it logs the failed attempt and dispatches a high-priority
 * Action_ShowDialogWithAnim for the UI_cash01 screen, and the original action goes no further.
 * Unrecognized action types pass straight through untouched.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class MoneyCheck: UFMiddleware
{
	public MoneyCheck()
    {
        
	}
	/// <summary>
	/// Each case branches on the item's price-type string; when it matches neither handled
	/// currency, or when a checked item prop is null, the action stops here without calling Next
	/// and without showing a dialog.
	/// </summary>
	public override IEnumerator Execute(UFAction action)
	{
		switch (action.Type) 
		{
			// Weapons are handled only for bucks_01 pricing; a weapon priced in golds_01 is
			// neither charged nor forwarded.
			case "Action_BuyWeapon":
				ItemInfoModel item = action.Props ["BuyWeapon"] as ItemInfoModel;
				if (item != null)
				{
					// The price comes from the action rather than the item model, so whoever
					// dispatches the action decides the amount; the unboxing cast requires the
					// prop to hold a boxed int.
					int BuyWeapon_price = (int)action.Props ["BuyWeapon_price"];
                    if (item.buy_price_type == "bucks_01")
                    {
                        // A balance exactly equal to the price is enough: 100 bucks buys a
                        // 100-buck weapon and leaves 0.
                        if (GameContextModel.Instance.bucks>=BuyWeapon_price)
						{
                            // The purchase ID is stored on the static
                            // GameContextModel.BucksPurchaseType before the analytics calls; the
                            // upgrade and tap-to-open cases append suffixes, so they record a
                            // different ID for the same item.
                            GameContextModel.BucksPurchaseType = item.ID;
                            FlurryLogger.Instance.Weapon_Purchase(item.ID, GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount());

                            FlurryLogger.Instance.Bucks_Consume(FlurryType.Buy_Weapon.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), BuyWeapon_price);
                            FlurryLogger.Instance.First_Bucks_Consume(FlurryType.Buy_Weapon.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), BuyWeapon_price);
                            SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_moneyout);
                            // The deduction happens before Next, so later middleware and handlers
                            // already see the reduced balance.
                            GameContextModel.Instance.bucks -= BuyWeapon_price;

							// Waits for the rest of the chain to finish before this coroutine
							// ends.
							yield return UFDispatcher.RunCoroutine(Next(action));
						}
						else
						{
                            // Shortfall path: records that the top-up screen was opened for this
                            // purchase reason, then requests the UI_cash01 dialog for bucks.
                            // Unlike every other shortfall dialog in this file, this one is not
                            // marked NotFilter().
                            FlurryLogger.Instance.Bucks_Open(FlurryType.Buy_Weapon.ToString());
                            new UFAction("Action_ShowDialogWithAnim")
                            .AddProp("currentShow", "UI_cash01")
                            .AddProp("Currency", "bucks_01")
                            .PriorityHigh()
                            .NotTimeScaleZore()
							.Dispatch();
						}
                    }
				}
			break;
			// Support items are sold either as a single unit or as a pack of ten, chosen by
			// BuySupport_Num, and may be priced in either currency.
			case "Action_BuySupport":
				ItemInfoModel buy_supportp = action.Props ["BuySupport_Item"] as ItemInfoModel;
				int BuySupport_Num = (int)action.Props ["BuySupport_Num"];
				if (buy_supportp != null)
				{
					int price = 0;
					int num = 0;
					// Only a count of exactly 1 buys a single unit; any other value, including 0
					// or a negative number, buys the ten-pack.
					if (BuySupport_Num == 1) 
					{
						price = buy_supportp.buy_price;
						num = 1;
					}
					else 
					{
						// The ten-pack costs ten units at 80 percent, truncated to int: a
						// buy_price of 50 gives 50 * 10 * 0.8 = 400.
						price = (int)(buy_supportp.buy_price * 10 * 0.8f);
						num = 10;
					}
                    // The same computed price is checked against golds_01 here or bucks_01 below;
                    // each path writes its own purchase-type field and deducts from its own
                    // balance.
                    if (buy_supportp.buy_price_type == "golds_01")
                    {
                        if (GameContextModel.Instance.golds >= price)
                        {
                            GameContextModel.GoldsPurchaseType = buy_supportp.ID;
                            FlurryLogger.Instance.Golds_Consume(FlurryType.Buy_Support.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price);
                            FlurryLogger.Instance.First_Golds_Consume(FlurryType.Buy_Support.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price);

                            FlurryLogger.Instance.Item_Purchase(buy_supportp.ID + "_" + num);
                            // Shows the item icon with a label made of the item name followed by
                            // "+1" or "+10", the same count sent to Item_Purchase.
                            MoneyIconBoxManager.PlayLabel(buy_supportp.icon, buy_supportp.name + " +" + num);

                            SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_moneyout);
                            GameContextModel.Instance.golds -= price;
							yield return UFDispatcher.RunCoroutine(Next(action));
						}
						else
						{
                            FlurryLogger.Instance.Golds_Open(FlurryType.Buy_Support.ToString());
                            new UFAction("Action_ShowDialogWithAnim")
                            .AddProp("currentShow", "UI_cash01")
                            .AddProp("Currency", "golds_01")
                            .PriorityHigh()
                            .NotTimeScaleZore()
                            .NotFilter()
							.Dispatch();
						}
                    }
					else if (buy_supportp.buy_price_type == "bucks_01")
					{
						if (GameContextModel.Instance.bucks>=price)
						{
                            GameContextModel.BucksPurchaseType = buy_supportp.ID;
                            FlurryLogger.Instance.Bucks_Consume(FlurryType.Buy_Support.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price);
                            FlurryLogger.Instance.First_Bucks_Consume(FlurryType.Buy_Support.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price);

                            FlurryLogger.Instance.Item_Purchase(buy_supportp.ID + "_" + num);
                            MoneyIconBoxManager.PlayLabel(buy_supportp.icon, buy_supportp.name + " +" + num);

                            SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_moneyout);
                            GameContextModel.Instance.bucks -= price;
							yield return UFDispatcher.RunCoroutine(Next(action));
						}
						else
						{
                            FlurryLogger.Instance.Bucks_Open(FlurryType.Buy_Support.ToString());
                            new UFAction("Action_ShowDialogWithAnim")
                            .AddProp("currentShow", "UI_cash01")
                            .AddProp("Currency", "bucks_01")
                            .PriorityHigh()
                            .NotTimeScaleZore()
                            .NotFilter()
							.Dispatch();
						}
					}
				}
			break;
			// Limited offers are handled only for golds_01 pricing and charge the item's own
			// buy_price.
			case "Action_BuyLimitedOffer":
				ItemInfoModel item1 = action.Props ["ShopItem"] as ItemInfoModel;
				if (item1 != null)
				{
                    int price = item1.buy_price;

					if (item1.buy_price_type == "golds_01")
					{
						if (GameContextModel.Instance.golds >= price) 
						{
                            GameContextModel.GoldsPurchaseType = item1.ID;
                            FlurryLogger.Instance.Golds_Consume(FlurryType.Limited_Open_Box.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price);
                            FlurryLogger.Instance.First_Golds_Consume(FlurryType.Limited_Open_Box.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price);
                            
                            // Logs the golds balance as read before the deduction below, together
                            // with the hours left reported by LimitedTimeOfferStore.
                            FlurryLogger.Instance.LimitedOffer_Purchase(GameContextModel.Instance.golds, LimitedTimeOfferStore.GetLeftTimeHour());
                            SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_moneyout);
                            GameContextModel.Instance.golds -= price;
							yield return UFDispatcher.RunCoroutine(Next(action));
							// The UI_box01 window is dispatched only after the rest of the chain
							// has finished, and the purchased item is passed to it as ShopItem.
							new UFAction("Action_ShowWindow")
							.AddProp("currentShow", "UI_box01")
							.AddProp("ShopItem", item1)
							.PriorityHigh()
							.NotFilter()
							.Dispatch();
						} 
						else 
						{
                            // The failed-purchase log uses FlurryType.Limited, while the success
                            // path logs Limited_Open_Box.
                            FlurryLogger.Instance.Golds_Open(FlurryType.Limited.ToString());
                            new UFAction("Action_ShowDialogWithAnim")
                                .AddProp("currentShow", "UI_cash01")
                                .AddProp("Currency", "golds_01")
                                .PriorityHigh()
                                .NotFilter()
                                .NotTimeScaleZore()
                                .Dispatch();
						}
					}
				}
			break;
			case "Action_UpgradeWeapon":
				ItemInfoModel item2 = action.Props ["UpgradeWeapon_item"] as ItemInfoModel;
				WeaponInfoModel weapon = action.Props ["UpgradeWeapon_weapon"] as WeaponInfoModel;
				if (item2 != null) 
				{
                    // The upgrade price comes from InfoModelHelper for the item's current level,
                    // while the currency is taken from the separate weapon model's up_price_type.
                    int price = InfoModelHelper.GetWeaponCurrentLevelUpPrice(item2);
                    if (weapon.up_price_type == "bucks_01")
                    {
						if (GameContextModel.Instance.bucks>=price) 
						{
                            // The _Upgrade suffix keeps an upgrade purchase distinct from buying
                            // the same weapon, which records the bare ID.
                            GameContextModel.BucksPurchaseType = item2.ID + "_Upgrade";
                            FlurryLogger.Instance.Bucks_Consume(FlurryType.Weapon_Upgrade.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price);
                            FlurryLogger.Instance.First_Bucks_Consume(FlurryType.Weapon_Upgrade.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price);
                            FlurryLogger.Instance.Weapon_Upgrade(item2.ID, GameContextModel.Instance.GetCurrentCompleteMissionCount());

                            SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_moneyout);
                            GameContextModel.Instance.bucks -= price;
							yield return UFDispatcher.RunCoroutine(Next(action));
						} 
						else 
						{
                            FlurryLogger.Instance.Bucks_Open(FlurryType.Weapon_Upgrade.ToString());
                            new UFAction("Action_ShowDialogWithAnim")
                            .AddProp("currentShow", "UI_cash01")
                            .AddProp("Currency", "bucks_01")
                            .PriorityHigh()
                            .NotTimeScaleZore()
							.NotFilter()
							.Dispatch();
						}
                    }
				}
			break;
			// A skill reset carries no item in the action; its price is looked up in the static
			// item data under the fixed ID reset_01.
			case "Action_ResetSkillPoint":
                // First() throws InvalidOperationException if no item has that ID; if several do,
                // the earliest one in Data is used.
                ItemInfoModel item3 = StaticDataManager.Instance.ItemInfo.Data.Where(e => e.ID == "reset_01").First();
                
				if (item3.buy_price_type == "bucks_01") 
				{
					if (GameContextModel.Instance.bucks>=item3.buy_price) 
					{
                        GameContextModel.BucksPurchaseType = item3.ID ;
                        FlurryLogger.Instance.Bucks_Consume(FlurryType.Skill_Reset.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), item3.buy_price);
                        FlurryLogger.Instance.First_Bucks_Consume(FlurryType.Skill_Reset.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), item3.buy_price);
                        SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_moneyout);
                        GameContextModel.Instance.bucks -= item3.buy_price;
						yield return UFDispatcher.RunCoroutine(Next(action));
					} 
					else 
					{
                        FlurryLogger.Instance.Bucks_Open(FlurryType.Skill_Reset.ToString());
                        new UFAction("Action_ShowDialogWithAnim")
                        .AddProp("currentShow", "UI_cash01")
                        .AddProp("Currency", "bucks_01")
                        .PriorityHigh()
                        .NotFilter()
                        .NotTimeScaleZore()
						.Dispatch();
					}
				}
			break;
			// Opening a bought box requires golds_01 pricing and charges the item's buy_price,
			// then shows the UI_box01 window after the chain completes.
			case "Action_ShopBuyToOpen":
				ItemInfoModel item4 = action.Props ["ShopItem"] as ItemInfoModel;
				if (item4.buy_price_type == "golds_01") 
				{
					if (GameContextModel.Instance.golds >= item4.buy_price) 
					{
                        GameContextModel.GoldsPurchaseType = item4.ID;
                        FlurryLogger.Instance.Golds_Consume(FlurryType.Open_Box.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), item4.buy_price);
                        FlurryLogger.Instance.First_Golds_Consume(FlurryType.Open_Box.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), item4.buy_price);
                        SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_moneyout);
                        GameContextModel.Instance.golds -= item4.buy_price;
						yield return UFDispatcher.RunCoroutine(Next(action));
						new UFAction("Action_ShowWindow")
						.AddProp("currentShow", "UI_box01")
						.AddProp("ShopItem", item4)
						.PriorityHigh()
						.NotFilter()
						.Dispatch();
					} 
					else 
					{
                        FlurryLogger.Instance.Golds_Open(FlurryType.Open_Box.ToString());
                        new UFAction("Action_ShowDialogWithAnim")
                        .AddProp("currentShow", "UI_cash01")
                        .AddProp("Currency", "golds_01")
                        .PriorityHigh()
                        .NotFilter()
                        .NotTimeScaleZore()
						.Dispatch();
					}
				}
			break;
			case "Action_ShopTapToOpen":
				ItemInfoModel item5 = action.Props ["ShopItem"] as ItemInfoModel;
				// Tap-to-open takes its charge from the action's price prop rather than the item,
				// and that price may be 0.
				int price1 = (int)action.Props ["price"];
				if (item5.buy_price_type == "golds_01") 
				{
					if (GameContextModel.Instance.golds >= price1) 
					{
						// With a price of 0 and a non-negative balance, no consume analytics are
						// written, but the sound, a zero deduction, Next and the UI_box01 window
						// all still happen.
						if (price1>0) 
						{
                            // The _ACC suffix separates this charge from a plain box purchase of
                            // the same item.
                            GameContextModel.GoldsPurchaseType = item5.ID + "_ACC";
                            FlurryLogger.Instance.Golds_Consume(FlurryType.Open_Box_Acc.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price1);
                            FlurryLogger.Instance.First_Golds_Consume(FlurryType.Open_Box_Acc.ToString(), GameContextModel.Instance.GetSetupDayCount(), GameContextModel.Instance.GetCurrentCompleteMissionCount(), price1);
                        }
                        SoundManager.Instance.PlayOneShot(SoundManager.Instance.fx_moneyout);
                        GameContextModel.Instance.golds -= price1;
						yield return UFDispatcher.RunCoroutine(Next(action));
						new UFAction("Action_ShowWindow")
						.AddProp("currentShow", "UI_box01")
						.AddProp("ShopItem", item5)
						.PriorityHigh()
						.NotFilter()
						.Dispatch();
					} 
					else 
					{
                        FlurryLogger.Instance.Golds_Open(FlurryType.Open_Box_Acc.ToString());
                        new UFAction("Action_ShowDialogWithAnim")
                        .AddProp("currentShow", "UI_cash01")
                        .AddProp("Currency", "golds_01")
                        .PriorityHigh()
                        .NotTimeScaleZore()
                        .NotFilter()
                        .Dispatch();
					}
				}
			break;
			// Every action type not listed above is forwarded unchanged, with no balance check.
			default:
				yield return UFDispatcher.RunCoroutine(Next(action));
			break;
		}
	}
}
