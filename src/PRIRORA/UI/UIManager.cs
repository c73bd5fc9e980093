/*
 * Routes single-finger touch input to registered UI buttons, and answers whether a screen point
 * lands on registered UI. Each frame _UpdateInternal ticks every listed button and element. Unless
 * input is disabled or cooling down, it then follows one touch through Began, Moved and Ended.
 * That touch presses, hover-tracks, and then succeeds or cancels the button that GetButton picked.
 * The pressed button and its finger id persist between frames in m_currButton and m_fingerID.
 * _Initialize must run first, because it creates both lists and fetches the UI camera that
 * Finalize and the Add methods depend on.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace PRIRORA.UI
{
	public class UIManager : Manager
	{
		/// <summary>
		/// Seconds of summed dt during which taps are ignored after a successful press on a
		/// TRANSITION_OUT_APP button.
		/// </summary>
		const float TAP_TIME_OUT = 1.0f;
		
		private bool m_isActive = true;
		private Camera m_camera;
		public List<UIElement> m_activeUIElements;
		public List<UIButton> m_activeUIButtons;
		private UIButton m_currButton;
		private float m_timePassed;
		/// <summary>
		/// -1 means no finger owns a press.
		/// </summary>
		private int m_fingerID = -1;
		
		public UIManager()
		{
		}

		protected override void _Initialize(params object[] param)
		{
			_InitalizeInternal();
		}

		protected override void _Update(float dt)
		{
			_UpdateInternal(dt);
		}

		protected override void _Dispose()
		{
			base._Dispose();
			
			m_currButton = null;
			m_camera = null;
		}

		protected override bool _HasInitialized()
		{
			// Stays false while no UICamera was found or before _InitalizeInternal has created
			// both lists.
			if(m_camera == null)
				return false;
			if(m_activeUIElements == null || m_activeUIButtons == null)
				return false;
			
			return true;
		}

		private void _InitalizeInternal()
		{
			// Starting at the timeout lets the first frame accept touches instead of waiting a
			// second.
			m_timePassed = TAP_TIME_OUT;
			
			m_activeUIElements = new List<UIElement>();
			m_activeUIButtons = new List<UIButton>();
			
			if(UICamera.Instance != null)
			{
				m_camera = UICamera.Instance.camera;
			}
			else
			{
				Debug.LogError("UICamera Instance not found");
			}

		}

		private void _UpdateInternal(float dt)
		{
			if(m_activeUIButtons != null)
			{
				foreach(var button in m_activeUIButtons)
				{
					button.Update(dt);
				}
			}
			
			if(m_activeUIElements != null)
			{
				foreach(var element in m_activeUIElements)
				{
					element.Update(dt);
				}
			}

			// Buttons and elements above keep updating even while input handling is switched off.
			if(!m_isActive)
				return;
			
			// Cooldown: once m_timePassed is reset to 0, touches are skipped until the dt values
			// sum to 1 second, about 63 frames of 0.016. A missing camera also parks the manager
			// here.
			if(m_timePassed < TAP_TIME_OUT || m_camera == null)
			{
				m_timePassed += dt;
				return;
			}
			
			// Only exactly one touch is handled. Two or more touches leave any current press
			// untouched, and zero touches cancel it.
			if(TapHandler.TouchCount == 1)
			{
				TapHandler.Touch touch = TapHandler.GetTouch(0);
				
				// A different finger taking over cancels the earlier finger's press, so a press
				// only completes for the finger that began it.
				if(m_currButton != null && m_fingerID != touch.fingerId)
				{
					m_currButton.NotifyButtonPressCanceled();
					m_currButton = null;
					m_fingerID = -1;
				}
				
				switch(touch.phase)
				{
				case TouchPhase.Began:
					{
						// Null when nothing is hit or a non-button element covers the point; the
						// finger id is recorded either way.
						m_currButton = GetButton(touch.position);
						m_fingerID = touch.fingerId;
						
						if(m_currButton != null)
							m_currButton.NotifyButtonDown();
						
						break;
					}
				case TouchPhase.Moved:
					{
						if(m_currButton != null)
						{
							// Tells the button whether the dragged finger is still over it.
							m_currButton.NotifyButtonDownIsHovering(m_currButton.IsHit(UILib.ScreenToWorldPos(touch.position)));
						}
						
						break;
					}
				case TouchPhase.Ended:
					{
						// Success needs the release point to still lie on the pressed button;
						// otherwise the branch below cancels the press.
						if(m_currButton != null && m_currButton.IsHit(UILib.ScreenToWorldPos(touch.position)))
						{
							// The static callback fires before the button's own success handling,
							// for successful presses in every manager.
							if(m_bpsDeleg != null)
								m_bpsDeleg();

							m_currButton.NotifyButtonPressSuccess();
							if(m_currButton != null && m_currButton.CurrentType == UIButton.ButtonTypes.TRANSITION_OUT_APP)
							{
								// Starts the cooldown, so further taps are ignored for
								// TAP_TIME_OUT seconds.
								m_timePassed = 0.0f;
							}

							m_currButton = null;
							m_fingerID = -1;
						}
						else if(m_currButton != null)
						{
							m_currButton.NotifyButtonPressCanceled();
							m_currButton = null;
							m_fingerID = -1;
						}
						
						break;
					}
					
				}
			}
			else if(TapHandler.TouchCount == 0 && m_currButton != null)
			{
				m_currButton.NotifyButtonPressCanceled();
				m_currButton = null;
			}
		}

		public bool IsActive { get{ return m_isActive; } set{ m_isActive = value; } }
		
		public void ClearCurrentButton()
		{
			if(m_currButton != null)
			{
				m_currButton.NotifyButtonPressCanceled();
				m_currButton = null;
			}
		}

		public delegate void OnButtonPressSuccess();
		/// <summary>
		/// Static, so one delegate is shared by every UIManager, and setting it replaces the
		/// previous one.
		/// </summary>
		static OnButtonPressSuccess m_bpsDeleg = null;
		public static void SetButtonSuccessDelegate(OnButtonPressSuccess deleg)
		{
			m_bpsDeleg = deleg;
		}

		public bool WillHitUIElement()
		{
			// Only the first touch found in its Began phase is tested.
			for(int i=0; i<TapHandler.TouchCount; ++i)
			{
				if(TapHandler.GetTouch(i).phase == TouchPhase.Began)
					return WillHitUIElement(TapHandler.GetTouch(i).position);
			}
			return false;
		}

		/// <summary>
		/// Unlike GetButton, this also counts disabled buttons and converts through
		/// UILib.ScreenToWorldPos rather than the camera.
		/// </summary>
		public bool WillHitUIElement(Vector2 screenPos)
		{
			Vector2 worldPos = UILib.ScreenToWorldPos(screenPos);

			foreach(var element in m_activeUIElements)
			{
				if(element != null && element.IsHit(worldPos) && element.IsGameObjectActiveInHeirarchy)
				{
					return true;
				}
			}
			
			foreach(var button in m_activeUIButtons)
			{
				if(button != null && button.IsHit(worldPos) && button.IsGameObjectActiveInHeirarchy)
				{
					return true;
				}
			}

			return false;
		}

		public void Finalize(GameObject sceneRootObj)
		{
			// Walks the root and its active descendants. Each one on the UI layer with a
			// BoxCollider2D is wrapped as a plain UIElement. The element list must already exist
			// from initialization.
			Transform[] subObjs = sceneRootObj.GetComponentsInChildren<Transform>();
			if(subObjs != null)
			{
				foreach(var subObj in subObjs)
				{
					if(subObj == null || subObj.gameObject == null)
						continue;

					if(subObj.gameObject.layer != LayerMask.NameToLayer("UI"))
						continue;
					
					BoxCollider2D box = subObj.gameObject.GetComponent<BoxCollider2D>();
					if(box == null)
						continue;
					
					UIElement element = new UIElement(subObj, box);
					if(element.transform != null)
						m_activeUIElements.Add(element);
				}
			}
		}

		public void AddButton(UIButton button)
		{
			// Null is ignored and a button already listed is not added again.
			if(m_activeUIButtons != null && button != null && !m_activeUIButtons.Contains(button))
			{
				m_activeUIButtons.Add(button);
			}
		}

		public void RemoveButton(UIButton button)
		{
			if(m_activeUIButtons != null && button != null && m_activeUIButtons.Contains(button))
			{
				m_activeUIButtons.Remove(button);
			}
		}

		public void AddUIElement(UIElement element)
		{
			if(element == null)
				return;

			// A button goes into both lists. GetButton skips UIButton entries when it looks for
			// blocking elements, so a button cannot block itself.
			if(element is UIButton)
			{
				AddButton((UIButton)element);
			}

			if(m_activeUIElements != null)
			{
				m_activeUIElements.Add(element);
			}
		}

		/// <summary>
		/// Returns the hit button whose center is closest to the touch, or null when any hit
		/// element that is not a button covers the point; this check runs for each hit button.
		/// </summary>
		public UIButton GetButton(Vector2 position)
		{
			UIButton retVal = null;
			
			if (m_camera == null)
				return null;
			
			// Converts through the UI camera, unlike the hover and release checks, which use
			// UILib.ScreenToWorldPos.
			Vector2 UIpos = m_camera.ScreenToWorldPoint(position);
			
			foreach(var button in m_activeUIButtons)
			{
				if(button != null && button.IsEnabled && button.IsHit(UIpos) && button.IsGameObjectActiveInHeirarchy)
				{
					foreach(var element in m_activeUIElements)
					{
						if(element != null && !(element is UIButton) && element.IsHit(UIpos) && element.IsGameObjectActiveInHeirarchy)
						{
							return null;
						}
					}
					
					if(retVal != null)
					{
						// The nearest centre wins among overlapping hits. Distances of 2.0 to the
						// earlier pick and 0.5 to this button switch the pick; equal distances
						// keep the earlier one.
						float firstDist = Vector2.Distance(UIpos, retVal.Center);
						float secondDist = Vector2.Distance(UIpos, button.Center);
						if(secondDist < firstDist)
						{
							retVal = button;
						}
					}
					else
					{
						retVal = button;
					}
				}
			}
			
			return retVal;
		}
	}
}
