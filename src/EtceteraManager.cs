using UnityEngine;

#if UNITY_ANDROID || (UNITY_IPHONE && !NO_GAMECENTER)
public class EtceteraManager : MonoBehaviour
{
}
#endif
