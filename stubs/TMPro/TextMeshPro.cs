// Stand-in for TextMeshPro: the text component holds its text and layout values (nothing is drawn);
// SetText formats numbers as TextMeshPro does.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 0,
		Top = 1,
		TopRight = 2,
		Left = 4,
		Center = 5,
		Right = 6,
		BottomLeft = 12,
		Bottom = 13,
		BottomRight = 14
	}

	public enum TextOverflowModes
	{
		Overflow = 0,
		Ellipsis = 1,
		Masking = 2,
		Truncate = 3
	}

	/// <summary>The old TextMeshPro font asset type.</summary>
	public class TextMeshProFont : UnityEngine.Object
	{
		private TextMeshProFont()
		{
		}
	}

	public class TextContainer
	{
		public float width;
	}

	public class TextMeshPro : Behaviour
	{
		private string m_text = "";
		private TextContainer m_textContainer = new TextContainer();

		public Color color = Color.white;
		public float fontSize = 36f;
		public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
		public TextMeshProFont font;
		public bool enableWordWrapping = true;
		public TextOverflowModes OverflowMode = TextOverflowModes.Overflow;
		public bool richText = true;
		public int maxVisibleCharacters = 99999;

		internal override void _OnAdded()
		{
			// A text mesh draws through a MeshRenderer on the same object.
			if (gameObject.GetComponent<MeshRenderer>() == null)
			{
				gameObject.AddComponent<MeshRenderer>();
			}
		}

		internal override void _OnCloned()
		{
			TextContainer copy = new TextContainer();
			copy.width = m_textContainer.width;
			m_textContainer = copy;
		}

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public TextContainer textContainer { get { return m_textContainer; } }

		public int sortingOrder
		{
			get { return renderer == null ? 0 : renderer.sortingOrder; }
			set { if (renderer != null) { renderer.sortingOrder = value; } }
		}

		/// <summary>
		/// Empty in this stub, so nothing is rebuilt or drawn; TextMeshPro's ForceMeshUpdate
		/// regenerates the text mesh at once.
		/// </summary>
		public void ForceMeshUpdate()
		{
		}

		public void UpdateFontAsset()
		{
		}

		public void SetText(string text)
		{
			this.text = text;
		}

		/// <summary>"{0}" or "{0:N}" (N decimals, 0 by default) is replaced by the number.</summary>
		public void SetText(string text, float arg0)
		{
			if (text == null)
			{
				this.text = "";
				return;
			}
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < text.Length)
			{
				int close = text[i] == '{' ? text.IndexOf('}', i) : -1;
				if (close > i && text.Length > i + 1 && text[i + 1] == '0')
				{
					string spec = text.Substring(i + 2, close - i - 2);
					int decimals = 0;
					if (spec.StartsWith(":"))
					{
						int.TryParse(spec.Substring(1), out decimals);
					}
					sb.Append(arg0.ToString("F" + decimals, CultureInfo.InvariantCulture));
					i = close + 1;
					continue;
				}
				sb.Append(text[i]);
				i++;
			}
			this.text = sb.ToString();
		}
	}
}
