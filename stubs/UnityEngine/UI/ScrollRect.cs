// Stand-in for UnityEngine.UI.ScrollRect (Unity 2018/2019): holds its settings; nothing scrolls by itself.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private bool m_Inertia = true;

        public bool inertia
        {
            get { return m_Inertia; }
            set { m_Inertia = value; }
        }
    }
}
