/*
 * A lever that toggles its linked gate by message when activated and animates its own rotation
 * between its placed rotation and rotSwitched. Its switched state is saved and restored through
 * the persister. PreLoadGame must run first to cache both rotations.
 */
using UnityEngine;

public class GateSwitch : Activatable {
	public GameObject objGate;
	public string msgText;
	public Vector3 rotSwitched;
	public bool isSwitched;
	
	public static float SWITCH_TIME = 1;
	
	private Transform myTransform;
	private float timeSwing;
	Quaternion rotOff;
	Quaternion rotOn;
	
	private void PreLoadGame() {
		myTransform = transform;
		rotOff = myTransform.rotation;
		// rotSwitched holds the Euler angles of an absolute world rotation, not an offset from the
		// placed rotation.
		rotOn = Quaternion.Euler(rotSwitched);
	}
	
	public override void onActivate() {
		// DontRequireReceiver keeps the call from failing when objGate has no handler.
		objGate.SendMessage(Gate.MSG_TOGGLE_GATE, null, SendMessageOptions.DontRequireReceiver);
		if(msgText != null && msgText != string.Empty) {
			StateMgr.instance.player.onGameMessage(msgText);
		}
		timeSwing = 0;
		moveSwitch();
	}
	
	private void moveSwitch() {
		timeSwing += .05f;
		
		// Steps of 0.05 over a SWITCH_TIME of 1 take about twenty Invoke calls.
		float perc = timeSwing / SWITCH_TIME;
		
		if(!isSwitched) {
			myTransform.rotation = Quaternion.Slerp(rotOff, rotOn, perc);
		} else {
			myTransform.rotation = Quaternion.Slerp(rotOn, rotOff, perc);
		}
		
		if(perc < 1) {
			Invoke("moveSwitch", .05f);
		} else {
			timeSwing = -1;
			isSwitched = !isSwitched;
		}		
	}
	
	private void PostLoadGameLate() {
		Persister persister = getPersister();
		if(persister != null) {
			if(persister.dataRestored) {
				// A stored value of 1 means switched; any other value restores the off state.
				if(persister.userDataInt1 == 1) {
					isSwitched = true;
					myTransform.rotation = rotOn;
				} else {
					isSwitched = false;
				}
			}
			persister.setPersistAlways(false);
		} else {
			print ("Warning: GateSwitch " + gameObject.name + " has no persister!");
		}
	}
	
	public void PreSaveGame() {
		Persister persister = getPersister();
		if(persister != null) {
			if(isSwitched) {
				persister.userDataInt1 = 1;
			} else {
				persister.userDataInt1 = 0;
			}
		}
	}
}
