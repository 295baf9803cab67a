// Stands in for HarmonyX's UnpatchSelf, which BepInEx's Harmony has and Lib.Harmony lacks.
namespace HarmonyLib;

public static class HarmonyExtensions
{
  public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
