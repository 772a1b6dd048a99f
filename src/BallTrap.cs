/*
 * Saves and restores whether this object's rigidbody is kinematic, using userDataInt1 on a sibling
 * Persister component: 1 means kinematic, 0 means not.
 */
using UnityEngine;


public class BallTrap: MonoBehaviour {

  private Rigidbody rb;

  /// <summary>
  /// Caches the rigidbody that PreSaveGame later reads, and applies the stored flag only when the
  /// persister reports restored data.
  /// </summary>
  private void PostLoadGameLate()
  {
    this.rb = this.rigidbody;

    
    Persister persister = getPersister();
    if (persister != null)
    {
      if (persister.dataRestored)
      {
        if (persister.userDataInt1 == 1)
        {
          rb.isKinematic = true;
        }
        else
        {
          rb.isKinematic = false;
        }
      }
      persister.setPersistAlways(false);
    }
    else
    {
      print("Warning: Zone Entrance " + gameObject.name + " has no persister!");
    }
  }

  public void PreSaveGame()
  {
    Persister persister = getPersister();
    if (persister != null)
    {
      if (rb.isKinematic)
      {
        persister.userDataInt1 = 1;
      }
      else
      {
        persister.userDataInt1 = 0;
      }
    }
  }

  private Persister getPersister()
  {
    return (Persister)GetComponent(typeof(Persister));
  }
}
