/*
 * Scene-exit helpers that ask LevelManager to load the next scene, a bonus scene, a return scene
 * or the current one again.
 */
using UnityEngine;
using Assets.Scripts.Managers;

public class NovaCena : MonoBehaviour {

    public string cenaRetorno = string.Empty;
    public string proximaCena = string.Empty;
    public string faseBonus = string.Empty;
    [HideInInspector]
    public bool proximaBonus = false;

    void proxima_Cena()
    {
        // proximaBonus is hidden in the inspector, so only code sets it. When it is true, the
        // bonus scene replaces proximaCena.
        if (proximaBonus)
        {
            Managers.Get<LevelManager>().LoadLevel(faseBonus);
        }
        else
        {
            Managers.Get<LevelManager>().LoadLevel(proximaCena);
        }
        
    }

    void cena_Retorno()
    {
        Managers.Get<LevelManager>().LoadLevel(cenaRetorno);
    }

    void reinicia()
    {
        // Reloading by the current name goes through LoadLevel, so the unload and load events
        // still fire.
        Managers.Get<LevelManager>().LoadLevel(Application.loadedLevelName);
    }
}
