/*
 * Share button: on click it posts the current Score with the level name through the scene's
 * FacebookController. Awake finds both objects by name.
 */
using UnityEngine;
using Assets.Scripts.Managers;

internal class ShareScoreController : MonoBehaviour
{
    FacebookController fbController;
    private string levelName;

    public int Score { get; set; }

    void Awake()
    {
        fbController = GameObject.Find("FacebookController").GetComponent<FacebookController>();
        levelName = GameObject.Find("TriggerNomeFase").GetComponent<LevelNameTriggerController>().LevelName;

        Debug.Log(levelName);

        var uiItem = transform.GetComponent<tk2dUIItem>();

        uiItem.OnClick += OnButtonClick;
    }

    void OnButtonClick()
    {
        // Localized title; the score format string gets Score as {0} and the level name as {1}.
        fbController.Share(
            Loc.Get("#facebook_share_title"),
            "https://cdn.example/game/fbicon.png",
            "Mini Ini Mo",
            "https://social.example/game-page/",
            string.Format(Loc.Get("#facebook_share_score"), Score, levelName));
    }
}
