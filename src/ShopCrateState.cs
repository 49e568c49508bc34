/// <summary>
/// State of one shop crate slot. ShopStore produces CanBuy and ShopCrateItem tests Initial for the
/// same buyable state, so the two names share one value.
/// </summary>
public enum ShopCrateState
{
	Initial,
	CanBuy = Initial,
	Locked,
	Unlocking,
	Open
}
