/// <summary>
/// The 3D main menu: a prop in the menu scene opens its screen.
/// </summary>
public static class Menu3DManager
{
    public static void Go(string uiName)
    {
        new UFAction("Action_ShowWindow").AddProp("currentShow", uiName).PriorityHigh().Dispatch();
    }
}
