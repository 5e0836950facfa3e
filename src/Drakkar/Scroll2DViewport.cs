using UnityEngine;

namespace Drakkar
{
	/// <summary>
	/// Scrolls its Scroller sideways with the touch's drag (or a page at a time with the joypad) and
	/// snaps it to whole pages of SnapFraction.x, between the start and its "limit" child.
	/// </summary>
	public class Scroll2DViewport : MonoBehaviour
	{
		public Vector3 SnapFraction;
		public Transform Scroller;

		public int Page
		{
			get { return SnapFraction.x > 0f ? Mathf.RoundToInt(-Scroller.localPosition.x / SnapFraction.x) : 0; }
		}

		void Update()
		{
			if (!Scroller || SnapFraction.x <= 0f)
				return;
			Vector3 p = Scroller.localPosition;
			Transform limit = transform.FindChild("limit");
			float min = limit ? -Mathf.Max(0f, limit.localPosition.x - SnapFraction.x) : 0f;
			if (DrakkarInput.IsDragging(0))
			{
				float unitsPerPixel = camera ? 2f * camera.orthographicSize / Screen.height : 0.01f;
				p.x += DrakkarInput.drag.x * unitsPerPixel;
			}
			else if (!DrakkarInput.GetTouch())
			{
				float page = Mathf.Round(p.x / SnapFraction.x);
				if (DrakkarJoypad.GetLeft())
					page++;
				if (DrakkarJoypad.GetRight())
					page--;
				p.x = page * SnapFraction.x;
			}
			p.x = Mathf.Clamp(p.x, min, 0f);
			Scroller.localPosition = p;
		}
	}
}
