/*
 * Draws a minus button, an amount label and a plus button beside the craft button of the SeneaL
 * craft view, and keeps them in step with MultiCraft's current amount. The row is built on the
 * first Tick postfix for a view, and built again when the view changes or the row has been
 * destroyed. Each Tick works out whether the row should show, narrows the craft button to make
 * room, hides the view's multi-host element, and refreshes the label and the button dimming.
 * Button clicks change the amount through MultiCraft_Logic. View, Visible and InPadTick are read
 * by PadAmount to decide whether D-pad presses step the amount.
 */
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using MultiCraft;
using SeneaLUI.Components;
using SeneaLUI.Core;
using SeneaLUI.Inv;
using SeneaLUI.Theme;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MultiCraftForSeneaLUI;

[HarmonyPatch(typeof(CraftView))]
internal static class AmountControl
{
    private const float ButtonWidth = 38f;
    private const float LabelWidth = 44f;
    /// <summary>
    /// 38 * 2 + 44 = 120 units: a button on each side of the label.
    /// </summary>
    private const float Width = ButtonWidth * 2f + LabelWidth;
    private const float RowHeight = 50f;
    private const float Gap = 14f;
    private const float DimmedAlpha = 0.35f;

    /// <summary>
    /// Reflection handle on the view's private _multiHost field, which HideMultiHost casts to
    /// RectTransform.
    /// </summary>
    private static readonly FieldInfo MultiHostField = typeof(CraftView).GetField("_multiHost",
        BindingFlags.Instance | BindingFlags.NonPublic);

    internal static CraftView View;

    private static RectTransform _root;
    private static TextMeshProUGUI _label;
    private static CanvasGroup _minus;
    private static CanvasGroup _plus;

    /// <summary>
    /// -1 never equals a live amount, so the first Refresh after Build always writes the label
    /// text.
    /// </summary>
    private static int _shownAmount = -1;

    /// <summary>
    /// Mirrors the last value passed to SetActive, so the row is toggled and the button width
    /// restored only when the state changes.
    /// </summary>
    internal static bool Visible;
    internal static bool InPadTick;

    private static void HideMultiHost(CraftView view)
    {
        ((RectTransform)MultiHostField.GetValue(view)).gameObject.SetActive(false);
    }

    private static void Build(CraftView view)
    {
        View = view;

        // Placed at the origin here; Refresh moves it to the craft button's row on every Tick.
        _root = Ui.TL(view._panel, "multicraft_amount", 0f, 0f, Width, RowHeight);

        var minus = new Tb(_root, "minus", "minus", OnMinus,
            () => new Tip { Body = "Lower the craft amount: Shift+click by the bulk step, Ctrl+click back to 1." });
        minus.SetLabel(null);
        // The minus button takes x 0–38, the label 38–82, and the plus button 82–120.
        Ui.Place(minus.Root, 0f, 0.5f, 0f, 0f, ButtonWidth, 36f);
        _minus = Ui.Group(minus.Root);

        TextStyle labelStyle = TextStyles.SegBtn;
        float baseline = labelStyle.Baseline(1.3f);
        // Centres a text box of Size × 1.3 in the 50-unit row, then offsets it by the style's
        // baseline.
        float labelY = (RowHeight - labelStyle.Size * 1.3f) * 0.5f + baseline;
        _label = Ui.Label(_root, "amount", labelStyle, 0f, ButtonWidth, labelY, LabelWidth,
            TextAlignmentOptions.Top);
        _label.color = Palette.Parchment;

        var plus = new Tb(_root, "plus", "plus", OnPlus,
            () => new Tip { Body = "Raise the craft amount: Shift+click by the bulk step, Ctrl+click to the most you can craft." });
        plus.SetLabel(null);
        Ui.Place(plus.Root, 0f, 0.5f, ButtonWidth + LabelWidth, 0f, ButtonWidth, 36f);
        _plus = Ui.Group(plus.Root);

        // Starts hidden; Refresh shows it once ShouldShow holds.
        _root.gameObject.SetActive(false);
        _shownAmount = -1;
        Visible = false;
    }

