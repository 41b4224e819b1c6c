/*
 * Fallback D-pad stepping for the AmountControl row. During PadTick, with the row visible, gamepad
 * input enabled and no craft running, D-pad left or right adds −1 or +1 through MultiCraft_Logic.
 * The Pad.Dir call then returns a zero direction instead of running.
 */
using HarmonyLib;
using MultiCraft;
using SeneaLUI.Core;
using UnityEngine;

namespace MultiCraftForSeneaLUI;

[HarmonyPatch(typeof(Pad), nameof(Pad.Dir))]
internal static class PadAmount
{
    [HarmonyPrefix]
    private static bool DPadStepsAmount(ref Vector2Int __result)
    {
        if (!AmountControl.InPadTick
            || !AmountControl.Visible
            || !MultiCraftPlugin.EnableGamepadInput.Value
            || AmountControl.View == null
            || BatchCraft.IsCrafting(AmountControl.View._gui))
        {
            return true;
        }

        int delta;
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

        // Always a single step; the D-pad has no bulk step.
        MultiCraft_Logic.instance.AddToCraftAmount(delta);
        __result = Vector2Int.zero;
        return false;
    }
}
