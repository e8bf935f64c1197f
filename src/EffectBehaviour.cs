/*
 * Polls IsActive every physics tick and calls the activate or deactivate hook once per change.
 */
using UnityEngine;

public class EffectBehaviour : MonoBehaviour
{
	
	/// <summary>
	/// Starts false, so with IsActive true the first FixedUpdate fires OnActivateEffect.
	/// </summary>
	bool lastActive;

	public bool IsActive = true;

	void FixedUpdate ()
	{
		if(lastActive != IsActive)
		{
			if(IsActive)
				OnActivateEffect();
			else
				OnDeactivateEffect();

			lastActive = IsActive;
		}
	}
	
	protected virtual void OnDeactivateEffect()
	{
	}

	protected virtual void OnActivateEffect()
	{
	}
	
	
}
