using UnityEngine;
using System.Collections;

/// <summary>
/// Row view for one currency pack on UI_cash01: its icon, name and amount. Nothing in the code pays
/// real money, so the row has no purchase and a tap does nothing.
/// </summary>
public class CashItem {
	GameObject root;
	GameObject icon;
	GameObject txtname;
	GameObject txtcount;

	public CashItem(GameObject root){
		this.root = root;
		this.icon = GetRoot().FindChild("icon");
		this.txtname = GetRoot().FindChild("txtname");
		this.txtcount = GetRoot().FindChild("txtcount");
	}
	public GameObject GetRoot(){
		return this.root;
	}
	public IEnumerator Render(CurrencyModel currency, int index){
		this.icon.UISprite().spriteName = currency.icon;
		this.txtname.UILabel().text = currency.name;
		this.txtcount.UILabel().text = "X " + currency.count;
		yield return 0;
	}
}
