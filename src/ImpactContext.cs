/// <summary>
/// The numbers a support skill's impact is worked out from: the support's damage at its level and
/// its damage factor, the hero's total gun power, and the skill bonuses. The Impact table's exp
/// strings are evaluated against it.
/// </summary>
public class ImpactContext
{
	public float dmg;
	public float dmg_range;
	public float total_power;
	public float skill_weapon_dmg_increase;
	public float skill_item_dmg_increase;
}
