// Stands in for the Unity engine's legacy GUI elements: GUIElement, GUIText, GUITexture, Font, TextAnchor,
// TextAlignment. Nothing is drawn. The element's transform.position x/y are viewport coordinates (0..1).
// Screen rectangles (pixels, origin bottom-left):
//   GUITexture: pixelInset moved by position * Screen size (the transform's scale is not used).
//   GUIText: an estimate of 7 pixels per character of the longest line and 14 pixels per line (fontSize/2 and
//   fontSize when fontSize is set), placed at position * Screen size + pixelOffset by the anchor.
// GUIText.material is this text's own copy of its (shared) material, made on first use, so colour changes
// stay with the one text; a text without a material gets a new one.
using System;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
		MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
		LowerLeft = 6, LowerCenter = 7, LowerRight = 8
	}

	public enum TextAlignment
	{
		Left = 0, Center = 1, Right = 2
	}

	public class Font : Object
	{
		public Material material;

		public Font() {
		}
	}

	public class GUIElement : Behaviour
	{
		public virtual Rect GetScreenRect() {
			return new Rect(0f, 0f, 0f, 0f);
		}

		public Rect GetScreenRect(Camera camera) {
			return GetScreenRect();
		}

		public bool HitTest(Vector3 screenPosition) {
			Rect r = GetScreenRect();
			return screenPosition.x >= r.xMin && screenPosition.x < r.xMax && screenPosition.y >= r.yMin && screenPosition.y < r.yMax;
		}

		public bool HitTest(Vector3 screenPosition, Camera camera) {
			return HitTest(screenPosition);
		}
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Vector2 pixelOffset;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
		public Font font;
		public int fontSize;
		private Material m_Material;
		[NonSerialized] private bool m_OwnMaterial;

		public Material material {
			get {
				if (!m_OwnMaterial) {
					Material shared = m_Material != null ? m_Material : (font != null ? font.material : null);
					m_Material = shared != null ? new Material(shared) : new Material();
					m_OwnMaterial = true;
				}
				return m_Material;
			}
			set { m_Material = value; m_OwnMaterial = false; }
		}

		public override Rect GetScreenRect() {
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string l in lines) longest = Math.Max(longest, l.TrimEnd('\r').Length);
			float charW = fontSize > 0 ? fontSize * 0.5f : 7f;
			float lineH = fontSize > 0 ? fontSize : 14f;
			float w = longest * charW;
			float h = lines.Length * lineH;
			Vector3 p = transform.position;
			float x = p.x * Screen.width + pixelOffset.x;
			float y = p.y * Screen.height + pixelOffset.y;
			int a = (int)anchor;
			int col = a % 3, row = a / 3;
			x -= col * 0.5f * w;
			y -= (2 - row) * 0.5f * h;
			return new Rect(x, y, w, h);
		}
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		public override Rect GetScreenRect() {
			Vector3 p = transform.position;
			return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
		}
	}
}
