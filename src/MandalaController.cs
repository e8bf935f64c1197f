/*
 * The HUD's figure-selection mandala (HUD object MandalaSelecao), shown while a level is played.
 */
using UnityEngine;

public class MandalaController : MonoBehaviour
{
	public void ShowMandala()
	{
		gameObject.SetActive(true);
	}

	public void HideMandala()
	{
		gameObject.SetActive(false);
	}
}
