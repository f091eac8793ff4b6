/*
 * On-screen joystick that moves under the finger on press and turns the drag offset into an input
 * vector of length at most 1. The mode locks that vector to one axis, and on release it returns to
 * its rest position. The Soft properties add a dead zone of softRange and stretch the rest of the
 * range back to full scale, while ButtonVertical blends the pressed state with the vertical
 * offset.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRIBEVEL.Kart.Client.UI.Gameplay
{
    public class Joystick : MonoBehaviour, IDragHandler, IEventSystemHandler, IPointerUpHandler, IPointerDownHandler
    {
        [Range(0, 2)]
        [SerializeField] private float handleLimit = 1;
        [Range(0, 1)]
        [SerializeField] private float softRange = 0.2f;
        [Range(0, 1)]
        [SerializeField] private float alphaOffValue = 0.4f;
        [Range(0, 1)]
        [SerializeField] private float alphaOnValue = 1;
        
        [Header("Options")]
		[SerializeField] private JoystickMode joystickMode = JoystickMode.Horizontal;
		
		[Header("Components")]
		[SerializeField] private RectTransform background;
		[SerializeField] private RectTransform handle;
		
		[SerializeField] private CanvasGroup canvasGroup;
		
		private Vector2 inputVector = Vector2.zero;
		private Vector2 joystickCenter = Vector2.zero;
		private Vector2 normalizedDirection = Vector2.zero;
		/// <summary>
		/// Rest position captured at Start and restored on pointer up.
		/// </summary>
		private Vector2 restPosition;

		public event Action PointerDown;
		public bool Pressed;

		public float Horizontal => inputVector.x;

		public float Vertical => inputVector.y;

		public Vector2 Direction => new Vector2(Horizontal, Vertical);

		/// <summary>
		/// Example with softRange 0.2: x 0.6 gives (0.6 − 0.2) / 0.8 = 0.5, and any x between −0.2
		/// and 0.2 gives 0.
		/// </summary>
		public float SoftHorizontal
		{
			get
			{
				if (inputVector.x > -softRange && inputVector.x < softRange) return 0;
				if (inputVector.x > 0) return (inputVector.x - softRange) / (1-softRange);
				return (inputVector.x + softRange) / (1-softRange);
			}
		}

		/// <summary>
		/// In the upper half it works like SoftHorizontal. Below the centre it uses the unclamped
		/// normalizedDirection.x, capped at ±1. A diagonal drag of (limit, −limit) therefore gives
		/// x 1 instead of about 0.71 from the normalized vector. In Horizontal mode inputVector.y
		/// is always 0, so the lower branch is the one taken.
		/// </summary>
		public float SoftCircularSpecial
		{
			get
			{
				if (inputVector.x > -softRange && inputVector.x < softRange) return 0;

				if (inputVector.y > 0)
				{
					if (inputVector.x > 0) return (inputVector.x - softRange) / (1 - softRange);
					return (inputVector.x + softRange) / (1 - softRange);
				}
				
				if (inputVector.x > 0) return (Mathf.Min(1, normalizedDirection.x) - softRange) / (1 - softRange);
				return (Mathf.Max(-1, normalizedDirection.x) + softRange) / (1 - softRange);
			}
		}

		public float SoftVertical
		{
			get
			{
				if (inputVector.y > -softRange && inputVector.y < softRange) return 0;
				if (inputVector.y > 0) return (inputVector.y - softRange) / (1-softRange);
				return (inputVector.y + softRange) / (1-softRange);
			}
		}
		
		/// <summary>
		/// Base value is 1 while pressed and 0 otherwise. Pushing up lowers it to no less than 0.1,
		/// and pushing down raises it to no more than 1.9. Example: pressed, y 0.6, softRange 0.2
		/// gives 1 − 0.95 × 0.5 = 0.525.
		/// </summary>
		public float ButtonVertical
		{
			get
			{
				float origin = 1f * BoolToFloat(Pressed);
				if (inputVector.y > -softRange && inputVector.y < softRange) return origin;
				if (inputVector.y > 0) return Mathf.Max(0.1f, origin - 0.95f * (inputVector.y - softRange) / (1 - softRange));
				return Mathf.Min(1.9f, origin - 0.9f * (inputVector.y + softRange) / (1-softRange));
			}
		}

		private void Start()
		{
			canvasGroup.alpha = alphaOffValue;
			restPosition = background.anchoredPosition;
		}
        
		/// <summary>
		/// Limit is half the background width in Horizontal mode and half its height otherwise.
		/// Example: width 200 gives limit 100, so a 50 px drag right gives input 0.5 and moves the
		/// handle 25 × handleLimit.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{
			var vec = eventData.position - joystickCenter;
			var limit = joystickMode == JoystickMode.Horizontal ? background.sizeDelta.x / 2 : background.sizeDelta.y / 2;
            // inputVector is clamped to unit length, but normalizedDirection is not, and
            // SoftCircularSpecial relies on that.
            inputVector = vec.magnitude > limit ? vec.normalized : vec / limit;
            normalizedDirection = vec / limit;
            

            ClampJoystick();
			
			handle.anchoredPosition = (inputVector * limit / 2) * handleLimit;
		}
        
		public void OnPointerDown(PointerEventData eventData)
		{
			canvasGroup.alpha = alphaOnValue;
			// Moves the background to the touch point and records it as the centre that OnDrag
			// measures from.
			background.position = eventData.position;
			handle.anchoredPosition = Vector2.zero;
			joystickCenter = eventData.position;
			Pressed = true;
			PointerDown?.Invoke();
		}
        
		public void OnPointerUp(PointerEventData eventData)
		{
			canvasGroup.alpha = alphaOffValue;
			inputVector = Vector2.zero;
			background.anchoredPosition = restPosition;
			handle.anchoredPosition = Vector2.zero;
			Pressed = false;
		}
        
		private void ClampJoystick()
		{
			if (joystickMode == JoystickMode.Horizontal) inputVector = new Vector2(inputVector.x, 0);
			if (joystickMode == JoystickMode.Vertical) inputVector = new Vector2(0, inputVector.y);
		}

		private static float BoolToFloat(bool b)
		{
			return b ? 1 : 0;
		}
	}
}
