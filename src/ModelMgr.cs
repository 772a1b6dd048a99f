using UnityEngine;

/// <summary>
/// The model and animation controller of one actor. It creates the actor's model from its prefab
/// (the NPC data's model name, or PLAYER_MODEL_DIR + the player's base model) as a child of the
/// actor, finds mount points by name, shows the equipped weapons and items, and plays the
/// animations of the model's Animation. Looping clips (movement, idle, ready stances) play on the
/// base layer; every other clip plays once on the action layer above it, so a block or a hit shows
/// over the walk that the actor keeps asking for each frame. Swings have a layer per hand above
/// that, so nothing else cuts a swing short (ActorBase times the strike by it), and cut scenes use
/// LAYER_OVERRIDE above all of them. A clip is given its layer and wrap mode when ModelMgr first
/// plays it, unless something else (a cut scene) has set its wrap mode already.
/// </summary>
public class ModelMgr {
	// Animation clip names.
	public static string ANIM_IDLE = "idle";
	public static string ANIM_WALK = "walk";
	public static string ANIM_WALK_BACK = "walkback";
	public static string ANIM_WALK_STEALTH = "stealth";
	public static string ANIM_RUN = "run";
	public static string ANIM_RUN_NORMAL = "runnormal";
	public static string ANIM_RUN_1HAND = "run1h";
	public static string ANIM_RUN_DUAL = "rundual";
	public static string ANIM_SWIM = "swim";
	public static string ANIM_SWIM_IDLE = "swimidle";
	public static string ANIM_CLIMB = "climb";
	public static string ANIM_CLIMB_IDLE = "climbidle";
	public static string ANIM_FALL = "fall";
	public static string ANIM_LAND = "land";
	public static string ANIM_LEVITATE = "levitate";
	public static string ANIM_RIDE = "ride";
	public static string ANIM_RIDE_IDLE = "rideidle";
	public static string ANIM_MOUNT = "mount";
	public static string ANIM_DISMOUNT = "dismount";
	public static string ANIM_READY_DEFAULT = "ready";
	public static string ANIM_H2H_READY = "h2hready";
	public static string ANIM_H2H_HIT = "h2hhit";
	public static string ANIM_HIT_DEFAULT = "hit";
	public static string ANIM_HIT_1H = "hit1h";
	public static string ANIM_HIT_RANGED = "hitranged";
	public static string ANIM_DIE = "die";
	public static string ANIM_KNOCKDOWN = "knockdown";
	public static string ANIM_BLOCK = "block";
	public static string ANIM_PARRY = "parry";
	public static string ANIM_DUAL_PARRY = "dualparry";
	public static string ANIM_1HSLASH = "1hslash";
	public static string ANIM_1HCHOP = "1hchop";
	public static string ANIM_1HSLICE = "1hslice";
	public static string ANIM_STAB = "stab";
	public static string ANIM_SWEEP = "sweep";
	public static string ANIM_SHSLASH = "shslash";
	public static string ANIM_SHSTAB = "shstab";
	public static string ANIM_SHCROSS = "shcross";
	public static string ANIM_SHEATH_PRIMARY = "sheath";
	public static string ANIM_SHEATH_DUAL = "sheathdual";
	public static string ANIM_UNSHEATH_BOW = "unsheathbow";
	public static string ANIM_ITEM_SHOOT = "shoot";
	public static string ANIM_CAST_SHORT_LH_FORWARD = "castlhforward";
	public static string ANIM_CAST_IN = "castin";
	public static string ANIM_REEL_IN = "reelin";
	public static string ANIM_GREETING = "greeting";
	public static string ANIM_LOOT_UP = "lootup";
	public static string ANIM_WORKING = "working";
	public static string ANIM_CRAFT = "craft";

	// Mount points: objects inside the model found by name. A missing one falls back to the model.
	public static string MOUNT_ROOT = "mount_root";
	public static string MOUNT_FEET = "mount_feet";
	public static string MOUNT_MESH_CENTER = "mount_center";
	public static string MOUNT_RIGHT_HAND = "mount_rhand";
	public static string MOUNT_LEFT_HAND = "mount_lhand";
	public static string MOUNT_PRIMARY = "mount_primary";		// main-hand grip; arrows are nocked here
	private static string MOUNT_SECONDARY = "mount_secondary";	// off-hand grip; bows are held here
	private static string MOUNT_BACK = "mount_back";			// sheathed weapons, at the ModelEventMgr sheath offsets
	private static string MOUNT_HEAD = "mount_head";			// head, hair and helmet
	private static string MOUNT_SHOULDERS = "mount_shoulders";

