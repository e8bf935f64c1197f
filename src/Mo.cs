/*
 * The big figure. Mini, Ini and MiniIni climb it; it swallows Mini or Ini (becoming FatMo) and
 * smashes crates.
 */
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters.CharacterStates;

public class Mo : Character
{
	private static readonly Skill[] skills = { Skill.Swallow };

	public override Skill[] Skills { get { return skills; } }

	public override Weights Weight { get { return Weights.Mo; } }

	protected override void setupSkillResponses ()
	{
		SkillResponse.Add<GroupButton> (skillResponses, buttonsContainer, Skill.ClimbMo, Weights.Mini, Weights.Ini, Weights.Mini | Weights.Ini);
	}

	protected override bool HandleKnownInteract (IInteract interact)
	{
		if (interact.Class == InteractionClasses.Crate)
		{
			// Mo first walks to the point the crate gives for Mo's current position and then
			// smashes it. Returning true keeps the base handler from also acting.
			SetState (new CharacterWalking (this, interact.GetInteractionTransform (transform.position).position, new CharacterSmashingCrate (this, interact)));
			return true;
		}

		return base.HandleKnownInteract (interact);
	}

	public override void Swallow (Character target)
	{
		Vector3 position = target.Position;
		// Mo stops touching the target on its own side. With the target at x 10 and Mo at 4, and
		// widths 2 and 1, Mo goes to 8.5. When both x values are equal, Mathf.Sign gives 1, so Mo
		// stands to the left.
		position.x -= Mathf.Sign (target.X - X) * (Width + target.Width) * 0.5f;
		SetState (new CharacterWalking (this, position, new MoSwallowingCharacter (this, target)));
	}
}
