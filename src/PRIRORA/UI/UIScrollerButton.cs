/*
 * Drives a slider handle along a track from minPos to maxPos, either linked to a UIScroller or
 * split into numbered segments. Update first lets _DetectTouch handle a drag on the handle: with a
 * linked scroller the drag sets the scroller's PositionPercentage, and without one it moves the
 * handle and reports segment changes. After that, a linked handle is placed from the scroller's
 * percentage, and a tap on the optional jump area picks the nearest segment. Segments are counted
 * from 1 internally, but the delegate receives them from 0.
 */
using UnityEngine;

namespace PRIRORA.UI
{
	public class UIScrollerButton : UIElement
	{
		public delegate void OnChangeSegment(int newPageIndex);
		
		/// <summary>
		/// One-based. CurrentSegment clamps against m_segments, so it is limited by the last value
		/// given to Segments.
		/// </summary>
		private int m_currSegment               = 1;
		private UIScroller m_toFollow           = null;
		private float m_modPos                  = 0f;
		private float m_maxPos                  = 0f;
		private bool m_isScrolling              = false;
		private float m_segmentLength           = 0f;
		private int m_segments                  = 0;
		private OnChangeSegment m_changeSegDeleg= null;
		private UIElement m_jumpClick                   = null;
		public UIScrollerButton (Transform trans, float minPos, float maxPos, UIScroller s = null)
			:base(trans)
		{
			m_toFollow = s;
			// The track is stored as an offset and a length: with minPos -100 and maxPos 100,
			// m_modPos is 100 and m_maxPos is 200, so a handle x is perc*200 - 100.
			m_modPos = -minPos;
			m_maxPos = maxPos + m_modPos;
		}
		#region getter/setter
		public int Segments
		{
			set{ 
				// There are at least two stops, and the step between stops is 1/(segments-1) of
				// the track, so 5 segments give 0.25.
				m_segments = Mathf.Clamp(value, 2, (int)m_maxPos); 
				m_segmentLength = 100f/(m_segments-1)/100f;}
		}
		public int CurrentSegment{
			get{ return m_currSegment; }
			set{ 
				m_currSegment = Mathf.Clamp(value, 1, m_segments);
			}
		}
		public OnChangeSegment ChangeSegmentDelegate {
			set{ m_changeSegDeleg = value; }
		}
		public Transform JumpClickTrans {
			set { m_jumpClick = new UIElement(value); }
		}
		#endregion
		public override void Update (float dt)
		{
			this._DetectTouch(dt);
			if(m_toFollow != null)
			{
				float perc = m_toFollow.PositionPercentage;
				Vector3 newP = transform.position;
				if(m_toFollow.sType == UIScroller.ScrollTypes.LEFT_TO_RIGHT || m_toFollow.sType == UIScroller.ScrollTypes.RIGHT_TO_LEFT)
				{
					newP.x = perc*m_maxPos - m_modPos;
				}
				else if(m_toFollow.sType == UIScroller.ScrollTypes.BOTTOM_TO_TOP || m_toFollow.sType == UIScroller.ScrollTypes.TOP_TO_BOTTOM)
				{
					newP.y = perc*m_maxPos - m_modPos;
				}
				transform.position = newP;
			}

			// jump
			if(!m_isScrolling && m_jumpClick!=null && TapHandler.TouchCount == 1)
			{
				TapHandler.Touch touch = TapHandler.GetTouch(0);
				Vector3 worldPos = UILib.ScreenToWorldPos(touch.position);

				if(touch.phase == TouchPhase.Began)
				{
					if(!m_jumpClick.IsHit(worldPos))
					{
						return;
					}

					if(m_segments > 0)
					{
						// Touch position along the track as a fraction of its length, taken from
						// the touch's offset from Center plus the handle's x; only x is used,
						// whatever the axis.
						float perc = (((worldPos.x - Center.x) + transform.position.x + m_modPos)/m_maxPos);
						int newSeg = this._GetSegmentNum(perc);
						if(newSeg != m_currSegment)
						{
							m_currSegment = newSeg;
							// With a delegate, the jump also marks the handle as scrolling until
							// the single touch is released.
							if(m_changeSegDeleg!=null)
							{
								m_changeSegDeleg(m_currSegment - 1);
								m_isScrolling = true;
							}
						}
					}
				}
			}
		}
		#region private methods
		private void _DetectTouch(float dt)
		{
			Vector3 worldPos = Vector3.zero;
			// Any touch count other than one ends a drag.
			if(TapHandler.TouchCount!=1)
			{
				m_isScrolling = false;
			}
			else
			{
				TapHandler.Touch touch = TapHandler.GetTouch(0);
				worldPos = UILib.ScreenToWorldPos(touch.position);

				// A drag starts only from a touch that begins on the handle.
				if(touch.phase == TouchPhase.Began && !m_isScrolling)
				{
					if(!this.IsHit(worldPos))
					{
						return;
					}
				
					m_isScrolling = true;
				}
			}

			// While the linked scroller is being dragged, the handle does not take its own drag.
			if(m_toFollow != null && m_toFollow.IsActive)
			{
				m_isScrolling =false;


			}
			
			if(!m_isScrolling)
			{
				// When idle and unlinked, the handle snaps along x to its current segment's stop;
				// for example, segment 3 of 5 sits at 0.5 of the track.
				if(m_segments > 0 && m_toFollow == null)
				{
					float perc = (m_currSegment-1)*m_segmentLength;
					Vector3 newP = transform.position;
					newP.x = perc*m_maxPos - m_modPos;
					transform.position = newP;
				}
				return;
			}
			
			if(m_toFollow != null)
			{
				float perc = m_toFollow.PositionPercentage;
				if(m_toFollow.sType == UIScroller.ScrollTypes.LEFT_TO_RIGHT || m_toFollow.sType == UIScroller.ScrollTypes.RIGHT_TO_LEFT)
				{
					// The touch fraction is written into the scroller, whose setter clamps it to
					// 0..1; Update then places the handle from the result.
					perc = (((worldPos.x - Center.x) + transform.position.x + m_modPos)/m_maxPos);
				}
				else if(m_toFollow.sType == UIScroller.ScrollTypes.BOTTOM_TO_TOP || m_toFollow.sType == UIScroller.ScrollTypes.TOP_TO_BOTTOM)
				{
					perc = (((worldPos.y - Center.y) + transform.position.y + m_modPos)/m_maxPos);
				}

				m_toFollow.PositionPercentage = perc;
			}
			else
			{
				float perc = (((worldPos.x - Center.x) + transform.position.x + m_modPos)/m_maxPos);
				Vector3 newP = transform.position;
				newP.x = perc*m_maxPos - m_modPos;
				
				// Keeps the handle inside minPos..maxPos.
				if(newP.x < -m_modPos)
				{
					newP.x = -m_modPos;
				}
				else if(newP.x > m_maxPos - m_modPos)
				{
					newP.x = m_maxPos - m_modPos;
				}
				
				// Segment changes are reported as the touch crosses the midpoint between stops,
				// and the delegate gets the zero-based index.
				if(m_segments>0)
				{
					perc = (((worldPos.x - Center.x) + transform.position.x + m_modPos)/m_maxPos);
					int currSeg = this._GetSegmentNum(perc);
					if(currSeg != m_currSegment)
					{
						m_currSegment = currSeg;
						if(m_changeSegDeleg != null)
						{
							m_changeSegDeleg(m_currSegment - 1);
						}
					}
				}
				transform.position = newP;
			}
		}
		/// <summary>
		/// The nearest stop wins, and ties go to the lower number; 0.6 with 5 stops is closest to
		/// 0.5 and returns 3. The starting best distance is the track length.
		/// </summary>
		private int _GetSegmentNum(float currPerc)
		{
			int curSegNum = 1;
			float diffDist = m_maxPos;
			for(int a = 0; a < m_segments; a++)
			{
				float segPerc = a*m_segmentLength;
				float newDist = Mathf.Abs(currPerc - segPerc);
				if(newDist < diffDist)
				{
					curSegNum = a + 1;
					diffDist = newDist;
				}
			}
			return curSegNum;
		}
		#endregion
	}
}
