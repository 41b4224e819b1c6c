// Small working replacement for the MultiCraft mod: it keeps the craft amount between 1 and what the player can
// craft, and writes it into the game's multi-craft amount before each UpdateRecipe.
using System;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace MultiCraft
{
    [BepInPlugin(Guid, "MultiCraft", "1.0.0")]
    public class MultiCraftPlugin : BaseUnityPlugin
    {
        private const string Guid = "maximods.valheim.multicraft";

        public static ConfigEntry<bool> EnableGamepadInput;

        private Harmony _harmony;

        private void Awake()
        {
            EnableGamepadInput = new ConfigEntry<bool> { Value = true };
            MultiCraft_Logic.instance = new MultiCraft_Logic();
            MultiCraft_UI.instance = new MultiCraft_UI();
            CurrentRecipeInformation.instance = new CurrentRecipeInformation();
            _harmony = new Harmony(Guid);
            _harmony.Patch(AccessTools.Method(typeof(InventoryGui), nameof(InventoryGui.UpdateRecipe)),
                new HarmonyMethod(typeof(MultiCraftPlugin), nameof(SetGameAmount)));
        }

        private void OnDestroy() => _harmony.UnpatchSelf();

        private static void SetGameAmount(InventoryGui __instance) =>
            __instance.m_multiCraftAmount = MultiCraft_Logic.instance.CurrentCraftAmount;
    }

    public class MultiCraft_Logic
    {
        public static MultiCraft_Logic instance;

        public int CurrentCraftAmount { get; private set; } = 1;

        public void SetCraftAmount(int amount) =>
            CurrentCraftAmount = Math.Max(1, Math.Min(amount, CurrentRecipeInformation.instance.Limit));

        public void AddToCraftAmount(int delta) => SetCraftAmount(CurrentCraftAmount + delta);
    }

    public class MultiCraft_UI
    {
        public static MultiCraft_UI instance;

        public static int BulkStep() => 10;

        public bool IsAtMaximumCraftable() =>
            MultiCraft_Logic.instance.CurrentCraftAmount >= CurrentRecipeInformation.instance.Limit;
    }

    public class CurrentRecipeInformation
    {
        public static CurrentRecipeInformation instance;

        private static Recipe Recipe => InventoryGui.instance.m_selectedRecipe.Recipe;

        public bool HasRequirements => Recipe && Recipe.m_resources.Count > 0;

        // Without requirements nothing limits the amount, and 99 is the most.
        internal int Limit => HasRequirements ? GetCurrentMaxCraftable() : 99;

        public int GetCurrentMaxCraftable() =>
            Recipe.m_resources.Min(resource => Player.m_localPlayer.Count(resource.Key) / resource.Value);
    }
}
