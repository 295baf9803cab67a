// Stands in for BepInEx's configuration, held in memory with no .cfg file.
using System;
using System.Collections.Generic;

namespace BepInEx.Configuration;

public sealed class ConfigFile
{
  public List<ConfigEntryBase> Values { get; } = new();

  /// <summary>
  /// Drops the description, which BepInEx keeps on the entry.
  /// </summary>
  public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
  {
    var entry = new ConfigEntry<T>(this, new(section, key), defaultValue);
    Values.Add(entry);
    return entry;
  }
}

public sealed record ConfigDefinition(string Section, string Key);

public abstract class ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType)
{
  public ConfigFile ConfigFile { get; } = configFile;
  public ConfigDefinition Definition { get; } = definition;
  public Type SettingType { get; } = settingType;
  public abstract object BoxedValue { get; set; }
}

public sealed class ConfigEntry<T>(ConfigFile configFile, ConfigDefinition definition, T value) : ConfigEntryBase(configFile, definition, typeof(T))
{
  public T Value { get; set; } = value;
  public override object BoxedValue { get => Value!; set => Value = (T)value; }
}
