using System.Collections;

/// <summary>
/// One named table of saved world state in the DataMgr. Values are strings, ints or Vector3s, the
/// kinds FileWriteStream.writePropertyTable can write; any other value (null too) would misalign
/// the save file.
/// </summary>
public class DataTable {
	public Hashtable htData;
	/// <summary>
	/// Non-persistent tables last for one zone visit: StateMgr.onResetZone drops them on the next
	/// zone change. They still survive a save and load inside the zone.
	/// </summary>
	public bool persistent = false;

	public DataTable() {
		htData = new Hashtable();
	}

	public string getString(string key, string defaultValue) {
		string s = (string)htData[key];
		if (s == null) {
			return defaultValue;
		}
		return s;
	}
}
