/*
 * Patches used when CraftView has its own _stepOn field and OnStep(int) method. SaveSeneaLAmount
 * runs first among UpdateRecipe prefixes and records m_multiCraftAmount. RestoreSeneaLAmount runs
 * last and, while SeneaL crafting is active, writes that value back, undoing changes made by
 * prefixes in between. NativePadTickScope holds the view during PadTick, so the Pad.Dir prefix can
 * turn D-pad left or right into OnStep(-1 or +1) and return no direction.
 */
using System.Reflection;
using HarmonyLib;
using MultiCraft;
using SeneaLUI.Core;
using SeneaLUI.Inv;
using UnityEngine;

namespace MultiCraftForSeneaLUI;

internal static class NativeStepper
{
    /// <summary>
    /// Covers both public and non-public instance members.
    /// </summary>
    private const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;

    private static readonly FieldInfo StepOnField = typeof(CraftView).GetField("_stepOn", Members);

    private static readonly MethodInfo OnStepMethod =
        typeof(CraftView).GetMethod("OnStep", Members, null, new[] { typeof(int) }, null);

    internal static int SeneaLAmount;

    internal static CraftView PadTickView;

    /// <summary>
    /// Plugin chooses its patch set from this. When it is false, StepOn and Step cannot be called.
    /// </summary>
    internal static bool Present => StepOnField != null && OnStepMethod != null;

    internal static bool StepOn(CraftView view)
    {
        return (bool)StepOnField.GetValue(view);
    }

    internal static void Step(CraftView view, int delta)
    {
        OnStepMethod.Invoke(view, new object[] { delta });
    }
}

[HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.UpdateRecipe))]
internal static class SaveSeneaLAmount
{
    [HarmonyPrefix]
    [HarmonyPriority(Priority.First)]
    private static void Prefix(InventoryGui __instance)
    {
        // Runs before every other UpdateRecipe prefix, capturing the value before they change it.
        NativeStepper.SeneaLAmount = __instance.m_multiCraftAmount;
    }
}

[HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.UpdateRecipe))]
internal static class RestoreSeneaLAmount
{
    [HarmonyPrefix]
    [HarmonyPriority(Priority.Last)]
    private static void Prefix(InventoryGui __instance)
    {
        if (BatchCraft.SeneaLCraftingActive())
        {
            // Runs after every other prefix, so this write is the value UpdateRecipe uses.
            __instance.m_multiCraftAmount = NativeStepper.SeneaLAmount;
        }
    }
}

[HarmonyPatch(typeof(CraftView), "PadTick")]
internal static class NativePadTickScope
{
    [HarmonyPrefix]
    private static void Enter(CraftView __instance)
    {
        NativeStepper.PadTickView = __instance;
    }

    [HarmonyPostfix]
    private static void Leave()
    {
        NativeStepper.PadTickView = null;
    }
}

[HarmonyPatch(typeof(Pad), nameof(Pad.Dir))]
internal static class NativePadAmount
{
    [HarmonyPrefix]
    private static bool DPadStepsAmount(ref Vector2Int __result)
    {
        var view = NativeStepper.PadTickView;
        // Leaves Pad.Dir to run normally outside PadTick, with gamepad input disabled, with the
        // stepper off, or while crafting.
        if (view == null
            || !MultiCraftPlugin.EnableGamepadInput.Value
            || !NativeStepper.StepOn(view)
            || BatchCraft.IsCrafting(view._gui))
        {
            return true;
        }

        int delta;
        // Left is checked first, so left wins when both are down.
        if (Pad.DownRaw("JoyDPadLeft"))
        {
            delta = -1;
        }
        else if (Pad.DownRaw("JoyDPadRight"))
        {
            delta = 1;
        }
        else
        {
            return true;
        }

        NativeStepper.Step(view, delta);
        // Returning false skips the original Pad.Dir, and a zero result means this call reports no
        // direction.
        __result = Vector2Int.zero;
        return false;
    }
}
