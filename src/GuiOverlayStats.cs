/*
 * Builds and runs the character stats panel: player info text, combat figures, five attribute rows
 * and the controls for spending attribute points. The constructor lays out every element once in a
 * GUI group, with positions that depend on whether the large-screen layout is active. onShowGroup
 * resets the selection and calls refreshStats, which fills every value from the player. Touching
 * an attribute row selects it, shows its description and, when points remain, moves a plus button
 * beside it. Touching that button raises the selected attribute and refreshes the panel. onUpdate
 * fades the row highlight colours, and onScroll moves the elements recorded in scrollList
 * vertically.
 */
using System.Collections;
using UnityEngine;

public class GuiOverlayStats : GuiHandler
{
	private GuiMgr guiMgr;
	private GuiOverlayGame guiGame;
	private ActorPlayer player;
	/// <summary>
	/// Elements that move when the panel scrolls. In the large layout the info label and the combat
	/// labels are not added here, but the combat value texts always are.
	/// </summary>
	private ArrayList scrollList;
	public static string GROUP_ID = "stats";
	/// <summary>
	/// Time since the last row selection, capped at 3 in onUpdate. It is also used as the Lerp
	/// factor, which Color.Lerp clamps to 1, so the colour change finishes after one second.
	/// </summary>
	private float timeHilight;
	/// <summary>
	/// Indexed with the attribute constants in onTouch, so the entry order must follow Strength
	/// through Spirit.
	/// </summary>
	public static string[] attDesc = new string[5]
	{
		"Strength increases your \nmelee and ranged\n combat damage.",
		"Agility increases your\n chance to critically hit\n and to dodge attacks.",
		"Endurance increases your \ntotal health.",
		"Intellect increases your \ntotal energy.",
		"Spirit increases the \nrate you regenerate\nhealth and energy."
	};
	private Color colorHilight = new Color(0.4f, 0.4f, 1f, 1f);
	private GuiElementGroup group;
	private GuiElement2D elemInfo;
	private GuiElement2D elemInfoBg;
	private GuiElement2D[] elemAtt;
	private GuiElement2D[] elemAttValues;
	private GuiElement2D[] elemAttBg;
	private GuiElement2D elemAttPointsToSpend;
	private GuiElement2D elemAttSelected;
	private GuiElement2D elemAttIncrease;
	private GuiElement2D[] elemCombatInfo;
	private GuiElement2D[] elemCombatInfoValues;
	private GuiElement2D elemCombatInfoBg;
	private GuiElement2D[] elemResistInfo;
	private GuiElement2D[] elemResistInfoValues;
	private GuiElement2D elemResistInfoBg;
	/// <summary>
	/// Vertical step between attribute rows, before pixel scaling.
	/// </summary>
	private float statSpacing;

