using UnityEngine;

/// <summary>
/// The reward fly-out: icons flying from a button to the balance, or a floating "+n" label. It
/// only shows what the stores have already credited (LevelUpStore adds the golds that
/// LevelUpUIHolder then plays), so it changes no balance.
/// </summary>
public static class MoneyIconBoxManager
{
    public static void Play(GameObject from, string icon, int count)
    {
    }

    public static void PlayLabel(string icon, string text)
    {
    }
}
