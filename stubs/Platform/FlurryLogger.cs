// Stand-in for the Flurry analytics service: each event writes one log line with its arguments
// and is sent nowhere.
using UnityEngine;

public class FlurryLogger
{
    public static readonly FlurryLogger Instance = new FlurryLogger();

    private static void Log(string evt, params object[] args)
    {
        Debug.Log("Flurry " + evt + "(" + string.Join(", ", args) + ")");
    }

    public void Achievement_Complete(int setupDay, string achievementId)
    {
        Log("Achievement_Complete", setupDay, achievementId);
    }

    public void Booster_Use(string supportId, int setupDay, int completeMissionCount)
    {
        Log("Booster_Use", supportId, setupDay, completeMissionCount);
    }

    public void Bucks_Consume(string type, int setupDay, int completeMissionCount, int amount)
    {
        Log("Bucks_Consume", type, setupDay, completeMissionCount, amount);
    }

    public void First_Bucks_Consume(string type, int setupDay, int completeMissionCount, int amount)
    {
        Log("First_Bucks_Consume", type, setupDay, completeMissionCount, amount);
    }

    public void Golds_Consume(string type, int setupDay, int completeMissionCount, int amount)
    {
        Log("Golds_Consume", type, setupDay, completeMissionCount, amount);
    }

    public void First_Golds_Consume(string type, int setupDay, int completeMissionCount, int amount)
    {
        Log("First_Golds_Consume", type, setupDay, completeMissionCount, amount);
    }

    public void Bucks_Open(string type)
    {
        Log("Bucks_Open", type);
    }

    public void Golds_Open(string type)
    {
        Log("Golds_Open", type);
    }

    public void Bucks_Out(string type, int amount)
    {
        Log("Bucks_Out", type, amount);
    }

    public void Golds_Out(string type, int amount)
    {
        Log("Golds_Out", type, amount);
    }

    public void Chest_Consume(string crateId)
    {
        Log("Chest_Consume", crateId);
    }

    public void DailyBonus_Open(int dailyContinuous)
    {
        Log("DailyBonus_Open", dailyContinuous);
    }

    public void Item_Purchase(string itemAndCount)
    {
        Log("Item_Purchase", itemAndCount);
    }

    public void Level_Complete_First(string missionId, int setupDay)
    {
        Log("Level_Complete_First", missionId, setupDay);
    }

    public void Level_Failed(string missionId, int setupDay)
    {
        Log("Level_Failed", missionId, setupDay);
    }

    public void Level_Play_First(string missionId, int setupDay)
    {
        Log("Level_Play_First", missionId, setupDay);
    }

    public void Level_Replay(string missionId, int setupDay)
    {
        Log("Level_Replay", missionId, setupDay);
    }

    public void LimitedOffer_Open(int leftHours)
    {
        Log("LimitedOffer_Open", leftHours);
    }

    public void LimitedOffer_Purchase(int golds, int leftHours)
    {
        Log("LimitedOffer_Purchase", golds, leftHours);
    }

    public void Tutorial_start(string step)
    {
        Log("Tutorial_start", step);
    }

    public void Tutorial_Complete(string step)
    {
        Log("Tutorial_Complete", step);
    }

    public void Weapon_Purchase(string itemId, int setupDay, int completeMissionCount)
    {
        Log("Weapon_Purchase", itemId, setupDay, completeMissionCount);
    }

    public void Weapon_Upgrade(string itemId, int completeMissionCount)
    {
        Log("Weapon_Upgrade", itemId, completeMissionCount);
    }
}

/// <summary>
/// The event attributions sent with FlurryLogger events (by name).
/// </summary>
public enum FlurryType
{
    Buy_Support,
    Buy_Weapon,
    Daily,
    Hero_Level_Up,
    Limited,
    Limited_Open_Box,
    Mission_Completed,
    Mission_Failed,
    Mission_Open_Box,
    Open_Box,
    Open_Box_Acc,
    Shop_Open_Box,
    Skill_Reset,
    Weapon_Upgrade,
    Tut_Begin,
    Tut_Change_Gun,
    Tut_Complete,
    Tut_Go_Shop,
    Tut_Move,
    Tut_Open_Chest,
    Tut_Recovery,
    Tut_Shooting,
    Tut_Weapon_Change_Gun
}
