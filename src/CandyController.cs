/*
 * A candy a figure collects by touching it. Its State (Achived once collected) is kept at a
 * checkpoint and restored with it; the pause menu holds a trophy for it.
 */
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using UnityEngine;

public class CandyController : TrackableBehaviour
{
	public enum TrophyState
	{
		NotAchived = 0,
		Achived = 1
	}

	public int CandyId;
	public Candies CandyType;

	public bool WasConsumed
	{
		get { return State == (int)TrophyState.Achived; }
	}

	private void Start()
	{
		Managers.Get<ControllerManager>().GameMenu.AddTrophy(this);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (WasConsumed || other.GetComponent<Character>() == null)
			return;

		State = (int)TrophyState.Achived;
		gameObject.SetActive(false);
	}

	protected override void LoadState()
	{
		base.LoadState();
		gameObject.SetActive(!WasConsumed);
	}
}
