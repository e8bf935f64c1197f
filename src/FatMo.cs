/*
 * Mo with a figure inside. It spits the figure out, and Ini kicks it to launch Mini over the
 * distance a LaunchController gives it.
 */
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters.CharacterStates;

public class FatMo : Character
{
	private static readonly Skill[] skills = { Skill.Spit };

	public override Skill[] Skills { get { return skills; } }

	public override Weights Weight { get { return Weights.FatMo; } }

	public Character SwallowedChar { get; set; }

	public float LaunchDistance { get; set; }

	public override bool Ungrouping
	{
		get { return CurrentStateType == typeof(FatMoSpitting); }
	}

	protected override void setupSkillResponses ()
	{
		SkillResponse.Add<SpitButton> (skillResponses, buttonsContainer, Skill.Spit, Weights.FatMo);
		SkillResponse.Add<KickButton> (skillResponses, buttonsContainer, Skill.KickFatMo, Weights.Ini);
	}

	public void Reset ()
	{
		SwallowedChar = null;
		LaunchDistance = 0;
	}
}
