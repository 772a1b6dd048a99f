/*
 * Moves and rotates an object around a closed loop of keyframe positions spread evenly over the
 * game day. PositionTimeListener passes each game-time update to its cycle, and its constructor
 * applies the current tick at once so the object starts in place. onGameTime splits the day into
 * one segment per position and blends from the current knot to the next, wrapping the last knot
 * back to the first.
 */
using UnityEngine;

public class PositionTimeListener : GameTimeListener {
    public PositionCycle cycle;

    public PositionTimeListener(PositionCycle cycle) {
        this.cycle = cycle;
        onGameTime(StateMgr.getPercentDay(StateMgr.instance.gameTick));
    }    

    public override void onGameTime(float percentDay) {    
        cycle.onGameTime(percentDay);   
    }
}

public class PositionCycle : MonoBehaviour {

    public bool arc;
    public Vector3[] positions;
    public Vector3[] angles;

    private Transform myTransform;
    private PositionTimeListener listener;

	// Use this for initialization
	void Start () {
	    myTransform = transform;

        // With no positions, no listener is made, so the object never moves.
        if (positions.Length < 1) {
            return;
        }

        if (angles.Length > 0 && angles.Length != positions.Length) {
            // A size mismatch is only printed; setup continues.
            print("position cycle angles and positions dont match in size!");
        }
	
        listener = new PositionTimeListener(this);
	}
	


    public void onGameTime(float percentDay) {
        // With 4 positions, segmentSize is 0.25; percentDay 0.6 gives index1 2, index2 3, delta
        // 0.1 and percent 0.4, while 0.9 gives index1 3 and index2 wraps to 0.
        float segmentSize = 1f / positions.Length;        

        // discrete knots to jump between
        int index1 = (int)(percentDay / segmentSize);
        if (index1 >= positions.Length) {
            // A percentDay of exactly 1 would index past the end, so it wraps to the first knot.
            index1 = 0;
        }
        int index2 = index1 + 1;
        if (index2>= positions.Length) {
            index2 = 0;
        }

        float delta = percentDay;
        while (delta >= segmentSize) {
            delta -= segmentSize;     // delta to next knot
        }

        float percent = delta / segmentSize;  // % to next knot

        if (arc) {
            // The arc pivots around the midpoint lowered one unit, so slerping the two offsets
            // bows the path upward between the knots.
            Vector3 center = (positions[index1] + positions[index2]) * .5f;
            center.y -= 1;
            Vector3 posdir1 = positions[index1] - center;
            Vector3 posdir2 = positions[index2] - center;
            myTransform.position = Vector3.Slerp(posdir1, posdir2, percent);
            myTransform.position += center;
        }
        else {
            // linearly move between knots
            myTransform.position = Vector3.Lerp(positions[index1], positions[index2], percent);
        }

        if (angles.Length > 0) {
            Quaternion fromRot = Quaternion.Euler(angles[index1]);
            Quaternion toRot = Quaternion.Euler(angles[index2]);                        
            myTransform.rotation = Quaternion.Slerp(fromRot, toRot, percent);
        }
    }
}   
