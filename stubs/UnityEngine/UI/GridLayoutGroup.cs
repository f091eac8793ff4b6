// Stand-in for UnityEngine.UI.GridLayoutGroup (Unity 2018/2019): holds its cell size; nothing is laid out.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }
    }
}
