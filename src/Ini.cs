/*
 * The middle figure. It climbs Mo, is climbed by Mini, jumps between edges, kicks FatMo to launch
 * Mini, gives Mini a hand and pulls levers.
 */
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters.CharacterStates;

public class Ini : Character
{
	private static readonly Skill[] skills = { Skill.ClimbMo, Skill.KickFatMo, Skill.GimmeAHand };

	public override Skill[] Skills { get { return skills; } }

	public override Weights Weight { get { return Weights.Ini; } }

	protected override void setupSkillResponses ()
	{
		SkillResponse.Add<GroupButton> (skillResponses, buttonsContainer, Skill.ClimbIni, Weights.Mini);
		SkillResponse.Add<SwallowButton> (skillResponses, buttonsContainer, Skill.Swallow, Weights.Mo);
	}

	protected override bool HandleKnownInteract (IInteract interact)
	{
		if (interact.Class == InteractionClasses.HandSwitch)
		{
			HandleSwitchInteract (interact);
			return true;
		}

		return base.HandleKnownInteract (interact);
	}

	/// <summary>
	/// Jumps from the edge it reached to the other one when walking past it.
	/// </summary>
	public void HandleJump (Vector3 from, Vector3 to)
	{
		CharacterWalking walk = PeekState () as CharacterWalking;
		if (walk == null || Mathf.Sign (walk.Destination.x - from.x) != Mathf.Sign (to.x - from.x))
			return;

		Vector3 landing = new Vector3 (to.x, Y + to.y - from.y, Z);
		SetState (new CharacterJumping (this, Position, landing, "Pula", walk), true);
	}

	public override void Kick (Character target)
	{
		float direction = Mathf.Sign (((FatMo) target).LaunchDistance);
		Vector3 position = target.Position;
		position.x -= direction * (Width + target.Width) * 0.5f;
		SetState (new CharacterWalking (this, position, new IniKickingFatMo (this, target)));
	}

	public void GimmeAHand (Mini mini)
	{
		SetState (new IniGivingAHand (this, mini));
	}
}
