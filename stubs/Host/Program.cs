// Stands in for the game with BepInEx installed: loads the plugins, adds three players and runs one command a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host;

public static class Program
{
  public static void Main() => Run(Console.In, Console.Out);

  public static void Run(TextReader input, TextWriter output)
  {
    // BepInEx's manager object holds the plugins it loads.
    var manager = new GameObject();
    var plugin = manager.AddComponent<DamageShare.Plugin>();
    var level = new GameObject();
    for (var i = 0; i < 3; i++)
    {
      var player = new GameObject(level);
      var health = player.AddComponent<PlayerHealth>();
      player.AddComponent<PlayerAvatar>().playerHealth = health;
    }
    var players = SemiFunc.PlayerGetAll();

    string Hurt(string player, string damage, string enemy)
    {
      var index = Number(player);
      if (index < 0 || index >= players.Count)
        throw new FormatException("No player " + player);
      players[index].playerHealth.Hurt(Number(damage), false, Number(enemy));
      return string.Join(" ", players.Select((avatar, i) => $"{i}:{avatar.playerHealth.health}"));
    }

    // As a user editing the config would.
    string Set(string key, string value)
    {
      var entry = plugin.Config.Values.FirstOrDefault(item => item.Definition.Key == key) ?? throw new FormatException("No setting " + key);
      entry.BoxedValue = entry.SettingType.IsEnum ? Enum.Parse(entry.SettingType, value) : Convert.ChangeType(value, entry.SettingType, CultureInfo.InvariantCulture);
      return $"{key} = {entry.BoxedValue}";
    }

    while (input.ReadLine() is { } line)
    {
      try
      {
        output.WriteLine(line.Split(' ', StringSplitOptions.RemoveEmptyEntries) switch
        {
          ["hurt", var player, var damage] => Hurt(player, damage, "-1"),
          ["hurt", var player, var damage, var enemy] => Hurt(player, damage, enemy),
          ["set", var key, var value] => Set(key, value),
          _ => throw new FormatException("Unknown command: " + line),
        });
      }
      catch (Exception exception) when (exception is FormatException or ArgumentException)
      {
        output.WriteLine(exception.Message);
      }
    }
    // As when the game quits.
    GameObject.Destroy(manager);
    GameObject.Destroy(level);
  }

  private static int Number(string text) =>
    int.TryParse(text, CultureInfo.InvariantCulture, out var number) ? number : throw new FormatException("Not a number: " + text);
}
