/*
 * Loads scenes by name and notifies listeners around each load. LevelUnloaded fires with the
 * outgoing scene name before the switch, and LevelLoaded fires with the requested name after it.
 * It also keeps a map from level ids to scene names, filled by RegisterLevel and used to work out
 * the next level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    internal class LevelManager : IManager
    {
        public const string LevelSelector = "SeletorFasesMundial";

        private IDictionary<int, string> levelNames;

        public event LevelEventHandler LevelUnloaded;
        public event LevelEventHandler LevelLoaded;

        public int LastLoadedLevelIndex
        {
            get;
            private set;
        }

        public void Init()
        {
            // -1 means no LoadLevel call has happened yet.
            LastLoadedLevelIndex = -1;
            levelNames = new Dictionary<int, string>();
        }

        public void RegisterLevel(int id, string name)
        {
            // Ids are stored shifted by one, while GetLevelName reads ids as given. For example,
            // RegisterLevel(2, "x") stores key 3, which GetNextLevelName finds while scene index 2
            // is loaded. A repeated id keeps its first name.
            id = id + 1;
            if (!levelNames.ContainsKey(id))
                levelNames.Add(id, name);
        }

        /// <summary>
        /// Retorna o nome da fase pelo id fornecido no Setup
        /// </summary>
        public string GetLevelName(int id)
        {
            if (!levelNames.ContainsKey(id))
                return null;

            return levelNames[id];
        }

        /// <summary>
        /// Retorna o nome da fase seguinte à atualmente carregada
        /// </summary>
        public string GetNextLevelName()
        {
            // Returns null when no level is registered for the next index.
            return GetLevelName(Application.loadedLevel + 1);
        }

        public void FixedUpdate()
        {
        }

        public void ApplicationPause()
        {
        }

        public void ApplicationQuit()
        {
        }



        public void LoadLevel(string levelName)
        {
            if (LevelUnloaded != null)
                LevelUnloaded(Application.loadedLevelName);

            // Records the index of the scene being left, not the one being loaded.
            LastLoadedLevelIndex = Application.loadedLevel;

            Application.LoadLevel(levelName);
            GC.Collect();


            if (LevelLoaded != null)
                LevelLoaded(levelName);
        }

        public void LoadNextLevel()
        {
            LoadLevel(GetNextLevelName() ?? LevelSelector);
        }

        public void ReloadLevel()
        {
            LoadLevel(Application.loadedLevelName);
        }

        public void LoadLevelSelector()
        {
            LoadLevel(LevelSelector);
        }
    }
}
