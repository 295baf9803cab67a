// Stands in for TextMeshPro's text: only the text a row shows.
namespace TMPro;

public class TMP_Text
{
  public string text { get; set; } = "";
}
