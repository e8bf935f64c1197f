/*
 * Pushes a Character off the cliff: TriggerActivator enter and stay events both call MoveOut,
 * which passes -1 for a Right cliff and 1 for Left.
 */
using UnityEngine;

public class CliffController : MonoBehaviour {
	
	public enum CliffDirections
	{
		Left,
		Right
	}
	public CliffDirections CliffDirection;
	TriggerActivator triggerActivator;

	void Start () 
	{
		triggerActivator = GetComponent<TriggerActivator>();
		triggerActivator.TriggerEnter += MoveOut;
		triggerActivator.TriggerStay += MoveOut;
	}

	public void MoveOut(TriggerActivator trigger, Character character)
	{
		character.HandleGetOutRequest(CliffDirection == CliffDirections.Right ? -1 : 1);
	}

}
