/*
 * Shows one-time gameplay tips in a fixed order, at most one per frame. Each Update returns early
 * until the start cutscene achievement exists, no tip is on screen and the game overlay is
 * visible. Movement and swipe tips come first; the rest wait for a target, then give the targeting
 * and action tips and finally a tip tied to the kind of target. Each flag is cleared when its tip
 * is shown, so that tip never repeats.
 */
using UnityEngine;

public class BasicTutorial : MonoBehaviour {
  public bool showMovementTutorial;
  public bool showSwipeTutorial;
  public bool showActionTutorial;
  public bool showTargetingTutorial;
  public bool showContainerTutorial;
  public bool showLootTutorial;
  public bool showZoneTutorial;
  RectLL r;

  /// <summary>
  /// Sets every tip flag so all tips can show again.
  /// </summary>
  private void PreLoadGame() {
    showMovementTutorial = true;
    showSwipeTutorial = true;
    showActionTutorial = true;
    showTargetingTutorial = true;
    showContainerTutorial = true;
    showLootTutorial = true;
    showZoneTutorial = true;
  }

  private void PostLoadGameLate() {
    // Fills r with the screen rectangle used to place the swipe tip, then configures the tutorial
    // panel.
    GuiMgr.getUniversalRect(out r);
    StateMgr.instance.getGuiOverlayGame().guiTutorial.config(false, true);
  }

  public void Update() {
    // wait for intro to admire the world first
    if (StateMgr.instance.player.achievementMgr.hasAchievement("CutSceneStartGame") == false) {
      return;
    }
    if (StateMgr.instance.getGuiOverlayGame().guiTutorial.group.isHidden == false) {
      return;
    }
    if (StateMgr.instance.getGuiOverlayGame().group.isHidden == true) {
      return;
    }

    if (showMovementTutorial) {
      Vector2 loc = StateMgr.instance.getGuiOverlayGame().navDefaultPos;
      StateMgr.instance.getGuiOverlayGame().showTutorial("Tip3", loc);
      showMovementTutorial = false;
      return;
    }

    if (showSwipeTutorial) {
      // The swipe tip sits at r's lower-left corner, offset by (340, 150) through
      // GuiMgr.getPixelSpacing.
      Vector2 loc = r.getLowerLeft() + GuiMgr.getPixelSpacing(new Vector2(340, 150));
      StateMgr.instance.getGuiOverlayGame().showTutorial("Tip4", loc);
      showSwipeTutorial = false;
      return;
    }

    if (StateMgr.instance.player.targetInfo == null) {
      return;
    }

    if (showTargetingTutorial) {
      StateMgr.instance.getGuiOverlayGame().showTutorial("Tip6");
      showTargetingTutorial = false;
      return;
    }

    if (showActionTutorial) {
      Vector2 loc = StateMgr.instance.getGuiOverlayGame().elemDefaultAction.m_ScreenPos;
      StateMgr.instance.getGuiOverlayGame().showTutorial("Tip8", loc);
      showActionTutorial = false;
      return;
    }

    // Only one branch runs per target, so e.g. a chest target can show only the container tip; NPC
    // targets show the loot tip.
    TargetInfo targetInfo = StateMgr.instance.player.targetInfo;
    if (targetInfo.isLootableChest()) {
      if (showContainerTutorial) {
        showContainerTutorial = false;
        Vector2 loc = StateMgr.instance.getGuiOverlayGame().elemDefaultAction.m_ScreenPos;
        StateMgr.instance.getGuiOverlayGame().showTutorial("Tip5", loc);
        return;
      }
    } else if (targetInfo.isZoneEntrance()) {
      if (showZoneTutorial) {
        Vector2 loc = StateMgr.instance.getGuiOverlayGame().elemDefaultAction.m_ScreenPos;
        StateMgr.instance.getGuiOverlayGame().showTutorial("Tip7", loc);
        showZoneTutorial = false;
        return;
      }
    } else if (targetInfo.isNPC()) {
      if (showLootTutorial) {
        Vector2 loc = StateMgr.instance.getGuiOverlayGame().elemDefaultAction.m_ScreenPos;
        StateMgr.instance.getGuiOverlayGame().showTutorial("Tip9", loc);
        showLootTutorial = false;
        return;
      }
    }
  }
}
