using UnityEngine;

public class GetAngel2Point
{

	static public float GetAngel(Vector3 fromP, Vector3 toP)
	{
		// Atan2 uses the signs of both differences, so the result covers -180 to 180 degrees
		// and points on the left side differ from those on the right. Equal x gives 90 or -90.
		float angel = Mathf.Atan2(toP.y - fromP.y, toP.x - fromP.x);
		angel = angel / Mathf.PI * 180;
		
		return angel;
	}
}
