// Stands in for the game's players: their health, and the list of players in the game.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
  public int health = 100;

  public void Hurt(int damage, bool savingGrace, int enemyIndex = -1) => health = Math.Max(0, health - damage);
}

public class PlayerAvatar : MonoBehaviour
{
  public PlayerHealth playerHealth = null!;

  private void Awake() => SemiFunc.Players.Add(this);

  private void OnDestroy() => SemiFunc.Players.Remove(this);
}

public static class SemiFunc
{
  internal static readonly List<PlayerAvatar> Players = new();

  public static List<PlayerAvatar> PlayerGetAll() => Players;
}
