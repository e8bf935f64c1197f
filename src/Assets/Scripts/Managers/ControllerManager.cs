/*
 * Central lookup for scene controllers and HUD components. Each property finds its object on first
 * use, caches it, and returns the cached reference afterwards. Scene controllers come from
 * children of the 'Controllers' object, and HUD parts from anywhere under the HUD camera. Because
 * those objects belong to the loaded scene, Init subscribes to LevelManager's LevelUnloaded, so
 * the cache is emptied before every LoadLevel and refilled lazily in the new scene.
 */
using Assets.Scripts.Controller;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class ControllerManager : IManager
    {
        private CharactersController charactersController;
        private SectionsController sectionsController;
        private CameraController cameraController;
        private InputController inputController;
        private MandalaController mandalaController;
        private MinimapController minimapController;
        private GameMenuController gamemenuController;
        private SkillManager skillManager;


        public CharactersController Characters
        {
            get
            {
                // ?? with an assignment makes the lookup run once. If it returns null, the field
                // stays null and the search repeats on the next access.
                return this.charactersController ??
                    (this.charactersController = GetController<CharactersController>());
            }
        }

        public SectionsController Sections
        {
            get
            {
                return this.sectionsController ??
                    (this.sectionsController = GetController<SectionsController>());
            }
        }

        public CameraController Camera
        {
            get
            {
                return this.cameraController ??
                    (this.cameraController = GetController<CameraController>());
            }
        }

        public InputController Input
        {
            get
            {
                return this.inputController ??
                    (this.inputController = GetController<InputController>());
            }
        }

        public MandalaController Mandala
        {
            get
            {
                // HUD lookups go through the Camera property, so they also fill the camera cache.
                return this.mandalaController ??
                    (this.mandalaController = GetHudComponent<MandalaController>("MandalaSelecao"));
            }
        }

        public MinimapController Minimap
        {
            get
            {
                return this.minimapController ??
                    (this.minimapController = GetHudComponent<MinimapController>("Minimap"));
            }
        }

        public GameMenuController GameMenu
        {
            get
            {
                return this.gamemenuController ??
                    (this.gamemenuController = GetHudComponent<GameMenuController>("MenuPausa"));
            }
        }

        public SkillManager Skill
        {
            get
            {
                return this.skillManager ??
                    (this.skillManager = GetController<SkillManager>());
            }
        }

        /// <summary>
        /// Every cached field must be listed here, or a reference to an object from the unloaded
        /// scene would survive.
        /// </summary>
        public void ClearCache()
        {
            this.charactersController = null;
            this.sectionsController = null;
            this.cameraController = null;
            this.inputController = null;
            this.mandalaController = null;
            this.minimapController = null;
            this.gamemenuController = null;
            this.skillManager = null;
        }

        public void OnLevelUnloaded(string levelName)
        {
            ClearCache();
        }

        public void Init()
        {
            // Inside Init, Managers.Get does not re-register, because RegisterManagers has already
            // set its flag. LevelManager is already in the dictionary, whatever order the Init
            // calls run in.
            global::Managers.Get<LevelManager>().LevelUnloaded += OnLevelUnloaded;
        }

        public void FixedUpdate()
        {

        }

        private T GetController<T>() where T : MonoBehaviour
        {
            // A missing 'Controllers' object, or a missing child named after T, makes this throw
            // NullReferenceException instead of returning null.
            var controllers = GameObject.Find("Controllers");
            var child = controllers.transform.FindChild(typeof(T).Name);
            return child.GetComponent<T>();
        }

        public T GetHudComponent<T>(string objectName = null) where T : MonoBehaviour
        {
            // Without a name, the type name is searched, e.g. GetHudComponent<MinimapController>()
            // looks for 'MinimapController'.
            if (string.IsNullOrEmpty(objectName))
                objectName = typeof(T).Name;

            var hud = this.Camera.HudCamera.transform;
            var child = hud.FindChildRecursive(objectName);
            return child.GetComponent<T>();
        }

        public void ApplicationPause()
        {

        }

        public void ApplicationQuit()
        {

        }
    }
}
