using UnityEngine;

/// <summary>
/// An explanatory text on a dark box, on the top GUI layer (GuiMgr.ShowTextOverlayTab). GuiMgr
/// counts timeToShow down and hides it; 0 or less keeps it up. The box is sized to the text and
/// centred on the position (screen centre unless moved up or down).
/// </summary>
public class TextOverlay
{
	private static string GROUP_ID = "textOverlay";
	
	public float timeToShow;
	
	private GuiElementGroup group;
	private GuiElement2D elemBg;
	private GuiElement2D elemText;
	private Vector2 center;
	
	public TextOverlay(GuiMgr guiMgr, SpriteManager spriteManager, int textLayer)
	{
		group = guiMgr.createGroup(GROUP_ID);
		Sprite sprite = spriteManager.AddSprite2D(Vector2.zero, Vector2.zero, new Vector2(710, 440), new Vector2(32, 32));
		elemBg = guiMgr.CreateSprite(GROUP_ID, sprite);
		elemText = guiMgr.CreateLabel(GROUP_ID, string.Empty, GuiMgr.SCREEN_CENTER, GuiMgr.TEXT_PREFAB_CENTER, textLayer);
		ResetPosition();
	}
	
	public void Show()
	{
		group.Show();
	}
	
	public void Hide()
	{
		group.Hide();
	}
	
	public void SetText(string text)
	{
		elemText.SetText(text);
		fitBox();
	}
	
	public void ResetPosition()
	{
		setCenter(GuiMgr.SCREEN_CENTER);
	}
	
	public void SetPositionCenterHigh()
	{
		setCenter(GuiMgr.SCREEN_CENTER_TOP);
	}
	
	public void SetPositionCenterLow()
	{
		setCenter(GuiMgr.SCREEN_CENTER_BOTTOM);
	}
	
	private void setCenter(Vector2 pos)
	{
		center = pos;
		elemText.SetPosition2D(center);
		fitBox();
	}
	
	// One character of margin around the longest line and the line count.
	private void fitBox()
	{
		string[] lines = elemText.m_Text.text.Split('\n');
		int longest = 0;
		foreach (string line in lines) {
			longest = Mathf.Max(longest, line.Length);
		}
		Vector2 size = new Vector2((longest + 2) * GuiMgr.CHAR_WIDTH, (lines.Length + 1) * GuiMgr.CHAR_HEIGHT);
		elemBg.SetPosition2D(center.x - size.x / 2, center.y - size.y / 2, size.x, size.y);
	}
}
