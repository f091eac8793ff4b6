/*
 * Moves a horizontal list so that a chosen item sits at the scroll rect's origin. SetUp jumps
 * there at once. SelectedOnClick and DragReleased instead set a target position that Update
 * approaches at a fixed speed, snapping and reporting the index one frame later once it is within
 * a threshold. DragStarted, Dragging and DragReleased are not called by the class itself. Between
 * DragStarted and DragReleased, Update only clamps the content's x range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using System;

namespace BRIBEVEL.Kart.Client.UI.KartShop
{
    /// <summary>
    /// Snapping carousel: moves content toward a target position each frame and raises
    /// EventKartSelected once it settles.
    /// </summary>
    public class ScrollViewSelection : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _content;
        [SerializeField]
        private RectTransform _selector;
        [SerializeField]
        private ScrollRect _scrollRect;

        public event System.Action<int> EventKartSelected;

        [SerializeField]
        private bool _momentum;
        private List<RectTransform> _listItemsRects;
        private int _currentItem;
        private Vector2 _targetPosition;
        private bool _dragging;

        [SerializeField]
        private float _finishThresholdOnClick = 50;
        [SerializeField]
        private float _finishThresholdOnDrag = 20;
        private float _finishThreshold;
        [SerializeField]
        private float _scrollSpeedOnClick = 1500f;
        [SerializeField]
        private float _scrollSpeedOnDrag = 800f;
        private float _scrollSpeed;

        private Vector3 _prevDragPos;
        private float _dragSpeed;
        private float _timeDrag;

        private bool _select = true;

        public void SetUp(List<RectTransform> listItemsRects, int currentItem)
        {
            _listItemsRects = listItemsRects;
            _currentItem = currentItem;
            // SnapTo reports the item one frame later, so listeners hear about the initial item.
            SnapTo(_listItemsRects[currentItem]);
        }

        public void SelectedOnClick(int currentItem)
        {
            _currentItem = currentItem;
            ScrollTo(_listItemsRects[_currentItem]);
            _finishThreshold = _finishThresholdOnClick;
            _scrollSpeed = _scrollSpeedOnClick;
        }
        public void SelectedOnDrag()
        {
            ScrollTo(_listItemsRects[_currentItem]);
            _finishThreshold = _finishThresholdOnDrag;
            _scrollSpeed = _scrollSpeedOnDrag;
        }

        public void SnapTo(RectTransform target)
        {
            // Forces a layout pass so freshly built cells report current positions before they are
            // read.
            Canvas.ForceUpdateCanvases();

            // This is the offset between content and target in the scroll rect's local space.
            // Content at x 0 and a target at x 300 give -300, which puts the target at the origin.
            _content.anchoredPosition =
                (Vector2)_scrollRect.transform.InverseTransformPoint(_content.position) -
                (Vector2)_scrollRect.transform.InverseTransformPoint(target.position);

            _targetPosition = _content.anchoredPosition;

            StartCoroutine(SelectCurrent());
        }

        public void ScrollTo(RectTransform target)
        {
            Canvas.ForceUpdateCanvases();

            _targetPosition = (Vector2)_scrollRect.transform.InverseTransformPoint(_content.position) -
                              (Vector2)_scrollRect.transform.InverseTransformPoint(target.position);
            // Re-arms the one-time snap and report in Update.
            _select = true;
        }

        public void InstantScrollTo(RectTransform target)
        {
            var targetPosition = (Vector2)_scrollRect.transform.InverseTransformPoint(_content.position) -
                              (Vector2)_scrollRect.transform.InverseTransformPoint(target.position);

            _content.anchoredPosition = targetPosition;
            _targetPosition = targetPosition;
        }

        public void DragReleased()
        {
            // _timeDrag counts the time since the last Dragging call, so a pause of more than 0.2
            // s before release gives 0 and cancels momentum. Otherwise, a negative drag speed
            // gives 1 (toward the next index) and any other speed gives -1.
            int sign = 0;
            if (_timeDrag > 0.2f)
            {
                sign = 0;
            }
            else if (Mathf.Sign(_dragSpeed) < 0)
            {
                sign = 1;
            }
            else
            {
                sign = -1;
            }

            int targetIndex = 0;
            float minDis = float.PositiveInfinity;

            for (int i = 0; i < _listItemsRects.Count; i++)
            {
                // This is the signed x distance from the selector, or from world x 0 when there is
                // none. The nearest item wins, and minDis keeps its sign.
                float dis = _listItemsRects[i].position.x - (_selector == null ? 0 : _selector.position.x);

                if (Mathf.Abs(dis) < Mathf.Abs(minDis))
                {
                    targetIndex = i;
                    minDis = dis;
                }
            }

            if (_momentum)
            {
                // Momentum steps one item further when the nearest item lies left of the selector
                // for sign 1, or right of it for sign -1. Nearest index 2 at -15 with sign 1
                // becomes 3, and the list ends are never passed.
                if (sign == 1)
                {
                    if (minDis < 0 && targetIndex < _listItemsRects.Count - 1)
                    {
                        targetIndex += 1;
                    }
                }
                else if (sign == -1)
                {
                    if (minDis > 0 && targetIndex > 0)
                    {
                        targetIndex -= 1;
                    }
                }
            }

            _currentItem = targetIndex;

            // Clearing the flag lets Update move the content again.
            _dragging = false;

            SelectedOnDrag();
        }

        void Update()
        {
            if (!_dragging)
            {
                // Threshold and speed come from the last SelectedOnClick or SelectedOnDrag call.
                // With the default field values, clicks move at 1500 units per second and stop
                // within 50, and drags use 800 and 20.
                if (Mathf.Abs(_content.anchoredPosition.x - _targetPosition.x) > _finishThreshold)
                {
                    Vector2 speed = Vector2.right * _scrollSpeed * Time.deltaTime;

                    if (_content.anchoredPosition.x > _targetPosition.x)
                    {
                        // Vector2.Min caps the x step at the remaining distance, so the content
                        // does not pass the target.
                        _content.anchoredPosition -= Vector2.Min(speed, _content.anchoredPosition - _targetPosition);
                    }
                    else if (_content.anchoredPosition.x < _targetPosition.x)
                    {
                        _content.anchoredPosition += Vector2.Min(speed, _targetPosition - _content.anchoredPosition);
                    }
                }
                else if (_select)
                {
                    _content.anchoredPosition = _targetPosition;

                    // Inertia stays off at rest so the scroll rect does not drift from the snapped
                    // position; DragStarted turns it back on.
                    _scrollRect.inertia = false;

                    StartCoroutine(SelectCurrent());

                    _select = false;
                }
            }
            else
            {
                _timeDrag += Time.deltaTime;

                // While dragging, x is clamped to half the first item's width from each end. With
                // items 200 wide and content 1000 wide, x stays between -900 and -100.
                if (_content.anchoredPosition.x > -_listItemsRects[0].rect.width * 0.5f)
                {
                    _content.anchoredPosition = new Vector2(-_listItemsRects[0].rect.width * 0.5f,
                        _content.anchoredPosition.y);
                }
                else if (_content.anchoredPosition.x < -_content.rect.width + _listItemsRects[0].rect.width * 0.5f)
                {
                    _content.anchoredPosition = new Vector2(-_content.rect.width + _listItemsRects[0].rect.width * 0.5f,
                        _content.anchoredPosition.y);
                }

            }

        }

        IEnumerator SelectCurrent()
        {
            // Waits one frame before raising the event.
            yield return null;
            EventKartSelected?.Invoke(_currentItem);
        }

        public void DragStarted()
        {
            _scrollRect.inertia = true;
            _dragging = true;
        }

        public void Dragging()
        {
            Vector3 diff = _content.position - _prevDragPos;
            // Drag speed is the move length signed by its x direction. Resetting _timeDrag marks
            // the latest movement.
            _dragSpeed = Mathf.Sign(diff.x) * diff.magnitude;
            _prevDragPos = _content.position;
            _timeDrag = 0;
        }

    }
}
