/*
 * Rotates this object about its up axis each frame by spinSpeed degrees per second, which
 * SpinLeft, SpinRight and StopSpinning set.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
public class tk2dDemoButtonController : MonoBehaviour
{
	void Update()
	{
		transform.Rotate(Vector3.up, spinSpeed * Time.deltaTime);
	}
	
	void SpinLeft() 
	{
		spinSpeed = 4.0f;
	}
	
	void SpinRight() 
	{
		spinSpeed = -4.0f;
	}
	
	void StopSpinning() 
	{
		spinSpeed = 0.0f;
	}
	
	float spinSpeed = 0.0f;
}
