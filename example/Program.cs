// The start: plays the mod loader and the game for the plugin. It adds MultiCraft, SeneaL UI and this plugin to
// one GameObject in dependency order, sets up one recipe, a player and the crafting window, then runs one frame
// for each command read from standard input and prints the window's state.
using System;
using System.Linq;
using HarmonyLib;
using MultiCraft;
using MultiCraftForSeneaLUI;
using SeneaLUI.Core;
using SeneaLUI.Inv;
using SeneaLUI.Patches;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

var host = new Host();
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
{
    Console.WriteLine(host.Do(line));
}

Console.WriteLine(host.Quit());

public class Host
{
    public readonly GameObject Mods = new("BepInEx_Manager");
    public readonly Player Player = Player.m_localPlayer = new Player();
    public readonly Recipe Recipe = new() { m_item = "ArrowWood", m_resources = { ["Wood"] = 2, ["Feathers"] = 1 } };
    public readonly Plugin Plugin;
    public readonly InventoryGui Gui;
    public readonly CraftView View;
    public readonly HintBar Hints = new();
    private bool _open;

    public Host()
    {
        ZInput.Held.Clear();
        Input.Held.Clear();
        Pad.Pressed.Clear();
        ZoneSystem.instance = new ZoneSystem();
        Mods.AddComponent<MultiCraftPlugin>();
        Mods.AddComponent<SeneaLUI.Plugin>();
        Plugin = Mods.AddComponent<Plugin>();
        Gui = new GameObject("InventoryGui").AddComponent<InventoryGui>();
        Gui.m_selectedRecipe.Recipe = Recipe;
        View = InventoryGuiPatches.Craft = new CraftView(Gui);
        Have(4);
    }

    public RectTransform Stepper =>
#if NATIVE_STEPPER
        View._panel.Find("detail")?.Find("stepper");
#else
        View._panel.Find("multicraft_amount");
#endif

    // One frame of the game with the inventory open or closed.
    private void Frame()
    {
        if (_open)
        {
            View.PadTick();
        }

        Gui.UpdateRecipe(Player, 0.5f);
        View.Tick(_open);
        Pad.Pressed.Clear();
    }

    // Runs one command, a leading shift or ctrl holding that key through it, and tells what it shows.
    public string Do(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").Append("").ToList();
        for (; words[0] is "shift" or "ctrl"; words.RemoveAt(0))
        {
            bool shift = words[0] == "shift";
            Input.Held.Add(shift ? KeyCode.LeftShift : KeyCode.LeftControl);
            if (shift)
            {
                ZInput.Held.Add("AltPlace");
            }
        }

        try
        {
            return Run(words[0], words[1]);
        }
        finally
        {
            Input.Held.Clear();
            ZInput.Held.Clear();
        }
    }

    public string Quit()
    {
        UnityEngine.Object.Destroy(Plugin);
        bool left = Harmony.GetAllPatchedMethods().Any(method => Harmony.GetPatchInfo(method).Owners.Contains(Plugin.Guid));
        return left ? "plugin destroyed; some of its patches remain" : "plugin destroyed; none of its patches remain";
    }

    private string Run(string command, string arg)
    {
        switch (command)
        {
            case "open" or "close":
                _open = command == "open";
                break;
            case "plus" or "minus":
                Stepper?.Find(command).gameObject.GetComponent<Button>().Press();
                break;
            case "pad" when arg is "left" or "right" or "up" or "down":
                Pad.Pressed.Add("JoyDPad" + char.ToUpper(arg[0]) + arg.Substring(1));
                break;
            case "craft":
                Gui.m_craftButton.Press();
                while (Gui.m_craftTimer >= 0f)
                {
                    Frame();
                }

                break;
            case "have" when int.TryParse(arg, out int count):
                Have(count);
                break;
            case "upgrade":
                Gui.m_selectedRecipe.ItemData = Gui.m_selectedRecipe.ItemData == null ? new ItemDrop.ItemData() : null;
                break;
            case "hints":
                Hints.Build();
                return HintLine();
            case "padhints":
                Hints.BuildPadCraft();
                return HintLine();
            case "":
                return "empty command";
            default:
                return $"unknown command: {command} {arg}".TrimEnd();
        }

        Frame();
        return Status();
    }

    private void Have(int count)
    {
        foreach (string name in Recipe.m_resources.Keys)
        {
            Player.m_items[name] = count;
        }
    }

    private string Status()
    {
        var stepper = Stepper;
        string On(string name) => stepper.Find(name).gameObject.GetComponent<CanvasGroup>()?.interactable == false ? "off" : "on";
        string shown = stepper && stepper.gameObject.activeInHierarchy
            ? $"{stepper.Find("amount").gameObject.GetComponent<TextMeshProUGUI>().text} (minus {On("minus")}, plus {On("plus")})"
            : "hidden";
        return $"amount {Gui.m_multiCraftAmount} | stepper {shown} | craft button {(Gui.m_craftButton.interactable ? "on" : "off")}"
               + $" width {View._button?.Root.sizeDelta.x} label '{View._button?.Label.text}' | focus {View._focus} | held "
               + string.Join(", ", Recipe.m_resources.Keys.Select(name => $"{name} {Player.Count(name)}"))
               + $" | made {Player.Count(Recipe.m_item)}";
    }

    private string HintLine() =>
        string.Join(", ", Hints._items.Where(item => item.Root.gameObject.activeSelf)
            .Select(item => $"'{item.Text.text}' x {item.Root.anchoredPosition.x} w {item.Width}"))
        + $" | bar width {Hints._root.sizeDelta.x}";
}
