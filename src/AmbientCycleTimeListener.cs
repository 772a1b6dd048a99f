/*
 * Relays game-time updates to an AmbientCycle and applies the current day fraction at
 * construction.
 */
using UnityEngine;

public class AmbientCycleTimeListener : GameTimeListener {
	public AmbientCycle cycle;
	
	public AmbientCycleTimeListener(AmbientCycle cycle) {
		this.cycle = cycle;
		this.onGameTime(StateMgr.getPercentDay(StateMgr.instance.gameTick));
	}
	
	public override void onGameTime(float percentDay) {
		cycle.onGameTime(percentDay);
	}
}
