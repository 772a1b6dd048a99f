// Stand-in for the Unity engine's iOS classes: iPhoneKeyboard (text typed by the host through
// EngineHost.TypeText), iPhoneKeyboardType, iPhoneSettings and iPhoneGeneration. Plain stand-in, no drawing.
namespace UnityEngine
{
	public enum iPhoneKeyboardType { Default = 0 }

	public enum iPhoneGeneration { iPhone3GS = 3, iPad1Gen = 7, iPhone4 = 8 }

	public class iPhoneKeyboard
	{
		internal static iPhoneKeyboard s_Open;
		internal static string s_PendingText;	// typed by the host before a keyboard was open

		public static bool autorotateToPortrait = true;
		public static bool autorotateToLandscapeLeft = true;
		public static bool autorotateToLandscapeRight = true;

		public string text;
		internal bool m_Done;
		public bool done { get { return m_Done; } }

		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			iPhoneKeyboard k = new iPhoneKeyboard();
			k.text = text;
			s_Open = k;
			if (s_PendingText != null) {
				Type(s_PendingText);
				s_PendingText = null;
			}
			return k;
		}

		// The host types text and closes the keyboard with Done.
		internal static void Type(string text)
		{
			if (s_Open == null || s_Open.m_Done) {
				s_PendingText = text;
				return;
			}
			s_Open.text = text;
			s_Open.m_Done = true;
		}
	}

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation { get { return iPhoneGeneration.iPhone3GS; } }
		public static bool screenCanDarken = true;
		public static string uniqueIdentifier { get { return "0123456789abcdef0123456789abcdef01234567"; } }
	}
}
