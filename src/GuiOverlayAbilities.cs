/*
 * Shows one ability group as a fixed grid of ability buttons, each paired with a dependency-arrow
 * sprite and a skill-level number, in a tab of the tab view. The constructor builds and places
 * every element once; setAbilityGroup then fills the grid with one group's abilities and arrows,
 * and refreshAbilityIcons greys out or labels each slot from the player's ability manager. On
 * small screens a drag moves the whole grid vertically and leaves a momentum value; after the
 * touch ends the handler joins the update list, and onUpdate keeps moving and slowing the grid
 * each frame. Touching an ability hands it to the detail overlay and swaps groups.
 */
using UnityEngine;

public class GuiOverlayAbilities : GuiHandler
{
    private static int ARROW_POS_LEFT;
    private static int ARROW_POS_ABOVE;
    private static int ARROW_POS_RIGHT;
    private GuiMgr guiMgr;
    private ActorPlayer player;
    private GameDataLoader gameData;
    private AbilityGroup abilityGroup;
	/// <summary>
	/// Three parallel arrays indexed by grid slot (row * NUM_COLS + column); slot i of each belongs
	/// to the same ability, and every scroll path moves all three by the same amount so they stay
	/// aligned.
	/// </summary>
	private GuiElement2D[] elemAbility;
    private GuiElement2D[] elemSkillLevel;
	private GuiElement2D[] elemDependArrow;
    private GuiElement2D btnHidden;
    private GuiElement2D elemAbilityGroupTitle;
    private GuiElement2D elemAbilityPoints;
    private string modalAction;
    private GuiOverlayGame guiGame;
    private GuiElementGroup group;
    private bool enableTrain;
    private int numAbilities;
    public static string GROUP_ID = "abilities";
    public static int ICON_ARROW_RIGHT = 170;
    public static int ICON_ARROW_DOWN = 171;
    public static int ICON_ARROW_LEFT = 172;
    /// <summary>
    /// Set by onTouchContinued and run down by onUpdate; momentum is the signed scroll speed and
    /// deceleration is the amount taken off it each frame.
    /// </summary>
    private float momentum;
    private float deceleration;
    float currentScroll;
    /// <summary>
    /// Bounds on the screen y of the first grid button; outside this range momentum scrolling stops
    /// and drags that would push further out are blocked.
    /// </summary>
    static float minY = 180;
    static float maxY = 1200;

    /// <summary>
    /// Must run after the constructor, because it writes to the title label and reads each button's
    /// screen position to place its arrow.
    /// </summary>
    public void setAbilityGroup(AbilityGroup abilityGroup)
    {
        this.abilityGroup = abilityGroup;
        elemAbilityGroupTitle.SetText(abilityGroup.name + " Skills");
        for (int i = 0; i < numAbilities; i++)
        {
            string ability = abilityGroup.getAbility(i);
            // Stores the tag, the ability id (read back as m_UserData2 in onTouch) and the slot
            // index (read back as m_UserDataInt).
            elemAbility[i].SetData("ABILITY", ability, i);
            int iconId = 0;
            // An empty id marks an unused grid slot; it gets the empty icon rather than a lookup
            // in the game data.
            if (ability == string.Empty)
            {
                iconId = GuiMgr.ICON_EMPTY;
                elemSkillLevel[i].ClearSpriteText();
            }
            else
            {
                iconId = gameData.getAbility(ability).iconId;
            }
            elemAbility[i].m_Sprite.SetToIcon(iconId);

            // Arrows take their place from the button's current screen position, so they follow
            // wherever the grid has been scrolled to.
            positionDependArrows(elemAbility[i]);

            elemSkillLevel[i].ClearSpriteText();
        }
    }

    /// <summary>
    /// Places the arrow sprite for one slot next to its button, using the dependency code stored
    /// for that slot in the ability group; any code other than V, &gt; or &lt; hides the arrow by
    /// giving it the empty icon.
    /// </summary>
    void positionDependArrows(GuiElement2D elem)
    {
        float space = GuiMgr.getPixelSpacing(40);
        float space2 = GuiMgr.getPixelSpacing(40);
        float space3 = GuiMgr.getPixelSpacing(40);
        int index = elem.m_UserDataInt;
        GridLocation pos = abilityGroup.getPosition(index);
        string code = abilityGroup.getDependency(index);
        if (code == "V")
        {
            elemDependArrow[index].m_Sprite.SetToIcon(ICON_ARROW_DOWN);
            // The arrow sits one spacing step above the button on the y axis.
            elemDependArrow[index].SetPosition2D(elem.m_ScreenPos.x, elem.m_ScreenPos.y + space);
        }
        else if (code == ">")
        {
            // The arrow sits one step left of the button and points right at it; the < case below
            // mirrors this on the right side.
            elemDependArrow[index].m_Sprite.SetToIcon(ICON_ARROW_RIGHT);
            elemDependArrow[index].SetPosition2D(elem.m_ScreenPos.x - space2, elem.m_ScreenPos.y);
        }
        else if (code == "<")
        {
            elemDependArrow[index].m_Sprite.SetToIcon(ICON_ARROW_LEFT);
            elemDependArrow[index].SetPosition2D(elem.m_ScreenPos.x + space3, elem.m_ScreenPos.y);
        }
        else
        {
            // none
            elemDependArrow[index].m_Sprite.SetToIcon(GuiMgr.ICON_EMPTY);
        }
    }

