/*
 * Saves and loads objects as JSON text under Application.persistentDataPath, using Newtonsoft
 * serialization. The relative path is appended directly, so it must begin with a separator, as
 * "/PlayerData.json" does.
 */
using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

public class JsonDataService : IDataService
{
    /// <summary>
    /// Returns false instead of throwing on any error. An existing file is deleted, recreated
    /// empty, then overwritten with the serialized data.
    /// </summary>
    public bool SaveData<T>(string RelativePath, T Data, bool Encrypted)
    {
        string path = Application.persistentDataPath + RelativePath;

        try
        {
            //Catches exceptions of file read/write errors
            if (File.Exists(path)){
                Debug.Log("File " + path+" exists.");
                File.Delete(path);
            }
            else{
                Debug.Log("File " + path + " being created.");
            }
            //Create the file
            using FileStream stream = File.Create(path);
            // The stream is closed so that WriteAllText can open the same file.
            stream.Close();
            //Write the file
            File.WriteAllText(path, JsonConvert.SerializeObject(Data));
            return true;
        }
        catch(Exception e)
        {
            Debug.LogError("Unable to save. " + e.Message + " " + e.StackTrace);//Stack trace returns the link to the code
            return false;
        }
    }
    public T LoadData<T>(string RelativePath, bool Encrypted)
    {
        string path = Application.persistentDataPath + RelativePath;
        // A missing file throws FileNotFoundException, and other errors are logged and rethrown,
        // so callers must catch (Menu.Awake does).
        if (!File.Exists(path)) {
            Debug.LogError("Cannont load file " + path + ".");
            throw new FileNotFoundException($"{path} does not exist.");
        }

        try
        {

            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            Debug.LogError("Unable to load. " + e.Message + " " + e.StackTrace);//Stack trace returns the link to the code
            throw e;
            
        }
    }
}
