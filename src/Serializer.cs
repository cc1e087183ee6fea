using System;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

public class Serializer
{
    /// <summary>
    /// The path is relative, so the file lands in the process's working directory, not in
    /// persistent data.
    /// </summary>
    private static string filename = "EventData.txt";

    /// <summary>
    /// Returns null when the file is missing, cannot be read or is not a T; read errors are only
    /// logged.
    /// </summary>
    public static T LoadEvents<T>() where T : class
    {
        if (File.Exists(filename))
        {
            try
            {
                using (Stream stream = File.OpenRead(filename))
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
        using (Stream stream = File.Create(filename))
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            serializer.WriteObject(stream, data);
        }
    }
}
