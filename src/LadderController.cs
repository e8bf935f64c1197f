/*
 * Ladder built from three child sprites under Sprites: top, a tiled middle and bottom. Height
 * resizes the middle piece. Top and Bot return the outer ends by offsetting the end sprites'
 * positions by their measured heights. As an IInteract it reports the Ladder class and its own
 * transform. Interact succeeds only when every constraint is valid. ExecuteInEditMode makes Start
 * run in the editor too.
 */
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Model;

[ExecuteInEditMode]
public class LadderController : MonoBehaviour, IInteract
{
	private const float padding = 15f;

	private tk2dBaseSprite ladderTopSprite;
	private tk2dBaseSprite ladderBotSprite;
	private tk2dTiledSprite ladderMidSprite;
	/// <summary>
	/// End-piece heights, measured once in Start.
	/// </summary>
	private float botSize;
	private float topSize;

	public LevelConstraint[] Constraints;

	public float Height
	{
		get { return ladderMidSprite.dimensions.y;  }
		set
		{
			Vector2 dt = ladderMidSprite.dimensions;
			// Negative heights clamp to zero: setting -10 leaves the middle at 0.
			dt.y = Mathf.Max(0, value);
			ladderMidSprite.dimensions = dt;
		}
	}

	public Vector3 Top
	{
		get
		{
			Vector3 ladderPosition = ladderTopSprite.transform.position;
			// Example: a top sprite at y = 100 with a 20-unit-tall bound gives Top.y = 120.
			ladderPosition.y += topSize;
			return ladderPosition;
		}
	}

	public Vector3 Bot
	{
		get
		{
			Vector3 ladderPosition = ladderBotSprite.transform.position;
			ladderPosition.y -= botSize;
			return ladderPosition;
		}
	}

	private void Start()
	{
		Transform spritesFolder = transform.FindChild("Sprites");
		Transform ladderTop = spritesFolder.FindChild("Cima");
		Transform ladderBot = spritesFolder.FindChild("Baixo");
		Transform ladderMid = spritesFolder.FindChild("Meio");
		ladderTopSprite = ladderTop.GetComponent<tk2dBaseSprite>();
		ladderBotSprite = ladderBot.GetComponent<tk2dBaseSprite>();
		ladderMidSprite = ladderMid.GetComponent<tk2dTiledSprite>();
		topSize = ladderTopSprite.GetBounds().size.y;
		botSize = ladderBotSprite.GetBounds().size.y;
	}

	protected virtual void Update()
	{
	}

	public void TryClimb(TriggerActivator trigger, Character character)
	{
		var mini = character as Mini;
		if(mini != null)
		{
		}
	}

	#region IInteract implementation

	public InteractionClasses Class
	{
		get { return InteractionClasses.Ladder; }
	}

	public float GetInteractionDirection(Vector3 characterPosition)
	{
		// NaN here means no direction is given.
		return float.NaN;
	}

	public Transform GetInteractionTransform(Vector3 characterPosition)
	{
		return transform;
	}

	public bool Interact(object param = null)
	{
		bool result = true;
		// With an empty Constraints array the result stays true. After one false, the &&
		// short-circuits and later IsValid values are not read.
		foreach (var constraint in Constraints)
			result = result && constraint.IsValid;
		
		return result;
	}

	#endregion
}
