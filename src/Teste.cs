/*
 * Moves the object 700 units right at 2.5 units per frame while playing a walk animation, then
 * switches to idle on arrival.
 */
using UnityEngine;
using Fentenix;
using SmoothMoves;

public class Teste : MonoBehaviour {

  public BoneAnimation Ini;

  private bool parou;
  private float final;

  void Start () {
    final = transform.position.x + 700;
  }
	
	void Update () {
    if (parou == false) {
      Ini.Play("AndaTeste");
      transform.position = new Vector3(Mathf.MoveTowards(transform.position.x, final, 2.5f), transform.position.y, transform.position.z);
    }
    if (transform.position.x == final) {
      parou = true;
      Ini.Play("IdleTeste");
    }
	}
}
