/*
 * Keeps achievements and counters in a table keyed by id, and awards kill titles as NPCs die.
 * onNpcDeath bumps a per-NPC counter and a global defeat counter, and once the count crosses a
 * threshold it adds a Slayer or Vanquisher entry with an on-screen notice. The same per-NPC
 * counter lets isNpcDead report whether an NPC has been killed. Entries are saved and loaded as
 * id, data, quantity, type records.
 */
using System.Collections;
using UnityEngine;

public class AchievementMgr {
  public Hashtable htAchievement;
  private GameDataLoader gameData;

  public AchievementMgr() {
    this.gameData = GameDataMgr.instance.gameDataLoader;
    htAchievement = new Hashtable();
  }

  public void onNpcDeath(Npc npc) {
    // The per-NPC counter is keyed by npc.id and created on first death; the title ids below are
    // built from npc.name instead.
    Achievement ach = getAchievement(npc.id, true);
    ach.type = Achievement.ACHIEVEMENT_TYPE_NPC;
    ach.quantity++;
    // Vanquisher is tested first, so at 20 or more kills only that title is checked; e.g. the 5th
    // kill of a Goblin adds "Goblin Slayer", the 20th "Goblin Vanquisher".
    if (ach.quantity >= Achievement.THRESHOLD_VANQUISHER) {
      if (hasAchievement(getVanquisherAchievementId(npc)) == false) {
        string achid = getVanquisherAchievementId(npc);
        addAchievement(new Achievement(achid, achid, 1, Achievement.ACHIEVEMENT_TYPE_NPC_THRESHOLD));
        StateMgr.instance.getGuiOverlayGame().notifyAchieve(achid);
      }
    } else if (ach.quantity >= Achievement.THRESHOLD_SLAYER) {
      if (hasAchievement(getSlayerAchievementId(npc)) == false) {
        string achid = getSlayerAchievementId(npc);
        addAchievement(new Achievement(achid, achid, 1, Achievement.ACHIEVEMENT_TYPE_NPC_THRESHOLD));
        StateMgr.instance.getGuiOverlayGame().notifyAchieve(achid);
      }
    }

    ach = getAchievement(Achievement.ACHIEVEMENT_ENEMIES_DEFEATED, true);
    ach.quantity++;
  }

  public string getSlayerAchievementId(Npc npc) {
    return npc.name + " Slayer";
  }

  public string getVanquisherAchievementId(Npc npc) {
    return npc.name + " Vanquisher";
  }

  public void addAchievement(Achievement ach) {
    htAchievement[ach.id] = ach;
  }

  public Achievement getAchievement(string id) {
    return getAchievement(id, false);
  }

  public Achievement getAchievement(string id, bool create) {
    Achievement ach = (Achievement)htAchievement[id];
    if (ach != null) {
      return ach;
    }

    if (create) {
      // New entries start with empty data, quantity 0 and type 0; callers set the type afterwards
      // if they need one.
      ach = new Achievement(id, string.Empty, 0, 0);
      htAchievement[id] = ach;
      return ach;
    }

    return null;
  }

  public void ensureAchievement(string id, int type) {
    if (getAchievement(id) == null) {
      addAchievement(new Achievement(id, string.Empty, 0, type));
    }
  }

  public bool hasAchievement(string id) {
    if (getAchievement(id) != null) {
      return true;
    }
    return false;
  }

  public bool isNpcDead(string id) {
    Achievement ach = getAchievement(id);
    if (ach == null) {
      return false;
    }

    // An NPC counts as dead once its kill counter is above zero.
    if (ach.quantity > 0) {
      return true;
    }

    return false;
  }

  public void loadFromStream(FileReadStream stm) {
    int count = stm.readInt();
    for (int counter = 0; counter < count; counter++) {
      string id = stm.readString();
      string data = stm.readString();
      int quantity = stm.readInt();
      int type = stm.readInt();
      Achievement ach = new Achievement(id, data, quantity, type);
      addAchievement(ach);
    }
  }

  public void saveToStream(FileWriteStream stm) {
    stm.writeInt(htAchievement.Count);
    IDictionaryEnumerator iter = htAchievement.GetEnumerator();
    while (iter.MoveNext()) {
      Achievement ach = (Achievement)iter.Value;
      stm.writeString(ach.id);
      stm.writeString(ach.data);
      stm.writeInt(ach.quantity);
      stm.writeInt(ach.type);
    }
  }
}
