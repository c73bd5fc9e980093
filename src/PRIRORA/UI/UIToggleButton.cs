/*
 * A button that flips between an on sprite and an off sprite on each release, keeping the
 * inherited default and pressed sprites in step with that state.
 */
using UnityEngine;

namespace PRIRORA.UI
{
	public class UIToggleButton : UIButton
	{
		private Sprite m_onSprite        = null;
		private Sprite m_offSprite       = null;
		private Sprite m_pressedOnSprite = null;
		private Sprite m_pressedOffSprite= null;
		private bool m_hasPressedSprites = false;
		protected bool m_isToggled       = false;
		public UIToggleButton (Transform trans, Sprite onSprite, Sprite offSprite, bool isTurnedOn,
		                       ButtonDelegate onValueChange)
		:base(trans, onValueChange)
		{
			this._Initialize(trans, onSprite, offSprite, isTurnedOn);
		}

		#region getter/setter
		public bool IsTurnedOn
		{
			get{ return m_isToggled; }
		}
		/// <summary>
		/// Until this is called, toggling leaves the inherited pressed sprite unchanged; after it,
		/// each toggle swaps the pressed sprite as well. The shown sprite and the default sprite
		/// are reset to match the current state.
		/// </summary>
		public void SetPressedSprites(Sprite onPress, Sprite offPress)
		{
			m_pressedOnSprite = onPress;
			m_pressedOffSprite= offPress;
			m_hasPressedSprites = true;
			if(m_isToggled)
			{
				m_renderer.sprite = m_onSprite;
				m_defaultSprite = m_onSprite;
				m_pressedSprite = m_pressedOnSprite;
			}
			else
			{
				m_renderer.sprite = m_offSprite;
				m_defaultSprite = m_offSprite;
				m_pressedSprite = m_pressedOffSprite;
			}
		}
		#endregion
		#region private methods
		private void _Initialize(Transform trans, Sprite onSprite, Sprite offSprite, bool isTurnedOn)
		{
			if(trans == null)
			{
				return;
			}
			m_onSprite = onSprite;
			m_offSprite = offSprite;
			m_isToggled = isTurnedOn;
			// The sprite renderer is looked up here and given the sprite for the starting state.
			m_renderer = trans.GetComponent<SpriteRenderer>();
			if(m_isToggled)
			{
				m_renderer.sprite = m_onSprite;
				m_defaultSprite = m_onSprite;
			}
			else
			{
				m_renderer.sprite = m_offSprite;
				m_defaultSprite = m_offSprite;
			}
		}
		private void _Toggle()
		{
			// Without a renderer, the state is not flipped either.
			if(m_renderer == null)
			{
				return;
			}
			m_isToggled = !m_isToggled;
			if(m_isToggled)
			{
				m_renderer.sprite = m_onSprite;
				m_defaultSprite = m_onSprite;
				if(m_hasPressedSprites)
					m_pressedSprite = m_pressedOnSprite;
			}
			else
			{
				m_renderer.sprite = m_offSprite;
				m_defaultSprite = m_offSprite;
				if(m_hasPressedSprites)
					m_pressedSprite = m_pressedOffSprite;
			}
		}
		#endregion
		protected override void _OnButtonUp ()
		{
			// The state flips before the base handling runs, so that handling already sees the new
			// value in IsTurnedOn.
			this._Toggle();
			base._OnButtonUp ();
		}
	}
}
