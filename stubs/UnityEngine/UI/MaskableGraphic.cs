// Stand-in for UnityEngine.UI.MaskableGraphic (Unity 2018/2019): a graphic that masks could clip; nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
