/*
 * Holds the inspector-set list of skills and whether each is enabled, answers queries and applies
 * changes, and notifies characters through ControllerManager after each SetEnabled.
 */
using System;
using System.Linq;
using Assets.Scripts.Controller;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using UnityEngine;

public class SkillManager : MonoBehaviour {

	public SkillConfig[] skills;

    public event Action<Skill, bool> SkillChanged;

    [Serializable]
    public class SkillConfig
    {
        public Skill Skill;
        public bool Enabled;
    }

	void Start () 
    {
	}

    public bool IsEnabled(Skill skill)
    {
        // Linear search: the first entry for a skill wins, and an unlisted skill counts as
        // disabled.
        var skillConfig = skills.FirstOrDefault(s => s.Skill == skill);

        if (skillConfig != null)
            return skillConfig.Enabled;

        return false;
    }

    public void SetEnabled(Skill skill, bool value)
    {
        var skillConfig = skills.FirstOrDefault(s => s.Skill == skill);

        if (skillConfig != null)
        {
            // SkillChanged fires only on a real change to an existing entry; a newly appended
            // skill raises no event.
            if (skillConfig.Enabled != value)
            {
                skillConfig.Enabled = value;

                if (SkillChanged != null)
                    SkillChanged(skill, value);
            }
        }
        else
        {
            // Arrays cannot grow, so the array is copied to a list, extended and replaced.
            var config = new System.Collections.Generic.List<SkillConfig>(skills);
            var newConfig = new SkillConfig { Skill = skill, Enabled = value };
            config.Add(newConfig);
            skills = config.ToArray();
        }
        // Called on every SetEnabled, even when nothing changed.
        Managers.Get<ControllerManager>().Characters.OnCharacterSkillSetChanged();
    }
}
