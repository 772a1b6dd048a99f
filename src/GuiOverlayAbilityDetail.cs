/*
 * Shows the details of one ability and lets the player train it or bind it to an action link. A
 * caller first passes in the ability with either an ability group or an item, then shows this
 * group; onShowGroup picks the group-based view when a group is set and the item-based view
 * otherwise. Train and Link each open a modal dialog and note which one in modalAction, and
 * onModalDialogClosed reads the matching dialog's result when it closes. Done goes back to the
 * group id given by the caller.
 */
using UnityEngine;

public class GuiOverlayAbilityDetail : GuiHandler {
	
    private GuiElement2D elemTitle, elemAbilityPoints, elemIcon, elemName, elemSkill, elemText, elemTrain, elemLink, elemDone;
    private GuiMgr guiMgr;
    private ActorPlayer player;
    private StateMgr stateMgr;
    private GameDataLoader gameData;
    private string modalAction;
    private GuiOverlayGame guiGame;
    private AbilityGroup abilityGroup;
    private Ability ability;
    private Item item;

    private string returnGroupId;
	
    public static string GROUP_ID = "abilityDetail";
	/// <summary>
	/// Must be called before the group is shown; passing a null abilityGroup selects the item view,
	/// which then reads item.
	/// </summary>
	public void setAbilityInfo(string returnGroupId, AbilityGroup abilityGroup, Ability ability, Item item)
    {
        this.returnGroupId = returnGroupId;
        this.abilityGroup = abilityGroup;
        this.ability = ability;
        this.item = item;
    }

    public override void onShowGroup(GuiElementGroup group)
    {
        if (abilityGroup != null)
        {
            refreshAbilityDetails();
        }
        else
        {
            refreshAbilityDetailsItem();
        }
    }

    /// <summary>
    /// Untrained abilities keep skill 1, so their description shows the level-1 text; owned ones
    /// use their instance's level and costs in place of the base costs.
    /// </summary>
    private void refreshAbilityDetails()
    {
        elemTitle.SetText(abilityGroup.name);
        elemIcon.m_Sprite.SetToIcon(ability.iconId);
        elemName.SetText(ability.name);
        int manaCost = ability.manaCost;
        int healthCost = ability.healthCost;
        int skill = 1;
        string text = string.Empty;
        

        if (player.abilityMgr.hasAbility(ability.id))
        {
            AbilityInstance i = player.abilityMgr.getAbilityInstance(ability.id);
            skill = i.skillLevel;
            elemSkill.SetText("Current Skill: " + i.skillLevel + " / " + ability.maxSkill);
            manaCost = i.getManaCost();
            healthCost = i.getHealthCost();
        }
        else
        {
            elemSkill.SetText("Untrained (0 / " + ability.maxSkill + ")");
            // The minimum level line is shown only for abilities the player does not yet have.
            if (ability.minTrainLevel > 0)
            {
                text += "Minimum Level: " + ability.minTrainLevel + "\n";
            }
        }

        text = text + getDurationText();

        // Only one cost is shown, with energy first: mana 0 and health 5 gives "Cost: 5 health",
        // while mana 3 and health 5 gives "Cost: 3 energy".
        if (manaCost != 0)
        {
            text += "Cost: " + manaCost + " energy\n";
        }
        else if (healthCost != 0)
        {
            text += "Cost: " + healthCost + " health\n";
        }
        else
        {
            text += "Cost: None\n";
        }

        text = text + "\n" + ability.getTextDesc(skill);

        elemText.SetText(text);

        elemAbilityPoints.SetText("Points to Spend: " + player.abilityMgr.pointsToSpend);

        // The Train button is hidden when the ability manager reports the ability cannot be
        // trained for this group.
        if (!player.abilityMgr.canTrain(abilityGroup, ability.id))
        {
            elemTrain.Hide();
        }

        // Link is offered only for owned abilities that are not passive.
        if (!player.abilityMgr.hasAbility(ability.id))
        {
            elemLink.Hide();
        }
        else
        {
            if (ability.isPassive())
            {
                elemLink.Hide();
            }
            else
            {
                elemLink.Show();
            }
        }
    }

