using UnityEngine;

public class GetAngel2Point
{

	static public float GetAngel(Vector3 fromP, Vector3 toP)
	{
		// Atan only gives -90 to 90 degrees, so points on the left side give the same angle as
		// those on the right. Equal x gives infinity, which Atan turns into 90 or -90.
		float angel = Mathf.Atan((toP.y - fromP.y) / (toP.x - fromP.x));
		angel = angel / Mathf.PI * 180;
		
		return angel;
	}
}
