/// <summary>
/// Forwards game-time updates, as a fraction of the day, to its ZoneEntrance, including one at
/// construction.
/// </summary>
public class ZoneEntranceTimeListener : GameTimeListener
{
	public ZoneEntrance zone;

	public ZoneEntranceTimeListener(ZoneEntrance zone)
	{
		this.zone = zone;
		onGameTime(StateMgr.getPercentDay(StateMgr.instance.gameTick)); //Check immediately
	}

	public override void onGameTime(float percentDay) {
		zone.onGameTime(percentDay);
	}
}