    /// <summary>
    /// Requires setAbilityGroup to have run first, since abilityGroup is dereferenced for every
    /// slot.
    /// </summary>
    public void refreshAbilityIcons()
    {
        int iconId = 0;
        string abilityId = string.Empty;
        for (int i = 0; i < numAbilities; i++)
        {
            // m_UserDataInt holds the slot index set in the constructor, so this reads the same
            // ability as slot i.
            abilityId = abilityGroup.getAbility(elemAbility[i].m_UserDataInt);
            if (player.abilityMgr.hasAbility(abilityId))
            {
                // ability has been acquired
                elemAbility[i].SetDisabled(false);
                AbilityInstance ins = player.abilityMgr.getAbilityInstance(abilityId);
                // A skill number is drawn only for abilities that can go past level 1; a
                // single-level ability shows no number.
                if (ins.ability.maxSkill > 1)
                {
                    elemSkillLevel[i].SetSpriteTextToNumber(ins.skillLevel, Color.white);
                }
                else
                {
                    elemSkillLevel[i].ClearSpriteText();
                }
            }
            else
            {
                // Empty slots stay enabled, so they are not drawn greyed out like abilities the
                // player lacks.
                if (abilityGroup.getAbility(elemAbility[i].m_UserDataInt) == string.Empty)
                {
                    elemAbility[i].SetDisabled(false);
                }
                else
                {
                    elemAbility[i].SetDisabled(true);
                }
                elemSkillLevel[i].ClearSpriteText();
            }
        }

        elemAbilityPoints.SetText("Points to Spend: " + player.abilityMgr.pointsToSpend);
    }

    public void setEnableTrain(bool b)
    {
        enableTrain = b;
    }

    /// <summary>
    /// Icons are rebuilt on every show so that training done in the detail overlay appears when the
    /// player returns here.
    /// </summary>
    public override void onShowGroup(GuiElementGroup group)
    {
        refreshAbilityIcons();
        momentum = 0;
    }

    public override void onHideGroup(GuiElementGroup group)
    {
        momentum = 0;
    }

