using UnityEngine;

/// <summary>
/// Used to fix skinned normals scale bug.
/// </summary>
public class SkinnedNormalFixer : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
		SkinnedMeshRenderer smr;
		Vector3[] normals;
		foreach ( Object o in Resources.FindObjectsOfTypeAll( typeof(SkinnedMeshRenderer) ) )
		{
			smr = (SkinnedMeshRenderer)o;
			normals = smr.sharedMesh.normals;
			
			for( int i = 0; i < normals.Length; i++ )
			{
				// Changes every loaded skinned mesh in place, assets included. Normals shorter
				// than 99.99 are scaled by 100, so a unit normal gets length 100.
				if ( normals[i].magnitude < 99.99f )
				{
					normals[i] *= 100;
				}
			}
			
			smr.sharedMesh.normals = normals; 
		}
	}

}
