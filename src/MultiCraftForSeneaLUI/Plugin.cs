/*
 * BepInEx entry point for the game process. MultiCraft and SeneaL UI are hard dependencies. Awake
 * picks one of two patch sets by NativeStepper.Present. When the craft view has its own stepper,
 * only the patches that keep its amount and step it from the D-pad are applied. Otherwise the
 * BatchCraft, AmountControl, PadAmount and HintBarCraftHint patches are applied. OnDestroy removes
 * every patch made under this Harmony id.
 */
using BepInEx;
using HarmonyLib;

namespace MultiCraftForSeneaLUI;

[BepInPlugin(Guid, Name, PluginVersion.Value)]
[BepInProcess("valheim.exe")]
[BepInDependency(MultiCraftGuid, BepInDependency.DependencyFlags.HardDependency)]
[BepInDependency(SeneaLUiGuid, BepInDependency.DependencyFlags.HardDependency)]
public class Plugin : BaseUnityPlugin
{
    public const string Guid = "cybedex.valheim.multicraftforsenealui";
    public const string Name = "MultiCraft for SeneaL UI";
    private const string MultiCraftGuid = "maximods.valheim.multicraft";
    private const string SeneaLUiGuid = "seneaL.valheim.ui";

    private Harmony _harmony;

    private void Awake()
    {
        _harmony = new Harmony(Guid);

        // The two branches are exclusive, so the classes of the other set stay unpatched.
        if (NativeStepper.Present)
        {
            _harmony.PatchAll(typeof(SaveSeneaLAmount));
            _harmony.PatchAll(typeof(RestoreSeneaLAmount));
            _harmony.PatchAll(typeof(NativePadTickScope));
            _harmony.PatchAll(typeof(NativePadAmount));
            Logger.LogInfo("SeneaL UI crafts a chosen amount itself: its own amount stepper is used, and MultiCraft is kept from resetting that amount.");
        }
        else
        {
            _harmony.PatchAll(typeof(BatchCraft));
            _harmony.PatchAll(typeof(AmountControl));
            _harmony.PatchAll(typeof(PadAmount));
            _harmony.PatchAll(typeof(HintBarCraftHint));
        }

        Logger.LogInfo($"{Name} {PluginVersion.Value} loaded");
    }

    private void OnDestroy()
    {
        _harmony.UnpatchSelf();
    }
}
