/*
 * A group of figures standing on each other (MiniIni, MiniMo, IniMo, MiniIniMo). Its weight is made
 * of the weights in GroupInfo, which also tells where each member stands when climbing on or getting
 * off. The top member gets off on the ground; on a platform the caller names who goes and who stays.
 */
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;
using Assets.Scripts.Model.Characters.CharacterStates;

public class GroupedCharacter : Character
{
	private static readonly Skill[] miniIniSkills = { Skill.ClimbMo, Skill.Ungroup };
	private static readonly Skill[] groupSkills = { Skill.Ungroup };

	public UngroupInfo[] GroupInfo;

	public override Weights Weight
	{
		get { return GroupInfo.Aggregate (Weights.None, (w, u) => w | u.Weight); }
	}

	public override Skill[] Skills
	{
		get { return Weight == (Weights.Mini | Weights.Ini) ? miniIniSkills : groupSkills; }
	}

	protected override void setupSkillResponses ()
	{
		SkillResponse.Add<UngroupButton> (skillResponses, buttonsContainer, Skill.Ungroup, Weight);
		if (Weight == (Weights.Ini | Weights.Mo))
			SkillResponse.Add<GroupButton> (skillResponses, buttonsContainer, Skill.ClimbIniMo, Weights.Mini);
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

	public UngroupInfo[] UngroupOnGround ()
	{
		Weights top = (Weights) ((int) Weight & -(int) Weight);
		return UngroupOnPlatform (top, Weight & ~top);
	}

	public UngroupInfo[] UngroupOnPlatform (Weights going, Weights staying)
	{
		SetState (new CharacterUngrouping (this));
		return GroupInfo.Where (u => u.Weight == going || u.Weight == staying).ToArray ();
	}
}
