// Stand-in for the Unity engine: the on-screen keyboard (its text is typed by the host through
// EngineHost.TypeText), TextEditor with a clipboard of its own, and GUIContent.
using System;

namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7
	}

	public sealed class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_open;
		internal bool m_done;

		public string text;
		public bool active;
		public bool done { get { return m_done; } }

		private TouchScreenKeyboard(string text)
		{
			this.text = text ?? "";
			active = true;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
		{
			s_open = new TouchScreenKeyboard(text);
			Debug.Log("TouchScreenKeyboard.Open (" + keyboardType + ")");
			return s_open;
		}

		internal static void _Reset()
		{
			s_open = null;
		}
	}

	public class GUIContent
	{
		public string text;

		public GUIContent()
		{
			text = "";
		}

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public class TextEditor
	{
		internal static string s_clipboard = "";
		private bool m_selectAll;

		// Legacy Unity-4 name.
		public GUIContent content = new GUIContent();

		public void SelectAll()
		{
			m_selectAll = true;
		}

		/// <summary>Copies the selection (all of the content after SelectAll) to the clipboard.</summary>
		public void Copy()
		{
			if (m_selectAll && content != null)
			{
				s_clipboard = content.text ?? "";
				Debug.Log("Clipboard: " + s_clipboard);
			}
		}
	}
}