	// Names of objects: the attached head and hair, the mount inside an arrow effect, the cloak mesh.
	public static string OBJECT_NAME_HEAD = "head";
	public static string OBJECT_NAME_HAIR = "hair";
	public static string OBJECT_NAME_MOUNT_ITEM = "mount_item";
	private static string OBJECT_NAME_CLOAK = "cloak";

	/// <summary>
	/// Player bodies, heads and hair live in this folder under models/low.
	/// </summary>
	public static string PLAYER_MODEL_DIR = "player/";

	private static int LAYER_BASE = 0;
	private static int LAYER_ACTION = 1;
	private static int LAYER_ATTACK_PRIMARY = 2;
	private static int LAYER_ATTACK_SECONDARY = 3;
	public static int LAYER_OVERRIDE = 4;

	private static string[] ANIM_LOOPED = { ANIM_IDLE, ANIM_WALK, ANIM_WALK_BACK, ANIM_WALK_STEALTH, ANIM_RUN,
		ANIM_RUN_NORMAL, ANIM_RUN_1HAND, ANIM_RUN_DUAL, ANIM_SWIM, ANIM_SWIM_IDLE, ANIM_CLIMB, ANIM_CLIMB_IDLE,
		ANIM_FALL, ANIM_LEVITATE, ANIM_RIDE, ANIM_RIDE_IDLE, ANIM_READY_DEFAULT, ANIM_H2H_READY };
	private static string[] ANIM_ATTACK_PRIMARY = { ANIM_1HSLASH, ANIM_1HCHOP, ANIM_1HSLICE, ANIM_STAB, ANIM_SWEEP };
	private static string[] ANIM_ATTACK_SECONDARY = { ANIM_SHSLASH, ANIM_SHSTAB, ANIM_SHCROSS };

	public ActorBase actor;
	public GameObject model;
	public Transform modelTransform;
	public Animation modelAnimation;
	public ModelEventMgr modelEventMgr;
	public GameObject objBolt;		// the arrow waiting on the bow between attack begin and strike
	public bool weaponsInHand;
	public bool hasRunAnim;

	private PrefabMgr prefabMgr;
	private SkinnedMeshRenderer skinnedMesh;
	private GameObject[] objEquip;	// item models by equip slot
	private GameObject objHead;
	private GameObject objHair;
	private AnimationState attackState;

	public ModelMgr(ActorBase actor) {
		this.actor = actor;
		prefabMgr = StateMgr.instance.prefabMgr;
		objEquip = new GameObject[Item.EQUIP_SLOT_NONE];

		if (actor.isPlayer()) {
			model = prefabMgr.CreateModelPrefab(PLAYER_MODEL_DIR + actor.asPlayer().baseModel, actor.gameObject);
		} else {
			model = prefabMgr.CreateModelPrefab(actor.asNPC().npc.modelName, actor.gameObject);
		}
		modelTransform = model.transform;
		modelAnimation = (Animation)model.GetComponent(typeof(Animation));
		modelEventMgr = (ModelEventMgr)model.GetComponent(typeof(ModelEventMgr));
		modelEventMgr.setModelMgr(this);
		modelTransform.localPosition = modelEventMgr.modelOffset;
		skinnedMesh = (SkinnedMeshRenderer)model.GetComponentInChildren(typeof(SkinnedMeshRenderer));
		hasRunAnim = modelAnimation[ANIM_RUN] != null;

		if (actor.isPlayer()) {
			// The player starts with weapons sheathed and gets head, hair and skin from the save.
			ActorPlayer player = actor.asPlayer();
			objHead = attachHead(prefabMgr, model, player.baseHead);
			objHair = attachHair(prefabMgr, model, player.hairStyle);
			if (objHair != null) {
				MeshRenderer hairRenderer = (MeshRenderer)objHair.GetComponent(typeof(MeshRenderer));
				hairRenderer.material.color = getHairColor(player.hairMatName);
			}
			configureBaseTexture(skinnedMesh);
			overwriteTexture((Texture2D)skinnedMesh.material.mainTexture, GameDataLoader.getSkinTextureName(player.gender, player.baseModel), true);
			fixNormals(skinnedMesh);
			GameDataMgr.instance.loadPlayerMask(player.gender, player.baseModel);
			updateHeadAndHairVisibility(false);
		} else {
			// NPCs keep their weapons drawn.
			weaponsInHand = true;
		}
	}

