/*
 * While SeneaL crafting is active, patches InventoryGui so the number crafted comes from
 * MultiCraft's CurrentCraftAmount rather than from a held key. An UpdateRecipe prefix writes that
 * amount into m_multiCraftAmount, using the copy frozen at OnCraftPressed while the craft timer
 * runs. Transpilers point ZInput.GetButton calls at two hooks. In UpdateRecipe, the multi-craft
 * buttons always read as released; in OnCraftPressed, they read as pressed when the amount is
 * above 1. A postfix disables an enabled craft button when the player lacks requirements for the
 * amount.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using MultiCraft;
using SeneaLUI.Patches;
using UnityEngine;
using UnityEngine.UI;

namespace MultiCraftForSeneaLUI;

[HarmonyPatch(typeof(InventoryGui))]
internal static class BatchCraft
{
    /// <summary>
    /// Matches only the GetButton(string) overload.
    /// </summary>
    private static readonly MethodInfo GetButton = AccessTools.Method(typeof(ZInput), nameof(ZInput.GetButton), new[] { typeof(string) });

    /// <summary>
    /// Copy of the amount taken in OnCraftPressed. Using it while crafting keeps later stepper
    /// changes from altering the running batch.
    /// </summary>
    private static int _batchAmount = 1;

    internal static int Amount => MultiCraft_Logic.instance.CurrentCraftAmount;

    internal static bool IsCrafting(InventoryGui gui)
    {
        // A craft timer at or above zero counts as crafting in progress.
        return gui.m_craftTimer >= 0f;
    }

    internal static bool SeneaLCraftingActive()
    {
        var view = InventoryGuiPatches.Craft;
        return SeneaLUI.Plugin.Active && view != null && view._applied;
    }

    [HarmonyPrefix]
    [HarmonyPatch("UpdateRecipe")]
    [HarmonyAfter("maximods.valheim.multicraft")]
    private static void SetAmountBeforeUpdateRecipe(InventoryGui __instance)
    {
        if (!SeneaLCraftingActive())
        {
            return;
        }

        __instance.m_multiCraftAmount = IsCrafting(__instance) ? _batchAmount : Amount;
    }

    [HarmonyTranspiler]
    [HarmonyPatch("UpdateRecipe")]
    private static IEnumerable<CodeInstruction> UpdateRecipeIgnoresShift(IEnumerable<CodeInstruction> instructions)
    {
        return ReplaceGetButton(instructions, nameof(ShiftHeldWhileIdle));
    }

    [HarmonyPostfix]
    [HarmonyPatch("UpdateRecipe")]
    private static void RequireMaterialsForWholeBatch(InventoryGui __instance, Player player)
    {
        // Only narrows: this postfix can disable an enabled button for an amount above 1, but
        // never re-enables one.
        if (!SeneaLCraftingActive() || IsCrafting(__instance) || Amount <= 1 || !__instance.m_craftButton.interactable)
        {
            return;
        }

        var recipe = __instance.m_selectedRecipe;
        if (!recipe.Recipe || recipe.ItemData != null)
        {
            return;
        }

        if (player.NoCostCheat() || ZoneSystem.instance.GetGlobalKey(GlobalKeys.NoCraftCost))
        {
            return;
        }

        // Asks with Amount as the final argument. A false result disables the button.
        if (!player.HaveRequirements(recipe.Recipe, false, 1, Amount))
        {
            __instance.m_craftButton.interactable = false;
        }
    }

    [HarmonyPrefix]
    [HarmonyPatch("OnCraftPressed")]
    private static void LockBatchAmount(InventoryGui __instance)
    {
        if (!SeneaLCraftingActive())
        {
            return;
        }

        _batchAmount = Amount;
        __instance.m_multiCraftAmount = _batchAmount;
    }

    [HarmonyTranspiler]
    [HarmonyPatch("OnCraftPressed")]
    private static IEnumerable<CodeInstruction> OnCraftPressedUsesAmount(IEnumerable<CodeInstruction> instructions)
    {
        return ReplaceGetButton(instructions, nameof(MultiCraftRequested));
    }

    internal static IEnumerable<CodeInstruction> ReplaceGetButton(IEnumerable<CodeInstruction> instructions, string hook)
    {
        // Swapping only the operand keeps the call instruction. Each hook takes a string and
        // returns a bool like GetButton, so the stack stays the same.
        var replacement = AccessTools.Method(typeof(BatchCraft), hook);
        foreach (var instruction in instructions)
        {
            if (instruction.Calls(GetButton))
            {
                instruction.operand = replacement;
            }

            yield return instruction;
        }
    }

    private static bool IsMultiCraftButton(string name)
    {
        // These two button names are treated as the multi-craft inputs; any other name passes
        // through to ZInput.GetButton.
        return name == "AltPlace" || name == "JoyLStick";
    }

    internal static bool ShiftHeldWhileIdle(string name)
    {
        if (SeneaLCraftingActive() && IsMultiCraftButton(name))
        {
            return false;
        }

        return ZInput.GetButton(name);
    }

    internal static bool MultiCraftRequested(string name)
    {
        if (SeneaLCraftingActive() && IsMultiCraftButton(name))
        {
            // Example: at amount 3, AltPlace reads as pressed and JoyLStick as released; at amount
            // 1 both read as released, so a single item is crafted.
            return name == "AltPlace" && Amount > 1;
        }

        return ZInput.GetButton(name);
    }
}
