// Stand-in for SVGImporter: the vector-graphics asset, its renderer component (holds its values, draws
// nothing) and the frame animator.
using System;
using UnityEngine;

namespace SVGImporter
{
	public class SVGAsset : UnityEngine.Object
	{
		private SVGAsset()
		{
		}
	}

	public class SVGRenderer : Behaviour
	{
		public SVGAsset vectorGraphics;
		public Color color = Color.white;

		internal override void _OnAdded()
		{
			// The graphics are drawn through a MeshRenderer on the same object.
			if (gameObject.GetComponent<MeshRenderer>() == null)
			{
				gameObject.AddComponent<MeshRenderer>();
			}
		}

		public int sortingOrder
		{
			get { return renderer == null ? 0 : renderer.sortingOrder; }
			set { if (renderer != null) { renderer.sortingOrder = value; } }
		}

		public string sortingLayerName
		{
			get { return renderer == null ? "Default" : renderer.sortingLayerName; }
			set { if (renderer != null) { renderer.sortingLayerName = value; } }
		}
	}

	/// <summary>Shows frames[frameIndex] on the SVGRenderer of the same object.</summary>
	public class SVGFrameAnimator : Behaviour
	{
		private int m_frameIndex;

		public SVGAsset[] frames = new SVGAsset[0];

		public int frameIndex
		{
			get { return m_frameIndex; }
			set
			{
				m_frameIndex = value;
				SVGRenderer r = gameObject._Find(typeof(SVGRenderer)) as SVGRenderer;
				if (r != null && frames != null && value >= 0 && value < frames.Length)
				{
					r.vectorGraphics = frames[value];
				}
			}
		}
	}
}