	public GameObject getModel() {
		return model;
	}

	public ModelEventMgr getModelEventMgr() {
		return modelEventMgr;
	}

	public GameObject getMountPoint(string mountName) {
		GameObject obj = GameUtil.FindFromBase(model, mountName);
		if (obj == null) {
			return model;
		}
		return obj;
	}

	public GameObject getObjPrimaryWeapon() {
		return objEquip[Item.EQUIP_SLOT_PRIMARY];
	}

	public GameObject getObjSecondary() {
		return objEquip[Item.EQUIP_SLOT_SECONDARY];
	}

	// ---------------------------------------------------------------- animation

	/// <summary>
	/// The clip's state, set up for ModelMgr's layers on first use; null when there is no such clip.
	/// </summary>
	private AnimationState getState(string animName) {
		if (animName == null || animName == string.Empty) {
			return null;
		}
		AnimationState state = modelAnimation[animName];
		if (state != null && state.wrapMode == WrapMode.Default) {
			if (System.Array.IndexOf(ANIM_LOOPED, animName) >= 0) {
				state.layer = LAYER_BASE;
				state.wrapMode = WrapMode.Loop;
			} else if (animName == ANIM_DIE) {
				state.layer = LAYER_ACTION;
				state.wrapMode = WrapMode.ClampForever;
			} else {
				state.layer = LAYER_ACTION;
				state.wrapMode = WrapMode.Once;
			}
		}
		return state;
	}

	public void queueAnimation(string animName) {
		queueAnimation(animName, 0.3f);
	}

	/// <summary>
	/// Safe to call every frame: a clip that is already playing carries on. A fade time of 0 plays
	/// at once. Clips the model does not have are ignored. Sheathing and drawing also move the
	/// weapons, so they change hands even without the clip's animSheath event.
	/// </summary>
	public void queueAnimation(string animName, float fadeTime) {
		if (animName == ANIM_SHEATH_PRIMARY || animName == ANIM_SHEATH_DUAL || animName == ANIM_UNSHEATH_BOW) {
			mountWeapons();
		}
		if (getState(animName) == null) {
			return;
		}
		modelAnimation.CrossFade(animName, fadeTime);
	}

	/// <summary>
	/// Plays after the clips now playing have finished, e.g. an ability's attack after its ready
	/// clip.
	/// </summary>
	public void queueAnimationSequenced(string animName, float fadeTime) {
		if (getState(animName) == null) {
			return;
		}
		modelAnimation.CrossFadeQueued(animName, fadeTime);
	}

	public void stopAnimation(string animName) {
		if (getState(animName) == null) {
			return;
		}
		modelAnimation.Stop(animName);
	}

	public void stopAllAnimation() {
		modelAnimation.Stop();
	}

	public bool isPlayingAnim(string animName) {
		return modelAnimation.IsPlaying(animName);
	}

	/// <summary>
	/// Sets the clip's speed so that one play lasts the given number of seconds.
	/// </summary>
	public void configAnimationTime(string animName, float duration) {
		AnimationState state = getState(animName);
		if (state == null || duration <= 0) {
			return;
		}
		state.speed = state.length / duration;
	}

	// ---------------------------------------------------------------- combat and state events

	/// <summary>
	/// Starts a swing with the hand's weapon: the item's own attack clip, else one of the one-hand
	/// (or off-hand) swings the model has, picked at random. The swing starts from the beginning,
	/// because ActorBase times the strike by the returned state. Null when the model has no swing.
	/// </summary>
	public AnimationState onAttackBegin(int equipSlot) {
		ItemInstance itemInstance = actor.itemInstancePrimary;
		string[] swings = ANIM_ATTACK_PRIMARY;
		if (equipSlot == Item.EQUIP_SLOT_SECONDARY) {
			itemInstance = actor.itemInstanceSecondary;
			swings = ANIM_ATTACK_SECONDARY;
		}
		string animName = null;
		if (itemInstance != null && getState(itemInstance.item.animAttack) != null) {
			animName = itemInstance.item.animAttack;
		} else {
			int first = Random.Range(0, swings.Length);
			for (int i = 0; i < swings.Length && animName == null; i++) {
				if (getState(swings[(first + i) % swings.Length]) != null) {
					animName = swings[(first + i) % swings.Length];
				}
			}
		}
		AnimationState state = getState(animName);
		if (state == null) {
			return null;
		}
		state.layer = LAYER_ATTACK_PRIMARY;
		if (equipSlot == Item.EQUIP_SLOT_SECONDARY) {
			state.layer = LAYER_ATTACK_SECONDARY;
		}
		state.time = 0;
		modelAnimation.CrossFade(animName, 0.1f);
		attackState = state;
		return state;
	}

