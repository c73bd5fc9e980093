using UnityEngine;

/// <summary>
/// The touches of this frame, read from Input: the device's touches, or else the mouse as a
/// single touch (finger 0). Positions are in screen pixels.
/// </summary>
public static class TapHandler
{
	public struct Touch
	{
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	private static float s_mouseFrameTime = -1f;
	private static bool s_hasMouseTouch = false;
	private static Touch s_mouseTouch;
	private static Vector2 s_lastMousePosition;

	public static int TouchCount
	{
		get
		{
			if (Input.touchCount > 0) return Input.touchCount;

			_UpdateMouseTouch();
			return s_hasMouseTouch ? 1 : 0;
		}
	}

	public static Touch GetTouch(int index)
	{
		if (Input.touchCount > 0)
		{
			UnityEngine.Touch t = Input.GetTouch(index);

			Touch touch = new Touch();
			touch.fingerId = t.fingerId;
			touch.phase = t.phase;
			touch.position = t.position;
			touch.deltaPosition = t.deltaPosition;
			return touch;
		}

		_UpdateMouseTouch();
		return s_mouseTouch;
	}

	/// <summary>
	/// Works out the mouse touch once a frame: Began on press, Moved or Stationary while held,
	/// Ended on release.
	/// </summary>
	private static void _UpdateMouseTouch()
	{
		if (s_mouseFrameTime == Time.time) return;
		s_mouseFrameTime = Time.time;

		Vector2 position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		s_hasMouseTouch = true;
		s_mouseTouch = new Touch();
		s_mouseTouch.fingerId = 0;
		s_mouseTouch.position = position;

		if (Input.GetMouseButtonDown(0))
		{
			s_mouseTouch.phase = TouchPhase.Began;
			s_mouseTouch.deltaPosition = Vector2.zero;
		}
		else if (Input.GetMouseButtonUp(0))
		{
			s_mouseTouch.phase = TouchPhase.Ended;
			s_mouseTouch.deltaPosition = position - s_lastMousePosition;
		}
		else if (Input.GetMouseButton(0))
		{
			s_mouseTouch.deltaPosition = position - s_lastMousePosition;
			s_mouseTouch.phase = (s_mouseTouch.deltaPosition == Vector2.zero) ? TouchPhase.Stationary : TouchPhase.Moved;
		}
		else
		{
			s_hasMouseTouch = false;
		}

		s_lastMousePosition = position;
	}
}
