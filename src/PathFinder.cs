/*
 * Gives platform-dependent folders for data and preferences. On iPhone both resolve two levels
 * above the data path, into Documents or Library/Preferences. Elsewhere data uses the data path
 * itself, and preferences sit under the user's Personal folder.
 */
using UnityEngine;

public class PathFinder {

    public static string dataPath {
        get {
            if(Application.platform ==  RuntimePlatform.IPhonePlayer) {
                return Application.dataPath + "/../../Documents";
            }
            else {
                return Application.dataPath;
            }
        }
    }

    public static string playerPrefsPath {
        get {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                return Application.dataPath + "/../../Library/Preferences";
            }
            else {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Library/Preferences";
            }
        }
    }

}
