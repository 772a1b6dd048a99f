using System.Collections;

/// <summary>
/// The save game's store of named DataTables (Persister objects, spawn points, template zones). It
/// is written to the player file between the player and the inventories as an Int32 table count,
/// then per table its id, its persistent flag and its property table. An empty store is the single
/// Int32 0 that CreateNewGame writes in its place.
/// </summary>
public class DataMgr {
	public Hashtable htDataTable;

	public DataMgr() {
		htDataTable = new Hashtable();
	}

	/// <summary>
	/// Returns null when there is no such table.
	/// </summary>
	public DataTable getDataTable(string tableId) {
		return (DataTable)htDataTable[tableId];
	}

	/// <summary>
	/// With create set, a missing table is made and kept under the id.
	/// </summary>
	public DataTable getDataTable(string tableId, bool create) {
		DataTable dataTable = (DataTable)htDataTable[tableId];
		if (dataTable == null && create) {
			dataTable = new DataTable();
			htDataTable[tableId] = dataTable;
		}
		return dataTable;
	}

	public bool hasDataTable(string tableId) {
		return htDataTable.ContainsKey(tableId);
	}

	public void removeDataTable(string tableId) {
		htDataTable.Remove(tableId);
	}

	public void saveToStream(FileWriteStream strm) {
		strm.writeInt(htDataTable.Count);
		IDictionaryEnumerator enu = htDataTable.GetEnumerator();
		while (enu.MoveNext()) {
			DataTable dataTable = (DataTable)enu.Value;
			strm.writeString((string)enu.Key);
			strm.writeBool(dataTable.persistent);
			// A null value (e.g. an unset Persister string) is left out: writePropertyTable would
			// write its key with no value and misalign the file, and a missing key reads back as
			// null just the same.
			Hashtable htValues = new Hashtable();
			foreach (DictionaryEntry entry in dataTable.htData) {
				if (entry.Value != null) {
					htValues[entry.Key] = entry.Value;
				}
			}
			strm.writePropertyTable(htValues);
		}
	}

	/// <summary>
	/// Replaces whatever the store held.
	/// </summary>
	public void loadFromStream(FileReadStream strm) {
		htDataTable.Clear();
		int count = strm.readInt();
		for (int i = 0; i < count; i++) {
			string tableId = strm.readString();
			DataTable dataTable = new DataTable();
			dataTable.persistent = strm.readBool();
			dataTable.htData = strm.readPropertyTable();
			htDataTable[tableId] = dataTable;
		}
	}
}
