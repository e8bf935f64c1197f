/*
 * Gives a parallax effect by placing each layer camera at the root position plus this object's
 * offset from the root, scaled by that layer's speed. Start must run first, to record the root and
 * cache the layer transforms.
 */
using System;
using UnityEngine;

[Serializable]
public class tk2dParallaxLayer
{
    public Camera camera;
    [NonSerialized] [HideInInspector] public Transform transform;
    public float speed = 1.0f;
}

public class tk2dParallaxCamera : MonoBehaviour
{
	public tk2dParallaxLayer[] layers;
		
	public Vector3 rootPosition;
	
	void Start()
	{
		rootPosition = this.transform.position;
		if (layers == null)
		{
            layers = new tk2dParallaxLayer[0];		
		}
		foreach (tk2dParallaxLayer l in layers)
		{
            if (l.camera != null)
            {
                l.transform = l.camera.transform;			
            }
		}
	}
	
	public void ResetOffsets()
	{
		rootPosition = this.transform.position;
		// The root was just reset, so this offset is zero and every layer snaps to the root.
		Vector3 offsets = this.transform.position - rootPosition;
		foreach (tk2dParallaxLayer l in layers)
		{
			if (l.transform != null)
			{
	            l.transform.position = rootPosition + offsets * l.speed;
			}
		}
	}
	
    void Update()
    {
        Vector3 offsets = this.transform.position - rootPosition;
        foreach (tk2dParallaxLayer l in layers)
        {
            if (l.transform != null)
            {
                // A layer with speed 0.5 and a 10 unit move ends up 5 units from the root.
                l.transform.position = rootPosition + offsets * l.speed;
            }
        }
    }
}
