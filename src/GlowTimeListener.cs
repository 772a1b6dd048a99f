/*
 * Passes the game's time of day, as a fraction of the day, to a GlowCycle, pushing the current
 * value once when constructed.
 */
using UnityEngine;

public class GlowTimeListener : GameTimeListener
{
    public GlowCycle cycle;

    public GlowTimeListener(GlowCycle cycle)
    {
        this.cycle = cycle;
        onGameTime( StateMgr.getPercentDay(StateMgr.instance.gameTick));
    }

    public override void onGameTime(float percentDay)
    {
        cycle.onGameTime(percentDay);
    }
}
