using UnityEngine;

/// <summary>
/// The choices made on the character creation screen. GuiCreateCharacter fills it and leaves it in
/// GameDataMgr.createCharacterInfo; CreateNewGame writes the start zone from it and
/// ActorPlayer.initForNewGame copies the rest onto the new player.
/// </summary>
public class CreateCharacterInfo {
	public string charName;
	public string charRace;		// "Elf", "Human" or "Troll"
	public string charClass;	// class id, e.g. "CC0_warrior"
	public string gender;		// "Male" or "Female"
	public string baseModel;	// model name under ModelMgr.PLAYER_MODEL_DIR
	public string baseHead;
	public string baseSkin;
	public string hairStyle;
	public string hairMatName;	// hair colour name, see ModelMgr.getHairColor
	public int modelDataInt;
	public float difficulty;

	public string startZoneId;
	public Vector3 startZonePos;
	public float startFacing;	// y rotation in degrees
}
