/*
 * Holds one set of camera and global render settings and applies it. During Awake, RenderConfig
 * copies its inspector values into a CameraSettings bound to the main camera. ApplySettings then
 * writes fog state and density to the global RenderSettings and sets the camera's background
 * colour, fog colour and clip planes. CameraSettings instances sort by sortLayer, highest first.
 */
using UnityEngine;

public class CameraSettings : System.IComparable
{
    public static string MSG_APPLY = "OnApplyCameraSettings";
    public static string MSG_UNAPPLY = "OnUnApplyCameraSettings";

    // SETTINGS
    public string settingsName;
    public Camera cam;
    public int sortLayer;
    public GameObject objNotify;

    public Color bgColorDefault;

    public bool enableNight;
    public Color bgColorNight;

    public bool enableFog;
    public float fogValue;

    public float nearClip;
    public float farClip;

    public CameraSettings(string settingsName, Camera cam, int sortLayer)
    {
        this.settingsName = settingsName;
        this.cam = cam;
        this.sortLayer = sortLayer;
    }

    public void ApplySettings()
    {
        MonoBehaviour.print("ApplyCameraSettings: " + settingsName);
        // fog
        RenderSettings.fog = enableFog;
        RenderSettings.fogDensity = fogValue;

        // day night background
        if (enableNight)
        {
            // Evaluated only when ApplySettings runs, and the fog colour always follows whichever
            // background colour is chosen here.
            if (StateMgr.instance.isInTimeWindow(20, 5))    // if it's night time
            {
                cam.backgroundColor = bgColorNight;
                RenderSettings.fogColor = bgColorNight;
            }
            else
            {
                cam.backgroundColor = bgColorDefault;
                RenderSettings.fogColor = bgColorDefault;
            }
        }
        else
        {
            cam.backgroundColor = bgColorDefault;
            RenderSettings.fogColor = bgColorDefault;
        }

        // frustum culling
        cam.nearClipPlane = nearClip;
        cam.farClipPlane = farClip;
    }

    /// <summary>
    /// Orders by descending sortLayer: if this has 1 and obj has 3, the result is 2, so this sorts
    /// after obj. A non-CameraSettings argument makes the cast throw.
    /// </summary>
    public int CompareTo(object obj)
    {
        CameraSettings a = (CameraSettings)obj;
        return a.sortLayer - sortLayer;
    }
}

public class RenderConfig : MonoBehaviour
{
    public int sortLayer;

    public Color bgColorDefault;

    public bool enableNight;
    public Color bgColorNight;

    public bool enableFog;
    public float fogValue;

    public float nearClip;
    public float farClip;

    Camera camToApplyTo;
    CameraSettings camSettings;
	
    void Awake()
    {
        createCamSettings();
    }

    void createCamSettings()
    {
        // Camera.main and these field values are captured once in Awake; later edits to the
        // component are not reflected in camSettings.
        camToApplyTo = Camera.main;

        camSettings = new CameraSettings(name, camToApplyTo, sortLayer);

        camSettings.bgColorDefault = bgColorDefault;

        camSettings.enableNight = enableNight;
        camSettings.bgColorNight = bgColorNight;

        camSettings.enableFog = enableFog;
        camSettings.fogValue = fogValue;

        camSettings.nearClip = nearClip;
        camSettings.farClip = farClip;
    }

    /// <summary>
    /// Returns null if called before this component's Awake has run.
    /// </summary>
    public CameraSettings getCameraSettings()
    {
        return camSettings;
    }
}
