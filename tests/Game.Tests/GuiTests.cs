/*
 * Builds a small GUI scene around GuiMgr for each test, then drives group creation, layout,
 * show/hide, scrolling and touches by calling GuiMgr directly. The groups and their elements
 * report to one recording Handler, so each test checks behaviour by comparing its log of strings.
 * The constructor resets the engine host, sets the 480x320 screen that every expected coordinate
 * assumes, and loads the scene. Dispose puts the resources path back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The GUI kit through GuiMgr, as the menus use it: layouts, group show/hide, scrolling, touches.
public class GuiTests : IDisposable
{
	/// <summary>
	/// Records each callback as one string, so a test can compare both the order and the content of
	/// events with an array.
	/// </summary>
	class Handler : GuiHandler
	{
		public List<string> log = new List<string>();
		public override void onTouch(GuiElement2D elem) { log.Add("touch " + elem.m_UserData); }
		public override void onShowGroup(GuiElementGroup g) { log.Add("show " + g.groupId); }
		public override void onHideGroup(GuiElementGroup g) { log.Add("hide " + g.groupId); }
		public override void onChildShown(GuiElementGroup g) { log.Add("child " + g.groupId); }
		public override void onScroll(Vector2 d, float value) { log.Add("scroll " + d.y + " " + value); }
	}

	/// <summary>
	/// Read by the field initializer before the constructor body repoints ResourcesPath, so Dispose
	/// can restore the earlier value.
	/// </summary>
	string oldResources = EngineHost.ResourcesPath;
	Handler h = new Handler();
	GuiMgr gm;

	// A scene like the main menu's: GuiMgr with its sprite managers; the GUI text prefabs of Resources.
	public GuiTests()
	{
		EngineHost.Reset();
		EngineHost.SetScreen(480, 320);
		EngineHost.ResourcesPath = Path.Combine(Play.Repo(), "Resources");
		EngineHost.RegisterScene("gui", () => {
			GameObject go = new GameObject("GuiMgr");
			go.tag = "MainCamera";
			go.AddComponent<SpriteManager>();
			go.AddComponent<Camera>();
			go.AddComponent<AudioSource>();
			go.AddComponent<GuiMgr>();
			// The main menu scene's extra sprite managers, each with its own camera beside the
			// GuiMgr object's.
			foreach (string n in new[] { "SpriteManagerTab", "SpriteManagerTabBackground", "SpriteManagerTabBackground2", "SpriteManagerTop" }) {
				GameObject o = new GameObject(n);
				o.AddComponent<SpriteManager>();
				o.AddComponent<Camera>();
			}
		});
		EngineHost.LoadScene("gui");
		gm = GuiMgr.instance;
		gm.PreLoadGame();
		EngineHost.Step();
	}

	public void Dispose() { EngineHost.ResourcesPath = oldResources; }

	/// <summary>
	/// Creates n label buttons with data id0, id1 and so on, all reporting to h, then hands the
	/// layout manager to the group; nothing is placed until a test calls layoutGroup.layout with an
	/// anchor point.
	/// </summary>
	GuiElementGroup Group(string id, int n, int buttonType, LayoutMgr lm)
	{
		GuiElementGroup g = gm.createGroup(id);
		g.handler = h;
		for (int i = 0; i < n; i++) {
			GuiElement2D e = gm.CreateSpriteLabelButton(id, null, Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, buttonType);
			e.SetData(id + i);
			e.handler = h;
		}
		g.CreateLayoutGroup(lm);
		return g;
	}

	static Vector2 Pos(GuiElementGroup g, int i) { return g.list[i].m_ScreenPos; }

	[Fact]
	public void LayoutsPlaceElementsWhereTheyCanBeTapped()
	{
		RectLL r;
		GuiMgr.getUniversalRect(out r);
		Assert.Equal(new Vector2(480, 320), r.getSize());

		// grid of 2 columns of 200x50 buttons, centred on the screen
		LayoutMgrGrid grid = new LayoutMgrGrid(2);
		grid.spacing = new Vector2(10, 6);
		GuiElementGroup g = Group("grid", 4, GuiMgr.BUTTON_LARGE, grid);
		g.layoutGroup.layout(r.getCenter());
		// The two columns span 200+10+200 = 410, so the left edge is 240-205 = 35 and the second
		// column starts at 35+210 = 245. The rows span 106 around y 160, so the top row's bottom
		// is 213-50 = 163 and the next is 163-56 = 107; positions are lower-left corners.
		Assert.Equal(new Vector2(35, 163), Pos(g, 0));
		Assert.Equal(new Vector2(245, 163), Pos(g, 1));
		Assert.Equal(new Vector2(245, 107), Pos(g, 3));
		// (300,120) lies inside the fourth button, which spans x 245..445 and y 107..157.
		Assert.True(gm.ProcessUITouchStarted(new Vector2(300, 120)));
		gm.ProcessUITouchFinished(new Vector2(300, 120), 1);
		Assert.Equal("touch grid3", h.log[h.log.Count - 1]);

		// column hanging from the upper left corner, inside the border
		LayoutMgrVertical vert = new LayoutMgrVertical();
		vert.spacingBorder = new Vector2(8, 8);
		vert.spacing = new Vector2(0, 4);
		g = Group("vert", 2, GuiMgr.BUTTON_LARGE, vert);
		g.layoutGroup.layout(r.getUpperLeft());
		// From the corner (0,320) inside the 8 border: x is 8, the first bottom is 312-50 = 262,
		// and the next is 262-4-50 = 208.
		Assert.Equal(new Vector2(8, 262), Pos(g, 0));
		Assert.Equal(new Vector2(8, 208), Pos(g, 1));

		// row of 100x36 buttons ending at the lower right corner, in list order
		LayoutMgrHorizontal row = new LayoutMgrHorizontal(LayoutMgr.LayoutAnchor.ANCHOR_LOWER_LEFT);
		row.layoutFlag = LayoutMgr.LayoutFlag.ALIGN_RIGHT;
		row.spacing = new Vector2(10, 4);
		g = Group("row", 2, GuiMgr.BUTTON_MEDIUM, row);
		g.layoutGroup.layout(r.getLowerRight());
		// Right-aligned to x 480: the last button starts at 480-100 = 380, and the first starts 10
		// further left, at 270.
		Assert.Equal(new Vector2(270, 0), Pos(g, 0));
		Assert.Equal(new Vector2(380, 0), Pos(g, 1));
	}

	[Fact]
	public void ShowAndHideReachHandlerAndParent()
	{
		Handler parent = new Handler();
		GuiElementGroup g = Group("child", 1, GuiMgr.BUTTON_SMALL, new LayoutMgrVertical());
		g.parentHandler = parent;
		gm.HideGroup("child");
		Assert.True(g.isHidden && g.list[0].hidden);
		gm.ShowGroup("child");
		Assert.False(g.isHidden || g.list[0].m_Sprite.hidden);
		// The parent handler hears only the show, as onChildShown, and never the hide.
		Assert.Equal(new[] { "hide child", "show child" }, h.log);
		Assert.Equal(new[] { "child child" }, parent.log);
	}

	[Fact]
	public void ScrollHandsTheClampedValueToTheHandler()
	{
		GuiElementGroup g = gm.createGroup("scroll");
		g.handler = h;
		g.CreateScrollbar(new Vector2(440, 0), new Vector2(40, 268), 1000);
		g.resetScrollBar(500);		// 232 to scroll
		gm.ProcessUITouchContinued(new Vector2(460, 100), new Vector2(0, 50));
		gm.ProcessUITouchContinued(new Vector2(460, 100), new Vector2(0, 500));
		gm.ProcessUITouchContinued(new Vector2(200, 100), new Vector2(0, -50));	// outside the track
		gm.ProcessUITouchContinued(new Vector2(460, 100), new Vector2(0, -300));
		g.setEnableScrollbar(false);
		gm.ProcessUITouchContinued(new Vector2(460, 100), new Vector2(0, 50));
		// The value is clamped to 0..232 and the handler gets the change actually applied. +50
		// gives 50; +500 stops at 232, a change of 182; -300 stops at 0, a change of -232. The
		// touch at x 200 is off the track, and the one after disabling gives nothing.
		Assert.Equal(new[] { "scroll 50 50", "scroll 182 232", "scroll -232 0" }, h.log);
	}

	[Fact]
	public void TouchReachesOnlyTheElementUnderIt()
	{
		GuiElementGroup g = gm.createGroup("tap");
		g.handler = h;
		gm.CreateSpriteButton("tap", 5, new Vector2(100, 100)).SetData("icon");	// 50x50, fires on touch start
		GuiElement2D press = gm.CreateSpriteLabelButton("tap", null, new Vector2(300, 100), TagInfo.LAYER_GUI_TEXT_TOP);
		press.SetData("press");	// 80x36, fires on release inside
		press.handler = h;

		// The 50x50 icon covers 100..150 on both axes: x 151 misses, while the corner (150,150)
		// still hits.
		Assert.False(gm.ProcessUITouchStarted(new Vector2(151, 120)));
		Assert.True(gm.ProcessUITouchStarted(new Vector2(150, 150)));
		Assert.Empty(h.log);	// the icon button has no handler of its own
		g.list[0].handler = h;
		Assert.True(gm.ProcessUITouchStarted(new Vector2(100, 100)));
		Assert.True(gm.ProcessUITouchStarted(new Vector2(310, 110)));
		gm.ProcessUITouchFinished(new Vector2(390, 110), 1);	// released outside: cancelled
		Assert.True(gm.ProcessUITouchStarted(new Vector2(310, 110)));
		// (379,135) is inside the 80x36 button, which spans x 300..380 and y 100..136, so this
		// release fires.
		gm.ProcessUITouchFinished(new Vector2(379, 135), 1);
		Assert.Equal(new[] { "touch icon", "touch press" }, h.log);
	}
}
