using UnityEngine;

/// <summary>
/// One action-bar slot (ActorPlayer.actionLinks) or context button (attack, defend, loot, talk,
/// activate, dismount) of the player. actionType says what a tap does; for abilities and items
/// actionId names the ability or item, which SetData resolves to the player's ability instance or
/// to the game data item, with its icon. Action links are saved as type plus id.
/// </summary>
public class PlayerAction {
	public static int PLAYER_ACTION_NONE = 0;
	public static int PLAYER_ACTION_ATTACK = 1;
	public static int PLAYER_ACTION_DEFEND = 2;
	public static int PLAYER_ACTION_ACTIVATE = 3;
	public static int PLAYER_ACTION_LOOT = 4;
	public static int PLAYER_ACTION_TALK = 5;
	public static int PLAYER_ACTION_ITEM_EQUIP = 6;
	public static int PLAYER_ACTION_ITEM_USE = 7;
	public static int PLAYER_ACTION_ABILITY = 8;
	public static int PLAYER_ACTION_DISMOUNT = 9;

	// Icons of the context actions, indexed by action type (none and the linked kinds unused).
	private static int[] ICON_ACTION = new int[] { 180, 181, 182, 183, 184, 185, 180, 180, 180, 186 };

	public int actionType;
	public string actionId;
	public int iconId;
	public Item item;
	public AbilityInstance abilityInstance;

	private ActorPlayer player;

	public PlayerAction(ActorPlayer player) {
		this.player = player;
		ClearData();
	}

	/// <summary>
	/// An ability the player does not have leaves abilityInstance null and the slot empty-looking;
	/// isValid then reports it.
	/// </summary>
	public void SetData(int actionType, string actionId) {
		this.actionType = actionType;
		this.actionId = actionId;
		item = null;
		abilityInstance = null;
		iconId = ICON_ACTION[actionType];
		if (actionType == PLAYER_ACTION_ABILITY) {
			abilityInstance = player.abilityMgr.getAbilityInstance(actionId);
			if (abilityInstance != null) {
				iconId = abilityInstance.ability.iconId;
			}
		} else if (actionType == PLAYER_ACTION_ITEM_EQUIP || actionType == PLAYER_ACTION_ITEM_USE) {
			item = GameDataMgr.instance.gameDataLoader.getItem(actionId);
			iconId = item.iconId;
		}
	}

	public void SetData(int actionType) {
		SetData(actionType, null);
	}

	/// <summary>
	/// An emptied action-bar slot shows the empty button.
	/// </summary>
	public void ClearData() {
		ClearData(GuiMgr.ICON_EMPTY_BUTTON);
	}

	public void ClearData(int iconId) {
		actionType = PLAYER_ACTION_NONE;
		actionId = null;
		item = null;
		abilityInstance = null;
		this.iconId = iconId;
	}

	/// <summary>
	/// False for an empty slot, an ability still cooling down, and an item the player no longer
	/// holds (or, for use links, cannot use now).
	/// </summary>
	public bool isEnabled() {
		if (actionType == PLAYER_ACTION_NONE) {
			return false;
		}
		if (actionType == PLAYER_ACTION_ABILITY) {
			return abilityInstance != null && player.isAbilityReadyToUse(abilityInstance.ability);
		}
		if (actionType == PLAYER_ACTION_ITEM_EQUIP) {
			return player.inventory.findItem(item) >= 0;
		}
		if (actionType == PLAYER_ACTION_ITEM_USE) {
			return player.inventory.canUseItem(item);
		}
		return true;
	}

	/// <summary>
	/// Hilighted while the action is running: auto attack, or an ability whose effects are on.
	/// </summary>
	public bool isActive() {
		if (actionType == PLAYER_ACTION_ATTACK) {
			return player.isAutoAttack;
		}
		if (actionType == PLAYER_ACTION_ABILITY) {
			return player.isAbilityActive(actionId);
		}
		return false;
	}

	/// <summary>
	/// A link stays valid while the player has the ability or holds the item.
	/// </summary>
	public bool isValid() {
		if (actionType == PLAYER_ACTION_ABILITY) {
			return player.abilityMgr.hasAbility(actionId);
		}
		if (actionType == PLAYER_ACTION_ITEM_EQUIP || actionType == PLAYER_ACTION_ITEM_USE) {
			return player.inventory.hasItem(actionId);
		}
		return true;
	}

	/// <summary>
	/// How many of the linked item the player holds, equipped slots included; 0 for other actions.
	/// </summary>
	public int getQuantityText() {
		if (item == null) {
			return 0;
		}
		return player.inventory.getTotalItemQuantity(item.id);
	}

	/// <summary>
	/// Loads the effects of a linked ability or item once, so the first use does not wait for
	/// Resources.
	/// </summary>
	public void onPrecache() {
		if (abilityInstance != null) {
			precacheParticleSystem(abilityInstance.ability.psReady);
			precacheParticleSystem(abilityInstance.ability.psAttack);
		} else if (item != null) {
			precacheParticleSystem(item.psAttackMode);
		}
	}

	private void precacheParticleSystem(string systemName) {
		GameObject obj = ParticleSystemMgr.createParticleSystemInactive(systemName, null);
		if (obj != null) {
			Object.Destroy(obj);
		}
	}
}