	public void onAttackStrike(CombatEvent evt) {
		// The swing plays on; sounds and messages are ActorBase's.
	}

	public void onAttackMissed(CombatEvent evt) {
		// The swing plays on.
	}

	/// <summary>
	/// A blocked or parried swing stops short.
	/// </summary>
	public void onAttackBlocked(CombatEvent evt) {
		stopAttack();
	}

	public void onAttackParried(CombatEvent evt) {
		stopAttack();
	}

	private void stopAttack() {
		if (attackState != null) {
			modelAnimation.Stop(attackState.name);
		}
	}

	/// <summary>
	/// The hit reaction fits the weapon in hand (one-hand or ranged) when the model has that clip,
	/// else the actor's own.
	/// </summary>
	public void onHit(CombatEvent evt) {
		modelEventMgr.PlaySound(ModelEventMgr.SOUND_PAIN);
		string animName = actor.hitAnim;
		if (actor.itemInstancePrimary != null && getState(actor.itemInstancePrimary.item.getAnimHit()) != null) {
			animName = actor.itemInstancePrimary.item.getAnimHit();
		}
		queueAnimation(animName, 0.1f);
	}

	public void onHitBlocked(CombatEvent evt) {
		// The block clip queued by onActionDefend carries on.
	}

	public void onHitParried(CombatEvent evt) {
		// The parry clip queued by onActionDefend carries on.
	}

	public void onPain() {
		modelEventMgr.PlaySound(ModelEventMgr.SOUND_PAIN);
	}

	/// <summary>
	/// The death clip holds its last frame.
	/// </summary>
	public void onDeath() {
		modelAnimation.Stop();
		queueAnimation(ANIM_DIE, 0.1f);
		modelEventMgr.PlaySound(ModelEventMgr.SOUND_DIE);
	}

	public void onAggro() {
		modelEventMgr.PlaySound(ModelEventMgr.SOUND_ATTACK);
	}

	public void onTalk() {
		modelEventMgr.PlaySound(ModelEventMgr.SOUND_GREETING);
	}

	/// <summary>
	/// Leaving attack mode puts away an arrow nocked for a shot that will not come.
	/// </summary>
	public void onToggleAttackMode(bool isAutoAttack) {
		if (!isAutoAttack && objBolt != null) {
			Object.Destroy(objBolt);
			objBolt = null;
		}
	}

	/// <summary>
	/// Stealth and fading corpses show the model see-through.
	/// </summary>
	public void onTransparentState(bool transparent) {
		float alpha = 1f;
		if (transparent) {
			alpha = 0.3f;
		}
		foreach (Renderer r in model.GetComponentsInChildren(typeof(Renderer))) {
			Color c = r.material.color;
			c.a = alpha;
			r.material.color = c;
		}
	}

	// ---------------------------------------------------------------- equipment

	/// <summary>
	/// Puts the weapons in the hands or on the back. The player's follow whether they should be in
	/// hand now (called by the sheath clips, through ModelEventMgr.animSheath, and by
	/// queueAnimation); NPCs always hold theirs.
	/// </summary>
	public void mountWeapons() {
		if (actor.isPlayer()) {
			weaponsInHand = actor.asPlayer().shouldWeaponsBeInHand();
		} else {
			weaponsInHand = true;
		}
		mountWeapon(Item.EQUIP_SLOT_PRIMARY);
		mountWeapon(Item.EQUIP_SLOT_SECONDARY);
	}

