// Stands in for BepInEx's plugin base and its metadata attributes.
using System;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx;

public abstract class BaseUnityPlugin : MonoBehaviour
{
  protected BaseUnityPlugin()
  {
    // BepInEx's part on loading a plugin: its metadata, its config and its entry among the loaded plugins.
    var metadata = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin))!;
    Info = new() { Metadata = metadata, Location = GetType().Assembly.Location, Instance = this };
    Chainloader.PluginInfos[metadata.GUID] = Info;
  }

  /// <summary>
  /// No file here; BepInEx binds each plugin's config to a file named by its GUID.
  /// </summary>
  public ConfigFile Config { get; } = new();
  public PluginInfo Info { get; }
}

public sealed class PluginInfo
{
  public BepInPlugin Metadata { get; init; } = null!;
  public string Location { get; init; } = "";
  public BaseUnityPlugin Instance { get; init; } = null!;
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class BepInPlugin(string GUID, string Name, string Version) : Attribute
{
  public string GUID { get; } = GUID;
  public string Name { get; } = Name;
  /// <summary>
  /// Left unparsed here; BepInEx parses versions.
  /// </summary>
  public string Version { get; } = Version;
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class BepInDependency(string DependencyGUID, BepInDependency.DependencyFlags Flags) : Attribute
{
  public enum DependencyFlags
  {
    HardDependency = 1,
    SoftDependency = 2,
  }

  public string DependencyGUID { get; } = DependencyGUID;
  public DependencyFlags Flags { get; } = Flags;
}
