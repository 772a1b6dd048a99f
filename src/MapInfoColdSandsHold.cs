/*
 * Adds nothing to MapInfo and keeps the base class behaviour unchanged.
 */
using UnityEngine;

public class MapInfoColdSandsHold : MapInfo {
}
