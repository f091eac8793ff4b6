// Stand-in for UnityEngine.UI.Selectable (Unity 2018/2019): the interactable state of a widget and its target graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Graphic targetGraphic
        {
            get { return m_TargetGraphic; }
            set { m_TargetGraphic = value; }
        }

        // As in Unity, a selectable without a target graphic takes the graphic on its own object; a blank
        // placeholder gets the Image a selectable is authored with.
        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>() ?? GetComponent<Image>();
        }

        public virtual bool IsInteractable() { return m_Interactable; }
    }
}