    /// <summary>
    /// Item view: title and skill come from the item, and the training, linking and points elements
    /// are hidden.
    /// </summary>
    private void refreshAbilityDetailsItem()
    {
        elemTitle.SetText(item.name);
        elemIcon.m_Sprite.SetToIcon(ability.iconId);
        elemName.SetText(ability.name);
        elemSkill.SetText("Skill: " + item.abilitySkill);

        elemText.SetText(ability.getTextDesc(item.abilitySkill));

        string text = string.Empty;

        text += getDurationText();

        elemTrain.Hide();
        elemLink.Hide();
        elemAbilityPoints.Hide();
    }

    /// <summary>
    /// Passive abilities are always listed as permanent; otherwise the cast delay is shown raw and
    /// the duration value is doubled to give seconds, e.g. duration 5 reads "10 seconds".
    /// </summary>
    private string getDurationText()
    {
        if (ability.isPassive())
        {
            return "Duration: Permanent\n";
        }
        else
        {
            // duration
            string durText;
            if (ability.actDelay == 0)
            {
                durText = "CastTime: Instant";
            }
            else
            {
                durText = "Cast Time: " + ability.actDelay;
            }

            if (ability.duration == 0)
            {
                return durText + ", Duration: Instant\n";
            }
            else
            {
                return durText + ", Duration: " + ability.duration * 2 + " seconds\n";
            }
        }
    }

