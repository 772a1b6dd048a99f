using UnityEngine;

/// <summary>
/// Lift that cycles start to end and back on a timer, or only when toggled if msgOnly is set; state
/// and t are saved through the Persister.
/// </summary>
public class Lift : MonoBehaviour {
    // The current state of the lift.  Since it is a timed lift, it will always be in one of these states.
    public static int STATE_WAITING_START = 0;
    public static int STATE_WAITING_END = 1;
    public static int STATE_MOVING_START = 2;
    public static int STATE_MOVING_END = 3;

    // The current state
    public int state;
    // Time to wait at start
    public float waitTime = 5;
    // Time to move back and forth
    public float liftTime = 2;
    // Time until next move
    public float timeUntilMove;
    // Ending position
    public Vector3 posEnd;
    // Turn to face the movement direction instead of only the base forward (z) direction
    public bool faceTargetPos;
    // Do not actually move - for activations
    public bool msgOnly;

    // Receive a msg from a switch
    public static string MSG_TOGGLE_LIFT = "msgToggleLift";


    private Vector3 posStart;
    private Transform myTransform;
    // Percent along the lift.
    private float t;



    /// <summary>
    /// The start position is taken from where the lift is placed in the scene, before any saved
    /// state is restored.
    /// </summary>
    public void PreLoadGame() {
        myTransform = transform;
        posStart = myTransform.position;
        state = STATE_WAITING_START;
        timeUntilMove = waitTime;
    }
    
    /// <summary>
    /// Only state and t come back from a save; once the lift is moving, moveLift rebuilds the
    /// position from t.
    /// </summary>
    private void PostLoadGameLate() {
        Persister p = getPersister();
        if (p != null) {
            if (p.dataRestored) {
                state = p.userDataInt1;
                t = p.userDataFloat1;
            }
            
            p.setPersistAlways(false);
        }
        else {
            print("Warning: Lift "+gameObject.name+" has no persister!");   
        }
    }
    
    public void PreSaveGame() {
        Persister p = getPersister();
        if (p != null) {
            p.userDataInt1 = state;
            p.userDataFloat1 = t;   
        }
    }

    public void Update() {
        if (state == STATE_MOVING_START || state == STATE_MOVING_END) {
            moveLift();
            return;
        }
        
        if (msgOnly) {
            return;
        }

        timeUntilMove -= Time.deltaTime;
        if (timeUntilMove <= 0) {
            msgToggleLift();
        }
    }

    /// <summary>
    /// LiftSwitch calls this by name through SendMessage. A toggle while the lift is moving only
    /// resets the timer.
    /// </summary>
    private void msgToggleLift() {
        // The countdown pauses during travel, so the lift rests waitTime + liftTime at each end: 5
        // + 2 gives 7 seconds.
        timeUntilMove = waitTime + liftTime;
        if (state == STATE_WAITING_START) {
            state = STATE_MOVING_END;
            if (faceTargetPos) {
                Vector3 rot = new Vector3(0, 0, 0);
                myTransform.eulerAngles = rot;
            }
        }
        else if (state == STATE_WAITING_END) {
            state = STATE_MOVING_START;
            if (faceTargetPos) {
                Vector3 rot = new Vector3(0, 180, 0);
                myTransform.eulerAngles = rot;
            }
        }
    }

    private void moveLift() {
        bool done = false;

        // With liftTime 2, t grows by half each second, so a trip takes 2 seconds; clamping at 1
        // lands the lift exactly on the target.
        t += Time.deltaTime / liftTime;
        if (t >= 1) {
            t = 1;
            done = true;
        }
        if (state == STATE_MOVING_END) {
            myTransform.position = Vector3.Lerp(posStart, posEnd, t);
        }
        else {
            myTransform.position = Vector3.Lerp(posEnd, posStart, t);
        }

        if (done) {
            // t returns to 0 so the next trip starts from its own beginning.
            t = 0;
            if (state == STATE_MOVING_END) {
                state = STATE_WAITING_END;
            }
            else {
                state = STATE_WAITING_START;
            }
        }
    }

    public void facePos(Vector3 pos) {
        Vector3 target = pos - myTransform.position;
        target.y = 0;
        Quaternion look = Quaternion.LookRotation(target);

        myTransform.rotation = look;
    }



    private Persister getPersister() {
        return (Persister)GetComponent(typeof(Persister));
    }
}