    /// <summary>
    /// Advances the scroll left by the last drag; returning false means there is nothing more to
    /// move, true means motion continues.
    /// </summary>
    public override bool onUpdate()
    {
        // touch ended momentum
        currentScroll = elemAbility[0].m_Sprite.m_screenPos.y;
        // Uses the first button's y as the scroll position; once it leaves [minY, maxY] momentum
        // is cleared so the grid cannot drift further out.
        if (currentScroll < minY)
        {
            momentum = 0;
            return false;
        }
        else if (currentScroll > maxY)
        {
            momentum = 0;
            return false;
        }
        
        if (group.isHidden)
        {
            momentum = 0;
            return false;
        }
        if (momentum == 0)
        {
            return false;
        }

        // Example: a final drag of 4 gives momentum 60, so this frame moves the grid 60 * 0.03 =
        // 1.8 pixels.
        float posDelta = momentum * 0.03f;

        for (int i = 0; i < numAbilities; i++)
        {
            elemAbility[i].Move2D(0, posDelta);
            elemDependArrow[i].Move2D(0, posDelta);
            elemSkillLevel[i].Move2D(0, posDelta);
        }

        // alter this to get the looks that you want for momentum.
        deceleration *= 1.04f;
        // Deceleration grows 4% per frame, so from momentum 60 the first frame leaves 60 - 1.04 =
        // 58.96 and the slowdown speeds up over time; returns false once momentum crosses zero.
        if (momentum > 0)
        {
            momentum = momentum - deceleration;
            if (momentum < 0)
            {
                return false;
            }
        }
        else
        {
            momentum = momentum + deceleration;
            if (momentum > 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Moves every button, arrow and skill label by the vertical delta only; currentScrollValue is
    /// not used.
    /// </summary>
    public override void onScroll(Vector2 posDelta, float currentScrollValue)
    {
        for (int i = 0; i < numAbilities; i++)
        {
            elemAbility[i].Move2D(0, posDelta.y);
            elemDependArrow[i].Move2D(0, posDelta.y);
            elemSkillLevel[i].Move2D(0, posDelta.y);
        }
    }

    /// <summary>
    /// Returns the index of the player's action link slot bound to this ability's id, or -1 when
    /// none of the NUM_ACTION_LINKS slots holds it.
    /// </summary>
    private int getActionLinkIndex(Ability ability)
    {
        for (int i = 0; i < ActorPlayer.NUM_ACTION_LINKS; i++)
        {
            if (player.actionLinks[i].actionId == ability.id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Only ability buttons carry the ABILITY tag; an id with no matching ability in the game data
    /// is ignored.
    /// </summary>
    public override void onTouch(GuiElement2D elem)
    {
        if (elem.m_UserData == "ABILITY")
        {
            Ability a = gameData.getAbility(elem.m_UserData2);
            if (a == null)
            {
                return;
            }
            MonoBehaviour.print("onTouch Ability GUI:" + a.name);

            // The item argument is null, which makes the detail overlay take its ability-group
            // path and return to this group when Done is pressed.
            guiGame.guiAbilityDetail.setAbilityInfo(GROUP_ID, abilityGroup, a, null);

            guiMgr.HideGroup(GROUP_ID);
            guiMgr.ShowGroup(GuiOverlayAbilityDetail.GROUP_ID);
        }
    }

    public override void onTouchStarted(Vector2 pos)
    {
       
    }

    /// <summary>
    /// Drag scrolling applies only on small screens; on a large screen the grid does not scroll.
    /// </summary>
    public override void onTouchContinued(Vector2 pos, Vector2 posDelta)
    {
        if (GuiMgr.useLargeScreen())
        {
            return;
        }

        // At a bound only the drag direction that would go further out is refused: below minY a
        // downward delta is dropped, above maxY an upward one, while the opposite direction still
        // moves the grid back.
        currentScroll = elemAbility[0].m_Sprite.m_screenPos.y;
        if (currentScroll < minY)
        {
            if (posDelta.y < 0)
            {
                momentum = 0;
                return;
            }
        }
        else if (currentScroll > maxY)
        {
            if (posDelta.y > 0)
            {
                momentum = 0;
                return;
            }
        }

        for (int i = 0; i < numAbilities; i++)
        {
            elemAbility[i].Move2D(0, posDelta.y);
            elemDependArrow[i].Move2D(0, posDelta.y);
            elemSkillLevel[i].Move2D(0, posDelta.y);
        }

        // Each drag frame replaces the momentum with 15 times its own delta and resets
        // deceleration, so only the last drag before release decides the coast speed.
        momentum = posDelta.y * 15;
        deceleration = 1;

    }

    /// <summary>
    /// Joining the update list is what makes onUpdate run the coast-down after the finger lifts.
    /// </summary>
    public override void onTouchFinished(Vector2 pos)
    {
        if (!GuiMgr.useLargeScreen())
        {
            guiMgr.addToUpdateList(this);
        }

    }

    /// <summary>
    /// The tab view group must already exist, because this group is registered as one of its
    /// children.
    /// </summary>
    public GuiOverlayAbilities(GuiMgr guiMgr, GuiOverlayGame guiGame, ActorPlayer player)
    {
        this.guiMgr = guiMgr;
        this.guiGame = guiGame;
        this.player = player;
        this.gameData = GameDataMgr.instance.gameDataLoader;

        group = guiMgr.createGroup(GROUP_ID, 154);
        group.handler = this;

        GuiElementGroup tabGroup = guiMgr.getGroup(GuiOverlayTabView.GROUP_ID);
        this.group.parentHandler = tabGroup.handler;
        GuiOverlayTabView tabs = (tabGroup.handler as GuiOverlayTabView);
        tabs.addChildGroup(this.group);

        RectLL rect;
        if (GuiMgr.useLargeScreen())
        {
            GuiMgr.getRect(out rect, GuiMgr.RECT_LARGE_LEFT);
        }
        else
        {
            GuiMgr.getRect(out rect, GuiMgr.RECT_CENTER_STANDARD);
        }


        // black sidebars
        Sprite s = null;
        float barheight = GuiMgr.getPixelSpacing(50);

        // On small screens a black bar and a GUI bar are laid across the top under the tab strip;
        // barheight is also used later to place the large-screen grid.
        if (!GuiMgr.useLargeScreen())
        {
            barheight = GuiMgr.getPixelSpacing(GuiMgr.CHAR_HEIGHT + 8);
            s = guiMgr.createBlackSprite(GuiMgr.SPRITE_LAYER_TOP);
            s.SetPosition2D(new Vector2(GuiOverlayTabView.tabLL.x - 1, GuiOverlayTabView.tabLL.y - barheight), new Vector2(Screen.width + 2, barheight));
            GuiElement2D bar = guiMgr.CreateSprite(GROUP_ID, s);

            Vector2 llo = rect.getLowerLeft();
            s = guiMgr.CreateGuiBar(llo.x - 1, llo.y + 242, Screen.width, true, GuiMgr.SPRITE_LAYER_TOP);
            GuiElement2D bar2 = guiMgr.CreateSprite(GROUP_ID, s);
            bar2.SetPosition2D(GuiOverlayTabView.tabLL.x - 1, GuiOverlayTabView.tabLL.y - barheight, Screen.width, bar2.getSize().y);
        }


        // One element set per grid cell, whether or not the group uses that cell.
        numAbilities = AbilityGroup.NUM_ROWS * AbilityGroup.NUM_COLS;
        elemAbility = new GuiElement2D[numAbilities];
		elemDependArrow = new GuiElement2D[numAbilities];
        elemSkillLevel = new GuiElement2D[numAbilities];
        for (int i = 0; i < numAbilities; i++)
        {
            elemAbility[i] = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY_BUTTON, Vector2.zero);
            elemAbility[i].handler = this;

            // arrows
            s = guiMgr.getDefaultSpriteManager().AddSpriteIcon(ICON_ARROW_RIGHT, Vector2.zero);
            elemDependArrow[i] = guiMgr.CreateSprite(GROUP_ID, s);

            // Stores the slot index in m_UserDataInt; setAbilityGroup later overwrites the data
            // with the ability id and the same index.
            elemAbility[i].SetData("ABILITY", i);

            elemSkillLevel[i] = guiMgr.CreateSpriteText(GROUP_ID, Vector2.zero, 1, GuiMgr.SPRITE_LAYER_DEFAULT);
            elemSkillLevel[i].forceClipToRect = true;
            elemSkillLevel[i].ClearSpriteText();
        }

        // position abilities
        Vector2 ll = rect.getLowerLeft();
        // Buttons are laid out one spacing step apart; row 0 is at startY and each later row goes
        // lower, e.g. row 1, column 2 lands at (startX + 2 * space, startY - space).
        float space = GuiMgr.getPixelSpacing(80);

        float startX = ll.x + GuiMgr.getPixelSpacing(40);
        float startY = ll.y + GuiMgr.getPixelSpacing(176);

        if (GuiMgr.useLargeScreen())
        {
            // On a large screen the grid is anchored under the tab strip instead of to the
            // rectangle's lower left.
            startY = GuiOverlayTabView.tabLL.y - barheight - GuiMgr.getPixelSpacing(60);
        }

        int index = 0;
        for (int i = 0; i < AbilityGroup.NUM_ROWS; i++)
        {
            for (int j = 0; j < AbilityGroup.NUM_COLS; j++)
            {

                elemAbility[index].SetPosition2D(startX + (j * space), startY - (i * space));


                // The skill number is drawn at the button's own text anchor, so it moves with the
                // button when scrolled.
                elemSkillLevel[index].SetSpriteTextScreenPos(elemAbility[index].GetSpriteTextPosition());

                index++;
            }
        }
     

        if (GuiMgr.useLargeScreen())
        {
            elemAbilityGroupTitle = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(rect.getCenter().x, GuiOverlayTabView.tabLL.y - GuiMgr.getPixelSpacing(14)), GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
        }
        else
        {
            elemAbilityGroupTitle = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(GuiOverlayTabView.tabLL.x, GuiOverlayTabView.tabLL.y), GuiMgr.TEXT_PREFAB_UPPER_LEFT, TagInfo.LAYER_GUI_TEXT_TOP);
        }

        if (GuiMgr.useLargeScreen())
        {
            elemAbilityPoints = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(rect.getCenter().x, GuiOverlayTabView.tabLL.y - GuiMgr.getPixelSpacing(40)), GuiMgr.TEXT_PREFAB_CENTER, TagInfo.LAYER_GUI_TEXT_TOP);
        }
        else
        {
            elemAbilityPoints = guiMgr.CreateLabel(GROUP_ID, string.Empty, new Vector2(rect.getUpperRight().x, GuiOverlayTabView.tabLL.y), GuiMgr.TEXT_PREFAB_UPPER_RIGHT, TagInfo.LAYER_GUI_TEXT_TOP);
        }

        // A wide button spanning the area with the empty icon; it has this handler but no ABILITY
        // tag, so onTouch takes no action for it.
        btnHidden = guiMgr.CreateSpriteButton(GROUP_ID, GuiMgr.ICON_EMPTY, Vector2.zero);

        if (GuiMgr.useLargeScreen())
        {
            btnHidden.SetPosition2D(ll.x, ll.y, rect.width, GuiMgr.getPixelSpacing(264));
        } 
        else
        {
            btnHidden.SetPosition2D(ll.x, ll.y, Screen.width, GuiMgr.getPixelSpacing(264));
        }
        btnHidden.handler = this;
        btnHidden.m_Sprite.iconId = 0;

    }



}
