/*
 * Writes, reads and removes one binary-serialized GameState file whose path depends on demo mode
 * and on GalaxyManager's sign-in state. SaveService asks SaveServiceGlobals for the path on every
 * call, so the folder is created on demand, and a save made while signed in goes to a different
 * folder from one made signed out. Saving stamps the current version before serializing. Loading
 * returns null when the file is absent, unreadable or corrupt, and it deletes the file only when
 * the failure is not a plain I/O error.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace GameSave
{
    public static class SaveService
    {
        public static void SaveGameState(GameState _gameState)
        {
            // This runs before serialization so every written file carries GameState.CUR_VERSION,
            // whatever version the caller had set.
            _gameState.version = GameState.CUR_VERSION;

            string filePath = SaveServiceGlobals.GetSaveFilePath(DemoManager.DemoMode);
            BinaryFormatter binFormatter = new BinaryFormatter();
            // FileMode.Create truncates an existing save, so the previous state is replaced rather
            // than appended to.
            FileStream stream = new FileStream(filePath, FileMode.Create);
            binFormatter.Serialize(stream, _gameState);
            stream.Close();
        }

        public static GameState LoadGameState()
        {
            string filePath = SaveServiceGlobals.GetSaveFilePath(DemoManager.DemoMode);
            if (File.Exists(filePath))
            {
                try
                {
                    BinaryFormatter binFormatter = new BinaryFormatter();
                    using (FileStream stream = new FileStream(filePath, FileMode.Open))
                    {
                        // If the file holds some other serialized type, the `as` cast gives null,
                        // and that null is returned without deleting the file.
                        GameState gameState = binFormatter.Deserialize(stream) as GameState;
                        stream.Close();
                        return gameState;
                    }
                }
                catch (IOException e) when (!(e is EndOfStreamException))
                {
                    // The file could not be opened or read this time; it stays for the next load.
                    return null;
                }
                catch (Exception)
                {
                    // Any other failure, including an EndOfStreamException from a truncated file,
                    // counts as a corrupt save, so the file is removed and later loads start
                    // fresh.
                    DeleteGameState();
                    return null;
                }
            }

            return null;
        }

        public static void DeleteGameState()
        {
            string filePath = SaveServiceGlobals.GetSaveFilePath(DemoManager.DemoMode);
            try
            {
            // Any exception from the delete is swallowed, so callers get no signal when the file
            // stays in place.
            File.Delete(filePath);
            }
            catch(Exception){}
        }
    }

    public static class SaveServiceGlobals
    {
        public static string FILE_NAME = "player";
        public static string FILE_NAME_DEMO = "playerdemo";
        public static string FILE_EXTENSION = "lopsave";
        public static string SAVE_VERSION = "1.0.0.0";

        /// <summary>
        /// Builds persistentDataPath/folder/name.lopsave. For example, a signed-out demo gives
        /// persistentDataPath/GalaxyNone/playerdemo.lopsave, and a signed-in session uses
        /// MyGalaxyID as the folder name.
        /// </summary>
        public static string GetSaveFilePath(bool _isDemo = false) 
        {
            string folderName = "GalaxyNone";
            if (GalaxyManager.Instance.IsSignedIn(false))
            {
                folderName = GalaxyManager.Instance.MyGalaxyID.ToString();
            }

            string folderPath = Path.Combine(Application.persistentDataPath, folderName);
            if (!Directory.Exists(folderPath)) 
            {
                Directory.CreateDirectory(folderPath).Create();             
            }

            string fileName = FILE_NAME+"."+FILE_EXTENSION;
            if (_isDemo)
            {
            fileName = FILE_NAME_DEMO+"."+FILE_EXTENSION;
            }
            
            return Path.Combine(folderPath, fileName);
        }
    }
}
