/*
 * Forwards game-time updates to an AlphaCycle and pushes the current day fraction immediately on
 * construction.
 */
using UnityEngine;

public class AlphaTimeListener : GameTimeListener {
	public AlphaCycle cycle;
	
	public AlphaTimeListener(AlphaCycle cycle) {
		this.cycle = cycle;
		this.onGameTime(StateMgr.getPercentDay(StateMgr.instance.gameTick));
	}
	
	public override void onGameTime(float percentDay) {
		cycle.onGameTime(percentDay);
	}
}
