/*
 * The pause menu (HUD object MenuPausa). Closed, it shows itself; open, it also shows its child
 * Painel, with a trophy for each of the level's candies, and pauses the game; hidden, it shows
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameMenuController : MonoBehaviour
{
	public float TrophySpacing = 100;

	private readonly List<TrophyController> trophies = new List<TrophyController>();
	private bool isOpen;

	public IEnumerable<TrophyController> Trophies
	{
		get { return trophies; }
	}

	private Transform Panel
	{
		get { return transform.FindChild("Painel"); }
	}

	public void ToggleMenu()
	{
		if (isOpen)
			CloseMenu();
		else
			SetMenu(true, true);
	}

	public void CloseMenu()
	{
		SetMenu(true, false);
	}

	public void HideMenu()
	{
		SetMenu(false, false);
	}

	private void SetMenu(bool visible, bool open)
	{
		isOpen = open;
		gameObject.SetActive(visible);
		Panel.gameObject.SetActive(open);
		Time.timeScale = open ? 0 : 1;
	}

	public void AddTrophy(CandyController candy)
	{
		var trophy = (Instantiate(Resources.Load("HUD/Trofeu")) as GameObject).GetComponent<TrophyController>();
		trophy.transform.parent = Panel;
		trophy.transform.localPosition = new Vector3(TrophySpacing * candy.CandyId, 0, 0);
		trophy.SetCandy(candy);
		trophies.Add(trophy);
	}

	private void OnDestroy()
	{
		if (isOpen)
			Time.timeScale = 1;
	}
}
