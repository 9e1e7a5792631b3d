/*
 * Holds designer-set configuration for stats, world items, camera follow and initial upgrades in a
 * singleton that persists across scene loads, and looks entries up by id. Camera follow settings
 * come from a cameraFollow.json file in the data folder when it can be read and parsed, otherwise
 * from the serialized field. ApplyConfigInitialization marks configured upgrades as unlocked in a
 * game state.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

public class ConfigService : SingletonAsComponent<ConfigService>
{
    public static ConfigService Instance => _Instance;

    public List<StatConfig> statsConfig;

    public CameraFollowConfig cameraFollowConfig;

    public List<WorldItemConfig> worldItemConfig;

    public InitializationConfig initializationConfig;

    private void Start()
    {
        DontDestroyOnLoad(this);
    }

    public StatConfig GetStatConfigWithID(string _id)
    {
        // Returns the first entry whose id matches, or null when none does;
        // GameState.ClearRunTelemetry relies on that null.
        return statsConfig.Where(x => string.Equals(_id, x.id)).FirstOrDefault();
    }

    public WorldItemConfig GetWorldItemConfigWithID(string _id)
    {
        return worldItemConfig.Where(x => string.Equals(_id, x.identifier)).FirstOrDefault();
    }

    public CameraFollowConfig GetCameraFollowConfog()
    {
        string cameraFollowPath = Path.Combine(Application.dataPath, "cameraFollow.json");
        try
        {
            string data;
            using (StreamReader sr = new StreamReader(cameraFollowPath))
            {
                data = sr.ReadToEnd();
            }

            // Convert the JSON string back into a C# object
            CameraFollowConfig configFromJson = JsonUtility.FromJson<CameraFollowConfig>(data);
            return configFromJson;
        }
        catch
        {
            return cameraFollowConfig;
        }
    }

    public void ApplyConfigInitialization(GameState _gameState)
    {
        // For example, initUpgrades holding indices 2 and 5 unlocks upgrades[2] and upgrades[5];
        // other upgrades keep their current flag, and indices outside the array are never visited.
        for (int i = 0; i < _gameState.upgrades.Length; i++)
        {
            if(initializationConfig.initUpgrades.Where(x => x.upgradeIndex == i).FirstOrDefault() != null)
            {
                _gameState.upgrades[i].unlocked = true;
            }
        }
    }
}
