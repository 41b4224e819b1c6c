// Stand-in for the two members of the mod loader's Harmony (HarmonyX) that Lib.Harmony lacks, handing on to
// Lib.Harmony, the real patcher.
using System;

namespace HarmonyLib
{
    public static class HarmonyX
    {
        public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();

        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