    public override void onTouch(GuiElement2D elem)
    {
		
        if (elem == elemLink)
        {
            // modalAction records which dialog was opened, since both close through the same
            // onModalDialogClosed.
            modalAction = "Link";
            guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogActionLink.GROUP_ID), this);
        }
        else if (elem == elemTrain)
        {
            modalAction = "Train";
            guiMgr.guiConfirm.setDialogInfo("Are you sure you want to train\nthis ability?", GuiDialogConfirm.MODE_OK_CANCEL);
            guiMgr.showModalDialog(guiMgr.getGroup(GuiDialogConfirm.GROUP_ID), this);
        }
        else if (elem == elemDone)
        {
            guiMgr.HideGroup(GROUP_ID);
            guiMgr.ShowGroup(returnGroupId);
        }
    }

    public override void onModalDialogClosed(GuiElementGroup group)
    {
        // Training happens only when the confirm dialog returns OK; cancelling leaves everything
        // unchanged.
        if (modalAction == "Train")
        {
            if (guiMgr.guiConfirm.result == GuiDialogConfirm.RESULT_OK)
            {
                if (player.abilityMgr.hasAbility(ability.id))
                {
                    player.abilityMgr.trainAbility(ability.id);
                }
                else
                {
                    // An ability the player lacks is first added at level 0 and then trained, so
                    // the first training brings it to its first level.
                    player.abilityMgr.addAbility(abilityGroup, ability, 0);
                    player.abilityMgr.trainAbility(ability.id);
                }

                // do any pulses
                guiGame.updatePulses();
                player.activatePassiveAbilities();
                

                refreshAbilityDetails();
            }
        }
        else if (modalAction == "Link")
        {
            int result = guiGame.guiActionLink.result;
            // The link dialog gives the chosen slot index, or a negative value when nothing was
            // picked; the chosen slot is set to use this ability.
            if (result > -1)
            {
                player.actionLinks[result].SetData(PlayerAction.PLAYER_ACTION_ABILITY, ability.id);
            }
        }
    }

	public GuiOverlayAbilityDetail(GuiMgr guiMgr, GuiOverlayGame guiGame, StateMgr stateMgr, ActorPlayer player)
    {
        this.guiMgr = guiMgr;
        this.guiGame = guiGame;
        this.player = player;
        this.stateMgr = stateMgr;
        this.gameData = stateMgr.gameData;

        RectLL rect;
        if (GuiMgr.useLargeScreen())
        {
            GuiMgr.getRect(out rect, GuiMgr.RECT_UPPER_LEFT);
        }
        else
        {
            GuiMgr.getRect(out rect, GuiMgr.RECT_CENTER_STANDARD);
        }

        // Joins the tab view as a child group the same way the abilities overlay does, so the tab
        // view must already exist.
        GuiElementGroup group = guiMgr.createGroup(GROUP_ID, 154);
        group.handler = this;

        GuiElementGroup tabGroup = guiMgr.getGroup(GuiOverlayTabView.GROUP_ID);
        group.parentHandler = tabGroup.handler;
        GuiOverlayTabView tabs = (tabGroup.handler as GuiOverlayTabView);
        tabs.addChildGroup(group);

        float olap = 24;

        Sprite s = null;

        // On small screens a backdrop strip of height olap is drawn under the tab strip, with a
        // GUI bar on its lower edge.
        if (!GuiMgr.useLargeScreen())
        {
            s = guiMgr.getSpriteManager(GuiMgr.SPRITE_LAYER_TOP).AddSpriteIcon(174, Vector2.zero);
            s.SetPosition2D(
                new Vector2(GuiOverlayTabView.tabLL.x, GuiOverlayTabView.tabLL.y - GuiMgr.getPixelSpacing(olap)),
                new Vector2(Screen.width, GuiMgr.getPixelSpacing(olap + 1)));
            guiMgr.CreateSprite(GROUP_ID, s);

            // tabLL.y is divided by the per-unit spacing so that it is in the same unscaled units
            // as olap before the two are subtracted.
            s = guiMgr.CreateGuiBar(-1, (GuiOverlayTabView.tabLL.y / GuiMgr.getPixelSpacing(1)) - olap, Screen.width, true, GuiMgr.SPRITE_LAYER_TOP);
            guiMgr.CreateSprite(GROUP_ID, s);
        }

        elemTitle = guiMgr.CreateLabel(GROUP_ID, string.Empty,
            new Vector2(GuiOverlayTabView.tabLL.x + GuiMgr.getPixelSpacing(2), GuiOverlayTabView.tabLL.y - GuiMgr.getPixelSpacing(2)),
            GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);

        elemAbilityPoints = guiMgr.CreateLabel(GROUP_ID, string.Empty,
            new Vector2(GuiMgr.getPixelSpacing(480-4), GuiOverlayTabView.tabLL.y - GuiMgr.getPixelSpacing(2)),
            GuiMgr.TEXT_PREFAB_UPPER_RIGHT, TagInfo.LAYER_GUI_TEXT_TOP);

        // Icon, name, skill and description are placed from the rectangle's lower left; the icon
        // starts empty until a refresh sets it.
        s = guiMgr.getDefaultSpriteManager().AddSpriteIcon(GuiMgr.ICON_EMPTY, rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(2, 190)));
        elemIcon = guiMgr.CreateSprite(GROUP_ID, s);

        elemName = guiMgr.CreateLabel(GROUP_ID, string.Empty, rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(56, 216)));

        elemSkill = guiMgr.CreateLabel(GROUP_ID, string.Empty, rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(56, 196)));
        elemText = guiMgr.CreateLabel(GROUP_ID, string.Empty,
            rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(4, 184)),
            GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT);

        // Train, Link and Done sit in one row along the bottom, each with this handler so their
        // touches come to onTouch.
        elemTrain = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Train", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(216, 4)), TagInfo.LAYER_GUI_TEXT);
        elemTrain.handler = this;

        elemLink = guiMgr.CreateSpriteLabelButton(GROUP_ID,
            "Link", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(306, 4)),
            TagInfo.LAYER_GUI_TEXT);
        elemLink.handler = this;

        elemDone = guiMgr.CreateSpriteLabelButton(GROUP_ID, "Done", rect.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(396, 4)), TagInfo.LAYER_GUI_TEXT);
        elemDone.handler = this;
    }
}
