// Stand-in for the SeneaL UI mod: its restyled crafting view with the craft button and multi-craft hint host,
// the hint bar, UI helpers, d-pad input over the buttons the host presses, text and theme. Built with
// NATIVE_STEPPER, the view has its own amount stepper.
using System;
using System.Collections.Generic;
using BepInEx;
using SeneaLUI.Components;
using SeneaLUI.Core;
using SeneaLUI.Theme;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SeneaLUI
{
    [BepInPlugin("seneaL.valheim.ui", "SeneaL UI", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        public static bool Active;

        private void Awake() => Active = true;
    }
}

namespace SeneaLUI.Patches
{
    public static class InventoryGuiPatches
    {
        public static Inv.CraftView Craft;
    }
}

namespace SeneaLUI.Inv
{
    public class CraftView
    {
        private const float RowY = 60f;

        public readonly InventoryGui _gui;
        public RectTransform _panel = Ui.TL(null, "craft_panel", 0f, 0f, 340f, 400f);
        public Tb _button;
        public bool _applied = true, _shown, _tab = true, _dGhost;
        public Recipe _dRecipe;
        public ItemDrop.ItemData _dItem;
        public float _detailX = 20f, _detailW = 300f;
        // 0 the recipe list, 1 the detail; the d-pad moves between them.
        public int _focus;

        private RectTransform _detail, _multiHost;

        public CraftView(InventoryGui gui) => _gui = gui;

        public void Tick(bool open)
        {
            _shown = open;
            if (open)
            {
                TickDetail();
            }
        }

        public void PadTick()
        {
            Vector2Int dir = Pad.Dir();
            _focus = Math.Clamp(_focus + dir.x - dir.y, 0, 1);
#if NATIVE_STEPPER
            _stepOn = _focus == 1;
#endif
        }

        private void BuildDetail()
        {
            Object.Destroy(_detail?.gameObject);
            _dRecipe = _gui.m_selectedRecipe.Recipe;
            _dItem = _gui.m_selectedRecipe.ItemData;
            _detail = Ui.TL(_panel, "detail", 0f, 0f, 340f, 400f);
            _button = new Tb(_detail, "craft", "craft", _gui.m_craftButton.Press, null);
            Ui.Place(_button.Root, 0f, 0f, _detailX, RowY, _detailW, 50f);
            _multiHost = Ui.TL(_detail, "multi_host", _detailX, RowY + 50f, _detailW, 24f);
#if NATIVE_STEPPER
            var stepper = Ui.TL(_detail, "stepper", _detailX + _detailW, RowY, 120f, 50f);
            Ui.Place(new Tb(stepper, "minus", "minus", () => OnStep(-1), null).Root, 0f, 0.5f, 0f, 0f, 38f, 36f);
            _stepLabel = Ui.Label(stepper, "amount", TextStyles.SegBtn, 0f, 38f, 0f, 44f, TextAlignmentOptions.Top);
            Ui.Place(new Tb(stepper, "plus", "plus", () => OnStep(1), null).Root, 0f, 0.5f, 82f, 0f, 38f, 36f);
#endif
        }

        private void TickDetail()
        {
            if (!_detail || _dRecipe != _gui.m_selectedRecipe.Recipe || _dItem != _gui.m_selectedRecipe.ItemData)
            {
                BuildDetail();
            }

            bool multi = ZInput.GetButton("AltPlace") || ZInput.GetButton("JoyLStick");
            _button.SetLabel(multi ? $"Craft x{_gui.m_multiCraftAmount}" : "Craft");
#if NATIVE_STEPPER
            _stepLabel.text = _gui.m_multiCraftAmount.ToString();
#endif
        }
#if NATIVE_STEPPER

        // The window's own stepper: it has the d-pad focus on the detail, and sets the game's amount directly.
        private bool _stepOn;
        private TextMeshProUGUI _stepLabel;

        private void OnStep(int delta) => _gui.m_multiCraftAmount = Math.Max(1, _gui.m_multiCraftAmount + delta);
#endif
    }

    public class HintBar
    {
        private const float Gap = 22f;

        public readonly RectTransform _root = Ui.TL(null, "hint_bar", 0f, 0f, 0f, 24f);
        public readonly List<Item> _items = new();

        public void Build() => Lay("Select", CraftHint(), "Close");

        public void BuildPadCraft() => Lay("Select", CraftHint(), "Back", "Next tab");

        private static string CraftHint() => string.Format(Loc.HintCraft, InventoryGui.instance.m_multiCraftAmount);

        // Lays the items left to right, Gap apart, and fits the bar to them.
        private void Lay(params string[] texts)
        {
            foreach (var item in _items)
            {
                Object.Destroy(item.Root.gameObject);
            }

            _items.Clear();
            float x = 0f;
            foreach (string text in texts)
            {
                float width = text.Length * 8f;
                var item = new Item { Root = Ui.TL(_root, "hint", x, 0f, width, 24f), Width = width };
                item.Text = Ui.Label(item.Root, "text", TextStyles.SegBtn, 0f, 0f, 0f, item.Width, TextAlignmentOptions.Left);
                item.Text.text = text;
                _items.Add(item);
                x += item.Width + Gap;
            }

            _root.sizeDelta = new Vector2(x - Gap, 24f);
        }

        public class Item
        {
            public RectTransform Root;
            public TextMeshProUGUI Text;
            public float Width;
        }
    }
}

namespace SeneaLUI.Core
{
    public static class Ui
    {
        public static RectTransform TL(RectTransform parent, string name, float x, float y, float width, float height)
        {
            var rect = new GameObject(name).AddComponent<RectTransform>();
            rect.SetParent(parent);
            Place(rect, 0f, 1f, x, y, width, height);
            return rect;
        }

        public static void Place(RectTransform rect, float anchorX, float anchorY, float x, float y, float width, float height)
        {
            rect.anchoredPosition = new Vector2(x, y);
            rect.sizeDelta = new Vector2(width, height);
        }

        public static CanvasGroup Group(RectTransform rect) => rect.gameObject.AddComponent<CanvasGroup>();

        public static TextMeshProUGUI Label(RectTransform parent, string name, TextStyle style, float anchorX, float x, float y,
            float width, TextAlignmentOptions alignment) =>
            TL(parent, name, x, y, width, style.Size).gameObject.AddComponent<TextMeshProUGUI>();
    }

    public static class Pad
    {
        // The gamepad buttons the host presses in this frame.
        public static readonly HashSet<string> Pressed = new();

        public static bool DownRaw(string name) => Pressed.Contains(name);

        public static Vector2Int Dir() => new(Axis("JoyDPadRight", "JoyDPadLeft"), Axis("JoyDPadUp", "JoyDPadDown"));

        private static int Axis(string plus, string minus) => (DownRaw(plus) ? 1 : 0) - (DownRaw(minus) ? 1 : 0);
    }

    public static class Loc
    {
        public static string HintCraft = "Craft {0}";
    }
}

namespace SeneaLUI.Components
{
    public class Tb
    {
        public readonly RectTransform Root;
        public readonly TextMeshProUGUI Label;

        public Tb(RectTransform parent, string name, string label, Action onClick, Func<Tip> tip)
        {
            Root = Ui.TL(parent, name, 0f, 0f, 0f, 0f);
            Root.gameObject.AddComponent<Button>().onClick = onClick;
            Label = Ui.Label(Root, "label", TextStyles.SegBtn, 0f, 0f, 0f, 0f, TextAlignmentOptions.Center);
            SetLabel(label);
        }

        public void SetLabel(string text) => Label.text = text;

        public void SetWidth(float width) => Root.sizeDelta = new Vector2(width, Root.sizeDelta.y);
    }

    public class Tip
    {
        public string Body;
    }
}

namespace SeneaLUI.Theme
{
    public class TextStyle
    {
        public float Size;

        // How far the baseline lies below the top of a line of the given height, in sizes.
        public float Baseline(float lineHeight) => Size * lineHeight * 0.8f;
    }

    public static class TextStyles
    {
        public static readonly TextStyle SegBtn = new() { Size = 18f };
    }

    public static class Palette
    {
        public static readonly Color Parchment = new(0.91f, 0.85f, 0.72f, 1f);
    }
}
