/*
 * Drag-scrolls a root transform along one axis, with fling momentum and a pull-back into a range
 * of local positions from m_minPos to m_maxPos. While one touch that began on the element is held,
 * Update moves the root with the finger in screen pixels and builds a velocity from the finger's
 * latest move. With no touches that velocity decays each frame, and a root outside the range is
 * pulled back and then snapped to the nearer bound. The contents constructor parents the contents
 * under the root, spaces them evenly along the axis and derives the range from their count, while
 * the other constructor takes the range directly. PositionPercentage maps the root's place in the
 * range to 0..1 and back, which is how UIScrollerButton reads and drives it.
 */
using UnityEngine;

namespace PRIRORA.UI
{
	public class UIScroller : UIElement
	{
		private const float DEFAULT_SPACING  = 116.0f; 
		private const float SCROLL_SPEED     = 21.0f;
		private const float RESIDUAL_SPEED   = 3.0f;	// the higher, the faster the scroller slows down
		private const float MINIMUM_SPEED    = 2.0f;
		private const float AUTOCENTER_DURATION = 0.1f;
		private const float SWIPE_THRESHOLD    = 20.0f;

		public delegate void OnVelocityZero();

		public enum ScrollTypes
		{
			LEFT_TO_RIGHT,
			RIGHT_TO_LEFT,
			BOTTOM_TO_TOP,
			TOP_TO_BOTTOM
		}

		/// <summary>
		/// Distance between consecutive contents. _Initialize replaces this start value with
		/// DEFAULT_SPACING, and setting ItemSpacing re-lays out the contents and recomputes the
		/// range.
		/// </summary>
		private float m_spacing                   = 150.0f;
		private float m_minPos                    = 0.0f;
		private float m_maxPos                    = 0.0f;
		/// <summary>
		/// Touch offset from the screen centre on the scroll axis at the last frame that counted;
		/// the fling velocity is the finger's offset from this.
		/// </summary>
		private float m_basisTouchPos             = 0.0f;
		private float m_initScrollPos             = 0.0f;
		private float m_velocity                  = 0.0f;
		private Vector2 m_initScreenPos           = Vector2.zero;
		private Vector3 m_initRootPos             = Vector3.zero;
		private Transform m_scrollRoot            = null;
		private Transform[] m_contents            = null;
		private bool m_isActive                   = false;
		/// <summary>
		/// Set while the idle branch pulls the root back into range; it makes _MoveScroller clamp
		/// to the bounds, and it triggers the snap to the nearer bound once the root is inside.
		/// </summary>
		private bool m_isFromAutoCenter           = false;
		private ScrollTypes m_scrollType          = ScrollTypes.LEFT_TO_RIGHT;


		/// <summary>
		/// Drag time and summed absolute root movement since the touch began; their ratio is the
		/// drag speed that is checked against 2000 per second.
		/// </summary>
		private float m_swipeTimer                = 0;
		private float m_diffTotal                 = 0;
		private int m_maxSize                     = 0;
		private OnVelocityZero m_deleg;