	private void mountWeapon(int slotId) {
		GameObject obj = objEquip[slotId];
		if (obj == null) {
			return;
		}
		Transform t = obj.transform;
		if (weaponsInHand) {
			if (slotId == Item.EQUIP_SLOT_SECONDARY || actor.inventory.getItemInstance(slotId).item.isBow()) {
				t.parent = getMountPoint(MOUNT_SECONDARY).transform;
			} else {
				t.parent = getMountPoint(MOUNT_PRIMARY).transform;
			}
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
		} else {
			t.parent = getMountPoint(MOUNT_BACK).transform;
			if (slotId == Item.EQUIP_SLOT_PRIMARY) {
				t.localPosition = modelEventMgr.sheathPosPrimary;
				t.localRotation = Quaternion.Euler(modelEventMgr.sheathRotPrimary);
			} else {
				t.localPosition = modelEventMgr.sheathPosSecondary;
				t.localRotation = Quaternion.Euler(modelEventMgr.sheathRotSecondary);
			}
		}
	}

	/// <summary>
	/// Shows the item now in a model slot: weapons and off-hand items in hand or on the back,
	/// helmets on the head, shoulder pieces on the shoulders, and for the neck the model's cloak
	/// mesh with the item's cloak texture.
	/// </summary>
	public void updateModel(int slotId) {
		ItemInstance itemInstance = actor.inventory.getItemInstance(slotId);
		if (slotId == Item.EQUIP_SLOT_NECK) {
			GameObject cloak = GameUtil.FindFromBase(model, OBJECT_NAME_CLOAK);
			if (cloak != null) {
				cloak.renderer.enabled = itemInstance != null;
				if (itemInstance != null) {
					cloak.renderer.material.mainTexture = Resources.Load(GameDataLoader.getCloakMaterialName(itemInstance.item)) as Texture2D;
				}
			}
			return;
		}

		if (objEquip[slotId] != null) {
			Object.Destroy(objEquip[slotId]);
			objEquip[slotId] = null;
		}
		if (itemInstance == null || itemInstance.item.modelName == null || itemInstance.item.modelName == string.Empty) {
			return;
		}
		GameObject parent = model;
		if (slotId == Item.EQUIP_SLOT_HEAD) {
			parent = getMountPoint(MOUNT_HEAD);
		} else if (slotId == Item.EQUIP_SLOT_SHOULDERS) {
			parent = getMountPoint(MOUNT_SHOULDERS);
		}
		objEquip[slotId] = prefabMgr.CreateModelPrefab(itemInstance.item.modelName, parent);
		GameUtil.setLayerRecursively(objEquip[slotId], model.layer);
		if (slotId == Item.EQUIP_SLOT_PRIMARY || slotId == Item.EQUIP_SLOT_SECONDARY) {
			mountWeapon(slotId);
		}
	}

	/// <summary>
	/// Paints the armour slot's region of the player's skin texture: where the player mask holds
	/// the slot's value, the pixels come from the equipped item's material, or from the bare skin
	/// when the slot is empty.
	/// </summary>
	public void updatePlayerMaterial(int slotId) {
		ActorPlayer player = actor.asPlayer();
		ItemInstance itemInstance = player.inventory.getItemInstance(slotId);
		string sourceName = GameDataLoader.getSkinTextureName(player.gender, player.baseModel);
		if (itemInstance != null) {
			sourceName = GameDataLoader.getItemMaterialName(player.gender, player.baseModel, itemInstance.item);
		}
		Texture2D target = (Texture2D)skinnedMesh.material.mainTexture;
		Texture2D mask = GameDataMgr.instance.texPlayerMask;
		Texture2D source = Resources.Load(sourceName) as Texture2D;
		if (target == null || mask == null || source == null) {
			return;
		}
		float maskValue = GameDataLoader.getItemMaterialMaskValue(slotId);
		Color[] pixels = target.GetPixels();
		Color[] maskPixels = mask.GetPixels();
		Color[] sourcePixels = source.GetPixels();
		for (int i = 0; i < pixels.Length && i < maskPixels.Length && i < sourcePixels.Length; i++) {
			if (Mathf.Abs(maskPixels[i].r * 255f - maskValue) < 25f) {
				pixels[i] = sourcePixels[i];
			}
		}
		target.SetPixels(pixels);
		target.Apply();
	}

