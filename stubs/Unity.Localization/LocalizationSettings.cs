// Stands in for Unity Localization's settings: the locale the game selected, null until it selects one.
namespace UnityEngine.Localization.Settings;

public static class LocalizationSettings
{
  public static Locale? SelectedLocale { get; set; }
}
