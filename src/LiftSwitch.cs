/*
 * When activated, the switch sends the toggle message to objLift, shows msgText to the player when
 * it is non-empty, and swings its own rotation between the rotation it started with and
 * rotSwitched. Before saving, the switched state is written to the Persister's userDataInt1 as 1
 * or 0, and it is read back after loading.
 */
using UnityEngine;

public class LiftSwitch : Activatable {
    public GameObject objLift;

    // Rotation when switched
    public Vector3 rotSwitched;

    // The text to display
    public string msgText;

    // False for off, true for on
    public bool isSwitched;

    // time to rotate switch 180
    public static float SWITCH_TIME = 0.5f;

    private Transform myTransform;
    private float timeSwing;

    // Quaternions for the two switched states
    private Quaternion rotOff;
    private Quaternion rotOn;


    private void PreLoadGame() {
        myTransform = transform;
        rotOff = myTransform.rotation;
        rotOn = Quaternion.Euler(rotSwitched);
    }

    public override void onActivate() {
        // DontRequireReceiver keeps the send from raising an error when objLift has no matching
        // method.
        objLift.SendMessage(Lift.MSG_TOGGLE_LIFT, null, SendMessageOptions.DontRequireReceiver);

        if (msgText != null && msgText != string.Empty) {
            StateMgr.instance.player.onGameMessage(msgText);
        }

        moveSwitch();
    }

    private void moveSwitch() {
        // The method runs every 0.05 seconds through Invoke; with SWITCH_TIME 0.5, t reaches 1 on
        // the tenth call, and only then does isSwitched flip.
        timeSwing += 0.05f;
        float t = timeSwing / SWITCH_TIME;

        if (isSwitched == false) {
            myTransform.rotation = Quaternion.Slerp(rotOff, rotOn, t);
        }
        else {
            myTransform.rotation = Quaternion.Slerp(rotOn, rotOff, t);
        }

        if (t < 1) {
            Invoke("moveSwitch", 0.05f);
        }
        else {
            timeSwing = -1;
            isSwitched = !isSwitched;
        }
    }

    private void PostLoadGameLate() {
        Persister p = getPersister();
        if (p != null) {
            if (p.dataRestored) {
                if (p.userDataInt1 == 1) {
                    isSwitched = true;
                    // This uses myTransform and rotOn from PreLoadGame, so PreLoadGame must have
                    // run first; a switch restored as off keeps its scene rotation.
                    myTransform.rotation = rotOn;
                }
                else {
                    isSwitched = false;
                }
            }

            p.setPersistAlways(false);
        }
        else {
            print("Warning: LiftSwitch " + gameObject.name + " has no persister!");
        }
    }

    public void PreSaveGame() {
        Persister p = getPersister();
        if (p != null) {
            if (isSwitched) {
                p.userDataInt1 = 1;
            }
            else {
                p.userDataInt1 = 0;
            }
        }
    }
}
