// Stands in for the MenuLib mod as BepInEx loads it.
using BepInEx;

namespace MenuLib;

[BepInPlugin("examplemodder.menulib", "MenuLib", "1.0.0")]
public sealed class Plugin : BaseUnityPlugin
{
}
