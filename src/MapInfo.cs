/*
 * Converts world X/Z positions and yaw into pixel positions and headings on a 512-pixel square
 * map. getMapCoordinates picks a conversion by myMethod. Each conversion normalises the position
 * against worldRect, then scales it by the texture size, either straight or with the axes swapped
 * and the vertical flipped. The mapToWorldMapSquare variants do the same against explicit RectLL
 * areas.
 */
using UnityEngine;

public class MapInfo : MonoBehaviour {
	public enum MapInfoMethod { METHOD_1, METHOD_2, METHOD_3, METHOD_CUSTOM };

	public MapInfoMethod myMethod = MapInfoMethod.METHOD_1;

	public Rect worldRect;
	public Rect mapRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

	public float dirMultiply = -1f;
	public float dirOffset;

	Vector2 mapTexSize;

	/// <summary>
	/// The texture size is set only here, so the scaling methods return zero until Awake has run.
	/// </summary>
	private void Awake() {
		mapTexSize = new Vector2(512, 512);
	}
		
    public Vector2 getMapCoordinates(Vector3 worldPos) {
		// METHOD_1 is the enum's zero value; METHOD_CUSTOM falls through to Vector2.zero.
		if (myMethod == 0) {
			return mapToWorld1(worldPos.x, worldPos.z);
		}
		else if (myMethod == MapInfoMethod.METHOD_2) {
			return mapToWorld2(worldPos.x, worldPos.z);
		}
		else if (myMethod == MapInfoMethod.METHOD_3) {
			return mapToWorld3(worldPos.x, worldPos.z);
		}

        return Vector2.zero;
    }

    public float getMapDirection(Vector3 angles) {
		// E.g. yaw 90 with the default multiplier -1 and offset 0 gives -90.
		return (angles.y * dirMultiply) + dirOffset;
    }

    public float mapFromU(float f) {
        return f * mapTexSize.x;
    }

    public float mapFromV(float f) {
        return f * mapTexSize.y;
    }

    public float mapFromVInverted(float f) {
        return mapTexSize.y - (f * mapTexSize.y);
    }

    public Vector2 worldRelative(float x, float z) {
        // Fraction of worldRect, e.g. x 200 with rect x 100 and width 200 gives 0.5, which
        // mapFromU turns into pixel 256.
        float xRel = (x - worldRect.x) / worldRect.width;
        float zRel = (z - worldRect.y) / worldRect.height;

		return new Vector2(xRel, zRel);
    }

    public Vector2 worldRelativeToMapUV(Vector2 worldRel) {
        float x = mapFromU(worldRel.x);
        float y = mapFromV(worldRel.y);

        return new Vector2(x, y);
    }

    public Vector2 worldRelativeToMapVU(Vector2 worldRel) {
        // Swaps axes: the Z fraction drives map x, and the X fraction drives map y, counted down
        // from the top.
        float x = mapFromU(worldRel.y);
        float y = mapFromVInverted(worldRel.x);

        return new Vector2(x, y);
    }


    public Vector2 mapToWorld1(float x, float z) {
		Vector2 v = worldRelative(x, z);
        return worldRelativeToMapUV(v);
    }

    public Vector2 mapToWorld2(float x, float z) {
		Vector2 v = worldRelative(x, z);
		return worldRelativeToMapVU(v);
    }

    public Vector2 mapToWorld3(float x, float z) {
		Vector2 v = worldRelative(x, z);
		// Same steps as mapToWorld1.
		return worldRelativeToMapUV(v);
    }

    public Vector2 mapToWorldMapSquare(float x, float z, RectLL rWorld, RectLL rMapArea) {
        float xt = (x - rWorld.left) / rWorld.width;
        float zt = (z - rWorld.bottom) / rWorld.height;

        float xp = rMapArea.left + (zt * rMapArea.width);
        // Map x follows the world Z fraction, and map y follows the X fraction, flipped against a
        // 512-pixel height.
        float yp = 512 - (rMapArea.bottom + (xt * rMapArea.height));

        return new Vector2(xp, yp);
    }

    public Vector2 mapToWorldMapSquare2(float x, float z, RectLL rWorld, RectLL rMapArea) {
        float xt = (x - rWorld.left) / rWorld.width;
        float zt = (z - rWorld.bottom) / rWorld.height;

        // The X fraction is mirrored into map x, and the Z fraction is flipped into map y.
        float xp = rMapArea.left + ((1-xt) * rMapArea.width);
        float yp = 512 - (rMapArea.bottom + (zt * rMapArea.height));

        return new Vector2(xp, yp);
    }

    public Vector2 mapToWorldMapSquare3(float x, float z, RectLL rWorld, RectLL rMapArea) {
        float xt = (x - rWorld.left) / rWorld.width;
        float zt = (z - rWorld.bottom) / rWorld.height;

		// Only scales by the area size, with no area offset and no flip.
		float xp = (xt * rMapArea.width);
        float yp = (zt * rMapArea.height);

        return new Vector2(xp, yp);
    }

}
