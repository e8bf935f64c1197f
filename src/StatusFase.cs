/*
 * Base for level-status scripts. Start always resets faseLiberada to false, overriding any
 * inspector value.
 */
using UnityEngine;

abstract public class  StatusFase : MonoBehaviour {

    public bool faseLiberada = false;

	// Use this for initialization
	void Start () {
        faseLiberada = false;
	}
}
