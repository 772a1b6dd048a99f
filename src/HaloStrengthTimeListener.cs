/// <summary>
/// Relays each game-time callback's day fraction to a HaloStrengthCycle, and pushes the current
/// tick's fraction once at construction.
/// </summary>
public class HaloStrengthTimeListener : GameTimeListener {
	public HaloStrengthCycle cycle;

	public HaloStrengthTimeListener(HaloStrengthCycle cycle) {
		this.cycle = cycle;

		onGameTime(StateMgr.getPercentDay(StateMgr.instance.gameTick));
	}
	
	public override void onGameTime(float percentDay) {
		cycle.onGameTime(percentDay);
	}
}
