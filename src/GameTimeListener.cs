using UnityEngine;

/// <summary>
/// Base of the time-of-day callbacks. A listener registers itself with the zone's ZoneInfo when it
/// is made, and ZoneInfo then calls onGameTime on the first frame and on every game tick. The
/// ZoneInfo is looked up directly, because the cycles make their listeners in Start, which can run
/// before StateMgr knows the zone; ZoneInfo's list already exists from its Awake.
/// </summary>
public class GameTimeListener {
	public GameTimeListener() {
		ZoneInfo zoneInfo = (ZoneInfo)Object.FindObjectOfType(typeof(ZoneInfo));
		zoneInfo.addGameTimeListener(this);
	}

	/// <summary>
	/// percentDay runs from 0 to 1 over the game day.
	/// </summary>
	public virtual void onGameTime(float percentDay) {
	}
}
