/*
 * A speech balloon: ShowBalloon shows each entry in turn at its figure's BalloonContainer, with
 * the entry's localized text, for the entry's time. The balloon's children are what is shown.
 */
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using UnityEngine;

public class BalloonController : MonoBehaviour
{
	public BalloonEntry[] Entries;

	private tk2dTextMesh textMesh;

	private void Awake()
	{
		textMesh = GetComponentInChildren<tk2dTextMesh>();
		SetVisible(false);
	}

	public void ShowBalloon()
	{
		StartCoroutine(ShowEntries());
	}

	private IEnumerator ShowEntries()
	{
		foreach (var entry in Entries)
		{
			var character = Managers.Get<ControllerManager>().Characters.Get(entry.Target);
			if (character == null)
				continue;

			transform.parent = character.BalloonContainer;
			transform.localPosition = Vector3.zero;
			textMesh.text = Loc.Get(entry.LocalizationKey);
			textMesh.Commit();
			SetVisible(true);
			yield return new WaitForSeconds(entry.Timeout);
			SetVisible(false);
		}
	}

	private void SetVisible(bool visible)
	{
		foreach (Transform child in transform)
			child.gameObject.SetActive(visible);
	}
}
