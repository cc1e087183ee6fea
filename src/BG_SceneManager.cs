/*
 * Gives scenes a static handle for loading another scene by its build index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BG_SceneManager : MonoBehaviour
{
    public static BG_SceneManager instace;
    void Awake()
    {
        // Each Awake overwrites the field, so the last instance to wake is the one used.
        instace = this;
    }

    public void LoadScene(int sceneIndex)
    {
        SceneManager.LoadScene(sceneIndex);
    }
}
