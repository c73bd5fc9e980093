/*
 * Static helpers built around a UI camera. "Screen" coordinates here are UI-camera world units
 * with the origin at the screen's bottom-left corner. The file converts between these and the
 * camera-centred world, anchors objects to nine screen positions and takes screenshots of the
 * screen or of an element. It also builds buttons, scrollers and elements and registers them with
 * the current scene's UIManager. ScreenWidth and ScreenHeight feed most methods and read
 * UICamera.Instance, so that camera must exist first. CircularTimer fills a two-half pie timer by
 * rotating its halves.
 */
using UnityEngine;
using PRIRORA.UI;

public static class UILib
{
	/// <summary>
	/// Numbered 1 to 9 row by row from the top. PositionOnScreen depends on this order and on the
	/// start at 1 for its row tests and its modulo-3 column tests.
	/// </summary>
	public enum ScreenPosition
	{
		UPPER_LEFT = 1,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		LOWER_LEFT,
		LOWER_CENTER,
		LOWER_RIGHT
	}
	
	/// <summary>
	/// Expects timerObj's first child's first child to be the first half, whose first child is the
	/// second half. Drawing uses a SpriteRenderer on the second half or, failing that, an
	/// SVGRenderer on its first child.
	/// </summary>
	public class CircularTimer
	{
		private Transform m_firstHalf;
		private Transform m_secondHalf;
		private float m_percentage;
		private SpriteRenderer m_rend;
		private SVGImporter.SVGRenderer m_rend2;
		
		public CircularTimer(GameObject timerObj)
		{
			// With no timer object all transforms stay null, and Percentage only stores the
			// clamped value.
			if (timerObj == null)
				return;
			
			m_firstHalf = timerObj.transform.GetChild(0).GetChild(0);
			m_secondHalf = m_firstHalf.GetChild(0);

			m_rend = m_secondHalf.GetComponent<SpriteRenderer>();
			if(m_rend == null)
			{
				m_rend2 = m_secondHalf.GetChild(0).GetComponent<SVGImporter.SVGRenderer>();
			}
		}
		
		public float Percentage
		{
			get{ return m_percentage; }
			set
			{
				// Values outside 0 to 1 are clamped, so 1.4 becomes 1.
				m_percentage = Mathf.Clamp(value, 0.0f, 1.0f);
				if(m_rend != null)
				{
					m_rend.enabled = (m_percentage >= 0.5f);
				}
				if(m_rend2 != null)
				{
					m_rend2.enabled = (m_percentage >= 0.5f);
				}
				// Below 0.5 the first half turns from 0 to -180 degrees and the second half is
				// hidden. From 0.5 up, the first half holds -180 and the second half, its child,
				// turns a further 0 to -180. For example 0.25 gives -90 on the first half, and
				// 0.75 gives -180 and -90.
				if(m_percentage >= 0.5f)
				{
					if(m_firstHalf != null)
						m_firstHalf.localRotation = Quaternion.Euler(0, 0, -180);
					float reverseAddPerFrame = ((m_percentage - 0.5f) / 0.5f) * -180; //to reverse, just switch m_percentage and 0.5f position, then add -180
					if(m_secondHalf != null)
						m_secondHalf.localRotation = Quaternion.Euler(0, 0, reverseAddPerFrame);
				}
				else
				{
					float addPerFrame = (m_percentage / 0.5f) * -180; //to reverse, just switch m_percentage and 0.5f position, then add -180
					if(m_firstHalf != null)
						m_firstHalf.localRotation = Quaternion.Euler(0, 0, addPerFrame);
					if(m_secondHalf != null)
						m_secondHalf.localRotation = Quaternion.Euler(0, 0, 0);
				}
			}
		}
	}

	public static int ScreenHeight
	{
		get
		{
			// Viewport (0,1) is the top edge, so doubling its world y gives the full height when
			// the UI camera is centred at y 0. The result is truncated, so 6.4 doubled to 12.8
			// becomes 12.
			return (int)(UICamera.Instance.camera.ViewportToWorldPoint(Vector3.up).y * 2.0f);
		}
	}

	public static int ScreenWidth
	{
		get
		{
			return (int)(UICamera.Instance.camera.ViewportToWorldPoint(Vector3.right).x * 2.0f);
		}
	}

	public static void CreateWholeCafeScreenShot(UICamera.OnScreenShotDone onScreenShotSuccess)
	{
		// Without a scene or main camera nothing is captured and the callback never runs.
		if(GameScene.Instance == null || Camera.main == null)
			return;
		
		GameScene.Instance.SetMapToCenterPos();
		GameScene.Instance.SetBannerObjActive(false);
		// Doubles the orthographic size and rotates the view 90 degrees about z before capture.
		Camera.main.orthographicSize = Camera.main.orthographicSize * 2;
		Camera.main.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);

