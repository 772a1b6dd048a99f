using UnityEngine;

/// <summary>
/// For save hack/tampering
/// </summary>
public class SaveUtil 
{
	/// <summary>
	/// Every slot passes, and nothing is read from fileMgr.
	/// </summary>
	public static bool verifySave( FileMgr fileMgr, int slotId )
	{
		return true;
	}
}
