// Stands in for the game with BepInEx installed: loads the plugins, adds three players and runs one command a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using MenuLib.MonoBehaviors;
using REPOConfig;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Host;

public static class Program
{
  public static void Main() => Run(Console.In, Console.Out);

  public static void Run(TextReader input, TextWriter output)
  {
    // The game starts with no locale selected.
    LocalizationSettings.SelectedLocale = null;
    // BepInEx's manager object holds the plugins it loads, DamageShare after the mods it depends on.
    var manager = new GameObject();
    // Unlike BepInEx, which orders plugins by their declared dependencies before starting them,
    // nothing here reads or checks dependencies, so the plugins start in the order of these calls.
    manager.AddComponent<MenuLib.Plugin>();
    manager.AddComponent<REPOConfig.Plugin>();
    var plugin = manager.AddComponent<DamageShare.Plugin>();
    var level = new GameObject();
    for (var i = 0; i < 3; i++)
    {
      var player = new GameObject(level);
      var health = player.AddComponent<PlayerHealth>();
      player.AddComponent<PlayerAvatar>().playerHealth = health;
    }
    var players = SemiFunc.PlayerGetAll();
    Component[] rows = [];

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

    string Menu()
    {
      rows = ConfigMenu.OpenPage(plugin.Info.Metadata.GUID).GetComponentsInChildren(typeof(REPOElement), true);
      return string.Join(Environment.NewLine, rows.Select((row, i) => $"{i} {row.GetType().Name}: " + string.Join(" | ", Texts(row).Select(text => text.text))));
    }

    string Slide(string row, string value)
    {
      var index = Number(row);
      if (index < 0 || index >= rows.Length || rows[index] is not REPOSlider slider)
        throw new FormatException("No slider at row " + row);
      slider.value = float.TryParse(value, CultureInfo.InvariantCulture, out var number) ? number : throw new FormatException("Not a number: " + value);
      slider.UpdateBarText();
      return slider.valueTMP.text;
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
          ["locale", var code] => "Locale = " + (LocalizationSettings.SelectedLocale = Locale.CreateLocale(code)).Identifier.Code,
          ["menu"] => Menu(),
          ["slide", var row, var value] => Slide(row, value),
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

  // The label first, then the buttons or the slider's text.
  private static TMP_Text[] Texts(Component row) => row switch
  {
    REPOLabel label => [label.labelTMP],
    REPOToggle toggle => [toggle.labelTMP, toggle.leftButtonTMP, toggle.rightButtonTMP],
    REPOSlider slider => [slider.labelTMP, slider.valueTMP],
    REPOInputField field => [field.labelTMP],
    _ => [],
  };

  private static int Number(string text) =>
    int.TryParse(text, CultureInfo.InvariantCulture, out var number) ? number : throw new FormatException("Not a number: " + text);
}
