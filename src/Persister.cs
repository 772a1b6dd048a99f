/*
 * Saves and restores an object's transform and a few float, int and string slots in a data table
 * named by persistId. After PreLoadGame caches the transform, PostLoadGame finds the table and
 * copies stored values into the public fields. Components such as LootableChest read those fields
 * later and set new values before PreSaveGameLate rebuilds the table from them. Numbers travel as
 * strings, e.g. userDataInt3 1 is stored as "1" and parsed back to 1.
 */
using System;
using UnityEngine;

public class Persister : MonoBehaviour {
	public static string PERSISTER_POSITION = "pos";
	public static string PERSISTER_ROTATION = "rot";
	public static string USER_FLOAT_1 = "f1";
	public static string USER_FLOAT_2 = "f2";
	public static string USER_INT_1 = "n1";
	public static string USER_INT_2 = "n2";
	public static string USER_INT_3 = "n3";
	public static string USER_STRING_1 = "s1";
	public static string USER_STRING_2 = "s2";

    public string persistId;

    public bool restoreTransform = false;

    // data that we may restore
    public float userDataFloat1;
    public float userDataFloat2;
    public int userDataInt1;
    public int userDataInt2;
    public int userDataInt3;
    public string userData1;
    public string userData2;

    // an output value
    public bool dataRestored = false;

    // optionally set by the object if the data is to be persisted always or only for the zone visit
    private bool persistAlways = false;

    DataTable dataTable;

    Transform myTransform;

    public void PreLoadGame() {
        myTransform = transform;
    }

    public void PostLoadGame() {
        // With no persistId nothing is looked up, so dataTable stays null and PreSaveGameLate
        // saves nothing.
        if (persistId == null) {
            return;
        }

        if(persistId == String.Empty) {
            return;
        }

        // Checked before getDataTable, so it reflects whether a table existed ahead of that call.
        dataRestored = StateMgr.instance.dataMgr.hasDataTable(persistId);

        dataTable = StateMgr.instance.dataMgr.getDataTable(persistId, true);

        // Only a true value is copied here; setPersistAlways handles later changes.
        if(persistAlways) {
            dataTable.persistent = persistAlways;
        }

        if (!dataRestored) {
            return;
        }

        // Position and rotation are restored only when restoreTransform is set and a saved
        // position exists.
        if(restoreTransform && dataTable.htData[PERSISTER_POSITION] != null) {
            myTransform.position = (Vector3)dataTable.htData[PERSISTER_POSITION];
            myTransform.eulerAngles = (Vector3)dataTable.htData[PERSISTER_ROTATION];
        }
        

        // A missing key leaves its field at its current value.
        string s1 = (string)dataTable.htData[USER_FLOAT_1];
        if (s1 != null) {
            userDataFloat1 = float.Parse(s1);
        }

        s1 = (string)dataTable.htData[USER_FLOAT_2];
        if (s1 != null) {
            userDataFloat2 = float.Parse(s1);
        }

        s1 = (string)dataTable.htData[USER_INT_1];
        if (s1 != null) {
            userDataInt1 = int.Parse(s1);
        }

        s1 = (string)dataTable.htData[USER_INT_2];
        if (s1 != null) {
            userDataInt2 = int.Parse(s1);
        }

        s1 = (string)dataTable.htData[USER_INT_3];
        if (s1 != null) {
            userDataInt3 = int.Parse(s1);
        }

        userData1 = (string)dataTable.htData[USER_STRING_1];
        userData2 = (string)dataTable.htData[USER_STRING_2];

    }

    public void PreSaveGameLate() {
        if (dataTable == null) {
            return;
        }

        // Clearing first means only the keys written below survive a save.
        dataTable.htData.Clear();

        if(restoreTransform) {
            dataTable.htData[PERSISTER_POSITION] = myTransform.position;
            dataTable.htData[PERSISTER_ROTATION] = myTransform.eulerAngles;
        }

        dataTable.htData[USER_FLOAT_1] = userDataFloat1.ToString();
        dataTable.htData[USER_FLOAT_2] = userDataFloat2.ToString();
        dataTable.htData[USER_INT_1] = userDataInt1.ToString();
        dataTable.htData[USER_INT_2] = userDataInt2.ToString();
        dataTable.htData[USER_INT_3] = userDataInt3.ToString();
        dataTable.htData[USER_STRING_1] = userData1;
        dataTable.htData[USER_STRING_2] = userData2;

    }

    public void setPersistAlways(bool b) {
        persistAlways = b;

        // called later, must update data now
        if(dataTable != null) {
            dataTable.persistent = b;
        }
    }
}
