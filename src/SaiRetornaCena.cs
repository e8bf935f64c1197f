/*
 * Escape handling for a scene. With encerra set, holding Escape quits the application; with
 * retorna set, each press toggles the pause menu.
 */
using UnityEngine;
using Assets.Scripts.Managers;

public class SaiRetornaCena : MonoBehaviour {

    public bool encerra = false;
    public bool retorna = false;

    public string cenaRetorna = string.Empty;

    void voltaCena()
    {
        Managers.Get<LevelManager>().LoadLevel(cenaRetorna);
    }

    void reinicia()
    {
        Managers.Get<LevelManager>().LoadLevel(Application.loadedLevelName);
    }

    void Update()
    {
        if (encerra)
        {
            // GetKey is true on every frame the key is held, whereas the menu toggle below uses
            // GetKeyDown, so one press toggles only once.
            if (Input.GetKey(KeyCode.Escape))
            {
                Application.Quit();
            }
        }

        if (retorna)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Managers.Get<ControllerManager>().GameMenu.ToggleMenu();
            }
        }

    }
}
