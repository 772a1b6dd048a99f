/// <summary>
/// Told by ZoneInfo when the camera goes under the water surface and back. The listener must be an
/// actor (ZoneInfo.AddWaterListener); the player registers itself in PostLoadGame.
/// </summary>
public interface WaterListener {
	void onCameraUnderwater();
	void onCameraAboveWater();
}
