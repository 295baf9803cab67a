// Stands in for MenuLib's menu page and its rows, each holding the texts it shows.
using System;
using TMPro;
using UnityEngine;

namespace MenuLib.MonoBehaviors;

public class REPOPopupPage : MonoBehaviour
{
}

public class REPOElement : MonoBehaviour
{
}

public class REPOLabel : REPOElement
{
  public TMP_Text labelTMP = new();
}

public class REPOInputField : REPOElement
{
  public TMP_Text labelTMP = new();
}

public class REPOToggle : REPOElement
{
  public TMP_Text labelTMP = new(), leftButtonTMP = new(), rightButtonTMP = new();
}

public class REPOSlider : REPOElement
{
  public TMP_Text labelTMP = new(), valueTMP = new(), maskedValueTMP = new();
  public float value;

  public string[] stringOptions { get; set; } = [];

  // Shows the option at the rounded value, kept within the options, or the number itself without options.
  public void UpdateBarText() =>
    valueTMP.text = maskedValueTMP.text = stringOptions.Length == 0 ? value.ToString() : stringOptions[Math.Clamp((int)MathF.Round(value), 0, stringOptions.Length - 1)];
}
