/*
 * Version string used in the BepInPlugin attribute and the load log message.
 */
namespace MultiCraftForSeneaLUI;

internal static class PluginVersion
{
    public const string Value = "1.0.3";
}
