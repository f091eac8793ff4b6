using UnityEngine;

namespace BRIBEVEL.Kart.Utils
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Destroys every child object; like any Destroy, they go at the end of the frame.
        /// </summary>
        public static void DestroyAllChildren(this Transform transform)
        {
            foreach (Transform child in transform)
            {
                Object.Destroy(child.gameObject);
            }
        }
    }
}
