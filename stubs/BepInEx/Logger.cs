// Stands in for BepInEx's log: warnings go to the console, as in BepInEx's console window.
using System;

namespace BepInEx.Logging;

public static class Logger
{
  public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
}

public sealed class ManualLogSource(string sourceName)
{
  public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
}
