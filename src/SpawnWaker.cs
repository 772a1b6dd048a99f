/*
 * When sent onWake, activates targetObj if set, then deactivates its own GameObject.
 */
using UnityEngine;

public class SpawnWaker : MonoBehaviour
{

  public GameObject targetObj;

  //Invoked by SendMessage
  public void onWake()
  {
    if (targetObj != null)
    {
      targetObj.SetActive(true);    
    }
		this.gameObject.active = false;
  }
}
