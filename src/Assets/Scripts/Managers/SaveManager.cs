/*
 * Stores level progress and settings in PlayerPrefs as one XML string, and doubles as the XML root
 * type; only its public LevelData and Configs fields are written. Init restores them, and flush
 * writes them back on pause and quit. The score and unlock methods look levels up by binary
 * search, so LevelData must stay sorted by ordinal name comparison.
 */
using Assets.Scripts.Model;
using Assets.Scripts.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    [XmlRoot("SaveData")]
    public class SaveManager : IManager
    {
        private const string saveDataKey = "saveData";
        private const string firstLevelName = "labFase01";
        private XmlSerializer serializer;
        
        [XmlArray("LevelData"), XmlArrayItem("LevelInfo")]
        public List<LevelInfo> LevelData;
        [XmlElement("ConfigParameter")]
        public SerializableDictionary<string, object> Configs;
        

        public void Init()
        {
            this.serializer = new XmlSerializer(typeof(SaveManager));
            var saveData = PlayerPrefs.GetString(saveDataKey, string.Empty);

            Debug.Log("saveData: " + saveData);

            // With no save yet, progress starts with only the first level, and that level is open.
            if (string.IsNullOrEmpty(saveData))
            {
                Configs = new SerializableDictionary<string, object>();
                LevelData = new List<LevelInfo>();
                LevelData.Add(new LevelInfo { Name = firstLevelName, IsOpen = true });
            }
            else
            {
                using ( TextReader reader = new StringReader(saveData))
                {
                    // XmlSerializer builds a separate SaveManager. Only its two fields are copied
                    // over, and a missing Configs element becomes an empty dictionary.
                    var value = this.serializer.Deserialize(reader) as SaveManager;
                    this.LevelData = value.LevelData;
                    this.Configs = value.Configs ?? new SerializableDictionary<string, object>();
                }
            }
        }

        private void flush()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            using (TextWriter writer = new StringWriter(sb))
            {
                serializer.Serialize(writer, this);
            }

            PlayerPrefs.SetString(saveDataKey, sb.ToString());
            // Save writes PlayerPrefs to storage now instead of waiting for Unity to do it on
            // exit.
            PlayerPrefs.Save();
        }

        public void FixedUpdate()
        {

        }

        public void ApplicationPause()
        {
            flush();
        }

        public void ApplicationQuit()
        {
            flush();
        }

        public ScoreInfo SetScore(string levelName, CandyInfo[] candyInfo)
        {
            var lvl = new LevelInfo { Name = levelName };
            var i = LevelData.BinarySearch(lvl);

            // An unknown level gets an empty ScoreInfo (Score 0, Best false), and nothing is
            // stored.
            if (i < 0 || LevelData[i].Name != levelName)
                return new ScoreInfo();

            int score = 0, mask = 0;

            foreach (var info in candyInfo)
            {
                score += info.Score;
                // Each candy sets bit Id & 31. For example, ids 1 and 3 give mask 10, and id 33
                // shares bit 1 with id 1.
                mask |= 1 << (info.Id & 0x1f); // has a limit of a 32 members enum
            }

            // Only a strictly higher total replaces the best. Score and mask are stored together,
            // so an equal score with different candies changes nothing.
            if (score > LevelData[i].BestScore)
            {
                LevelData[i].BestScore = score;
                LevelData[i].CollectibleMask = mask;
                return new ScoreInfo { Score = score, Best = true };
            }

            return new ScoreInfo { Score = score };
        }

        public LevelInfo GetScore(string levelName)
        {
            var lvl = new LevelInfo { Name = levelName };
            var i = LevelData.BinarySearch(lvl);

            if (i < 0)
                return null;

            // Returns the stored object itself, so changes made to it reach the next flush.
            return LevelData[i];
        }

        public bool IsOpen(string levelName)
        {
            var lvl = new LevelInfo { Name = levelName };
            var i = LevelData.BinarySearch(lvl);
            return i >= 0 && LevelData[i].IsOpen;
        }

        public void UnlockLevel(string levelName)
        {
            var lvl = new LevelInfo { Name = levelName };
            var i = LevelData.BinarySearch(lvl);

            if (i < 0)
            {
                // ~i is the insertion point that keeps the list sorted. With ["a", "c"], unlocking
                // "b" inserts at index 1.
                i = ~i;
                LevelData.Insert(i, lvl);
            }

            LevelData[i].IsOpen = true;
        }

        public void ResetSaveData()
        {
            // Configs are left as they are, and the reset reaches PlayerPrefs only at the next
            // flush.
            LevelData.Clear();
            LevelData.Add(new LevelInfo { Name = firstLevelName, IsOpen = true });
        }

        [Serializable]
        public class LevelInfo : IComparable<LevelInfo>
        {
            public bool IsOpen;

            public int CollectibleMask;

            public string Name;

            public int BestScore;

            public LevelInfo()
            {
                IsOpen = false;
                CollectibleMask = 0;
                BestScore = 0;
            }

            public int CompareTo(LevelInfo that)
            {
                // Ordinal comparison gives the order that every BinarySearch here relies on.
                return string.CompareOrdinal(this.Name, that.Name);
            }
        }

        public class ScoreInfo
        {
            public bool Best;

            public int Score;
        }
    }
}
