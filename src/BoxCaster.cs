/*
 * Counts colliders inside a box by resizing a hidden trigger BoxCollider. CheckCollisions sizes it
 * to span from position to position plus the subject's bounds size, enables it, and reads the
 * count that OnTriggerEnter gathered while checking was set. It then disables the box and clears
 * the list. Start must run first, because it adds the collider.
 */
using System.Collections.Generic;

using UnityEngine;

class BoxCaster: MonoBehaviour
{
	private bool checking;
	private BoxCollider boxCollider;

	private List<Collider> collisions = new List<Collider>();

	private void Start()
	{
		boxCollider = transform.gameObject.AddComponent<BoxCollider>();
		boxCollider.isTrigger = true;
		boxCollider.enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!checking) return;

		collisions.Add(other);
	}

	public int CheckCollisions(BoxCollider subject, Vector3 position)
	{
		// With position (0,0,0) and a subject size of (2,1,1), end is (2,1,1), so the box gets
		// center (1,0.5,0.5) and size (2,1,1).
		var end = position + subject.bounds.size;
		Debug.Log(position + ", " + end);
		boxCollider.center = (position + end) / 2;
		boxCollider.size = end - position;
		checking = true;
		boxCollider.enabled = true;

		var colliderCount = collisions.Count;
		// The count is read before cleanup clears the list.
		cleanup();

		return colliderCount;
	}

	private void cleanup()
	{
		checking = false;
		boxCollider.enabled = false;
		collisions.Clear();
	}
}
