/*
 * A part of the level the camera may show once unlocked: Size world units centred on the object.
 */
using UnityEngine;

public class Section : MonoBehaviour
{
	public int id;
	public bool locked;
	public Vector2 Size;

	public bool Locked
	{
		get { return locked; }
		set { locked = value; }
	}

	public Rect Boundaries
	{
		get
		{
			Vector3 center = transform.position;
			return new Rect(center.x - Size.x * 0.5f, center.y - Size.y * 0.5f, Size.x, Size.y);
		}
	}
}
