/*
 * Counts down ticks from a TimerGroup's duration after reset. It is ready at zero and stops there
 * rather than going negative. A new timer starts at 0, so it is ready before any reset.
 */
using UnityEngine;

public class TimerGroupTimer {
	private TimerGroup tg;
	private int ticksRemaining;
	
	public TimerGroupTimer(TimerGroup tg) {
		this.tg = tg;
	}
	
	public void onTick() {
		if (ticksRemaining > 0) ticksRemaining--;
	}

	public void reset() {
		ticksRemaining = tg.duration;
	}

	public bool isReady() {
		if (ticksRemaining == 0) return true;
		return false;
	}

	public void setTicksRemaining(int ticks) {
		ticksRemaining = ticks;
	}

	public int getTicksRemaining() {
		return ticksRemaining;
	}
}
