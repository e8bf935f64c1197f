/*
 * A trophy (the HUD/Trofeu prefab) of a candy: its sprite is lit while the candy is collected.
 */
using Fentenix.Easing;
using UnityEngine;

public class TrophyController : MiniIniMoBehaviour
{
	public CandyController Candy { get; private set; }

	public void SetCandy(CandyController candy)
	{
		Candy = candy;
		candy.StateChanged += (target, state) => Light();
		candy.StateLoaded += (target, state) => Light();
		Light();
	}

	private void Light()
	{
		GetComponent<tk2dBaseSprite>().color = Candy.WasConsumed ? Color.white : Color.gray;
	}

	// Pops the trophy after delay; returns the time its animation ends.
	public float Animate(float duration, float delay)
	{
		Vector3 scale = transform.localScale;
		To(transform, duration, new { localScale = scale * 1.5f, delay = delay, ease = Quad.easeOut });
		To(transform, duration, new { localScale = scale, delay = delay + duration, ease = Quad.easeIn });
		return delay + 2 * duration;
	}
}
