/*
 * Drives the host with command lines and compares the lines it prints. The tests check sharing
 * across its three players, the Enabled and Source settings, and the settings page in Japanese and
 * English. As the expected lines show, every Run starts each player at 100 health.
 */
using System;
using System.IO;
using Xunit;

namespace DamageShare.Tests;

// One class, so the runs, which share the game's static state, never overlap.
public sealed class HostTests
{
  private static string[] Run(params string[] commands)
  {
    var output = new StringWriter();
    Host.Program.Run(new StringReader(string.Join('\n', commands)), output);
    return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
  }

  [Fact]
  public void AHurtIsSharedWithEveryOtherPlayer()
  {
    Assert.Equal(["0:70 1:70 2:70"], Run("hurt 0 30"));
  }

  [Fact]
  public void TheSettingsChooseWhatIsShared()
  {
    Assert.Equal(["Source = Enemies", "0:90 1:100 2:100", "0:80 1:90 2:90"], Run("set Source Enemies", "hurt 0 10", "hurt 0 10 2"));
    // Player 1 is hit by enemy 0, yet with sharing off only its own health drops.
    Assert.Equal(["Enabled = False", "0:100 1:90 2:100"], Run("set Enabled false", "hurt 1 10 0"));
  }

  [Fact]
  public void TheSettingsPageShowsInJapaneseForAJapaneseLocale()
  {
    Assert.Equal(["Locale = ja", "0 REPOLabel: 全般", "1 REPOToggle: ダメージ共有 | オン | オフ", "2 REPOSlider: 共有するダメージ | すべて"], Run("locale ja", "menu"));
  }

  [Fact]
  public void TheSettingsPageStaysInEnglishOutsideJapanese()
  {
    string[] english = ["0 REPOLabel: General", "1 REPOToggle: Enabled | On | Off", "2 REPOSlider: Source | All"];
    Assert.Equal(english, Run("menu"));
    Assert.Equal(["Locale = en", .. english], Run("locale en", "menu"));
  }

  [Fact]
  public void TheSliderShowsItsChoiceTranslated()
  {
    // Skipping the locale line and the page's three rows leaves the three slider texts.
    Assert.Equal(["敵からのみ", "すべて", "すべて"], Run("locale ja", "menu", "slide 2 1", "slide 2 0.5", "slide 2 5")[4..]);
  }
}
