/*
 * Holds tunable colours and light values on one shared instance; the static lookups read them
 * through Instance, so changing a field there changes what every later lookup returns.
 */
using UnityEngine;

/// <summary>
/// The colours the screens and the sky light use. Rank 1-3 is common, rare and epic; rank 0
/// marks an empty slot.
/// </summary>
public class ColorHelper
{
    public static readonly ColorHelper Instance = new ColorHelper();

    public Color color1 = new Color(0.30f, 0.75f, 1.00f, 1f);
    public Color color2 = new Color(0.70f, 0.35f, 1.00f, 1f);
    public Color color3 = new Color(1.00f, 0.75f, 0.15f, 1f);

    public Color crate_btn_normal_color = new Color(0.5f, 0.5f, 0.5f, 1f);
    public Color crate_btn_press_color = new Color(1f, 1f, 1f, 1f);

    public Color day_color = new Color(1f, 1f, 1f, 1f);
    public float day_light_intensity = 1f;
    public Color dusk_color = new Color(1f, 0.6f, 0.4f, 1f);
    public float dusk_light_intensity = 0.8f;
    public Color night_color = new Color(0.4f, 0.5f, 0.8f, 1f);
    public float night_light_intensity = 0.5f;

    public static Color GetWeaponColorByRank(int rank)
    {
        switch (rank)
        {
            case 1:
                return Instance.color1;
            case 2:
                return Instance.color2;
            case 3:
                return Instance.color3;
            // Every rank outside 1 to 3, the empty slot's 0 and negatives included, gets white.
            default:
                return Color.white;
        }
    }

    public static Color GetCrateColorByRank(int rank)
    {
        // Crates use the weapon colours, so a rank 2 crate and a rank 2 weapon always match.
        return GetWeaponColorByRank(rank);
    }
}
