using System;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

public class Serializer
{
    /// <summary>
    /// The file name is resolved against Application.persistentDataPath when the file is read
    /// or written.
    /// </summary>
    private static string filename = "EventData.txt";

    /// <summary>
    /// Returns null when the file is missing, cannot be read or is not a T; read errors are only
    /// logged.
    /// </summary>
    public static T LoadEvents<T>() where T : class
    {
        string path = Path.Combine(Application.persistentDataPath, filename);
        // A file saved before the move to persistentDataPath is still read from the working directory.
        if (!File.Exists(path))
            path = filename;
        if (File.Exists(path))
        {
            try
            {
                using (Stream stream = File.OpenRead(path))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                    return serializer.ReadObject(stream) as T;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        return null;
    }
    public static void SaveEvents<T>(T data) where T : class
    {
        // File.Create overwrites any earlier file; write errors are not caught.
        using (Stream stream = File.Create(Path.Combine(Application.persistentDataPath, filename)))
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            serializer.WriteObject(stream, data);
        }
    }
}