    private static bool ShouldShow(CraftView view, bool open)
    {
        // All of these must hold: the view is open and shown, SeneaL crafting is active, the craft
        // button is active, a tab and a recipe are set, _dItem is null and _dGhost is false.
        return open
               && view._shown
               && BatchCraft.SeneaLCraftingActive()
               && view._button.Root.gameObject.activeSelf
               && view._tab
               && view._dRecipe
               && view._dItem == null
               && !view._dGhost;
    }

    [HarmonyPostfix]
    [HarmonyPatch("Tick")]
    private static void Refresh(CraftView __instance, bool open)
    {
        // Unity's bool conversion is false for a destroyed object, so a torn-down row is rebuilt
        // too.
        if (View != __instance || !_root)
        {
            Build(__instance);
        }

        bool show = ShouldShow(__instance, open);
        if (show != Visible)
        {
            Visible = show;
            _root.gameObject.SetActive(show);
            if (!show)
            {
                // Gives the craft button its full detail width back once the row hides.
                __instance._button.SetWidth(__instance._detailW);
            }
        }

        if (!show)
        {
            return;
        }

        HideMultiHost(__instance);

        float rowY = __instance._button.Root.anchoredPosition.y;
        // The button loses Width + Gap = 134 units, and the row sits right-aligned at its height;
        // for example, with _detailW 400 the button becomes 266 wide and the row starts at
        // _detailX + 280.
        __instance._button.SetWidth(__instance._detailW - Width - Gap);
        _root.anchoredPosition = new Vector2(__instance._detailX + __instance._detailW - Width, rowY);

        int amount = BatchCraft.Amount;
        // The label text is rewritten only when the amount changes.
        if (amount != _shownAmount)
        {
            _shownAmount = amount;
            _label.text = amount.ToString();
        }

        // While the craft timer runs, both buttons are dimmed. Minus is also dimmed at 1, and plus
        // when MultiCraft reports the maximum craftable.
        bool idle = !BatchCraft.IsCrafting(__instance._gui);
        SetEnabled(_minus, idle && amount > 1);
        SetEnabled(_plus, idle && !MultiCraft_UI.instance.IsAtMaximumCraftable());
    }

    [HarmonyPostfix]
    [HarmonyPatch("BuildDetail")]
    private static void HideShiftHint(CraftView __instance)
    {
        if (Visible)
        {
            HideMultiHost(__instance);
        }
    }

    /// <summary>
    /// Sends TickDetail's ZInput.GetButton calls to MultiCraftRequested instead.
    /// </summary>
    [HarmonyTranspiler]
    [HarmonyPatch("TickDetail")]
    private static IEnumerable<CodeInstruction> DetailShowsAmount(IEnumerable<CodeInstruction> instructions)
    {
        return BatchCraft.ReplaceGetButton(instructions, nameof(BatchCraft.MultiCraftRequested));
    }

    [HarmonyPrefix]
    [HarmonyPatch("PadTick")]
    private static void EnterPadTick()
    {
        InPadTick = true;
    }

    [HarmonyPostfix]
    [HarmonyPatch("PadTick")]
    private static void LeavePadTick()
    {
        InPadTick = false;
    }

    private static void OnMinus()
    {
        // Only the left Control and Shift keys are checked. Ctrl wins over Shift.
        if (Input.GetKey(KeyCode.LeftControl))
        {
            MultiCraft_Logic.instance.SetCraftAmount(1);
            return;
        }

        MultiCraft_Logic.instance.AddToCraftAmount(Input.GetKey(KeyCode.LeftShift) ? -MultiCraft_UI.BulkStep() : -1);
    }

    private static void OnPlus()
    {
        var info = CurrentRecipeInformation.instance;
        if (Input.GetKey(KeyCode.LeftControl))
        {
            // With Ctrl, jumps to the current maximum craftable when the recipe has requirements,
            // and to 99 otherwise.
            MultiCraft_Logic.instance.SetCraftAmount(info.HasRequirements ? info.GetCurrentMaxCraftable() : 99);
            return;
        }

        MultiCraft_Logic.instance.AddToCraftAmount(Input.GetKey(KeyCode.LeftShift) ? MultiCraft_UI.BulkStep() : 1);
    }

    private static void SetEnabled(CanvasGroup group, bool on)
    {
        // A dimmed button is also made non-interactable and stops blocking raycasts.
        group.alpha = on ? 1f : DimmedAlpha;
        group.interactable = on;
        group.blocksRaycasts = on;
    }
}