		// += appends, so the caller's handler runs first and this restore runs after it. The
		// restore sets the main camera's size to the UI camera's size, not to the value read
		// above.
		onScreenShotSuccess += (Texture2D a) =>
		{
			Camera.main.transform.rotation = Quaternion.Euler(Vector3.zero);
			Camera.main.orthographicSize = UICamera.Instance.camera.orthographicSize;
			
			GameScene.Instance.ResetMapPos();
			GameScene.Instance.SetBannerObjActive(true);
		};

		CreateScreenshot(onScreenShotSuccess);

	}

	public static void CreateScreenshot(UICamera.OnScreenShotDone onScreenShotSuccess)
	{
		// Full screen: centre at half width and half height, size of the whole screen.
		CreateScreenshot(new Vector2(ScreenWidth*0.5f, ScreenHeight*0.5f), new Vector2(ScreenWidth, ScreenHeight), onScreenShotSuccess);
	}

	public static void CreateScreenshot(UIElement captureRect, UICamera.OnScreenShotDone onScreenShotSuccess)
	{
		if(captureRect == null)
		{
			CreateScreenshot(new Vector2(ScreenWidth*0.5f, ScreenHeight*0.5f), new Vector2(ScreenWidth, ScreenHeight), onScreenShotSuccess);
		}
		else
		{
			Vector3 screenPos = WorldToScreenPos(captureRect.Center);
			// The half-screen offsets cancel, so this is just |Top - Bottom|; Top 3 and Bottom -1
			// give 4.
			float height = Mathf.Abs(captureRect.Top + 0.5f * ScreenHeight - (captureRect.Bottom + 0.5f * ScreenHeight));
			float width = Mathf.Abs(captureRect.Right + 0.5f * ScreenWidth - (captureRect.Left + 0.5f * ScreenWidth));
			CreateScreenshot(screenPos, new Vector2(width, height), onScreenShotSuccess);
		}
	}
	
	public static void CreateScreenshot(Vector2 screenPosCenter, Vector2 size, UICamera.OnScreenShotDone onScreenShotSuccess)
	{
		// Returns without capturing, and without calling back, if the UI camera or the callback is
		// missing.
		if(UICamera.Instance == null || onScreenShotSuccess == null)
			return;
		
		Rect rect = new Rect();
		// Unity's Rect size setter keeps x and y, so once the next line runs the point set here is
		// the rect's min corner. For full screen that corner is (0,0) with size (ScreenWidth,
		// ScreenHeight).
		rect.center = new Vector2(screenPosCenter.x - ScreenWidth*0.5f, screenPosCenter.y - ScreenHeight*0.5f);
		rect.size = new Vector2(size.x, size.y);

		// Caps the width at ScreenWidth minus twice min.x. With ScreenWidth 10 and min.x 2 the cap
		// is 6, so a width of 8 becomes 6. Height is capped the same way.
		float max = ScreenWidth - 2*rect.min.x;
		if(rect.width > max)
			rect.width = max;
		max = ScreenHeight - 2*rect.min.y;
		if(rect.height > max)
			rect.height = max;

		UICamera.Instance.StartScreenShot(rect, onScreenShotSuccess);
	}

	/// <summary>
	/// Extension on Transform that returns null when there is no current scene or UIManager. With
	/// willAddToScene false the button is built but not registered, so it gets no touches until it
	/// is passed to AddButton.
	/// </summary>
	public static UIButton AddDefaultButton(this Transform buttonRoot, UIButton.ButtonDelegate onSuccess, bool willAddToScene = true)
	{
		if(buttonRoot == null || SceneManager.Instance == null)
			return null;
		
		Scene scene = SceneManager.Instance.CurrentScene;
		if(scene == null || scene.UIManager == null)
			return null;
		
		UIButton button = new UIButton(buttonRoot, onSuccess);
		button.SetAnimation(UIButton.HoverAnimTypes.COLOR_CHANGE);

		if(willAddToScene)
			scene.UIManager.AddButton(button);

		return button;
	}

	public static UIScroller AddScroller(Transform scrollRoot, float localMinPos, float localMaxPos, UIScroller.ScrollTypes sType, UIScroller.OnVelocityZero onStopDeleg = null)
	{
		if(scrollRoot == null || SceneManager.Instance == null)
			return null;
		
		Scene scene = SceneManager.Instance.CurrentScene;
		if(scene == null || scene.UIManager == null)
			return null;

		// Gives the scroll root a BoxCollider2D if it lacks one, before UIScroller is built on it.
		if(scrollRoot.GetComponent<BoxCollider2D>() == null)
			scrollRoot.gameObject.AddComponent<BoxCollider2D>();
		
		UIScroller scroller = new UIScroller(scrollRoot, localMinPos, localMaxPos, sType, onStopDeleg);
		// Registered as an element; AddUIElement also puts it in the button list if UIScroller is
		// a UIButton.
		scene.UIManager.AddUIElement(scroller);

		return scroller;
	}

	public static UIScroller AddScroller(Transform scrollRoot, Transform[] contents, UIScroller.ScrollTypes sType, UIScroller.OnVelocityZero onStopDeleg = null)
	{
		if(scrollRoot == null || SceneManager.Instance == null)
			return null;
		
		Scene scene = SceneManager.Instance.CurrentScene;
		if(scene == null || scene.UIManager == null)
			return null;
		
		if(scrollRoot.GetComponent<BoxCollider2D>() == null)
			scrollRoot.gameObject.AddComponent<BoxCollider2D>();
		
		UIScroller scroller = new UIScroller(scrollRoot, contents, sType, 0, onStopDeleg);
		scene.UIManager.AddUIElement(scroller);
		
		return scroller;
	}

	public static UIButton AddExternalLinkButton(Transform buttonRoot, UIButton.ButtonDelegate onSuccess)
	{
		if(buttonRoot == null || SceneManager.Instance == null)
			return null;
		
		Scene scene = SceneManager.Instance.CurrentScene;
		if(scene == null || scene.UIManager == null)
			return null;
		
		// TRANSITION_OUT_APP makes UIManager start its one-second tap cooldown after a successful
		// press.
		UIButton button = new UIButton(buttonRoot, UIButton.ButtonTypes.TRANSITION_OUT_APP, onSuccess);
		button.SetAnimation(UIButton.HoverAnimTypes.COLOR_CHANGE);
		
		scene.UIManager.AddButton(button);

		return button;
	}

	public static void AddUIElement(Transform elementRoot)
	{
		if(elementRoot == null || SceneManager.Instance == null)
			return;
		
		Scene scene = SceneManager.Instance.CurrentScene;
		if(scene == null || scene.UIManager == null)
			return;
		
		// Built with no collider; the element is registered but not returned to the caller.
		UIElement element = new UIElement(elementRoot, null);
		scene.UIManager.AddUIElement(element);
	}
	
	public static UIToggleButton AddToggleButton(Transform buttonRoot, Sprite onSprite, Sprite offSprite, bool isTurnedOn, UIButton.ButtonDelegate onValueChange)
	{
		if(buttonRoot == null || SceneManager.Instance == null)
			return null;
		
		Scene scene = SceneManager.Instance.CurrentScene;
		if(scene == null || scene.UIManager == null)
			return null;
		
		UIToggleButton button = new UIToggleButton(buttonRoot, onSprite, offSprite, isTurnedOn, onValueChange);
		button.SetAnimation(UIButton.HoverAnimTypes.COLOR_CHANGE);
		
		// Registered through AddButton only, so the toggle is in the button list but not the
		// element list.
		scene.UIManager.AddButton(button);

		return button;
	}

	public static GameObject CreateDefaultTextObject(string text)
	{
		GameObject elementRoot = new GameObject("Text Root");
		if(elementRoot != null)
		{
			TextMesh textMesh = elementRoot.AddComponent<TextMesh>();
			if(textMesh != null)
			{
				textMesh.text = text;
				textMesh.characterSize = 34;
				textMesh.anchor = TextAnchor.MiddleCenter;
				textMesh.alignment = TextAlignment.Center;
				textMesh.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
			}
			
			// TextMesh brings a MeshRenderer with it, which is why GetComponent finds one here.
			MeshRenderer rend = elementRoot.GetComponent<MeshRenderer>();
			if(rend != null)
			{
				rend.castShadows = false;
				rend.receiveShadows = false;
				rend.material = (Material)Resources.GetBuiltinResource(typeof(Material), "Arial.ttf");
			}
		}
		
		return elementRoot;
	}

	public static void PositionOnScreen(GameObject toPosition, ScreenPosition sPos)
	{
		if(toPosition != null)
		{
			PositionOnScreen(toPosition.transform, sPos);
		}
	}
	public static void PositionForAdTop(Transform adBanner)
	{
		if(adBanner != null)
		{
			Vector2 UIpos = Vector2.zero;
			
			UIpos.x = ScreenWidth * 0.5f;
			UIpos.y = ScreenHeight;
			
			Vector3 worldPos = ScreenToWorldPos(UIpos);
			// Top centre: x at half width maps to world x 0 and y at full height to world y
			// ScreenHeight/2, with z pushed to -5.
			worldPos.z = -5;
			adBanner.position = worldPos;
		}
	}
	public static void PositionOnScreen(Transform toPosition, ScreenPosition sPos)
	{
		if(toPosition != null)
		{
			Vector2 UIpos = Vector2.zero;
			
			// The top and middle rows (values 1 to 6) get a y, while the bottom row keeps y 0.
			// With ads on, the top edge drops by 125 times the aspect scale, and the middle row
			// uses half of that lowered height.
			if(sPos <= ScreenPosition.MIDDLE_RIGHT)
			{
				if (GameParam.IsAdsOn)
				{
					UIpos.y = ScreenHeight - 125 * Main.Instance.AspectScale.x;
				}
				else
				{
					UIpos.y = ScreenHeight;
				}

				if(sPos >= ScreenPosition.MIDDLE_LEFT)
					UIpos.y *= 0.5f;
			}
			
			// The column comes from the value: multiples of 3 (3, 6, 9) go right, values one below
			// a multiple (2, 5, 8) go to the centre, and the rest (1, 4, 7) keep x 0.
			// MIDDLE_CENTER = 5 gives x = ScreenWidth/2.
			if((int)sPos % 3 == 0)
			{
				UIpos.x = ScreenWidth;
			}
			else if(((int)sPos + 1) % 3 == 0)
			{
				UIpos.x = ScreenWidth*0.5f;
			}
			
			// ScreenToWorldPos returns z 0, so this also resets the object's z.
			toPosition.position = ScreenToWorldPos(UIpos);
		}
	}

	public static void AutoPositionOnScreen(GameObject root)
	{
		if(root == null)
			return;

		AutoPositionOnScreen(root.transform);
	}

	public static void AutoPositionOnScreen(Transform root)
	{
		if(root == null)
			return;
		
		foreach(ScreenPosition pos in System.Enum.GetValues(typeof(ScreenPosition)))
		{
			// Looks for a child named exactly like each enum value, such as UPPER_LEFT, and
			// anchors each one found.
			Transform temp = root.FindChild(pos.ToString());
			if(temp != null)
			{
				PositionOnScreen(temp, pos);
			}
		}
	}
	
	public static Vector2 WorldToScreenPos(Vector3 worldPosition)
	{
		Vector2 screenPos = Vector2.zero;

		// Shifts camera-centred world coordinates so that the bottom-left is the origin. With
		// ScreenWidth 20 and ScreenHeight 10, world (0,0) becomes (10,5), and ScreenToWorldPos
		// reverses it.
		screenPos.x = worldPosition.x + 0.5f * ScreenWidth;
		screenPos.y = worldPosition.y + 0.5f * ScreenHeight;

		return screenPos;
	}
	
	public static Vector3 ScreenToWorldPos(Vector2 screenPosition)
	{
		Vector3 worldPos = Vector3.zero;
		
		worldPos.x = screenPosition.x - 0.5f * ScreenWidth;
		worldPos.y = screenPosition.y - 0.5f * ScreenHeight;

		return worldPos;
	}
	
	public static Vector2 WorldToScreenPos(float x, float y)
	{
		Vector2 screenPos = Vector2.zero;
		
		screenPos.x = x + 0.5f * ScreenWidth;
		screenPos.y = y + 0.5f * ScreenHeight;
		
		return screenPos;
	}
	
	public static Vector3 ScreenToWorldPos(float x, float y)
	{
		Vector3 worldPos = Vector3.zero;
		
		worldPos.x = x - 0.5f * ScreenWidth;
		worldPos.y = y - 0.5f * ScreenHeight;
		
		return worldPos;
	}

	public static bool WillHitUIElement()
	{
		if(SceneManager.Instance == null)
			return false;
		
		Scene scene = SceneManager.Instance.CurrentScene;
		if(scene == null || scene.UIManager == null)
			return false;
		
		// False when there is no current scene or UIManager; otherwise the scene's manager
		// decides.
		return scene.UIManager.WillHitUIElement();
	}

	public static bool WillHitUIElement(Vector2 screenPos)
	{
		if(SceneManager.Instance == null)
			return false;

		Scene scene = SceneManager.Instance.CurrentScene;
		if(scene == null || scene.UIManager == null)
			return false;

		return scene.UIManager.WillHitUIElement(screenPos);
	}

	public static void SetButtonPressSuccessDelegate(UIManager.OnButtonPressSuccess deleg)
	{
		// Replaces the single static callback that every UIManager fires on a successful press.
		UIManager.SetButtonSuccessDelegate(deleg);
	}
}
