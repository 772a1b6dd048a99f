/// <summary>
/// Relays each day fraction to a MaterialCycle, pushing the current tick's fraction at construction
/// so it starts in step.
/// </summary>
public class MaterialTimeListener : GameTimeListener {
	public MaterialCycle cycle;

	public MaterialTimeListener(MaterialCycle cycle) {
		this.cycle = cycle;
		
		onGameTime(StateMgr.getPercentDay(StateMgr.instance.gameTick));
	}
	
	public override void onGameTime(float percentDay) {
		cycle.onGameTime(percentDay);
	}
}
