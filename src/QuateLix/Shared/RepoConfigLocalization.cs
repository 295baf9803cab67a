/*
 * Once both REPOConfig and MenuLib are loaded and Unity Localization is present, reads a JSON
 * catalog stored next to the plugin file. It then hooks REPOConfig's page-building method and
 * MenuLib's slider text update with Harmony postfixes. The postfixes are static and reach the
 * session through _active, which Start sets only after patching succeeds and Stop clears before
 * unpatching. After a page for this plugin's config is built under a Japanese locale, rows are
 * matched to config entries by their displayed names, and labels, toggle buttons and slider
 * choices get catalog text. Any exception in an update sets _failed, which disables every later
 * update for that session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using TMPro;
using UnityEngine;

namespace QuateLix.Shared;

internal sealed class RepoConfigLocalization
{
  internal const string RepoConfigGuid = "examplemodder.repoconfig";
  private const string MenuLibGuid = "examplemodder.menulib";

  /// <summary>
  /// Null means no session, and both postfixes then return at once.
  /// </summary>
  private static RepoConfigLocalization? _active;
  private readonly ConfigFile _config;
  private readonly ManualLogSource _log;
  private readonly Harmony _harmony;
  private readonly Catalog _catalog;
  private readonly MethodInfo _createEntries;
  private readonly Func<string, string> _displayName;
  private readonly Func<string?> _localeCode;
  private readonly Type _rowType, _labelType, _sliderType, _toggleType;
  /// <summary>
  /// Covers only rows that show a setting; category labels are read through _categoryLabel instead.
  /// </summary>
  private readonly Dictionary<Type, FieldInfo> _settingLabels;
  private readonly FieldInfo _categoryLabel, _leftToggle, _rightToggle;
  private readonly FieldInfo _sliderValue, _sliderText, _maskedSliderText;
  private readonly PropertyInfo _sliderOptions;
  private readonly MethodInfo _updateSliderText;
  /// <summary>
  /// Records which slider rows received translated choices. Rows are held as weak keys, so this
  /// table does not keep destroyed rows alive.
  /// </summary>
  private readonly ConditionalWeakTable<Component, Translation[]> _choices = new();
  /// <summary>
  /// Once set, both postfixes return early for the rest of the session.
  /// </summary>
  private bool _failed;

  /// <summary>
  /// Every reflected member is resolved here, so a renamed one throws inside Start's try rather
  /// than while a menu is being built.
  /// </summary>
  private RepoConfigLocalization(BaseUnityPlugin plugin, Catalog catalog, Assembly repoConfig, Assembly menuLib, Func<string?> localeCode)
  {
    _config = plugin.Config;
    _log = BepInEx.Logging.Logger.CreateLogSource(plugin.Info.Metadata.Name + " REPOConfig");
    _harmony = new Harmony(plugin.Info.Metadata.GUID + ".repoconfig-localization");
    _catalog = catalog;
    _localeCode = localeCode;

    var menu = repoConfig.GetType("REPOConfig.ConfigMenu", true)!;
    _createEntries = Method(menu, "CreateModEntries", MenuType(menuLib, "REPOPopupPage"), typeof(ConfigEntryBase[]));
    // FixNaming turns a raw section or key into its menu text, which is what TranslatePage
    // compares row text against.
    _displayName = (Func<string, string>)Method(menu, "FixNaming", typeof(string)).CreateDelegate(typeof(Func<string, string>));

    _rowType = MenuType(menuLib, "REPOElement");
    _labelType = MenuType(menuLib, "REPOLabel");
    _sliderType = MenuType(menuLib, "REPOSlider");
    _toggleType = MenuType(menuLib, "REPOToggle");
    var input = MenuType(menuLib, "REPOInputField");
    _settingLabels = new()
    {
      [_sliderType] = Field(_sliderType, "labelTMP"),
      [_toggleType] = Field(_toggleType, "labelTMP"),
      [input] = Field(input, "labelTMP"),
    };
    _categoryLabel = Field(_labelType, "labelTMP");
    _leftToggle = Field(_toggleType, "leftButtonTMP");
    _rightToggle = Field(_toggleType, "rightButtonTMP");
    _sliderValue = Field(_sliderType, "value");
    _sliderText = Field(_sliderType, "valueTMP");
    _maskedSliderText = Field(_sliderType, "maskedValueTMP");
    _sliderOptions = AccessTools.DeclaredProperty(_sliderType, "stringOptions") ?? throw new MissingMemberException(_sliderType.FullName, "stringOptions");
    _updateSliderText = Method(_sliderType, "UpdateBarText");
  }

  internal static void Start(BaseUnityPlugin plugin)
  {
    // Without both plugins nothing is patched and _active stays null.
    if (!Chainloader.PluginInfos.TryGetValue(RepoConfigGuid, out var repoInfo) || !Chainloader.PluginInfos.TryGetValue(MenuLibGuid, out var menuInfo))
      return;
    RepoConfigLocalization? session = null;
    try
    {
      // The type is looked up by name; if the Localization package is missing, Start returns
      // quietly.
      var localization = Type.GetType("UnityEngine.Localization.Settings.LocalizationSettings, Unity.Localization");
      if (localization == null)
        return;
      // For example, Mods/Foo.dll reads Mods/Foo.repoconfig.ja.json.
      var catalogPath = Path.ChangeExtension(plugin.Info.Location, ".repoconfig.ja.json");
      if (!File.Exists(catalogPath))
        return;
      using var stream = File.OpenRead(catalogPath);
      // A file that does not yield a Catalog with at least one setting ends Start without
      // patching.
      if (new DataContractJsonSerializer(typeof(Catalog)).ReadObject(stream) is not Catalog catalog || catalog.Settings is not { Length: > 0 } settings)
        return;
      session = new(plugin, catalog, repoInfo.Instance.GetType().Assembly, menuInfo.Instance.GetType().Assembly, CreateLocaleReader(localization));
      session._harmony.Patch(session._createEntries, postfix: Hook(nameof(AfterCreateEntries)));
      // The slider hook is needed only when some setting defines choices.
      if (settings.Any(setting => setting.Choices is { Length: > 0 }))
        session._harmony.Patch(session._updateSliderText, postfix: Hook(nameof(AfterUpdateSliderText)));
      // Set only after both patches succeed; until then the postfixes see null and do nothing.
      _active = session;
    }
    catch (Exception exception)
    {
      // Removes any patch already applied, so a half-started session changes nothing; _active was
      // never set.
      session?._harmony.UnpatchSelf();
      (session?._log ?? BepInEx.Logging.Logger.CreateLogSource(plugin.Info.Metadata.Name + " REPOConfig")).LogWarning("Localization could not start (" + exception.GetType().Name + "); using REPOConfig defaults.");
    }
  }

  internal static void Stop()
  {
    // Clearing _active first makes any postfix that still runs return early.
    var active = _active;
    _active = null;
    active?._harmony.UnpatchSelf();
  }

  [DataContract]
  private sealed class Catalog
  {
    [DataMember(Name = "sections")] public Translation[]? Sections { get; set; }
    [DataMember(Name = "toggle")] public Translation[]? Toggle { get; set; }
    [DataMember(Name = "settings")] public Setting[] Settings { get; set; } = [];
  }

  [DataContract]
  private sealed class Setting
  {
    /// <summary>
    /// Section and Key are matched ordinally against the raw config definition, not the display
    /// names.
    /// </summary>
    [DataMember(Name = "section")] public string Section { get; set; } = "";
    [DataMember(Name = "key")] public string Key { get; set; } = "";
    [DataMember(Name = "label")] public string? Label { get; set; }
    [DataMember(Name = "choices")] public Translation[]? Choices { get; set; }
  }

  [DataContract]
  private sealed class Translation
  {
    /// <summary>
    /// Key is the raw section name for sections, the button's current text for toggles, and the
    /// slider's option string for choices.
    /// </summary>
    [DataMember(Name = "key")] public string Key { get; set; } = "";
    [DataMember(Name = "label")] public string? Label { get; set; }
  }

  private static Func<string?> CreateLocaleReader(Type settings)
  {
    var selected = settings.GetProperty("SelectedLocale", BindingFlags.Public | BindingFlags.Static) ?? throw new MissingMemberException(settings.FullName, "SelectedLocale");
    var identifier = selected.PropertyType.GetProperty("Identifier") ?? throw new MissingMemberException(selected.PropertyType.FullName, "Identifier");
    var code = identifier.PropertyType.GetProperty("Code") ?? throw new MissingMemberException(identifier.PropertyType.FullName, "Code");
    // The chain is read on every call, so a locale change after startup takes effect; with no
    // selected locale the result is null.
    return () => selected.GetValue(null) is { } locale ? code.GetValue(identifier.GetValue(locale)) as string : null;
  }

  private static void AfterCreateEntries(Component __0, ConfigEntryBase[] __1)
  {
    var session = _active;
    // __0 is the page and __1 its entries; pages belonging to other plugins' config files are
    // skipped by comparing the first entry's ConfigFile.
    if (session is null || session._failed || __1.Length == 0 || !ReferenceEquals(__1[0].ConfigFile, session._config))
      return;
    try
    {
      var locale = session._localeCode();
      // Only "ja-JP" or "ja" match, ignoring case; any other locale leaves REPOConfig's text
      // unchanged.
      if (string.Equals(locale, "ja-JP", StringComparison.OrdinalIgnoreCase) || string.Equals(locale, "ja", StringComparison.OrdinalIgnoreCase))
        session.TranslatePage(__0, __1);
    }
    catch (Exception exception)
    {
      session._failed = true;
      session._log.LogWarning("Localization could not update the menu (" + exception.GetType().Name + ").");
    }
  }

  // The exact library text gate avoids trusting row position and leaves unknown rows untouched.
  private void TranslatePage(Component page, ConfigEntryBase[] entries)
  {
    // Sections are keyed by display name, so two sections that show the same name share one key,
    // and Unique then rejects both.
    var sections = entries.GroupBy(entry => entry.Definition.Section).ToLookup(section => _displayName(section.Key), StringComparer.Ordinal);
    IGrouping<string, ConfigEntryBase>? section = null;
    // Inactive rows are included; a category label sets the section for the setting rows that
    // follow it.
    foreach (var row in page.GetComponentsInChildren(_rowType, true))
    {
      var type = row.GetType();
      if (type == _labelType && ReadText(_categoryLabel, row) is { } category)
      {
        // Zero or several matching sections give null, and rows are skipped until the next
        // category label.
        section = Unique(sections[category.text]);
        SetText(category, FindLabel(_catalog.Sections, section?.Key));
        continue;
      }
      if (section is null || !_settingLabels.TryGetValue(type, out var labelField) || ReadText(labelField, row) is not { } label)
        continue;
      // Matching is by display name inside the current section; unknown or ambiguous names leave
      // the row as it is.
      var entry = Unique(section.Where(item => _displayName(item.Definition.Key) == label.text));
      if (entry is null)
        continue;
      var translated = _catalog.Settings.FirstOrDefault(item => item.Section == entry.Definition.Section && item.Key == entry.Definition.Key);
      SetText(label, translated?.Label);
      if (type == _toggleType)
      {
        TranslateToggle(row, _leftToggle);
        TranslateToggle(row, _rightToggle);
      }
      if (translated?.Choices is { Length: > 0 } choices && type == _sliderType)
      {
        // The choices are registered before UpdateBarText is called, so the postfix finds them and
        // rewrites the value text at once.
        _choices.Add(row, choices);
        _updateSliderText.Invoke(row, null);
      }
    }
  }

  private void TranslateToggle(Component row, FieldInfo field)
  {
    if (ReadText(field, row) is { } label)
      SetText(label, FindLabel(_catalog.Toggle, label.text));
  }

  private static void AfterUpdateSliderText(Component __instance)
  {
    var session = _active;
    if (session is null || session._failed || !session._choices.TryGetValue(__instance, out var translations))
      return;
    if (session._sliderOptions.GetValue(__instance) is not string[] options || options.Length == 0)
      return;
    // The float value is rounded to an index, e.g. 1.0 with options ["Low","High"] looks up key
    // "High"; an out-of-range index falls back to options[0].
    var index = Convert.ToInt32((float)session._sliderValue.GetValue(__instance));
    var label = FindLabel(translations, index >= 0 && index < options.Length ? options[index] : options[0]);
    // Both the plain and the masked value text are set; a null field is ignored by SetText.
    SetText(ReadText(session._sliderText, __instance), label);
    SetText(ReadText(session._maskedSliderText, __instance), label);
  }

  /// <summary>
  /// Returns the only element, or null for none or for two or more; enumeration stops at the second
  /// element.
  /// </summary>
  private static T? Unique<T>(IEnumerable<T> matches) where T : class
  {
    using var enumerator = matches.GetEnumerator();
    if (!enumerator.MoveNext())
      return null;
    var only = enumerator.Current;
    return enumerator.MoveNext() ? null : only;
  }

  /// <summary>
  /// The first matching Key wins; a null array or no match gives null, which SetText ignores.
  /// </summary>
  private static string? FindLabel(Translation[]? translations, string? key) =>
    translations?.FirstOrDefault(item => item.Key == key)?.Label;

  private static TMP_Text? ReadText(FieldInfo field, Component row) => field.GetValue(row) as TMP_Text;

  /// <summary>
  /// A blank or missing label keeps the existing text, so gaps in the catalog fall back to
  /// REPOConfig's wording.
  /// </summary>
  private static void SetText(TMP_Text? text, string? label)
  {
    if (text != null && !string.IsNullOrWhiteSpace(label))
      text.text = label;
  }

  /// <summary>
  /// With throwOnError set, a renamed MenuLib type throws instead of returning null.
  /// </summary>
  private static Type MenuType(Assembly assembly, string name) =>
    assembly.GetType("MenuLib.MonoBehaviors." + name, true)!;

  /// <summary>
  /// Only methods declared on that exact type are found, not inherited ones.
  /// </summary>
  private static MethodInfo Method(Type type, string name, params Type[] parameters) =>
    AccessTools.DeclaredMethod(type, name, parameters) ?? throw new MissingMethodException(type.FullName, name);

  private static FieldInfo Field(Type type, string name) =>
    AccessTools.DeclaredField(type, name) ?? throw new MissingFieldException(type.FullName, name);

  /// <summary>
  /// Harmony binds the postfix parameters __0, __1 and __instance by name to the first argument,
  /// second argument and patched instance.
  /// </summary>
  private static HarmonyMethod Hook(string name) => new(typeof(RepoConfigLocalization), name);
}
