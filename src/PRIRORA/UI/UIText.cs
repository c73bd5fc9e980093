/*
 * Shows a string on the transform's TextMesh or, if it has none, its TextMeshPro, optionally
 * revealing it one character at a time. SetText writes the text and wraps TextMesh text at spaces
 * so it fits inside the element's Right edge. In typewriter mode it then stores the wrapped result
 * as the target and clears the display. Each Update adds one more character of the target, and
 * SkipAnimation shows all of it at once.
 */
using UnityEngine;

namespace PRIRORA.UI
{
	public class UIText : UIElement
	{
		public enum AnimType
		{
			TYPE_WRITER,
			NONE
		}

		/// <summary>
		/// Seconds per character at SpeedFactor 1; a larger SpeedFactor shortens it.
		/// </summary>
		private const float ANIM_SPEED   = .01f;
		private float m_animTimer        = 0f;
		private int m_currCharIndex      = 0;
		private AnimType m_currAnim      = AnimType.NONE;
		private string m_targetText      = string.Empty;
		private float m_speedFactor      = 1f;
		private TextMesh m_tMesh;
		private TMPro.TextMeshPro m_tMeshPro;
		public UIText (Transform trans, AnimType aType= AnimType.NONE)
			:base(trans)
		{
			this._Initialize(trans);
			m_currAnim = aType;
		}
		#region getter/setter
		public string text {
			get { 
				if(m_tMesh != null)
				{
					return m_tMesh.text;
				}
				if(m_tMeshPro != null)
				{
					return m_tMeshPro.text;
				}
				return string.Empty;
			}
			set { this.SetText(value); }
		}
		public bool IsAnimationDone {
			get { 
				if(m_tMesh != null)
				{
					return m_tMesh.text.Length == m_targetText.Length;
				}
				if(m_tMeshPro != null)
				{
					return m_tMeshPro.text.Length == m_targetText.Length;
				}
				return true;
			}
		}
		public float SpeedFactor
		{
			set{m_speedFactor = value;}
		}
		#endregion
		#region public methods
		public void SetText (string newText)
		{
			if(m_tMesh!=null)
			{
				m_tMesh.text = newText;
			}
			if(m_tMeshPro != null)
			{
				m_tMeshPro.text = newText;
			}
			this._WrapText();
			if(m_currAnim == AnimType.TYPE_WRITER)
			{
				if(m_tMesh!=null)
				{
					// The target is taken after wrapping, so the inserted line breaks appear as
					// the text types out.
					m_targetText = m_tMesh.text;
					m_tMesh.text = string.Empty;
				}
				if(m_tMeshPro != null)
				{
					m_targetText = m_tMeshPro.text;
					m_tMeshPro.text = string.Empty;
				}
				m_animTimer = 0;
				m_currCharIndex = 0;
			}
		}
		public void SkipAnimation()
		{
			switch(m_currAnim)
			{
				case AnimType.TYPE_WRITER:
					if(m_tMesh!=null)
					{
						m_tMesh.text = m_targetText;
					}
					if(m_tMeshPro!=null)
					{
						m_tMeshPro.text = m_targetText;
					}
					break;
			}
		}
		#endregion
		public override void Update (float dt)
		{
			switch(m_currAnim)
			{
				case AnimType.TYPE_WRITER:
					if(this.IsAnimationDone || m_currCharIndex >= m_targetText.Length)
					{
						return;
					}
					
					m_animTimer += dt*m_speedFactor;
					// At most one character is added per Update, and only one interval is
					// subtracted: at dt 0.016 the timer goes 0.016, 0.006, 0.022, 0.012, adding a
					// character every frame, so frames longer than the interval still reveal only
					// one character each.
					if(m_animTimer > ANIM_SPEED)
					{
						m_animTimer -= ANIM_SPEED;
						++m_currCharIndex;
						if(m_tMesh!=null)
						{
							m_tMesh.text = m_targetText.Substring(0, m_currCharIndex);
						}
						if(m_tMeshPro!=null)
						{
							m_tMeshPro.text = m_targetText.Substring(0, m_currCharIndex);
						}
					}

					
					break;
			}
		}
		#region private methods
		private void _Initialize(Transform trans)
		{
			if(trans == null)
			{
				return;
			}
			// TextMesh is preferred, and TextMeshPro is looked up only when no TextMesh is found.
			// With neither, the text getter returns empty and IsAnimationDone returns true.
			m_tMesh = trans.GetComponent<TextMesh>();
			if(m_tMesh == null)
			{
				m_tMeshPro = trans.GetComponent<TMPro.TextMeshPro>();
				if(m_tMeshPro == null)
				{
					Debug.LogWarning("UIText requires a TextMesh/Pro component");
					return;
				}
			}
		}
		private void _WrapText()
		{
			if(m_tMesh==null)
			{
				return;
			}
			string targetStr = m_tMesh.text;
			string tempStr = string.Empty;
			// Each space triggers a measurement of the text so far. If the rendered bounds reach
			// past Right, the last space before the current word becomes a newline, which moves
			// the overflowing word onto a new line.
			for(int a = 0; a < targetStr.Length; a++)
			{
				string newStr = tempStr + targetStr[a];
				if(targetStr[a] == ' ')
				{
					m_tMesh.text = newStr;
					if(m_tMesh.renderer.bounds.max.x > this.Right)
					{
						int i = tempStr.LastIndexOf(" ");
						if(i != -1)
						{
							tempStr = tempStr.Substring(0, i) + "\n" + tempStr.Substring(i+1);
						}
					}
					tempStr += " ";
				}
				else
				{
					tempStr += targetStr[a];
				}
			}
			
			m_tMesh.text = tempStr;
			// The last word has no trailing space, so it is checked once more after the loop.
			if(m_tMesh.renderer.bounds.max.x > this.Right)
			{
				int i = tempStr.LastIndexOf(" ");
				if(i > 0)
				{
					m_tMesh.text = tempStr.Substring(0, i) + "\n" + tempStr.Substring(i+1);
				}
				else
				{
					m_tMesh.text = tempStr;
				}
			}
		}
		#endregion
	}
}
