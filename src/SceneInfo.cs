using UnityEngine;

/// <summary>
/// Used to gather scene info, for optimization.
/// </summary>
public class SceneInfo : MonoBehaviour
{
	/// <summary>
	/// Plain inspector fields. Nothing in this class fills them.
	/// </summary>
	public int totalGameObjects;
	public int totalMeshRenderers;
	public Material[] mat;
	
	void Start () 
	{
	}
	
}
