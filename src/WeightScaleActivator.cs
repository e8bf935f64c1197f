/*
 * Looks up the WeightScaleControler on the same GameObject when Start runs.
 */
using Assets.Scripts.Model;
using UnityEngine;

public class WeightScaleActivator : MonoBehaviour {
	private WeightScaleControler weightScaleControler;

	private void Start() {
	    weightScaleControler = GetComponent<WeightScaleControler>();
	}
}
