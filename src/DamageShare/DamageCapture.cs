/*
 * Measures health lost across nested Begin/End pairs: only the outermost pair records starting
 * health and reports the loss, and any failed step in between makes the result zero.
 */
using System;

namespace DamageShare;

internal sealed class DamageCapture
{
  private int _depth;
  private int _before;
  private bool _eligible;
  private bool _failed;

  public void Begin(int health, bool eligible)
  {
    // Nested Begin calls only raise the depth, so the outermost starting health is kept.
    if (_depth++ != 0)
      return;
    _before = Math.Max(0, health);
    _eligible = eligible;
    _failed = false;
  }

  public int End(int health, bool succeeded)
  {
    if (_depth == 0)
      throw new InvalidOperationException("No health operation to complete.");
    _failed |= !succeeded;
    if (--_depth != 0 || !_eligible || _failed)
      return 0;
    return Math.Max(0, _before - Math.Max(0, health));
  }
}
