/*
 * Runs the multi-step new-character screen: difficulty, race, gender, class, avatar look and name,
 * each shown as its own GUI group while a shared Prev/Next group stays on screen. The constructor
 * builds every group once, and onSetState then switches which one is visible and fades its buttons
 * in. Taps come back through onTouch, which changes the selected indices or the preview model and
 * then calls refresh to redraw the highlight, title, summary and description text. The 3D preview
 * is built by createModel when the player first reaches the avatar step. Its head, hair and hair
 * color are swapped by updateModel from three ArrayCycler lists. When the player presses Finish,
 * handleFinish copies every choice into a CreateCharacterInfo and starts the intro.
 */
using System;
using UnityEngine;

public class GuiCreateCharacter : GuiHandler
{
	public static string GROUP_PREV_NEXT = "prevNext";
	public static string GROUP_CHOOSE_DIFFICULTY = "chooseDiff";
	public static string GROUP_CHOOSE_RACE = "chooseRace";
	public static string GROUP_CHOOSE_GENDER = "chooseGender";
	public static string GROUP_CHOOSE_CLASS = "chooseClass";
	public static string GROUP_CHOOSE_MODEL = "chooseModel";
	public static string GROUP_CHOOSE_NAME = "chooseName";
	/// <summary>
	/// Left uninitialised, so it is 0, the first step; each later step is one higher, and
	/// onNext/onBack rely on that order by doing state++ and state--.
	/// </summary>
	public static int STATE_CHOOSE_DIFFICULTY;
	public static int STATE_CHOOSE_RACE = 1;
	public static int STATE_CHOOSE_GENDER = 2;
	public static int STATE_CHOOSE_CLASS = 3;
	public static int STATE_CREATE_MODEL = 4;
	public static int STATE_ENTER_NAME = 5;
	public static int STATE_FINISH = 6;
	private GuiElementGroup groupPrevNext;
	private GuiElementGroup groupChooseDifficulty;
	private GuiElementGroup groupChooseRace;
	private GuiElementGroup groupChooseGender;
	private GuiElementGroup groupChooseClass;
	private GuiElementGroup groupChooseModel;
	private GuiElementGroup groupChooseName;
	/// <summary>
	/// Current step, one of the STATE_ values; it is also used as the index that onBack compares
	/// against -1 to leave the screen.
	/// </summary>
	public int state;
	private GameObject objOrbit;
	private GameObject objModel;
	private GameObject objHead;
	private GameObject objHair;
	private SkinnedMeshRenderer skinnedMesh;
	/// <summary>
	/// Start delay of the last button faded in by fadeInButtonGroup, so the description can wait
	/// until the whole button group has appeared; updateDesc resets it to 0 once used.
	/// </summary>
	private float timeGroupFadeTotal;
	/// <summary>
	/// 0 while the main camera is active and 1 while the close-up camera is active; toggled by the
	/// Zoom button.
	/// </summary>
	public int camMode;
	public int selectedDifficulty;
	private string[] difficultyDesc = new string[]
	{
		"Casual",
		"Normal",
		"Hard"
	};
	/// <summary>
	/// Health multiplier per difficulty, indexed like difficultyDesc; handleFinish passes the
	/// selected entry on as the difficulty value.
	/// </summary>
	private float[] difficultyMod = new float[]
	{
		0.7f,
		1f,
		1.5f
	};
	private string[] difficultySummary;
	private int NUM_RACES = 3;
	private string[] raceDesc = new string[]
	{
		"Human",
		"Elf",
		"Troll"
	};
	/// <summary>
	/// Race ids handed to CreateCharacterInfo, indexed like raceDesc; index 2 is the Troll, which
	/// onTouch and refresh restrict to male and to the first three classes.
	/// </summary>
	private string[] raceId = new string[]
	{
		"Human",
		"Elf",
		"Troll"
	};
	private string[] raceSummary;
	public int selectedRace;
	private int NUM_CLASSES = 5;
	private string[] classDesc = new string[]
	{
		"Warrior",
		"Paladin",
		"Rogue",
		"Ranger",
		"Mage"
	};
	/// <summary>
	/// Class ids handed to CreateCharacterInfo, in the same order as classDesc, so the Mage button
	/// (index 4) maps to the CC2_wizard id.
	/// </summary>
	private string[] classId = new string[]
	{
		"CC0_warrior",
		"CC4_paladin",
		"CC1_rogue",
		"CC3_ranger",
		"CC2_wizard"
	};
	private string[] classSummary;
	public int selectedClass;
	private string[] genderDesc = new string[]
	{
		"Male",
		"Female"
	};
	private string[] genderDescMale = new string[]
	{
		"Male"
	};
	private string[] genderId = new string[]
	{
		"Male",
		"Female"
	};
	public int selectedGender;
	public string baseModel;
	public string characterName = "Player";
	/// <summary>
	/// Cycles through hairColors; createModel rebuilds it each time, so the color goes back to the
	/// first entry whenever a new model is made.
	/// </summary>
	public ArrayCycler cycleHairColor;
	private string[] hairColors = new string[]
	{
		"brown",
		"black",
		"blonde",
		"red",
		"blue",
		"white"
	};
	/// <summary>
	/// Head prefab names for the current race and gender; createModel picks the source array and
	/// updateModel and handleFinish read the current entry.
	/// </summary>
	public ArrayCycler cycleHeads;
	private string[] elfFemaleHair = new string[]
	{
		"ElfFemaleHair1",
		"ElfFemaleHair2",
		"ElfFemaleHair3",
		"ElfFemaleHair4",
		"ElfFemaleHair5",
		"ElfFemaleHair6",
		"ElfFemaleHair7",
		"ElfFemaleHair8",
		"ElfFemaleHair9",
		"ElfFemaleHair10",
		"ElfFemaleHair11",
		"ElfFemaleHair12",
		"ElfFemaleHair13",
		"ElfFemaleHair14",
		"ElfFemaleHair15",
		"ElfFemaleHair16",
		"ElfFemaleHair17"
	};
	private string[] elfMaleHair = new string[]
	{
		"ElfMaleHair1",
		"ElfMaleHair2",
		"ElfMaleHair3",
		"ElfMaleHair4",
		"ElfMaleHair5",
		"ElfMaleHair6",
		"ElfMaleHair7",
		"ElfMaleHair8",
		"ElfMaleHair9",
		"ElfMaleHair10",
		"ElfMaleHair11",
		"ElfMaleHair12",
		"ElfMaleHair13",
		"ElfMaleHair14",
		"ElfMaleHair15",
		"ElfMaleHair16",
		"ElfMaleHair17"
	};
	private string[] elfFemaleHeads = new string[]
	{
		"ElfFemaleHead1",
		"ElfFemaleHead2",
		"ElfFemaleHead2",
		"ElfFemaleHead4",
		"ElfFemaleHead5",
		"ElfFemaleHead6",
		"ElfFemaleHead7",
		"ElfFemaleHead8"
	};
	private string[] elfMaleHeads = new string[]
	{
		"ElfMaleHead1",
		"ElfMaleHead2",
		"ElfMaleHead3",
		"ElfMaleHead4",
		"ElfMaleHead5",
		"ElfMaleHead6",
		"ElfMaleHead7",
		"ElfMaleHead8"
	};
	private string[] humanFemaleHair = new string[]
	{
		"HumanFemaleHair1",
		"HumanFemaleHair2",
		"HumanFemaleHair3",
		"HumanFemaleHair4",
		"HumanFemaleHair5",
		"HumanFemaleHair6",
		"HumanFemaleHair7",
		"HumanFemaleHair8",
		"HumanFemaleHair9",
		"HumanFemaleHair10",
		"HumanFemaleHair11",
		"HumanFemaleHair12",
		"HumanFemaleHair13",
		"HumanFemaleHair14",
		"HumanFemaleHair15",
		"HumanFemaleHair16",
		"HumanFemaleHair17"
	};
	private string[] humanMaleHair = new string[]
	{
		"ElfMaleHair1",
		"ElfMaleHair2",
		"ElfMaleHair3",
		"ElfMaleHair4",
		"ElfMaleHair5",
		"ElfMaleHair6",
		"ElfMaleHair7",
		"ElfMaleHair8",
		"ElfMaleHair9",
		"ElfMaleHair10",
		"ElfMaleHair11",
		"ElfMaleHair12",
		"ElfMaleHair13",
		"ElfMaleHair14",
		"ElfMaleHair15",
		"ElfMaleHair16",
		"ElfMaleHair17"
	};
	private string[] humanFemaleHeads = new string[]
	{
		"HumanFemaleHead1",
		"HumanFemaleHead2",
		"HumanFemaleHead3",
		"HumanFemaleHead4",
		"HumanFemaleHead5",
		"HumanFemaleHead6",
		"HumanFemaleHead7",
		"HumanFemaleHead8"
	};
	private string[] humanMaleHeads = new string[]
	{
		"HumanMaleHead1",
		"HumanMaleHead2",
		"HumanMaleHead3",
		"HumanMaleHead4",
		"HumanMaleHead5",
		"HumanMaleHead6",
		"HumanMaleHead7",
		"HumanMaleHead8"
	};
	private string[] trollMaleHeads = new string[]
	{
		"TrollMaleHead1",
		"TrollMaleHead2",
		"TrollMaleHead3",
		"TrollMaleHead4",
		"TrollMaleHead5",
		"TrollMaleHead6",
		"TrollMaleHead7",
		"TrollMaleHead8"
	};
	private string[] trollMaleHair = new string[]
	{
		"TrollMaleHair1",
		"TrollMaleHair2",
		"TrollMaleHair3",
		"TrollMaleHair4"
	};
	/// <summary>
	/// Hair prefab names for the current race and gender, chosen alongside cycleHeads in
	/// createModel.
	/// </summary>
	public ArrayCycler cycleHair;
	private CreateNewCharacter cc;
	private PrefabMgr prefabMgr;
	private GuiElement2D elemPrev;
	private GuiElement2D elemNext;
	private GuiElement2D elemHilight;
	private GuiElement2D elemDesc;
	private GuiElement2D elemDescBg;
	private GuiElement2D elemTitle;
	private GuiElement2D elemTitleBg;
	private GuiElement2D elemSummary;
	private GuiElement2D elemSummaryBg;
	private GuiElement2D elemZoom;
	private GuiElement2D elemBox;
	private GuiElement2D elemName;
	/// <summary>
	/// Three translucent black boxes, one behind each label of the avatar grid, placed in
	/// onShowGroup.
	/// </summary>
	private GuiElement2D[] elemBoxModelText;
	/// <summary>
	/// Base position of the description text; updateDesc moves it up from here when asked for the
	/// high position.
	/// </summary>
	private Vector2 descPos;

