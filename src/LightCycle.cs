/*
 * The light's color, and optionally its rotation, follow the time of day. LightCycleTimeListener
 * forwards each game-time update: with numSteps 0 it applies percentDay directly, and otherwise it
 * restarts a chain of Invoke calls that spreads numSteps updates across one tick, so the light
 * changes smoothly between ticks.
 */
using UnityEngine;

public class LightCycleTimeListener : GameTimeListener {
    // ====
    public LightCycle cycle;

    public LightCycleTimeListener(LightCycle cycle) {
        this.cycle = cycle;

        // Call initially since we are only added after a game msg.
        onGameTime(StateMgr.getPercentDay(StateMgr.instance.gameTick));
    }


    public override void onGameTime(float percentDay) {
        if (cycle.numSteps > 0) {
            cycle.resetSteps();
            cycle.calcStep();
        }
        else {
            cycle.onGameTime(percentDay);
        }
    }
}

public class LightCycle : MonoBehaviour {
    // The start and end colors
    public int numSteps = 0;
    public Color[] lightColors;
    // If present, the angle of the light
    // Lerps between the two angles
    public Vector3[] lightAngles;


    /// <summary>
    /// These hold the day fraction added per sub-step and the delay between sub-steps, both set by
    /// resetSteps.
    /// </summary>
    private float tickPercent;
    private float internalStepDelay;
    private int currentStep = 0;


    private int indexTex1;
    private int indexTex2;

    private LightCycleTimeListener listener;
    private Light myLight;
    private Transform myTransform;

    // Use this for initialization
    private void Start() {
        // Without a Light, or with no colors, Start returns before creating the listener, so no
        // updates are applied.
        myLight = (Light)GetComponent(typeof(Light));
        myTransform = transform;

        if (myLight == null) {
            print("LightCycle could not find light to modify!!!");
            return;
        }

        if (lightColors.Length < 1)
            return;

        if (lightAngles.Length > 0) {
            if (lightAngles.Length != lightColors.Length)
                print("LightCycle angles and colors have different lengths!!!!");
        }

        listener = new LightCycleTimeListener(this);
        if (numSteps > 20)
            numSteps = 20;
    }

    public void resetSteps() {
        currentStep = 0;

        // With numSteps 4, sub-steps are a quarter of TICK_DURATION apart and each advances the
        // day by a quarter of getTickPercentStep(); numSteps must be positive, which the listener
        // checks before calling.
        internalStepDelay = GameEventMgr.TICK_DURATION / numSteps;

        tickPercent = StateMgr.getTickPercentStep() / numSteps;
    }

    public void calcStep() {
        onGameTime(StateMgr.getPercentDay(StateMgr.instance.gameTick) + currentStep * tickPercent);

        currentStep++;
        // If there are more steps left, call self
        if (currentStep < numSteps) {
            // The method reschedules itself until numSteps calls have run, and resetSteps restarts
            // the count at the next tick.
            Invoke("calcStep", internalStepDelay);
        }
    }

    public void onGameTime(float percentDay) {

        // 5 steps, 5 colors
        float numHours = 1.0f / lightColors.Length;
        int i0 = (int)(percentDay / numHours);
        if (i0 >= lightColors.Length)
            i0 = 0;
        int i1 = i0 + 1;
        if (i1 >= lightColors.Length)
            i1 = 0;

        float itemPer = percentDay;
        while (itemPer >= numHours) {
            itemPer -= numHours;
        }
        float k = itemPer / numHours;

        // Lerp the colors together and update the light
        Color c = Color.Lerp(lightColors[i0], lightColors[i1], k);
        myLight.color = c;



        // Lerp the angle if existant    
        if (lightAngles.Length > 0) {
            // Angles are indexed with the color indices, so lightAngles needs the same length as
            // lightColors; Start only prints a warning on a mismatch.
            Quaternion q1 = Quaternion.Euler(lightAngles[i0]);
            Quaternion q2 = Quaternion.Euler(lightAngles[i1]);
            myTransform.rotation = Quaternion.Slerp(q1, q2, k);
        }

    }
}
