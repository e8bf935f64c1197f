/*
 * Start hides the pointer, so the first Execute shows it and may unlock a skill, and the second
 * hides it, shows NextBalloon if set, and destroys it.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using UnityEngine;

public class FingerPointController : MonoBehaviour, ICommand
{
    public BalloonController NextBalloon;
    // Skill to be unlocked when this finger point is shown
    public Skill SkillToEnable;

    void Start()
    {
        this.gameObject.SetActive(false);
    }

    public void Execute(object state)
    {
        this.gameObject.SetActive(!this.gameObject.activeSelf);
        // activeSelf is read after the toggle, so this branch means the pointer was just hidden.
        if(!this.gameObject.activeSelf)
        {
            if (NextBalloon != null)
            {
                NextBalloon.ShowBalloon();
            }
            GameObject.Destroy(this.gameObject);
        }
        else if (SkillToEnable != Skill.Nothing)
        {
            Managers.Get<ControllerManager>().Skill.SetEnabled(SkillToEnable, true);
        }
    }

}