		/// <summary>
		/// Takes the range directly and leaves m_contents null, so _SetSpacing, MaxSize and
		/// ItemSpacing do nothing here, and m_initRootPos stays at zero.
		/// </summary>
		public UIScroller (Transform root, float localMinPos, float localMaxPos, ScrollTypes sType, OnVelocityZero deleg = null)
			:base(root)
		{
			m_scrollRoot = root;
			m_minPos  = localMinPos;
			m_maxPos  = localMaxPos;
			m_scrollType = sType;
			m_deleg      = deleg;
		}
		/// <summary>
		/// A maxSize below 1 makes the range span all contents.
		/// </summary>
		public UIScroller(Transform root, Transform[] contents, ScrollTypes sType, int maxSize = 0, OnVelocityZero deleg = null)
			:base(root)
		{
			this._Initialize(root, contents, sType, maxSize);
			m_deleg = deleg;
		}
		/// <summary>
		/// No touches runs the decay and pull-back, exactly one touch runs dragging, and two or
		/// more touches leave the scroller as it is.
		/// </summary>
		public override void Update (float dt)
		{
			if(TapHandler.TouchCount == 0)
			{
				// auto center
				if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
				{
					if(m_scrollRoot.transform.localPosition.x < m_minPos)
					{
						// Velocity is a fraction of the overshoot, so the pull eases as the root
						// nears the bound: an overshoot of 136 at dt 0.016 gives 136*3*0.016 =
						// 6.528 per frame before the decay below.
						m_velocity =  m_minPos - m_scrollRoot.transform.localPosition.x;
						m_velocity*= RESIDUAL_SPEED*dt;
						m_isFromAutoCenter = true;
					}
					else if(m_scrollRoot.transform.localPosition.x > m_maxPos)
					{
						m_velocity = m_maxPos - m_scrollRoot.transform.localPosition.x;
						m_velocity*= RESIDUAL_SPEED*dt;
						m_isFromAutoCenter = true;
					}
					else if(m_isFromAutoCenter)
					{
						Vector3 tempP = m_scrollRoot.transform.localPosition;
						// Back inside the range, the root snaps to whichever bound is nearer and
						// auto-centering ends; with range -464..0, x = -460 snaps to -464 and x =
						// -2 snaps to 0.
						if(Mathf.Abs(m_minPos - m_scrollRoot.transform.localPosition.x) < Mathf.Abs(m_scrollRoot.transform.localPosition.x - m_maxPos))
						{
							if(m_scrollRoot.transform.localPosition.x > m_minPos)
							{
								tempP.x = m_minPos;
								m_velocity = 0;
								m_isFromAutoCenter = false;
							}
						}
						else if(m_scrollRoot.transform.localPosition.x < m_maxPos)
						{
							tempP.x = m_maxPos;
							m_velocity = 0;
							m_isFromAutoCenter = false;
						}
						m_scrollRoot.transform.localPosition = tempP;
					}
				}
				else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
				{
					// Same pull-back and snap as the horizontal branch, on y.
					if(m_scrollRoot.transform.localPosition.y < m_minPos)
					{
						m_velocity =  m_minPos - m_scrollRoot.transform.localPosition.y;
						m_velocity*= RESIDUAL_SPEED*dt;
						m_isFromAutoCenter = true;
					}
					else if(m_scrollRoot.transform.localPosition.y > m_maxPos)
					{
						m_velocity = m_maxPos - m_scrollRoot.transform.localPosition.y;
						m_velocity*= RESIDUAL_SPEED*dt;
						m_isFromAutoCenter = true;
					}
					else if(m_isFromAutoCenter)
					{
						Vector3 tempP = m_scrollRoot.transform.localPosition;
						if(Mathf.Abs(m_minPos - m_scrollRoot.transform.localPosition.y) < Mathf.Abs(m_scrollRoot.transform.localPosition.y - m_maxPos))
						{
							if(m_scrollRoot.transform.localPosition.y > m_minPos)
							{
								tempP.y = m_minPos;
								m_velocity = 0;
								m_isFromAutoCenter = false;
							}
						}
						else if(m_scrollRoot.transform.localPosition.y < m_maxPos)
						{
							tempP.y = m_maxPos;
							m_velocity = 0;
							m_isFromAutoCenter = false;
						}
						m_scrollRoot.transform.localPosition = tempP;
					}
				}
				
				// Lerp toward zero by dt*3 removes that fraction of the velocity each frame (6.528
				// becomes about 6.21 at dt 0.016), and then the root moves by what remains.
				m_velocity = Mathf.Lerp(m_velocity, 0, dt*RESIDUAL_SPEED);
				_MoveScroller();
				
				// The delegate fires on every idle frame whose speed is under MINIMUM_SPEED, not
				// only on the frame the scroller comes to rest.
				if(Mathf.Abs(m_velocity) < MINIMUM_SPEED)
				{
					_OnVelocityZero();
					m_velocity = 0;
				}
			}
			else if(TapHandler.TouchCount == 1)
			{
				// Clearing this stops _MoveScroller clamping to the bounds while the finger drags.
				m_isFromAutoCenter = false;

				TapHandler.Touch touch = TapHandler.GetTouch(0);
				// Touch offset from the screen centre along the scroll axis; only differences of
				// it are used, so the centre cancels out.
				float mySide = 0;
				if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
				{
					mySide = touch.position.x - 0.5f*Screen.width;
				}
				else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
				{
					mySide = touch.position.y - 0.5f*Screen.height;
				}

				if(touch.phase == TouchPhase.Began)
				{
					// NOTE: this only works when UIScroller is first on the hierarchy
					Vector3 oldP = transform.position;
					// The hit test runs with the element moved to its starting place, so the touch
					// area does not travel with the scrolled content. The real position is
					// restored on both paths.
					transform.position = m_initRootPos;
					if(!IsHit(UILib.ScreenToWorldPos(touch.position)))
					{
						m_isActive = false;
						transform.position = oldP;
						return;
					}
					transform.position = oldP;

					m_basisTouchPos = mySide;
					m_initScreenPos = touch.position;

					if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
					{
						m_initScrollPos = m_scrollRoot.position.x;
					}
					else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
					{
						m_initScrollPos = m_scrollRoot.position.y;
					}
					m_isActive = true;

					m_swipeTimer = 0;
					m_diffTotal  = 0;
				}
				else if(m_isActive)
				{   
					if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
					{
						Vector3 newPos = m_scrollRoot.position;
						float newScroll = m_initScrollPos;
						if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
						{
							// Root position is the start position plus how far the finger has
							// moved since it went down, in screen pixels: a finger that started at
							// 400 and is now at 460 puts the root 60 past m_initScrollPos.
							newScroll += mySide - (m_initScreenPos.x - 0.5f*Screen.width);
							m_diffTotal += Mathf.Abs(newPos.x - newScroll);
							newPos.x   = newScroll;
						}
						else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
						{
							newScroll += mySide - (m_initScreenPos.y - 0.5f*Screen.height);
							m_diffTotal += Mathf.Abs(newPos.y - newScroll);
							newPos.y   = newScroll;
						}
						m_swipeTimer += dt;
						m_scrollRoot.position = newPos;
						
						
						// Above 2000 units of root movement per second of drag, the frame returns
						// before the basis is updated and before the velocity step, so a fast drag
						// builds no fling momentum.
						if(m_diffTotal/m_swipeTimer > 2000.0f)
						{
							// not allowing swipe.
							return;
						}
						// Resetting the basis on each drag frame makes the velocity target zero
						// while the finger moves, so the root follows the finger rather than
						// coasting.
						m_basisTouchPos = mySide;
					}
				    
					// On phases other than Moved and Stationary, such as the touch ending, the
					// target is the finger's move since the last basis, and that becomes the fling
					// the idle branch decays: a 30 pixel move at dt 0.016 lerps 0 to 30*0.336 =
					// 10.08.
					m_velocity = Mathf.Lerp(m_velocity, mySide - m_basisTouchPos, dt*SCROLL_SPEED);
					_MoveScroller();
				    
				}
			}
		}
		#region getter/setter
		public ScrollTypes sType
		{
			get { return m_scrollType;}
		}
		/// <summary>
		/// Rebuilds the layout and the range; values below 1 fall back to the content count.
		/// </summary>
		public int MaxSize
		{
			set{m_maxSize = value;
				this._SetSpacing(m_maxSize);}
		}
		public float ItemSpacing
		{
			get { return m_spacing;}
			set {m_spacing = value;
				this._SetSpacing(m_maxSize);}
		}
		/// <summary>
		/// Returns the same local offset _SetSpacing gives content i; for example, i = 2 at spacing
		/// 116 with RIGHT_TO_LEFT gives (-232, 0, 0).
		/// </summary>
		public Vector3 GetPanelPosition(int i)
		{
			Vector3 pos = Vector3.zero;
			if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT)
			{
				pos = Vector3.right*i*m_spacing;
			}
			else if(m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
			{
				pos = Vector3.right*i*-m_spacing;
			}
			else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP)
			{
				pos = Vector3.up*i*m_spacing;
			}
			else if(m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
			{
				pos = Vector3.up*i*-m_spacing;
			}
			
			return pos;
		}
		public float MinPos {
			get { return m_minPos; }
			set { m_minPos = value; }
		}
		public float MaxPos {
			get { return m_maxPos; }
			set { m_maxPos = value; }
		}
		public bool IsActive{
			get { return m_isActive; }
		}
		public float PositionPercentage
		{
			get { 
				// inverse the perc, since LEFT_TO_RIGHT is actually starting at 0
				float perc = 0f;
				if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
				{
					// With range -464..0 and local x -116 this is 348/464 = 0.75, returned as 0.25
					// after inversion. An empty range with the root on its bound divides 0 by 0,
					// and the NaN check turns that into 0.
					perc = (m_scrollRoot.transform.localPosition.x - m_minPos)/(m_maxPos - m_minPos);
				}
				else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
				{
					perc = (m_scrollRoot.transform.localPosition.y - m_minPos)/(m_maxPos - m_minPos);
				}
				perc = Mathf.Clamp(perc, 0f, 1f);
				if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.BOTTOM_TO_TOP)
				{
					perc = 1f-perc;
				}
				return float.IsNaN(perc) ? 0f : perc;
			}
			set {
				// Setting stops any fling and places the root by the inverse of the getter, after
				// clamping to 0..1, so the value read back matches it.
				m_velocity = 0;
				float perc = value;
				perc = Mathf.Clamp(perc, 0f, 1f);
				if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.BOTTOM_TO_TOP)
				{
					perc = 1f-perc;
				}
				Vector3 newP = m_scrollRoot.transform.localPosition;
				if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
				{
					newP.x = perc*(m_maxPos - m_minPos) + m_minPos;
				}
				else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
				{
					newP.y = perc*(m_maxPos - m_minPos) + m_minPos;
				}
				m_scrollRoot.transform.localPosition = newP;
			}
		}
		#endregion
		#region private methods
		/// <summary>
		/// A null root leaves the scroller without a root or contents. The starting local position
		/// must be captured before _SetSpacing, because both bounds are measured from it.
		/// </summary>
		private void _Initialize (Transform scrollRoot, Transform[] contents, ScrollTypes sType
, int maxSize = 0)
		{
			if(scrollRoot == null)
			{
				return;
			}

			m_scrollType = sType;
			m_scrollRoot = scrollRoot;
			m_contents = contents;
			m_spacing = DEFAULT_SPACING;
			m_initRootPos = m_scrollRoot.localPosition;

			m_maxSize = maxSize;
			this._SetSpacing(m_maxSize);
		}
		/// <summary>
		/// maxSize below 1 means the content count. The far bound is (n-1)*spacing from the initial
		/// root, e.g. 5 items at 116 give 464. The near bound is the initial root.
		/// </summary>
		private void _SetSpacing(int maxSize = 0)
		{
			if(m_contents == null)
			{
				return;
			}
			if(maxSize < 1)
			{
				maxSize = m_contents.Length;
			}
			// LEFT_TO_RIGHT and BOTTOM_TO_TOP lay contents out in the positive direction, so the
			// root moves negative to reveal them; the other two types mirror this.
			if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT)
			{
				m_minPos = (maxSize-1)*-m_spacing + m_initRootPos.x;
				m_maxPos = m_initRootPos.x;
			}
			else if(m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
			{
				m_minPos = m_initRootPos.x;
				m_maxPos = (maxSize-1)*m_spacing + m_initRootPos.x;
			}
			else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP)
			{
				m_minPos = (maxSize-1)*-m_spacing + m_initRootPos.y;
				m_maxPos = m_initRootPos.y;
			}
			else if(m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
			{
				m_minPos = m_initRootPos.y;
				m_maxPos = (maxSize-1)*m_spacing + m_initRootPos.y - 477.244f;
			}
			
			// Every content is reparented under the root and placed at index times spacing along
			// the axis, so moving the root moves all of them.
			for(int a = 0; a < m_contents.Length; a++)
			{
				m_contents[a].parent = m_scrollRoot;
				
				if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT)
				{
					m_contents[a].localPosition = Vector3.right*a*m_spacing;
				}
				else if(m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
				{
					m_contents[a].localPosition = Vector3.right*a*-m_spacing;
				}
				else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP)
				{
					m_contents[a].localPosition = Vector3.up*a*m_spacing;
				}
				else if(m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
				{
					m_contents[a].localPosition = Vector3.up*a*-m_spacing;
				}
			}
		}
		private void _OnVelocityZero()
		{
			if(m_deleg != null)
			{
				m_deleg();
			}
		}
		/// <summary>
		/// Adds one frame of velocity to the root's local position along the axis. The bounds clamp
		/// applies only while auto-centering, so a fling can carry the root past a bound until the
		/// idle branch pulls it back.
		/// </summary>
		private void _MoveScroller()
		{
			if(m_scrollRoot == null)
			{
				return;
			}
			Vector3 newP = Vector3.zero;
			if(m_scrollType == ScrollTypes.LEFT_TO_RIGHT || m_scrollType == ScrollTypes.RIGHT_TO_LEFT)
			{
				newP = m_scrollRoot.transform.localPosition + Vector3.right*m_velocity;
				if(m_isFromAutoCenter)
				{
					if(newP.x < m_minPos)
					{
						newP.x = m_minPos;
					}
					else if(newP.x > m_maxPos)
					{
						newP.x = m_maxPos;
					}
				}
			}
			else if(m_scrollType == ScrollTypes.BOTTOM_TO_TOP || m_scrollType == ScrollTypes.TOP_TO_BOTTOM)
			{
				newP = m_scrollRoot.transform.localPosition + Vector3.up*m_velocity;
				if(m_isFromAutoCenter)
				{
					if(newP.y < m_minPos)
					{
						newP.y = m_minPos;
					}
					else if(newP.y > m_maxPos)
					{
						newP.y = m_maxPos;
					}
				}
			}
			m_scrollRoot.transform.localPosition = newP;
		}
		#endregion
	}
}
