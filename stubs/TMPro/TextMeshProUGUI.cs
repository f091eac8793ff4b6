// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): UI text held, not drawn.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
