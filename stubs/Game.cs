// Stand-in for the game: the crafting part of its inventory window, its input, the player, world keys, recipes
// and items. Buttons read as held are the ones the host holds.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InventoryGui : MonoBehaviour
{
    // What the game crafts at once while a multi-craft button is held.
    private const int MultiCraftAmount = 5;

    public static InventoryGui instance;

    public float m_craftTimer = -1f;
    public float m_craftDuration = 1f;
    public int m_multiCraftAmount = 1;
    public Button m_craftButton;
    public (Recipe Recipe, ItemDrop.ItemData ItemData) m_selectedRecipe;

    private bool m_multiCraft;

    private void Awake()
    {
        instance = this;
        m_craftButton = gameObject.AddComponent<Button>();
        m_craftButton.onClick = OnCraftPressed;
    }

    public void UpdateRecipe(Player player, float dt)
    {
        if (ZInput.GetButton("AltPlace") || ZInput.GetButton("JoyLStick"))
        {
            m_multiCraftAmount = MultiCraftAmount;
        }

        Recipe recipe = m_selectedRecipe.Recipe;
        bool free = player.NoCostCheat() || ZoneSystem.instance.GetGlobalKey(GlobalKeys.NoCraftCost);
        m_craftButton.interactable = m_craftTimer < 0f && recipe && (free || player.HaveRequirements(recipe, false, 1, 1));
        if (m_craftTimer < 0f || (m_craftTimer += dt) < m_craftDuration)
        {
            return;
        }

        m_craftTimer = -1f;
        int amount = m_multiCraft ? m_multiCraftAmount : 1;
        foreach (var resource in recipe.m_resources)
        {
            player.m_items[resource.Key] -= free ? 0 : resource.Value * amount;
        }

        player.m_items[recipe.m_item] = player.Count(recipe.m_item) + amount;
    }

    public void OnCraftPressed()
    {
        m_multiCraft = ZInput.GetButton("AltPlace") || ZInput.GetButton("JoyLStick");
        m_craftTimer = 0f;
    }
}

public static class ZInput
{
    public static readonly HashSet<string> Held = new();

    public static bool GetButton(string name) => Held.Contains(name);
}

public class Player
{
    public static Player m_localPlayer;

    public readonly Dictionary<string, int> m_items = new();
    public bool m_noCostCheat;

    public int Count(string name) => m_items.TryGetValue(name, out int count) ? count : 0;

    public bool NoCostCheat() => m_noCostCheat;

    /// <summary>
    /// The discover and qualityLevel arguments are ignored here, while the game uses them to check
    /// known materials and the resource amounts for that quality level.
    /// </summary>
    public bool HaveRequirements(Recipe recipe, bool discover, int qualityLevel, int amount) =>
        recipe.m_resources.All(resource => Count(resource.Key) >= resource.Value * amount);
}

public class ZoneSystem
{
    public static ZoneSystem instance;

    public readonly HashSet<GlobalKeys> m_globalKeys = new();

    public bool GetGlobalKey(GlobalKeys key) => m_globalKeys.Contains(key);
}

public enum GlobalKeys { NoCraftCost }

public class Recipe : Object
{
    public string m_item;
    // Resource name to the amount one craft takes.
    public readonly Dictionary<string, int> m_resources = new();
}

public class ItemDrop
{
    public class ItemData { }
}
