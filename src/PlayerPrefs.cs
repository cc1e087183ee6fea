/*
 * Wraps UnityEngine.PlayerPrefs and records, in a static list, every key written through SetFloat,
 * SetInt or SetString with a tip code for its type. The list stays in memory until
 * SacuvajCeluListu stores entry i under "LISTA" + i as key, "###", tip; UcitajListu reads it back
 * and DeleteAll uses it to remove tracked keys. Getters, HasKey and DeleteKey pass straight
 * through, and Save flushes Unity's store. Being in the global namespace, this class is what
 * unqualified PlayerPrefs means in files importing UnityEngine, so LevelOrder's calls come here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// One tracked key with its tip code: 1 for float, 2 for int, 3 for string, as set by the setters.
/// </summary>
[System.Serializable]
public class PrefsPodatak
{
    public string key;
    public int tip;

    public PrefsPodatak()
    {

    }
}
public class PlayerPrefs : MonoBehaviour
{
    public static List<PrefsPodatak> listaItemaPrefs = new List<PrefsPodatak>();

    public static void UcitajListu()
    {
        listaItemaPrefs.RemoveRange(0, listaItemaPrefs.Count);
        // Reads consecutive list entries from index 0 and stops at the first missing one;
        // "score###2" becomes key score with tip 2. The list is emptied first so repeated loads do
        // not duplicate.
        for (int i = 0; HasKey("LISTA" + i.ToString()); i++)
        {
            string l = UnityEngine.PlayerPrefs.GetString("LISTA" + i.ToString());
            string[] ls = l.Split(new string[] { "###" }, StringSplitOptions.None);
            PrefsPodatak p = new PrefsPodatak();
            p.tip = int.Parse(ls[1]);
            p.key = ls[0];
            listaItemaPrefs.Add(p);
        }
    }

    public static void SacuvajCeluListu()
    {
        // Writes entries 0 to Count - 1 over earlier ones; stored entries beyond Count are left in
        // place.
        for (int i = 0; i < listaItemaPrefs.Count; i++)
        {
            UnityEngine.PlayerPrefs.SetString("LISTA" + i.ToString(), listaItemaPrefs[i].key + "###" + listaItemaPrefs[i].tip.ToString());
        }

    }

    public static void Save()
    {
        UnityEngine.PlayerPrefs.Save();
    }

    public static bool ProveriKljuc(string kljuc)
    {
        bool nasao = false;
        for (int i = 0; i < listaItemaPrefs.Count; i++)
        {
            if (listaItemaPrefs[i].key == kljuc)
                nasao = true;
        }
        return nasao;
    }
    //POPUNJAVAMO PLAYER PREFS I PROVERAVAMO DA LI POSTOJI U NASOJ LISTI 
    //AKO NE POSTOJI DODAJEMO HVATAMO KEY I TIP U NASU PROMENLJIVU I DODAJEMO U LISTU
    public static void SetFloat(string key, float value)
    {
        PrefsPodatak P = new PrefsPodatak();
        P.tip = 1;
        P.key = key;
        // A key is tracked once; a later setter of another type keeps the first tip.
        if (!ProveriKljuc(key))
            listaItemaPrefs.Add(P);
        UnityEngine.PlayerPrefs.SetFloat(key, value);
    }

    public static void SetInt(string key, int value)
    {
        PrefsPodatak P = new PrefsPodatak();
        P.tip = 2;
        P.key = key;
        if (!ProveriKljuc(key))
            listaItemaPrefs.Add(P);
        UnityEngine.PlayerPrefs.SetInt(key, value);
    }

    public static void SetString(string key, string value)
    {
        PrefsPodatak P = new PrefsPodatak();
        P.tip = 3;
        P.key = key;
        if (!ProveriKljuc(key))
            listaItemaPrefs.Add(P);
        UnityEngine.PlayerPrefs.SetString(key, value);
    }

    public static void StampajListu()
    {
        for (int i = 0; i < listaItemaPrefs.Count; i++)
        {
        }
    }
    //POZIVANJE UNITY VREDNOSTI
    public static float GetFloat(string key)
    {
        return UnityEngine.PlayerPrefs.GetFloat(key);
    }

    public static int GetInt(string key)
    {
        return UnityEngine.PlayerPrefs.GetInt(key);
    }

    public static string GetString(string key)
    {
        return UnityEngine.PlayerPrefs.GetString(key);
    }

    public static float GetFloat(string key, float value)
    {
        return UnityEngine.PlayerPrefs.GetFloat(key, value);
    }

    public static int GetInt(string key, int value)
    {
        return UnityEngine.PlayerPrefs.GetInt(key, value);
    }

    public static string GetString(string key, string value)
    {
        return UnityEngine.PlayerPrefs.GetString(key, value);
    }

    public static bool HasKey(string key)
    {
        return UnityEngine.PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        UnityEngine.PlayerPrefs.DeleteKey(key);
    }

    public static void DeleteAll()
    {
        // Deletes each tracked key and its list entry by position, then empties the list; keys
        // written through UnityEngine.PlayerPrefs directly are not touched.
        for (int i = 0; i < listaItemaPrefs.Count; i++)
        {
            UnityEngine.PlayerPrefs.DeleteKey(listaItemaPrefs[i].key);
            DeleteKey("LISTA" + i.ToString());
        }
        listaItemaPrefs.Clear();
    }
}
