/*
 * Keeps StarsBalance.txt in the persistent data folder: WriteString appends one line, creating the
 * file if missing, and ReadString prints the whole file to the console.
 */
using System.IO;
using UnityEngine;

public class WriteToFile
{
    public static void WriteString(string line)
    {
        string path = Application.persistentDataPath + "/StarsBalance.txt";

        if (!File.Exists(path))
        {
            File.CreateText(path).Close();
        }

        StreamWriter sw = File.AppendText(path);
        sw.WriteLine(line);
        sw.Close();
    }

    public static void ReadString()
    {
        StreamReader sr = new StreamReader(Application.persistentDataPath + "/StarsBalance.txt");
        Debug.Log(sr.ReadToEnd());
        sr.Close();
    }
}