	/// <summary>
	/// Builds every GUI group and element for all steps at once, so later steps only show and hide
	/// groups. It then enters the difficulty step through onSetState.
	/// </summary>
	public GuiCreateCharacter(CreateNewCharacter cc, PrefabMgr prefabMgr)
	{
		this.cc = cc;
		this.prefabMgr = prefabMgr;
		this.state = GuiCreateCharacter.STATE_CHOOSE_DIFFICULTY;
		// Starts on the middle entry, Normal.
		this.selectedDifficulty = 1;
		this.objOrbit = GameObject.Find("OrbitTarget");
		this.camMode = 0;
		this.difficultySummary = new string[3];
		this.difficultySummary[0] = "Enemies receive 70% standard health.  Faster-paced character leveling.";
		this.difficultySummary[1] = "Enemies have standard health. Normal leveling speed.";
		this.difficultySummary[2] = "Enemies receive 150% standard health.  Slower-paced character leveling.";
		this.raceSummary = new string[this.NUM_RACES];
		this.raceSummary[0] = "The adaptable Humans are the most common race of Aralon.";
		this.raceSummary[1] = "The Elves are the rarest race in Aralon, wanderers in search of a lost homeland.";
		this.raceSummary[2] = "The fearsome Trolls are respected throughout Aralon for their strength and ferocity.";
		this.classSummary = new string[this.NUM_CLASSES];
		this.classSummary[0] = "Warriors are masters of melee combat, proficient in the use of swords, axes, shields, and heavy armor.";
		this.classSummary[1] = "Paladins are fierce knights who can call upon the powers of the gods to aid them in battle.";
		this.classSummary[2] = "Rogues use stealth and precise attacks to gain advantage over their enemies.";
		this.classSummary[3] = "Rangers are masters of the bow. They also have some skill with swords and magic.";
		this.classSummary[4] = "Mages are masters of elemental magic, calling upon their spiritual energy to defeat their foes.";
		RectLL rectLL;
		GuiMgr.getUniversalRect(out rectLL);
		int num = GuiMgr.BUTTON_MEDIUM;
		// On a large screen the layout rectangle covers the whole screen, not the universal
		// rectangle.
		if (GuiMgr.useLargeScreen())
		{
			rectLL.width = GuiMgr.SCREEN_WIDTH;
			rectLL.height = GuiMgr.SCREEN_HEIGHT;
			rectLL.left = 0f;
			rectLL.bottom = 0f;
		}
		this.groupPrevNext = GuiMgr.instance.createGroup(GuiCreateCharacter.GROUP_PREV_NEXT);
		this.groupPrevNext.handler = this;
		// Prev sits 4 scaled pixels in from the lower-left corner and Next 4 in from the
		// lower-right; their data strings are the commands onTouch checks.
		this.elemPrev = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_PREV_NEXT, "Prev", rectLL.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(4f, 4f)), TagInfo.LAYER_GUI_TEXT_TOP, num);
		this.elemPrev.SetData("Previous");
		this.elemPrev.handler = this;
		this.elemNext = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_PREV_NEXT, "Next", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, num);
		this.elemNext.SetPosition2DLowerRight(rectLL.getLowerRight() + GuiMgr.getPixelSpacing(new Vector2(-4f, 4f)));
		this.elemNext.SetData("Next");
		this.elemNext.handler = this;
		this.groupChooseDifficulty = GuiMgr.instance.createGroup(GuiCreateCharacter.GROUP_CHOOSE_DIFFICULTY);
		this.groupChooseDifficulty.handler = this;
		// One button per difficulty, tagged "Diff" with its index, so onTouch can store the index
		// in selectedDifficulty and findElementWithData can find the button again for the
		// highlight.
		for (int i = 0; i < this.difficultyDesc.Length; i++)
		{
			GuiElement2D guiElement2D = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_DIFFICULTY, this.difficultyDesc[i], Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, num);
			guiElement2D.handler = this;
			guiElement2D.SetData("Diff", i);
		}
		// Single-column grid, so the choices stack vertically; the same layout is repeated for
		// race, gender and class.
		LayoutMgrGrid layoutMgrGrid = new LayoutMgrGrid(1);
		layoutMgrGrid.spacing = GuiMgr.getPixelSpacing(cc.layoutTableSpacing);
		this.groupChooseDifficulty.CreateLayoutGroup(layoutMgrGrid);
		this.groupChooseRace = GuiMgr.instance.createGroup(GuiCreateCharacter.GROUP_CHOOSE_RACE);
		this.groupChooseRace.handler = this;
		for (int j = 0; j < this.raceDesc.Length; j++)
		{
			GuiElement2D guiElement2D2 = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_RACE, this.raceDesc[j], Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, num);
			guiElement2D2.handler = this;
			guiElement2D2.SetData("Race", j);
		}
		layoutMgrGrid = new LayoutMgrGrid(1);
		layoutMgrGrid.spacing = GuiMgr.getPixelSpacing(cc.layoutTableSpacing);
		this.groupChooseRace.CreateLayoutGroup(layoutMgrGrid);
		this.groupChooseGender = GuiMgr.instance.createGroup(GuiCreateCharacter.GROUP_CHOOSE_GENDER);
		this.groupChooseGender.handler = this;
		for (int k = 0; k < this.genderDesc.Length; k++)
		{
			GuiElement2D guiElement2D3 = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_GENDER, this.genderDesc[k], Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, num);
			guiElement2D3.handler = this;
			guiElement2D3.SetData("Gender", k);
		}
		layoutMgrGrid = new LayoutMgrGrid(1);
		layoutMgrGrid.spacing = GuiMgr.getPixelSpacing(cc.layoutTableSpacing);
		this.groupChooseGender.CreateLayoutGroup(layoutMgrGrid);
		this.groupChooseClass = GuiMgr.instance.createGroup(GuiCreateCharacter.GROUP_CHOOSE_CLASS);
		this.groupChooseClass.handler = this;
		for (int l = 0; l < this.classDesc.Length; l++)
		{
			GuiElement2D guiElement2D4 = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_CLASS, this.classDesc[l], Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP, num);
			guiElement2D4.handler = this;
			guiElement2D4.SetData("Class", l);
		}
		layoutMgrGrid = new LayoutMgrGrid(1);
		layoutMgrGrid.spacing = GuiMgr.getPixelSpacing(cc.layoutTableSpacing);
		this.groupChooseClass.CreateLayoutGroup(layoutMgrGrid);
		// The avatar group is a three-column grid built in rows of label, Prev and Next, for hair
		// color, hair style and face; onShowGroup depends on this order.
		this.groupChooseModel = GuiMgr.instance.createGroup(GuiCreateCharacter.GROUP_CHOOSE_MODEL);
		this.groupChooseModel.handler = this;
		// Negative padding applied to each row label; the buttons use vector2 as their fixed size,
		// enlarged on large screens.
		Vector2 vector = GuiMgr.getPixelSpacing(new Vector2(-20f, -8f));
		Vector2 vector2 = GuiMgr.getPixelSpacing(new Vector2(60f, 36f));
		if (GuiMgr.useLargeScreen())
		{
			vector2 = GuiMgr.getPixelSpacing(new Vector2(80f, 48f));
		}
		GuiElement2D elem = GuiMgr.instance.CreateLabel(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Hair Color", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = vector;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Prev", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetPosition2D(0f, 0f, vector2.x, vector2.y);
		elem.handler = this;
		elem.SetData("PrevHairColor");
		elem = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Next", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetPosition2D(0f, 0f, vector2.x, vector2.y);
		elem.handler = this;
		elem.SetData("NextHairColor");
		elem = GuiMgr.instance.CreateLabel(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Hair Style", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = vector;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Prev", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetPosition2D(0f, 0f, vector2.x, vector2.y);
		elem.handler = this;
		elem.SetData("PrevHair");
		elem = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Next", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetPosition2D(0f, 0f, vector2.x, vector2.y);
		elem.handler = this;
		elem.SetData("NextHair");
		elem = GuiMgr.instance.CreateLabel(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Face", Vector2.zero, GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.rectPadding = vector;
		elem = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Prev", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetPosition2D(0f, 0f, vector2.x, vector2.y);
		elem.handler = this;
		elem.SetData("PrevFace");
		elem = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Next", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP);
		elem.SetPosition2D(0f, 0f, vector2.x, vector2.y);
		elem.handler = this;
		elem.SetData("NextFace");
		// Cell width matches the button width, and each cell grows by 30 by 20 on large screens.
		layoutMgrGrid = new LayoutMgrGrid(3);
		layoutMgrGrid.fixedCellWidth = (int)vector2.x;
		layoutMgrGrid.fixedCellHeight = (int)GuiMgr.getPixelSpacing(50f);
		if (GuiMgr.useLargeScreen())
		{
			layoutMgrGrid.fixedCellWidth += 30;
			layoutMgrGrid.fixedCellHeight += 20;
		}
		layoutMgrGrid.spacing = GuiMgr.getPixelSpacing(cc.layoutTableModelSpacing);
		this.groupChooseModel.CreateLayoutGroup(layoutMgrGrid);
		// These boxes are created after the layout group is set up and are positioned by hand in
		// onShowGroup.
		this.elemBoxModelText = new GuiElement2D[3];
		Sprite sprite = GuiMgr.instance.createBlackSprite(GuiMgr.SPRITE_LAYER_GAME);
		this.elemBoxModelText[0] = GuiMgr.instance.CreateSprite(GuiCreateCharacter.GROUP_CHOOSE_MODEL, sprite);
		sprite = GuiMgr.instance.createBlackSprite(GuiMgr.SPRITE_LAYER_GAME);
		this.elemBoxModelText[1] = GuiMgr.instance.CreateSprite(GuiCreateCharacter.GROUP_CHOOSE_MODEL, sprite);
		sprite = GuiMgr.instance.createBlackSprite(GuiMgr.SPRITE_LAYER_GAME);
		this.elemBoxModelText[2] = GuiMgr.instance.CreateSprite(GuiCreateCharacter.GROUP_CHOOSE_MODEL, sprite);
		// On large screens the box size is a fixed 440 by 50 rather than scaled through
		// getPixelSpacing.
		for (int m = 0; m < 3; m++)
		{
			Vector2 p;
			if (GuiMgr.useLargeScreen())
			{
				p = new Vector2(440f, 50f);
			}
			else
			{
				p = GuiMgr.getPixelSpacing(new Vector2(220f, 40f));
			}
			this.elemBoxModelText[m].SetSize(p.x, p.y);
			this.elemBoxModelText[m].m_Sprite.SetAlpha(0.3f);
		}
		// Zoom is placed at a fraction of the layout rectangle given by cc.btnZoomPos, e.g. (0.9,
		// 0.5) on a 480 by 320 rect gives (432, 160).
		this.elemZoom = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_MODEL, "Zoom", Vector2.zero, TagInfo.LAYER_GUI_TEXT_TOP);
		Vector2 vector3 = new Vector2(rectLL.getSize().x * cc.btnZoomPos.x, rectLL.getSize().y * cc.btnZoomPos.y);
		this.elemZoom.SetPosition2D(vector3.x, vector3.y, vector2.x, vector2.y);
		this.elemZoom.handler = this;
		this.elemZoom.SetData("Zoom");
		this.groupChooseName = GuiMgr.instance.createGroup(GuiCreateCharacter.GROUP_CHOOSE_NAME);
		this.groupChooseName.handler = this;
		Vector2 vector4 = new Vector2(0.5f, 0.2f);
		vector3 = new Vector2(rectLL.getSize().x * vector4.x, rectLL.getSize().y * vector4.y);
		// The name button shows the current name; tapping it opens the keyboard, and onKeyInput
		// writes the result back into its text.
		this.elemName = GuiMgr.instance.CreateSpriteLabelButton(GuiCreateCharacter.GROUP_CHOOSE_NAME, this.characterName, vector3, TagInfo.LAYER_GUI_TEXT_TOP, num);
		this.elemName.SetData("Name");
		this.elemName.handler = this;
		// Centred on screen first, then moved 100 scaled pixels lower.
		LayoutMgr.positionElementSpecial(LayoutMgr.LayoutSpecial.SCREEN_CENTER, this.elemName);
		this.elemName.SetPosition2D(this.elemName.m_ScreenPos.x, this.elemName.m_ScreenPos.y - GuiMgr.getPixelSpacing(100f));
		vector3 = new Vector2(rectLL.getSize().x * cc.layoutTextPos.x, rectLL.getSize().y * cc.layoutTextPos.y);
		this.descPos = vector3;
		// Description, summary and title labels belong to the Prev/Next group, so they stay
		// visible on every step. Each label gets a black copy offset 1 right and 1 down that acts
		// as a drop shadow.
		this.elemDesc = GuiMgr.instance.CreateLabel(GuiCreateCharacter.GROUP_PREV_NEXT, string.Empty, vector3, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		vector3.x += GuiMgr.getPixelSpacing(1f);
		vector3.y += GuiMgr.getPixelSpacing(-1f);
		this.elemDescBg = GuiMgr.instance.CreateLabel(GuiCreateCharacter.GROUP_PREV_NEXT, string.Empty, vector3, GuiMgr.TEXT_PREFAB_CENTER_BLACK, TagInfo.LAYER_GUI_TEXT_TOP);
		this.elemDesc.m_Text.material.color = new Color(200f, 200f, 0f);
		vector3 = new Vector2(rectLL.getSize().x * cc.layoutSummaryPos.x, rectLL.getSize().y * cc.layoutSummaryPos.y);
		this.elemSummary = GuiMgr.instance.CreateLabel(GuiCreateCharacter.GROUP_PREV_NEXT, string.Empty, vector3, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		vector3.x += GuiMgr.getPixelSpacing(1f);
		vector3.y += GuiMgr.getPixelSpacing(-1f);
		this.elemSummaryBg = GuiMgr.instance.CreateLabel(GuiCreateCharacter.GROUP_PREV_NEXT, string.Empty, vector3, GuiMgr.TEXT_PREFAB_CENTER_BLACK, TagInfo.LAYER_GUI_TEXT_TOP);
		vector3 = new Vector2(rectLL.getSize().x * cc.layoutTitlePos.x, rectLL.getSize().y * cc.layoutTitlePos.y);
		this.elemTitle = GuiMgr.instance.CreateLabel(GuiCreateCharacter.GROUP_PREV_NEXT, string.Empty, vector3, GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
		vector3.x += GuiMgr.getPixelSpacing(1f);
		vector3.y += GuiMgr.getPixelSpacing(-1f);
		this.elemTitleBg = GuiMgr.instance.CreateLabel(GuiCreateCharacter.GROUP_PREV_NEXT, string.Empty, vector3, GuiMgr.TEXT_PREFAB_CENTER_BLACK, TagInfo.LAYER_GUI_TEXT_TOP);
		// The highlight frame is cut from a background sprite sheet with fixed texture
		// coordinates; updateHilight later moves and resizes it over the selected button.
		SpriteManager spriteManager = GuiMgr.instance.getSpriteManager(GuiMgr.SPRITE_LAYER_BACKGROUND2);
		sprite = spriteManager.AddSprite2D(rectLL.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(4f, 4f)), GuiMgr.getPixelSpacing(new Vector2(256f, 256f)), new Vector2(14f, 86f), new Vector2(215f, 77f));
		this.elemHilight = GuiMgr.instance.CreateSprite(GuiCreateCharacter.GROUP_PREV_NEXT, sprite);
		sprite = GuiMgr.instance.createBlackSprite(GuiMgr.SPRITE_LAYER_GAME);
		// Dark box drawn behind the description text; updateDesc sizes it and fades it in, or
		// hides it when the text is empty.
		this.elemBox = GuiMgr.instance.CreateSprite(GuiCreateCharacter.GROUP_PREV_NEXT, sprite);
		// Must come last, because onSetState and refresh use every element created above.
		this.onSetState(GuiCreateCharacter.STATE_CHOOSE_DIFFICULTY);
	}

	/// <summary>
	/// Lays out a group when it is shown. The Prev/Next group is skipped because its elements were
	/// placed absolutely in the constructor.
	/// </summary>
	public override void onShowGroup(GuiElementGroup group)
	{
		if (group == this.groupPrevNext)
		{
			return;
		}
		RectLL rectLL;
		GuiMgr.getUniversalRect(out rectLL);
		if (group == this.groupChooseModel)
		{
			// The avatar grid anchor is a fraction of the layout rectangle, shifted 100 pixels
			// left on large screens.
			Vector2 vector = new Vector2(rectLL.getSize().x * this.cc.layoutTableModelPos.x, rectLL.getSize().y * this.cc.layoutTableModelPos.y);
			if (GuiMgr.useLargeScreen())
			{
				vector.x -= 100f;
			}
			group.layoutGroup.layout(rectLL.getLowerLeft() + vector);
			// Index i*3 is the label that starts row i of the label/Prev/Next grid. Each dark box
			// is put at that label's height, lowered 32 or 44 scaled pixels, with x set to -1 so
			// it starts just past the left screen edge.
			for (int i = 0; i < 3; i++)
			{
				GuiElement2D guiElement2D = (GuiElement2D)group.layoutGroup.listElements[i * 3];
				Vector2 m_ScreenPos = guiElement2D.m_ScreenPos;
				m_ScreenPos.x = -1f;
				if (GuiMgr.useLargeScreen())
				{
					m_ScreenPos.y -= GuiMgr.getPixelSpacing(44f);
				}
				else
				{
					m_ScreenPos.y -= GuiMgr.getPixelSpacing(32f);
				}
				this.elemBoxModelText[i].SetPosition2D(m_ScreenPos);
			}
		}
		else if (group.layoutGroup != null)
		{
			Vector2 p = new Vector2(rectLL.getSize().x * this.cc.layoutTablePos.x, rectLL.getSize().y * this.cc.layoutTablePos.y);
			group.layoutGroup.layout(rectLL.getLowerLeft() + p);
		}
	}

	/// <summary>
	/// Handles every button in every group by its command string and then redraws through refresh.
	/// For Next and Previous, refresh therefore runs a second time after onSetState has already run
	/// it.
	/// </summary>
	public override void onTouch(GuiElement2D elem)
	{
		if (elem.isCommand("Next"))
		{
			this.onNext();
		}
		else if (elem.isCommand("Previous"))
		{
			this.onBack();
		}
		else if (elem.isCommand("Diff"))
		{
			this.selectedDifficulty = elem.m_UserDataInt;
		}
		else if (elem.isCommand("Race"))
		{
			this.selectedRace = elem.m_UserDataInt;
		}
		else if (elem.isCommand("Gender"))
		{
			this.selectedGender = elem.m_UserDataInt;
		}
		else if (elem.isCommand("Class"))
		{
			if (this.selectedRace == 2)
			{
				if (elem.m_UserDataInt < 3)
				{
					this.selectedClass = elem.m_UserDataInt;
				}
			}
			else
			{
				this.selectedClass = elem.m_UserDataInt;
			}
		}
		else if (elem.isCommand("NextHairColor"))
		{
			this.nextHairColor();
		}
		else if (elem.isCommand("PrevHairColor"))
		{
			this.prevHairColor();
		}
		else if (elem.isCommand("NextHair"))
		{
			this.nextHair();
		}
		else if (elem.isCommand("PrevHair"))
		{
			this.prevHair();
		}
		else if (elem.isCommand("NextFace"))
		{
			this.nextFace();
		}
		else if (elem.isCommand("PrevFace"))
		{
			this.prevFace();
		}
		else if (elem.isCommand("Zoom"))
		{
			// Switches between the main camera and the close camera; the close camera uses its own
			// position for Trolls.
			if (this.camMode == 0)
			{
				this.cc.mainCamera.active = false;
				this.cc.closeCamera.active = true;
				if (this.selectedRace == 2)
				{
					this.cc.closeCamera.transform.position = this.cc.closeCamPosTroll;
				}
				else
				{
					this.cc.closeCamera.transform.position = this.cc.closeCamPosNormal;
				}
				this.camMode = 1;
			}
			else
			{
				this.cc.mainCamera.active = true;
				this.cc.closeCamera.active = false;
				this.camMode = 0;
			}
		}
		else if (elem.isCommand("Name"))
		{
			// The keyboard reports back through onKeyInput, which is why this handler is passed
			// in.
			this.cc.inputHandler.showKeyboard(this, this.characterName);
		}
		this.refresh();
	}

	/// <summary>
	/// Brings the shared labels and the highlight in line with the current step and selections. It
	/// runs after every state change and every tap.
	/// </summary>
	private void refresh()
	{
		this.updateSummary();
		if (this.state == GuiCreateCharacter.STATE_CHOOSE_DIFFICULTY)
		{
			this.updateHilight(this.groupChooseDifficulty, this.selectedDifficulty);
			// Only the difficulty text uses the raised description position.
			this.updateDesc(this.difficultySummary[this.selectedDifficulty], true);
			this.updateTitle("Choose Difficulty");
		}
		else if (this.state == GuiCreateCharacter.STATE_CHOOSE_RACE)
		{
			this.updateHilight(this.groupChooseRace, this.selectedRace);
			this.updateDesc(this.raceSummary[this.selectedRace]);
			this.updateTitle("Choose a Race");
		}
		else if (this.state == GuiCreateCharacter.STATE_CHOOSE_GENDER)
		{
			// Trolls are male only: the selection is forced to 0 and the Female button (data 1) is
			// hidden.
			if (this.selectedRace == 2)
			{
				this.selectedGender = 0;
				GuiElement2D guiElement2D = this.findElementWithData(this.groupChooseGender, 1);
				guiElement2D.Hide();
			}
			this.updateHilight(this.groupChooseGender, this.selectedGender);
			this.updateDesc(string.Empty);
			this.updateTitle("Choose a Gender");
		}
		else if (this.state == GuiCreateCharacter.STATE_CHOOSE_CLASS)
		{
			// Buttons with data 3 and 4 are Ranger and Mage. For a Troll they are hidden, and a
			// stored class above 2 falls back to Warrior so that the highlight and classSummary
			// index stay valid.
			GuiElement2D guiElement2D2 = this.findElementWithData(this.groupChooseClass, 3);
			GuiElement2D guiElement2D3 = this.findElementWithData(this.groupChooseClass, 4);
			if (this.selectedRace == 2)
			{
				if (this.selectedClass > 2)
				{
					this.selectedClass = 0;
				}
				guiElement2D2.Hide();
				guiElement2D3.Hide();
			}
			this.updateHilight(this.groupChooseClass, this.selectedClass);
			this.updateDesc(this.classSummary[this.selectedClass]);
			this.updateTitle("Choose a Class");
		}
		else if (this.state == GuiCreateCharacter.STATE_CREATE_MODEL)
		{
			this.elemHilight.Hide();
			this.updateDesc(string.Empty);
			this.updateTitle("Create Your Avatar");
		}
		else if (this.state == GuiCreateCharacter.STATE_ENTER_NAME)
		{
			this.elemHilight.Hide();
			this.updateDesc(string.Empty);
			this.elemName.SetText(this.characterName);
			this.updateTitle("Enter a Name");
		}
		else
		{
			this.updateDesc(string.Empty);
			this.updateTitle(string.Empty);
			this.elemHilight.Hide();
		}
	}

	/// <summary>
	/// Writes the title and copies the resulting text to its shadow label.
	/// </summary>
	private void updateTitle(string s)
	{
		this.elemTitle.SetText(s);
		this.elemTitleBg.SetText(this.elemTitle.m_Text.text);
	}

	/// <summary>
	/// Builds the running summary from the steps taken so far. From the class step onward it shows
	/// all three choices, e.g. race 2, gender 0, class 2 gives "Troll - Male - Rogue".
	/// </summary>
	private void updateSummary()
	{
		if (this.state == GuiCreateCharacter.STATE_CHOOSE_DIFFICULTY)
		{
			this.elemSummary.SetText(string.Empty);
		}
		else if (this.state == GuiCreateCharacter.STATE_CHOOSE_RACE)
		{
			this.elemSummary.SetText(this.raceDesc[this.selectedRace]);
		}
		else if (this.state == GuiCreateCharacter.STATE_CHOOSE_GENDER)
		{
			this.elemSummary.SetText(string.Concat(new string[]
			{
				this.raceDesc[this.selectedRace],
				" - ",
				this.genderDesc[this.selectedGender]
			}));
		}
		else
		{
			this.elemSummary.SetText(string.Concat(new string[]
			{
				this.raceDesc[this.selectedRace],
				" - ",
				this.genderDesc[this.selectedGender],
				" - ",
				this.classDesc[this.selectedClass]
			}));
		}
		this.elemSummaryBg.SetText(this.elemSummary.m_Text.text);
	}

	private void updateDesc(string s)
	{
		this.updateDesc(s, false);
	}

	/// <summary>
	/// Wraps the text at cc.textCharsPerLine, places the text and its shadow at descPos, or 80
	/// scaled pixels higher when posHigh is set, and fades both in from alpha 0 over 0.3 s. The
	/// fade starts 0.3 s after the last button of the group began fading in.
	/// </summary>
	private void updateDesc(string s, bool posHigh)
	{
		int num;
		string text = GameDataLoader.splitText(this.cc.textCharsPerLine, s, out num);
		if (posHigh)
		{
			Vector3 vector = this.descPos;
			vector.y += GuiMgr.getPixelSpacing(80f);
			this.elemDesc.SetPosition2D(vector);
			vector.x += GuiMgr.getPixelSpacing(1f);
			vector.y += GuiMgr.getPixelSpacing(-1f);
			this.elemDescBg.SetPosition2D(vector);
		}
		else
		{
			Vector3 vector = this.descPos;
			this.elemDesc.SetPosition2D(vector);
			vector.x += GuiMgr.getPixelSpacing(1f);
			vector.y += GuiMgr.getPixelSpacing(-1f);
			this.elemDescBg.SetPosition2D(vector);
		}
		this.elemDesc.SetText(text);
		this.elemDescBg.SetText(this.elemDesc.m_Text.text);
		Color color = this.elemDesc.m_Text.material.color;
		color.a = 0f;
		this.elemDesc.m_Text.material.color = color;
		this.elemDesc.InitAnimation(this.elemDesc.m_ScreenPos, this.elemDesc.m_ScreenPos, 0f, 1f, 0.3f, false, false);
		this.elemDesc.animator.startDelay = this.timeGroupFadeTotal + 0.3f;
		color = this.elemDescBg.m_Text.material.color;
		color.a = 0f;
		this.elemDescBg.m_Text.material.color = color;
		this.elemDescBg.InitAnimation(this.elemDescBg.m_ScreenPos, this.elemDescBg.m_ScreenPos, 0f, 1f, 0.3f, false, false);
		this.elemDescBg.animator.startDelay = this.timeGroupFadeTotal + 0.3f;
		// With empty text the backing box is hidden; otherwise it is centred on the text. For
		// example, at a pixel scale of 1 the 240 by 80 box has its corner 120 left and 40 below
		// the text position.
		if (s == string.Empty)
		{
			this.elemBox.Hide();
		}
		else
		{
			Vector2 m_ScreenPos = this.elemDesc.m_ScreenPos;
			Vector2 vector2 = new Vector2(240f, 80f);
			vector2 = GuiMgr.getPixelSpacing(vector2);
			if (GuiMgr.useLargeScreen())
			{
				vector2 *= 1.4f;
			}
			m_ScreenPos.x -= vector2.x * 0.5f;
			m_ScreenPos.y -= vector2.y * 0.5f;
			this.elemBox.SetPosition2D(m_ScreenPos.x, m_ScreenPos.y, vector2.x, vector2.y);
			this.elemBox.m_Sprite.SetAlpha(0f);
			this.elemBox.InitAnimation(this.elemBox.m_ScreenPos, this.elemBox.m_ScreenPos, 0f, this.cc.textBoxAlpha, 0.3f, false, false);
			this.elemBox.animator.startDelay = this.timeGroupFadeTotal + 0.3f;
			// Cleared here so that later refreshes caused by taps on the same step fade the text
			// in after only 0.3 s. The empty-text branch leaves the value unchanged.
			this.timeGroupFadeTotal = 0f;
		}
	}

	/// <summary>
	/// Moves the highlight frame over the button whose data equals the given index, or hides it
	/// when no button matches.
	/// </summary>
	private void updateHilight(GuiElementGroup group, int data)
	{
		GuiElement2D guiElement2D = this.findElementWithData(group, data);
		if (guiElement2D != null)
		{
			Vector2 m_ScreenPos = guiElement2D.m_ScreenPos;
			Vector2 vector = guiElement2D.getSize();
			// The frame grows by 2 pixels each side horizontally and 10 vertically, plus 1 more
			// downward. At scale 1, a button at (100, 200) sized 120 by 40 gets a frame at (98,
			// 189) sized 124 by 60.
			Vector2 t = GuiMgr.getPixelSpacing(new Vector2(2f, 10f));
			m_ScreenPos -= t;
			m_ScreenPos.y -= GuiMgr.getPixelSpacing(1f);
			vector += t * 2f;
			this.elemHilight.SetPosition2D(m_ScreenPos.x, m_ScreenPos.y, vector.x, vector.y);
			// While the button is still fading in, the frame copies its fade duration and start
			// delay so both appear together.
			if (guiElement2D.animator != null && !guiElement2D.animator.isDone)
			{
				this.elemHilight.m_Sprite.SetAlpha(0f);
				this.elemHilight.InitAnimation(this.elemHilight.m_ScreenPos, this.elemHilight.m_ScreenPos, 0f, 1f, guiElement2D.animator.totalTime, false, false);
				this.elemHilight.animator.startDelay = guiElement2D.animator.startDelay;
			}
		}
		else
		{
			this.elemHilight.Hide();
		}
	}

	/// <summary>
	/// Linear search of the group's element list by integer data; it returns the first match, or
	/// null if none matches.
	/// </summary>
	private GuiElement2D findElementWithData(GuiElementGroup group, int data)
	{
		foreach (GuiElement2D guiElement2D in group.list)
		{
			if (guiElement2D.m_UserDataInt == data)
			{
				return guiElement2D;
			}
		}
		return null;
	}

	/// <summary>
	/// Switches to a step. Only the Prev/Next group plus the step's own group stay visible, the
	/// step's buttons fade in, and everything is redrawn.
	/// </summary>
	public void onSetState(int currentState)
	{
		this.state = currentState;
		GuiMgr.instance.ShowOnlyGroup(GuiCreateCharacter.GROUP_PREV_NEXT);
		this.elemNext.SetText("Next");
		if (this.state == GuiCreateCharacter.STATE_CHOOSE_DIFFICULTY)
		{
			GuiMgr.instance.ShowGroup(GuiCreateCharacter.GROUP_CHOOSE_DIFFICULTY);
			this.fadeInButtonGroup(GuiCreateCharacter.GROUP_CHOOSE_DIFFICULTY);
		}
		else if (this.state == GuiCreateCharacter.STATE_CHOOSE_RACE)
		{
			GuiMgr.instance.ShowGroup(GuiCreateCharacter.GROUP_CHOOSE_RACE);
			this.fadeInButtonGroup(GuiCreateCharacter.GROUP_CHOOSE_RACE);
		}
		else if (this.state == GuiCreateCharacter.STATE_CHOOSE_GENDER)
		{
			GuiMgr.instance.ShowGroup(GuiCreateCharacter.GROUP_CHOOSE_GENDER);
			this.fadeInButtonGroup(GuiCreateCharacter.GROUP_CHOOSE_GENDER);
		}
		else if (this.state == GuiCreateCharacter.STATE_CHOOSE_CLASS)
		{
			GuiMgr.instance.ShowGroup(GuiCreateCharacter.GROUP_CHOOSE_CLASS);
			// Going back to the class step removes the preview model, so the next onNext rebuilds
			// it from the current race, gender and class.
			if (this.objModel != null)
			{
				UnityEngine.Object.Destroy(this.objModel);
				this.objModel = null;
			}
			this.fadeInButtonGroup(GuiCreateCharacter.GROUP_CHOOSE_CLASS);
		}
		else if (this.state == GuiCreateCharacter.STATE_CREATE_MODEL)
		{
			GuiMgr.instance.ShowGroup(GuiCreateCharacter.GROUP_CHOOSE_MODEL);
			this.fadeInButtonGroup(GuiCreateCharacter.GROUP_CHOOSE_MODEL);
		}
		else if (this.state == GuiCreateCharacter.STATE_ENTER_NAME)
		{
			GuiMgr.instance.ShowGroup(GuiCreateCharacter.GROUP_CHOOSE_NAME);
			// On the last input step the Next button turns into Finish.
			this.elemNext.SetText("Finish");
			this.fadeInButtonGroup(GuiCreateCharacter.GROUP_CHOOSE_NAME);
		}
		else if (this.state == GuiCreateCharacter.STATE_FINISH)
		{
			// Prev and Next are hidden only while the input handler has a keyInput object; the
			// character is then handed off in handleFinish.
			if (this.cc.inputHandler.keyInput != null)
			{
				this.elemNext.Hide();
				this.elemPrev.Hide();
			}
			this.handleFinish();
		}
		this.refresh();
	}

	/// <summary>
	/// Maps a step to its group, returning null for the finish step or any unknown value.
	/// </summary>
	public GuiElementGroup getStateGroup(int st)
	{
		if (st == GuiCreateCharacter.STATE_CHOOSE_DIFFICULTY)
		{
			return this.groupChooseDifficulty;
		}
		if (st == GuiCreateCharacter.STATE_CHOOSE_RACE)
		{
			return this.groupChooseRace;
		}
		if (st == GuiCreateCharacter.STATE_CHOOSE_GENDER)
		{
			return this.groupChooseGender;
		}
		if (st == GuiCreateCharacter.STATE_CHOOSE_CLASS)
		{
			return this.groupChooseClass;
		}
		if (st == GuiCreateCharacter.STATE_CREATE_MODEL)
		{
			return this.groupChooseModel;
		}
		if (st == GuiCreateCharacter.STATE_ENTER_NAME)
		{
			return this.groupChooseName;
		}
		return null;
	}

	/// <summary>
	/// Fades in every label button of a group from transparent over 1.5 s, each one starting 0.3 s
	/// after the previous one. With three buttons the delays are 0, 0.3 and 0.6, leaving
	/// timeGroupFadeTotal at 0.6. Plain labels and sprites are not animated.
	/// </summary>
	private void fadeInButtonGroup(string groupId)
	{
		GuiElementGroup group = GuiMgr.instance.getGroup(groupId);
		int num = 0;
		foreach (GuiElement2D guiElement2D in group.list)
		{
			if (guiElement2D.m_Type == GuiElement2D.GUI_ELEMENT_TYPE.LABEL_BUTTON)
			{
				Vector2 m_ScreenPos = guiElement2D.m_ScreenPos;
				guiElement2D.m_Sprite.SetAlpha(0f);
				Color color = guiElement2D.m_Text.material.color;
				color.a = 0f;
				guiElement2D.m_Text.material.color = color;
				guiElement2D.InitAnimation(m_ScreenPos, m_ScreenPos, 0f, 1f, 1.5f, false, false);
				guiElement2D.animator.startDelay = 0.3f * (float)num;
				this.timeGroupFadeTotal = guiElement2D.animator.startDelay;
				num++;
			}
		}
	}

	/// <summary>
	/// Receives the text typed on the keyboard opened by the Name button and shows it on that
	/// button.
	/// </summary>
	public override void onKeyInput(string s)
	{
		this.characterName = s;
		this.elemName.SetText(this.characterName);
	}

	/// <summary>
	/// A drag turns the orbit target, and with it the parented preview model, about the vertical
	/// axis. The turn is 10 degrees per unit of horizontal drag per second of frame time.
	/// </summary>
	public override void onTouchContinued(Vector2 pos, Vector2 posDelta)
	{
		this.objOrbit.transform.Rotate(Vector3.up, 10f * posDelta.x * Time.deltaTime);
	}

	/// <summary>
	/// Steps back one stage; moving below the first step loads the MainMenu scene instead.
	/// </summary>
	private void onBack()
	{
		this.state--;
		if (this.state == -1)
		{
			Application.LoadLevel("MainMenu");
		}
		else if (this.state == GuiCreateCharacter.STATE_CHOOSE_GENDER)
		{
			this.state--;
		}
		if (this.state != -1)
		{
			this.onSetState(this.state);
		}
	}

	/// <summary>
	/// Steps forward. The preview model is built only when entering the avatar step with no model
	/// present, so a look already made survives Prev/Next between the avatar and name steps.
	/// </summary>
	private void onNext()
	{
		this.state++;
		if (this.state == GuiCreateCharacter.STATE_CREATE_MODEL && this.objModel == null)
		{
			this.createModel();
		}
		this.onSetState(this.state);
	}

	/// <summary>
	/// Every Mage (class 4) uses the shared "Mage" model whatever the race, e.g. "MageFemale";
	/// other classes use race plus gender, e.g. race 0 and gender 0 give "HumanMale".
	/// </summary>
	private string getModelName(int race, int gender, int charClass)
	{
		if (charClass == 4)
		{
			return "Mage" + this.genderDesc[gender];
		}
		return this.raceDesc[race] + this.genderDesc[gender];
	}

	/// <summary>
	/// Builds the preview from the current race, gender and class. It loads the model prefab,
	/// attaches it to the orbit target, sets up its skin texture and idle loop, and picks the head
	/// and hair lists. updateModel then attaches the first head and hair.
	/// </summary>
	private void createModel()
	{
		if (this.objModel != null)
		{
			UnityEngine.Object.Destroy(this.objModel);
			this.objModel = null;
			this.objHead = null;
			this.objHair = null;
		}
		this.baseModel = this.getModelName(this.selectedRace, this.selectedGender, this.selectedClass);
		this.objModel = this.prefabMgr.CreateModelPrefab(ModelMgr.PLAYER_MODEL_DIR + this.baseModel);
		MonoBehaviour.print("baseModel: " + this.baseModel);
		// The orbit target is reset to face 170 degrees, and the model sits 0.75 below it with no
		// local rotation.
		this.objOrbit.transform.rotation = Quaternion.Euler(0f, 170f, 0f);
		this.objModel.transform.parent = this.objOrbit.transform;
		this.objModel.transform.localPosition = new Vector3(0f, -0.75f, 0f);
		this.objModel.transform.localRotation = Quaternion.identity;
		this.skinnedMesh = (SkinnedMeshRenderer)this.objModel.GetComponentInChildren(typeof(SkinnedMeshRenderer));
		MonoBehaviour.print("skinned mesh gameObject: " + this.skinnedMesh.gameObject.name);
		ModelMgr.configureBaseTexture(this.skinnedMesh);
		// The skin texture is chosen from the gender id and the base model name and written into
		// the model's main texture.
		ModelMgr.overwriteTexture((Texture2D)this.skinnedMesh.material.mainTexture, GameDataLoader.getSkinTextureName(this.genderId[this.selectedGender], this.baseModel), true);
		ModelMgr.fixNormals(this.skinnedMesh);
		Animation animation = (Animation)this.objModel.GetComponentInChildren(typeof(Animation));
		animation.wrapMode = WrapMode.Loop;
		animation.clip = animation["idle"].clip;
		animation.Play();
		// Head and hair lists are chosen by comparing display names. A Troll always gets the male
		// lists, which matches refresh forcing Trolls to male.
		if (this.raceDesc[this.selectedRace] == "Elf")
		{
			if (this.genderDesc[this.selectedGender] == "Female")
			{
				this.cycleHeads = new ArrayCycler(this.elfFemaleHeads);
				this.cycleHair = new ArrayCycler(this.elfFemaleHair);
			}
			else
			{
				this.cycleHeads = new ArrayCycler(this.elfMaleHeads);
				this.cycleHair = new ArrayCycler(this.elfMaleHair);
			}
		}
		else if (this.raceDesc[this.selectedRace] == "Human")
		{
			if (this.genderDesc[this.selectedGender] == "Female")
			{
				this.cycleHeads = new ArrayCycler(this.humanFemaleHeads);
				this.cycleHair = new ArrayCycler(this.humanFemaleHair);
			}
			else
			{
				this.cycleHeads = new ArrayCycler(this.humanMaleHeads);
				this.cycleHair = new ArrayCycler(this.humanMaleHair);
			}
		}
		else if (this.raceDesc[this.selectedRace] == "Troll")
		{
			this.cycleHeads = new ArrayCycler(this.trollMaleHeads);
			this.cycleHair = new ArrayCycler(this.trollMaleHair);
		}
		this.cycleHairColor = new ArrayCycler(this.hairColors);
		this.updateModel();
	}

	/// <summary>
	/// Each of these six handlers moves one cycler a step and rebuilds the head and hair; they need
	/// createModel to have run first, because the cyclers start out null.
	/// </summary>
	private void prevHairColor()
	{
		this.cycleHairColor.previous();
		this.updateModel();
	}

	private void nextHairColor()
	{
		this.cycleHairColor.next();
		this.updateModel();
	}

	private void prevHair()
	{
		this.cycleHair.previous();
		this.updateModel();
	}

	private void nextHair()
	{
		this.cycleHair.next();
		this.updateModel();
	}

	private void prevFace()
	{
		this.cycleHeads.previous();
		this.updateModel();
	}

	private void nextFace()
	{
		this.cycleHeads.next();
		this.updateModel();
	}

	/// <summary>
	/// Replaces the current head and hair with the cyclers' current entries and tints the hair mesh
	/// with the color named by cycleHairColor. The old objects are destroyed first, so only one
	/// head and one hair are ever attached.
	/// </summary>
	private void updateModel()
	{
		if (this.objHead != null)
		{
			UnityEngine.Object.Destroy(this.objHead);
			this.objHead = null;
		}
		if (this.objHair != null)
		{
			UnityEngine.Object.Destroy(this.objHair);
			this.objHair = null;
		}
		this.objHead = ModelMgr.attachHead(this.prefabMgr, this.objModel, this.cycleHeads.getValue());
		this.objHair = ModelMgr.attachHair(this.prefabMgr, this.objModel, this.cycleHair.getValue());
		MeshRenderer meshRenderer = (MeshRenderer)this.objHair.GetComponent(typeof(MeshRenderer));
		meshRenderer.renderer.material.color = ModelMgr.getHairColor(this.cycleHairColor.getValue());
	}

	/// <summary>
	/// Copies the chosen settings into a new CreateCharacterInfo. For example, selectedDifficulty 2
	/// becomes a difficulty of 1.5. The look comes from the cyclers, which are always set because
	/// the finish step is reached through the avatar step. It then hands off to the intro with a
	/// fixed starting zone, position and facing.
	/// </summary>
	private void handleFinish()
	{
		CreateCharacterInfo createCharacterInfo = new CreateCharacterInfo();
		createCharacterInfo.difficulty = this.difficultyMod[this.selectedDifficulty];
		createCharacterInfo.charName = this.characterName;
		createCharacterInfo.charRace = this.raceId[this.selectedRace];
		createCharacterInfo.charClass = this.classId[this.selectedClass];
		createCharacterInfo.baseModel = this.baseModel;
		createCharacterInfo.baseHead = this.cycleHeads.getValue();
		createCharacterInfo.hairStyle = this.cycleHair.getValue();
		createCharacterInfo.gender = this.genderId[this.selectedGender];
		createCharacterInfo.baseSkin = string.Empty;
		createCharacterInfo.hairMatName = this.cycleHairColor.getValue();
		createCharacterInfo.startZoneId = "HouseStart";
		createCharacterInfo.startZonePos = new Vector3(4.331f, -4.256f, -2.344f);
		createCharacterInfo.startFacing = 337f;
		GameDataMgr.instance.createCharacterInfo = createCharacterInfo;
		GameDataMgr.mode = GameDataMgr.MODE_CREATE_NEW_GAME;
		this.cc.StartIntro();
	}
}
