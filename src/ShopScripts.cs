namespace Designs.Scripts.Shop
{
    /// <summary>
    /// ShopHolder.cs imports this namespace but uses nothing from it; this type only makes the
    /// namespace exist.
    /// </summary>
    internal static class ShopScripts
    {
    }
}