	public GuiOverlayStats(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player)
	{
		this.guiMgr = guiMgr;
		this.guiGame = guiGame;
		this.player = player;
		scrollList = new ArrayList();
		statSpacing = 44f;
		group = this.guiMgr.createGroup(GROUP_ID, 152);
		group.handler = this;
		RectLL rect;
		// The large layout reuses the inventory equipment rect; otherwise the standard centred
		// rect is used.
		if (GuiMgr.useLargeScreen())
		{
			rect = GuiOverlayInventoryNew.equipRect;
		}
		else
		{
			GuiMgr.getRect(out rect, GuiMgr.RECT_CENTER_STANDARD);
		}
		group.m_Rect = rect;
		SpriteManager spriteManager = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_BACKGROUND);
		Sprite sprite = null;
		float pixelSpacing = GuiMgr.getPixelSpacing(20f);
		if (GuiMgr.useLargeScreen())
		{
			// In the large layout the info label sits near the upper-left, just under the tab bar,
			// with no background sprite.
			elemInfo = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(rect.getUpperLeft().x + pixelSpacing, (GuiOverlayTabView.tabLL.y - GuiMgr.getPixelSpacing(4f))), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
		}
		else
		{
			sprite = spriteManager.AddSprite2D(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(4f, 174f)), GuiMgr.getPixelSpacing(new Vector2(250f, 92f)), new Vector2(0f, 123f), new Vector2(205f, 84f));
			elemInfoBg = guiMgr.CreateSprite(GROUP_ID, sprite);
			scrollList.Add(elemInfoBg);
			elemInfo = guiMgr.CreateLabel(GROUP_ID, string.Empty, rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(16f, 256f)), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);
			scrollList.Add(elemInfo);
			sprite = spriteManager.AddSprite2D(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(4f, 0f)), GuiMgr.getPixelSpacing(new Vector2(250f, 178f)), new Vector2(213f, 187f), new Vector2(205f, 174f));
			elemCombatInfoBg = guiMgr.CreateSprite(GROUP_ID, sprite);
			scrollList.Add(elemCombatInfoBg);
		}
		elemCombatInfo = new GuiElement2D[8];
		elemCombatInfoValues = new GuiElement2D[8];
		// Row pitch for the combat list: 20 in the small layout, 24 in the large.
		float num = 20f;
		if (GuiMgr.useLargeScreen())
		{
			num = 24f;
		}
		float num2 = 160f;
		for (int i = 0; i < 8; i++)
		{
			if (GuiMgr.useLargeScreen())
			{
				// In the large layout, rows 2 to 4 are moved to a separate column further down, so
				// rows 5 to 7 close the gap. For example, Defense (i=5) uses slot 2, giving a y
				// offset of 2*24=48.
				int num3 = i;
				if (i >= 5)
				{
					num3 = i - 3;
				}
				elemCombatInfo[i] = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(rect.getLowerLeft().x + GuiMgr.getPixelSpacing(288f), (float)GuiOverlayTabView.tabLL.y - GuiMgr.getPixelSpacing(20f) - GuiMgr.getPixelSpacing((float)num3 * num)), GuiMgr.TEXT_PREFAB_LOWER_LEFT, TagInfo.LAYER_GUI_TEXT);
			}
			else
			{
				elemCombatInfo[i] = guiMgr.CreateLabel(GROUP_ID, string.Empty, rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(16f, num2 - 6f - (float)i * num)), GuiMgr.TEXT_PREFAB_LOWER_LEFT, TagInfo.LAYER_GUI_TEXT);
				scrollList.Add(elemCombatInfo[i]);
			}
			// Health and energy show "current/max", so they get a 10-character text placed 16
			// units further left. The other values get 4 characters.
			if (i == 3 || i == 4)
			{
				elemCombatInfoValues[i] = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 10, GuiMgr.SPRITE_LAYER_DEFAULT);
				elemCombatInfoValues[i].SetSpriteTextScreenPos(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(108f, num2 - 8f - (float)i * num)));
			}
			else
			{
				elemCombatInfoValues[i] = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 4, GuiMgr.SPRITE_LAYER_DEFAULT);
				elemCombatInfoValues[i].SetSpriteTextScreenPos(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(124f, num2 - 8f - (float)i * num)));
			}
			elemCombatInfoValues[i].ClearSpriteText();
			scrollList.Add(elemCombatInfoValues[i]);
			if (GuiMgr.useLargeScreen())
			{
				// The large layout replaces the fixed value position with an offset of 108 right
				// and 2 down from the row's label.
				elemCombatInfoValues[i].SetSpriteTextScreenPos(elemCombatInfo[i].m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(108f, -2f)));
			}
		}
		elemCombatInfo[0].SetText("Attack");
		elemCombatInfo[1].SetText("Critical");
		elemCombatInfo[2].SetText("Status:");
		elemCombatInfo[3].SetText(" Health");
		elemCombatInfo[4].SetText(" Energy");
		elemCombatInfo[5].SetText("Defense");
		elemCombatInfo[6].SetText("Parry");
		elemCombatInfo[7].SetText("Block");
		// Row 2 becomes Level, and only this layout fills its value in refreshStats. In the small
		// layout, "Status:" is a heading with an empty value, and the level appears in the info
		// text instead.
		if (GuiMgr.useLargeScreen())
		{
			elemCombatInfo[2].SetText("Level");
			elemCombatInfo[2].SetPosition2D(rect.getUpperLeft().x + pixelSpacing, rect.getUpperLeft().y + GuiMgr.getPixelSpacing(80f));
			elemCombatInfoValues[2].SetSpriteTextScreenPos(elemCombatInfo[2].m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(108f, -2f)));
			elemCombatInfo[3].SetText("Health");
			elemCombatInfo[3].SetPosition2D(rect.getUpperLeft().x + pixelSpacing, rect.getUpperLeft().y + GuiMgr.getPixelSpacing(60f));
			elemCombatInfoValues[3].SetSpriteTextScreenPos(elemCombatInfo[3].m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(108f, -2f)));
			elemCombatInfo[4].SetText("Energy");
			elemCombatInfo[4].SetPosition2D(rect.getUpperLeft().x + pixelSpacing, rect.getUpperLeft().y + GuiMgr.getPixelSpacing(40f));
			elemCombatInfoValues[4].SetSpriteTextScreenPos(elemCombatInfo[4].m_ScreenPos + GuiMgr.getPixelSpacing(new Vector2(108f, -2f)));
		}
		elemAtt = new GuiElement2D[5];
		elemAttValues = new GuiElement2D[5];
		elemAttBg = new GuiElement2D[5];
		for (int j = 0; j < 5; j++)
		{
			// Attribute rows stack downward: row 0 background at y=218, row 4 at 218-4*44=42. The
			// background is a button so a touch can select the row.
			sprite = spriteManager.AddSprite2D(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(285f, 218f - (float)j * statSpacing)), GuiMgr.getPixelSpacing(new Vector2(196f, 48f)), new Vector2(0f, 183f), new Vector2(196f, 48f));
			elemAttBg[j] = guiMgr.CreateSpriteButton(GROUP_ID, sprite, null, false);
			elemAttBg[j].handler = this;
			scrollList.Add(elemAttBg[j]);
			elemAtt[j] = guiMgr.CreateLabel(GROUP_ID, string.Empty, Vector2.zero);
			elemAtt[j].SetPosition2D(rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(299f, 236f - (float)j * statSpacing)));
			scrollList.Add(elemAtt[j]);
			elemAttValues[j] = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 3, GuiMgr.SPRITE_LAYER_DEFAULT);
			elemAttValues[j].ClearSpriteText();
			scrollList.Add(elemAttValues[j]);
		}
		elemAtt[0].SetData("Strength", string.Empty, ActorBase.ATT_STRENGTH);
		elemAtt[1].SetData("Agility", string.Empty, ActorBase.ATT_AGILITY);
		elemAtt[2].SetData("Endurance", string.Empty, ActorBase.ATT_ENDURANCE);
		elemAtt[3].SetData("Intellect", string.Empty, ActorBase.ATT_INTELLECT);
		elemAtt[4].SetData("Spirit", string.Empty, ActorBase.ATT_SPIRIT);
		// Copies each stored name into the label. This loop, like the others, uses the attribute
		// constants directly as indices into the five-element arrays.
		for (int k = ActorBase.ATT_STRENGTH; k <= ActorBase.ATT_SPIRIT; k++)
		{
			elemAtt[k].SetText(elemAtt[k].m_UserData);
		}
		// The points button is created and then resized to a fixed 200 by 40 box at the panel's
		// lower edge.
		elemAttPointsToSpend = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Points to Spend", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(270f, 4f)), TagInfo.LAYER_GUI_TEXT, GuiMgr.BUTTON_LARGE);
		Vector2 pos = rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(280f, 4f));
		Vector2 size = GuiMgr.getPixelSpacing(new Vector2(200f, 40f));
		elemAttPointsToSpend.SetPosition2D(pos.x, pos.y, size.x, size.y);
		elemAttPointsToSpend.handler = this;
		scrollList.Add(elemAttPointsToSpend);
		// The plus button starts with an empty icon at the origin; onTouch gives it an icon and a
		// position once a row is selected.
		elemAttIncrease = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero);
		elemAttIncrease.handler = this;
		scrollList.Add(elemAttIncrease);
	}

	/// <summary>
	/// Runs each time the group is shown. It clears any previous selection and highlight so that no
	/// stale plus button remains.
	/// </summary>
	public override void onShowGroup(GuiElementGroup group)
	{
		elemAttSelected = null;
		for (int i = 0; i < 5; i++)
		{
			elemAttBg[i].m_Sprite.SetColor(Color.white);
		}
		elemAttIncrease.m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
		refreshStats();
	}

	private void refreshStats()
	{
		// Hides the plus button once the last point is spent, even if a row is still selected.
		if (player.attPointsToSpend < 1)
		{
			elemAttIncrease.m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
		}
		CharClass charClass = GameDataMgr.instance.gameDataLoader.getCharClass(player.charClass);
		string text = player.charName + "\n" + player.charRace + " - " + charClass.name;
		// The large layout leaves the level out of the info text because its own Level row already
		// shows it.
		if (GuiMgr.useLargeScreen())
		{
			text = text + "\nReputation: " + Faction.FactionDesc[player.factionMgr.currentAlignment];
		}
		else
		{
			text = text + "\nLevel " + player.level;
			text = text + "\nReputation: " + Faction.FactionDesc[player.factionMgr.currentAlignment];
		}
		elemInfo.SetText(text);
		for (int i = ActorBase.ATT_STRENGTH; i <= ActorBase.ATT_SPIRIT; i++)
		{
			// Value positions are computed again from the group rect on each refresh, at x=445 on
			// the same rows as the labels.
			elemAttValues[i].SetSpriteTextScreenPos(group.m_Rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(445f, 236f - (float)i * statSpacing)));
			// Green means the current value is above the base value, and red means it is below.
			// For example, base 10 with current 12 shows a green 12; equal values show yellow.
			if (player.getBaseAttInt(i) < player.getCurrentAttInt(i))
			{
				elemAttValues[i].SetSpriteTextToNumber(player.getCurrentAttInt(i), Color.green);
			}
			else if (player.getBaseAttInt(i) > player.getCurrentAttInt(i))
			{
				elemAttValues[i].SetSpriteTextToNumber(player.getCurrentAttInt(i), Color.red);
			}
			else
			{
				elemAttValues[i].SetSpriteTextToNumber(player.getCurrentAttInt(i), Color.yellow);
			}
		}
		elemCombatInfoValues[0].SetSpriteTextToNumber((int)StateMgr.instance.gameEventMgr.getAttackRating(player), Color.yellow);
		elemCombatInfoValues[1].SetSpriteTextToPercent(StateMgr.instance.gameEventMgr.calcCriticalChance(player), Color.yellow);
		if (GuiMgr.useLargeScreen())
		{
			elemCombatInfoValues[2].SetSpriteTextToNumber(player.level, Color.yellow);
		}
		elemCombatInfoValues[3].SetSpriteTextToRange(player.currentHealth, 14, player.getMaxHealth(), Color.yellow);
		elemCombatInfoValues[4].SetSpriteTextToRange(player.currentMana, 14, player.getMaxMana(), Color.yellow);
		elemCombatInfoValues[5].SetSpriteTextToNumber((int)StateMgr.instance.gameEventMgr.getDefenseRating(player), Color.yellow);
		// Parry and block are read from attribute slots and shown as percentages.
		elemCombatInfoValues[6].SetSpriteTextToPercent(player.getCurrentAttInt(ActorBase.ATT_PARRY), Color.yellow);
		elemCombatInfoValues[7].SetSpriteTextToPercent(player.getCurrentAttInt(ActorBase.ATT_BLOCK), Color.yellow);
		elemAttPointsToSpend.SetText("Points To Spend: " + player.attPointsToSpend);
		// The points button is greyed out only when exactly zero points remain.
		if (player.attPointsToSpend == 0)
		{
			elemAttPointsToSpend.SetDisabled(true);
		}
		else
		{
			elemAttPointsToSpend.SetDisabled(false);
		}
	}

	/// <summary>
	/// Elements are compared by reference (the object cast), so the method only reacts to this
	/// panel's own controls.
	/// </summary>
	public override void onTouch(GuiElement2D elem)
	{
		for (int i = ActorBase.ATT_STRENGTH; i <= ActorBase.ATT_SPIRIT; i++)
		{
			if ((object)elem == elemAttBg[i])
			{
				timeHilight = 0f;
				elemAttSelected = elem;
				guiMgr.addToUpdateList(this);
				// The two top rows place the description overlay low, and the lower rows place it
				// high.
				if (i == ActorBase.ATT_STRENGTH || i == ActorBase.ATT_AGILITY)
				{
					guiMgr.textOverlayTab.SetPositionCenterLow();
				}
				else
				{
					guiMgr.textOverlayTab.SetPositionCenterHigh();
				}
				guiMgr.ShowTextOverlayTab(attDesc[i], 4f);
				if (player.attPointsToSpend > 0)
				{
					elemAttIncrease.m_Sprite.SetToIcon(188);
					// Puts a 40 by 40 plus button just left of the touched row and raised by 5.
					elemAttIncrease.SetPosition2D(elem.m_ScreenPos.x - GuiMgr.getPixelSpacing(40f), elem.m_ScreenPos.y + GuiMgr.getPixelSpacing(5f), GuiMgr.getPixelSpacing(40f), GuiMgr.getPixelSpacing(40f));
				}
			}
		}
		if ((object)elem == elemAttPointsToSpend)
		{
			guiMgr.textOverlayTab.ResetPosition();
			if (player.attPointsToSpend > 0)
			{
				guiMgr.ShowTextOverlayTab("Tap the attribute\n you want to increase, \nthen tap the \"+\" next to it.", 4f);
			}
			else
			{
				guiMgr.ShowTextOverlayTab("You don't have any\n attribute points to spend.", 4f);
			}
		}
		else if ((object)elem == elemAttIncrease && elemAttSelected != null)
		{
			for (int j = 0; j < 5; j++)
			{
				if ((object)elemAttSelected == elemAttBg[j])
				{
					// The matching loop index gives the same attribute index that the selected row
					// was built with.
					increaseAtt(j);
					refreshStats();
				}
			}
			// Lets the game overlay update its pulse indicators after a point may have been spent.
			guiGame.updatePulses();
		}
	}

	/// <summary>
	/// Each call advances the fade by one fixed step. The selected row moves from white toward the
	/// highlight, and every other row eases back to white. It returns false once the 3-second cap
	/// is reached.
	/// </summary>
	public override bool onUpdate()
	{
		bool result = true;
		timeHilight += Time.fixedDeltaTime;
		if (timeHilight >= 3f)
		{
			timeHilight = 3f;
			result = false;
		}
		for (int i = ActorBase.ATT_STRENGTH; i <= ActorBase.ATT_SPIRIT; i++)
		{
			if ((object)elemAttBg[i] == elemAttSelected)
			{
				elemAttBg[i].m_Sprite.SetColor(Color.Lerp(Color.white, colorHilight, timeHilight));
			}
			else
			{
				elemAttBg[i].m_Sprite.SetColor(Color.Lerp(elemAttBg[i].m_Sprite.color, Color.white, timeHilight));
			}
		}
		return result;
	}

	/// <summary>
	/// Spends one point to add 1 to the base value. Current values and the green/red colours come
	/// from the player in refreshStats.
	/// </summary>
	private void increaseAtt(int index)
	{
		if (player.attPointsToSpend > 0)
		{
			player.attBase[index]++;
			player.attPointsToSpend--;
			refreshStats();
		}
		else
		{
			// Reached when no points remain; a message is shown and nothing changes.
			guiGame.guiMessageTabView.ShowMessage("No attribute points to spend.");
		}
	}

	/// <summary>
	/// Only the vertical part of the delta is applied to each recorded element.
	/// </summary>
	public override void onScroll(Vector2 posDelta, float currentScrollValue)
	{
		foreach (GuiElement2D scroll in scrollList)
		{
			scroll.Move2D(0f, posDelta.y);
		}
	}
}
