// Stands in for Unity Localization's locale and its identifier.
namespace UnityEngine.Localization;

public sealed class Locale
{
  public LocaleIdentifier Identifier { get; private init; }

  public static Locale CreateLocale(string code) => new() { Identifier = new(code) };
}

public readonly record struct LocaleIdentifier(string Code);