	/// <summary>
	/// Head, hair and helmet are hidden in the first-person view unless forceVisible is set (cut
	/// scenes).
	/// </summary>
	public void updateHeadAndHairVisibility(bool forceVisible) {
		bool visible = forceVisible || PlayerOptions.camStyle != PlayerOptions.CAM_STYLE_FIRST;
		setRenderersEnabled(objHead, visible);
		setRenderersEnabled(objHair, visible);
		setRenderersEnabled(objEquip[Item.EQUIP_SLOT_HEAD], visible);
	}

	private static void setRenderersEnabled(GameObject obj, bool enabled) {
		if (obj == null) {
			return;
		}
		foreach (Renderer r in obj.GetComponentsInChildren(typeof(Renderer))) {
			r.enabled = enabled;
		}
	}

	// ---------------------------------------------------------------- character creation helpers

	/// <summary>
	/// Heads and hair are prefabs in PLAYER_MODEL_DIR, attached at the model's head mount and named
	/// OBJECT_NAME_HEAD / OBJECT_NAME_HAIR. An empty name attaches nothing and returns null.
	/// </summary>
	public static GameObject attachHead(PrefabMgr prefabMgr, GameObject model, string headName) {
		return attachToHead(prefabMgr, model, headName, OBJECT_NAME_HEAD);
	}

	public static GameObject attachHair(PrefabMgr prefabMgr, GameObject model, string hairName) {
		return attachToHead(prefabMgr, model, hairName, OBJECT_NAME_HAIR);
	}

	private static GameObject attachToHead(PrefabMgr prefabMgr, GameObject model, string partName, string objName) {
		if (partName == null || partName == string.Empty) {
			return null;
		}
		GameObject mount = GameUtil.FindFromBase(model, MOUNT_HEAD);
		if (mount == null) {
			mount = model;
		}
		GameObject obj = prefabMgr.CreateModelPrefab(PLAYER_MODEL_DIR + partName, mount);
		obj.name = objName;
		GameUtil.setLayerRecursively(obj, model.layer);
		return obj;
	}

	/// <summary>
	/// The hair colours offered on the creation screen; anything else is brown.
	/// </summary>
	public static Color getHairColor(string hairMatName) {
		if (hairMatName == "black") {
			return new Color(0.1f, 0.08f, 0.07f);
		} else if (hairMatName == "blonde") {
			return new Color(0.9f, 0.78f, 0.45f);
		} else if (hairMatName == "red") {
			return new Color(0.6f, 0.18f, 0.08f);
		} else if (hairMatName == "blue") {
			return new Color(0.2f, 0.3f, 0.8f);
		} else if (hairMatName == "white") {
			return new Color(0.95f, 0.95f, 0.95f);
		}
		return new Color(0.4f, 0.25f, 0.12f);
	}

	/// <summary>
	/// Gives the mesh its own copy of the shared base texture (GameDataLoader.getBaseTextureName), so
	/// that the skin and armour can be painted into it.
	/// </summary>
	public static void configureBaseTexture(SkinnedMeshRenderer skinnedMesh) {
		Texture2D baseTexture = Resources.Load(GameDataLoader.getBaseTextureName()) as Texture2D;
		if (baseTexture == null) {
			return;
		}
		Texture2D texture = new Texture2D(baseTexture.width, baseTexture.height);
		texture.SetPixels(baseTexture.GetPixels());
		texture.Apply();
		skinnedMesh.material.mainTexture = texture;
	}

	/// <summary>
	/// Copies every pixel of the named texture into target; apply uploads the result at once.
	/// </summary>
	public static void overwriteTexture(Texture2D target, string textureName, bool apply) {
		Texture2D source = Resources.Load(textureName) as Texture2D;
		if (target == null || source == null) {
			return;
		}
		target.SetPixels(source.GetPixels());
		if (apply) {
			target.Apply();
		}
	}

	/// <summary>
	/// Scales the shared mesh's normals up to the length the skinned shaders expect, as
	/// SkinnedNormalFixer does for every mesh; normals already scaled are left alone.
	/// </summary>
	public static void fixNormals(SkinnedMeshRenderer skinnedMesh) {
		if (skinnedMesh.sharedMesh == null) {
			return;
		}
		Vector3[] normals = skinnedMesh.sharedMesh.normals;
		for (int i = 0; i < normals.Length; i++) {
			if (normals[i].magnitude < 99.99f) {
				normals[i] *= 100;
			}
		}
		skinnedMesh.sharedMesh.normals = normals;
	}
}
