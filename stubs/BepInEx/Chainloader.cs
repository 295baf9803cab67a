// Stands in for BepInEx's plugin loader: the loaded plugins by GUID, which BaseUnityPlugin fills.
using System.Collections.Generic;

namespace BepInEx.Bootstrap;

public static class Chainloader
{
  public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();
}
