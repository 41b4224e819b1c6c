/*
 * After HintBar builds its keyboard or gamepad hints, while SeneaL crafting is active, hides the
 * entry whose text equals the formatted craft hint. Active entries after it slide left by its
 * width plus a gap, and the bar narrows by the same amount.
 */
using HarmonyLib;
using SeneaLUI.Core;
using SeneaLUI.Inv;
using UnityEngine;

namespace MultiCraftForSeneaLUI;

[HarmonyPatch(typeof(HintBar))]
internal static class HintBarCraftHint
{
    private const float GapHint = 22f;

    [HarmonyPostfix]
    [HarmonyPatch("Build")]
    private static void HideKeyboardCraftHint(HintBar __instance)
    {
        HideCraftHint(__instance);
    }

    [HarmonyPostfix]
    [HarmonyPatch("BuildPadCraft")]
    private static void HidePadCraftHint(HintBar __instance)
    {
        HideCraftHint(__instance);
    }

    private static void HideCraftHint(HintBar bar)
    {
        if (!BatchCraft.SeneaLCraftingActive())
        {
            return;
        }

        var gui = InventoryGui.instance;
        // Falls back to 5 when there is no InventoryGui. The string must match the shown text
        // exactly, or nothing is hidden.
        string craft = string.Format(Loc.HintCraft, gui ? gui.m_multiCraftAmount : 5);

        float reclaim = 0f;
        foreach (var item in bar._items)
        {
            if (!item.Root.gameObject.activeSelf)
            {
                continue;
            }

            // Once the craft entry is found, every later active entry shifts; for example, a
            // 60-wide entry moves the rest, and narrows the bar, by 82.
            if (reclaim > 0f)
            {
                item.Root.anchoredPosition -= new Vector2(reclaim, 0f);
            }
            else if (item.Text.text == craft)
            {
                reclaim = item.Width + GapHint;
                item.Root.gameObject.SetActive(false);
            }
        }

        if (reclaim > 0f)
        {
            bar._root.sizeDelta -= new Vector2(reclaim, 0f);
        }
    }
}
