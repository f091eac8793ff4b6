/*
 * Base view component that caches its RectTransform on Awake. It forwards layout size changes to
 * an optional callback, which is cleared on destroy.
 */
using System;
using UnityEngine;

namespace BRIBEVEL.Kart.Client.UI.Framework
{
  public class ViewUi : MonoBehaviour
  {
    [HideInInspector]
    public RectTransform Rect;
    public Action DimensionChangeAction;

    void Awake()
    {
      Rect = GetComponent<RectTransform>();
    }

    void OnDestroy()
    {
      DimensionChangeAction = null;
    }

    protected void OnRectTransformDimensionsChange()
    {
      if (DimensionChangeAction != null) DimensionChangeAction();
    }
  }
}
