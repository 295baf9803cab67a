// Stands in for the REPOConfig mod: a plugin's settings page, a row a setting under a label a section.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using MenuLib.MonoBehaviors;
using UnityEngine;

namespace REPOConfig;

[BepInPlugin("examplemodder.repoconfig", "REPOConfig", "1.0.0")]
public sealed class Plugin : BaseUnityPlugin
{
}

public static class ConfigMenu
{
  public static REPOPopupPage OpenPage(string guid)
  {
    var page = new GameObject().AddComponent<REPOPopupPage>();
    CreateModEntries(page, Chainloader.PluginInfos[guid].Instance.Config.Values.ToArray());
    return page;
  }

  private static void CreateModEntries(REPOPopupPage page, ConfigEntryBase[] entries)
  {
    foreach (var section in entries.GroupBy(entry => entry.Definition.Section))
    {
      Row<REPOLabel>(page).labelTMP.text = FixNaming(section.Key);
      foreach (var entry in section)
      {
        var label = FixNaming(entry.Definition.Key);
        if (entry.SettingType == typeof(bool))
        {
          var toggle = Row<REPOToggle>(page);
          toggle.labelTMP.text = label;
          toggle.leftButtonTMP.text = "On";
          toggle.rightButtonTMP.text = "Off";
        }
        else if (entry.SettingType.IsEnum)
        {
          var slider = Row<REPOSlider>(page);
          slider.labelTMP.text = label;
          slider.stringOptions = Enum.GetNames(entry.SettingType);
          slider.value = Array.IndexOf(slider.stringOptions, entry.BoxedValue.ToString());
          slider.UpdateBarText();
        }
        else
          Row<REPOInputField>(page).labelTMP.text = label;
      }
    }
  }

  private static string FixNaming(string name) => Regex.Replace(name, "([a-z])([A-Z])", "$1 $2");

  private static T Row<T>(REPOPopupPage page) where T : Component, new() => new GameObject(page.gameObject).AddComponent<T>();
}
