using UnityEngine;

namespace PRIRORA.Animation
{
	/// <summary>
	/// One tween, stepped by an AnimationManager (or by its owner). onUpdate gets each frame's dt
	/// while it runs. A Once tween ends when its elapsed time reaches duration and then calls
	/// onEnd; a Loop tween runs until Finish or Delete. onTerminate is called by AnimationManager
	/// when the scene goes away while the tween is still listed.
	/// </summary>
	public class AnimationBehavior
	{
		public enum Type
		{
			Once,
			Loop
		}

		public delegate void Action();
		public delegate void UpdateAction(float dt);

		public float duration = 0f;
		public UpdateAction onUpdate = null;
		public Action onEnd = null;
		public Action onTerminate = null;
		public bool isCountAnim = false;

		private Type m_type;
		private float m_elapsed = 0f;
		private bool m_isPaused = false;
		private bool m_isFinished = false;

		public AnimationBehavior(Type type)
		{
			m_type = type;
		}

		public bool IsFinished { get { return m_isFinished; } }

		public void Update(float dt)
		{
			if (m_isFinished || m_isPaused) return;

			m_elapsed += dt;

			if (onUpdate != null) onUpdate(dt);

			// onUpdate may have finished or deleted this tween.
			if (m_isFinished) return;

			if (m_type == Type.Once && m_elapsed >= duration)
			{
				m_isFinished = true;
				if (onEnd != null) onEnd();
			}
		}

		/// <summary>
		/// Ends the tween and calls onEnd. With jumpToEnd, a Once tween first gets the time it had
		/// left, so it lands on its end state.
		/// </summary>
		public void Finish(bool jumpToEnd)
		{
			if (m_isFinished) return;

			if (jumpToEnd && m_type == Type.Once && m_elapsed < duration)
			{
				float rest = duration - m_elapsed;
				m_elapsed = duration;
				if (onUpdate != null) onUpdate(rest);
				if (m_isFinished) return;
			}

			m_isFinished = true;
			if (onEnd != null) onEnd();
		}

		public void Pause()
		{
			m_isPaused = true;
		}

		public void Resume()
		{
			m_isPaused = false;
		}

		/// <summary>
		/// Ends the tween without calling onEnd.
		/// </summary>
		public void Delete()
		{
			m_isFinished = true;
		}
	}

	/// <summary>
	/// A tween of its own kind that screens test for with "as"; AnimationLib makes none.
	/// </summary>
	public class RepeatableAnimationBehavior : AnimationBehavior
	{
		public RepeatableAnimationBehavior(Type type) : base(type)
		{
		}
	}
}
