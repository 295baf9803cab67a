/*
 * Checks DamageCapture's bookkeeping: nested Begin/End pairs report once, from the outermost pair,
 * and a failed call, an ineligible start or a heal reports 0, while an End with nothing begun
 * throws.
 */
using System;
using Xunit;

namespace DamageShare.Tests;

public sealed class DamageCaptureTests
{
  [Fact]
  public void NestedOperationsCountOnceFromTheOutermostHealth()
  {
    var capture = new DamageCapture();
    capture.Begin(100, true);
    capture.Begin(90, false);
    Assert.Equal(0, capture.End(80, true));
    // The inner ineligible Begin at 90 changes nothing: 100 at the outermost Begin minus 60 gives
    // 40.
    Assert.Equal(40, capture.End(60, true));
  }

  [Fact]
  public void FailedIneligibleAndHealingOperationsGiveNothing()
  {
    var capture = new DamageCapture();
    capture.Begin(100, true);
    capture.Begin(90, true);
    capture.End(80, false);
    Assert.Equal(0, capture.End(60, true));
    // The failure is forgotten once the next outermost operation begins.
    capture.Begin(100, true);
    Assert.Equal(30, capture.End(70, true));
    capture.Begin(100, false);
    Assert.Equal(0, capture.End(70, true));
    capture.Begin(50, true);
    Assert.Equal(0, capture.End(80, true));
  }

  [Fact]
  public void EndWithNoBeginThrows()
  {
    Assert.Throws<InvalidOperationException>(() => new DamageCapture().End(10, true));
  }
}
