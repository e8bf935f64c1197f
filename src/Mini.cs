/*
 * The smallest figure. It climbs Ini, Mo and IniMo into groups, climbs ladders, pulls levers, is
 * swallowed by Mo, takes Ini's hand and is launched when Ini kicks the FatMo it is in.
 */
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters.CharacterStates;

public class Mini : Character
{
	private static readonly Skill[] skills = { Skill.ClimbIni, Skill.ClimbMo, Skill.ClimbIniMo };

	public override Skill[] Skills { get { return skills; } }

	public override Weights Weight { get { return Weights.Mini; } }

	//lado oposto ao de Ini ao receber sua mão; Mini deve olhar para o outro lado
	public float GimmmeAHandDirection { get; private set; }

	protected override void setupSkillResponses ()
	{
		SkillResponse.Add<SwallowButton> (skillResponses, buttonsContainer, Skill.Swallow, Weights.Mo);
		SkillResponse.Add<GimmeAHandButton> (skillResponses, buttonsContainer, Skill.GimmeAHand, Weights.Ini);
	}

	protected override bool HandleKnownInteract (IInteract interact)
	{
		switch (interact.Class)
		{
			case InteractionClasses.HandSwitch:
				HandleSwitchInteract (interact);
				return true;

			case InteractionClasses.Ladder:
				MiniClimbing climb = new MiniClimbing (this, (LadderController) interact);
				SetState (new CharacterWalking (this, interact.GetInteractionTransform (transform.position).position, climb));
				return true;
		}

		return base.HandleKnownInteract (interact);
	}

	public void HandleLaunch (Vector3 from, Vector3 to)
	{
		SetState (new CharacterJumping (this, from, to, "Voa"), true);
	}

	public void StandToGiveAHand (Ini ini)
	{
		GimmmeAHandDirection = Mathf.Sign (X - ini.X);
		SetState (new CharacterStandingToGroup (this, ini, typeof(IniGivingAHand), new CharacterBeingKicked (this, ini), float.NaN));
	}
}
