/*
 * Runs a pool of AnimationBehavior objects and ticks each one every frame from _Update. Finished
 * animations are not removed but set to null, and AddAnimation refills the first null slot, so
 * indices stay stable while the list is being walked. _Initialize must run first: it takes a name
 * from param[0] for logging and creates the list, and until then AddAnimation does nothing.
 * _Dispose terminates and drops the entries, ClearAllAnimations follows it with a fresh list, and
 * pausing also ends count animations.
 */
using UnityEngine;
using PRIRORA.Animation;
using System.Collections.Generic;

namespace PRIRORA.Animation 
{
	public class AnimationManager : Manager 
	{
		private List<AnimationBehavior> m_animationList;
		private string m_sceneParentName = string.Empty;
		private bool m_hasInitialized = false;
		
		protected override void _Initialize(params object[] param)
		{
			m_sceneParentName = param[0].ToString();
			m_animationList = new List<AnimationBehavior>();

			m_hasInitialized = true;
		}

		protected override bool _HasInitialized()
		{
			return m_hasInitialized;
		}

		protected override void _Update(float dt)
		{
			if (m_animationList == null) {return;}
			for (int a = 0; a < m_animationList.Count; a++)
			{
				if (m_animationList != null)
				if (m_animationList[a] != null)
				{
					m_animationList[a].Update(dt);
					// Updating an animation can run code that disposes or clears this manager, so
					// the list and the current index are checked again before the slot is touched.
					if (m_animationList == null)
					{
						Debug.Log("cannot be null. try to wait a frame being changing scenes from: " + m_sceneParentName);
						return;
					}
					if (a >= m_animationList.Count || m_animationList[a] == null) {continue;}

					if (m_animationList[a].IsFinished)
					{
						m_animationList[a] = null;
					}
				}
			}
		}

		protected override void _Pause()
		{
			PauseAllAnimations();
		}

		protected override void _Unpause()
		{
			ResumeAllAnimations();
		}

		protected override void _Dispose()
		{
			if (m_animationList == null) {return;}
			for (int a = 0; a < m_animationList.Count; a++)
			{
				if (m_animationList[a] == null) {continue;}
				if (m_animationList[a].onTerminate != null)
				m_animationList[a].onTerminate();

				// RemoveAt shifts the rest down, so a is stepped back to visit the item now at
				// this index. Null slots are skipped and left in place, but the whole list is
				// dropped below.
				m_animationList.RemoveAt(a);
				a--;
			}
			m_animationList = null;
		}

		public void AddAnimation(AnimationBehavior animation)
		{
			if (m_animationList == null) {return;}
			// For example, with [A, null, C] the new animation goes to index 1; with no gap it is
			// appended.
			int availableSlot = _GetAvailableSlot();
			if (availableSlot == -1)
			{
				m_animationList.Add(animation);
			}
			else
			{
				m_animationList[availableSlot] = animation;
			}
		}

		public void PauseAllAnimations()
		{
			for (int a = 0; a < m_animationList.Count; a++)
			{
				if (m_animationList[a] != null)
				{
					m_animationList[a].Pause();
					if (m_animationList[a].isCountAnim)
					{
						m_animationList[a].Finish(true);
					}
				}
			}
		}

		public void ResumeAllAnimations()
		{
			for (int a = 0; a < m_animationList.Count; a++)
			{
				if (m_animationList[a] != null)
				{
					m_animationList[a].Resume();
				}
			}
		}

		public void ClearAllAnimations()
		{
			_Dispose();
			m_animationList = new List<AnimationBehavior>();
		}

		private int _GetAvailableSlot()
		{
			for (int a = 0; a < m_animationList.Count; a++)
			{
				if (m_animationList[a] == null)
				{
					return a;
				}
			}

			return -1;
		}
	}
}
