/*
 * Shares damage between players by patching PlayerHealth.Hurt. The prefix records the victim's
 * health and whether this hurt qualifies, and the finalizer turns the health drop into the same
 * hurt, with the same saving grace, for every other player. The _sharing flag is set only during
 * that loop, which makes those follow-on hurts ineligible, so sharing never cascades.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using QuateLix.Shared;

namespace DamageShare;

public enum DamageSource
{
  All,
  Enemies,
}

[BepInPlugin("quatelix.damageshare", "DamageShare", "1.0.0")]
[BepInDependency(RepoConfigLocalization.RepoConfigGuid, BepInDependency.DependencyFlags.SoftDependency)]
public sealed class Plugin : BaseUnityPlugin
{
  private static readonly DamageCapture _capture = new();
  private static ConfigEntry<bool> _enabled = null!;
  private static ConfigEntry<DamageSource> _source = null!;
  private static bool _sharing;
  private Harmony? _harmony;

  private void Awake()
  {
    _enabled = Config.Bind("General", "Enabled", true, "Share the damage one player takes with every other player.");
    _source = Config.Bind("General", "Source", DamageSource.All, "Which damage is shared: all of it, or only damage from enemies.");
    _harmony = new Harmony(Info.Metadata.GUID);
    // A finalizer, unlike a postfix, also runs when Hurt throws, so every Begin gets its End, and
    // a thrown hurt counts as no damage.
    _harmony.Patch(AccessTools.DeclaredMethod(typeof(PlayerHealth), nameof(PlayerHealth.Hurt)), prefix: new(typeof(Plugin), nameof(BeforeHurt)), finalizer: new(typeof(Plugin), nameof(AfterHurt)));
    RepoConfigLocalization.Start(this);
  }

  private void OnDestroy()
  {
    RepoConfigLocalization.Stop();
    _harmony?.UnpatchSelf();
  }

  // Damage the plugin shares is not eligible, so it is never shared again.
  private static void BeforeHurt(int ___health, int enemyIndex) =>
    _capture.Begin(___health, _enabled.Value && !_sharing && (_source.Value == DamageSource.All || enemyIndex >= 0));

  private static void AfterHurt(PlayerHealth __instance, int ___health, bool savingGrace, Exception? __exception)
  {
    var damage = _capture.End(___health, __exception == null);
    if (damage <= 0)
      return;
    _sharing = true;
    try
    {
      foreach (var player in SemiFunc.PlayerGetAll())
        if (player.playerHealth != __instance)
          player.playerHealth.Hurt(damage, savingGrace);
    }
    finally
    {
      // Reset even if a hurt throws, or every later hurt would stay ineligible.
      _sharing = false;
    }
  }
}
