// The shared scene of the minigame tests: the scene builder and the event, object and input helpers of the minigame group files.
using System.Collections.Generic;
using Economy.Inventory;
using Interfaces.Interactable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>The scene and input helpers shared by the minigame group files (groups 20 and 22-30).</summary>
public abstract class MinigameTest : GameTest
{
    protected int clicks, finished, wrong;
    protected readonly List<InteractableObject> completed = new List<InteractableObject>();

    /// <summary>The camera and the input singletons a minigame's press and InputManager.EnableInputs reach.</summary>
    protected static void BuildInput()
    {
        Camera cam = Make<Camera>("Main Camera");
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager");
        Make<HOLevelOrder>("HOLevelOrder");
        new GameObject("Assets");
        // EnableInputs asks these two; their Starts (zoom tree, profile and intro) are not part of a minigame.
        Make<ZoomZoneController>("ZoomZoneController").enabled = false;
        Make<UIManager>("UIManager").enabled = false;
    }

    /// <summary>
    /// The camera, the input singletons a press reaches, and the minigame controller with the gameplay screen that
    /// SetEndFinish closes; completeMinigame is recorded.
    /// </summary>
    protected static void BuildMinigameScene()
    {
        BuildInput();
        Make<MinigameController>("MinigameController");
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        // Only its minigame buttons are touched by MiniGameOpen/Close; its OnEnable (balances, settings) is not this route.
        GameplayScreen screen = Make<GameplayScreen>("GameplayScreen");
        screen.enabled = false;
        screen.helpButton = new GameObject("Help", typeof(RectTransform), typeof(Image), typeof(Button));
        screen.skipMiniGameMissingButton = new GameObject("SkipMissing");
        screen.inventoryObject = ScriptableObject.CreateInstance<UserInventory>();
    }

    protected static void BeginMinigameScene()
    {
        Host.BeginScene();
        BuildMinigameScene();
    }

    protected void EndScene()
    {
        Host.EndScene();
        InteractableObjectEvents.instance.completeMinigame.AddListener(completed.Add);
        Host.Step();
    }

    /// <summary>The puzzle as a minigame object (SetEndFinish completes it), then the scene's Awake/Start.</summary>
    protected T EndScene<T>(T puzzle) where T : Component
    {
        puzzle.gameObject.AddComponent<MinigameObject>();
        EndScene();
        return puzzle;
    }

    protected static BgEventSystem On(UnityAction action)
    {
        UnityEvent e = new UnityEvent();
        e.AddListener(action);
        return new BgEventSystem { events = new[] { new BgEvent { eventToInvoke = e } } };
    }

    protected static BgEventSystem None() => new BgEventSystem { events = new BgEvent[0] };

    /// <summary>An object at (x, y) with a unit box collider, under an optional parent.</summary>
    protected static GameObject Button(string name, float x, float y = 0, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    protected static void Click(params GameObject[] objects)
    {
        foreach (GameObject go in objects)
        {
            Host.ClickObject(go);
        }
    }

    /// <summary>Clicks each object in turn, letting each move play out.</summary>
    protected static void Tap(params Transform[] objects)
    {
        foreach (Transform t in objects)
        {
            Host.ClickObject(t.gameObject);
            Host.Run(0.5f);
        }
    }

    protected static Transform Child(Transform parent, string name, Vector3 position, bool collider = false)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.localPosition = position;
        if (collider)
        {
            t.gameObject.AddComponent<BoxCollider2D>();
        }
        return t;
    }

    /// <summary>A child with a sprite and its fader, as the glows, lines and meters are.</summary>
    protected static BgSpriteFader Fader(Transform parent, string name, Vector3 position)
    {
        return Child(parent, name, position).gameObject.AddComponent<SpriteRenderer>().gameObject.AddComponent<BgSpriteFader>();
    }

    /// <summary>Press over the first point, hold over the next ones a frame each, release over the last.</summary>
    protected static void Drag(params Vector3[] points)
    {
        Host.SetPointer(Host.ScreenPointOf(points[0]));
        Host.PointerDown();
        Host.Step();
        for (int i = 1; i < points.Length; i++)
        {
            Host.SetPointer(Host.ScreenPointOf(points[i]));
            Host.Step();
        }
        Host.PointerUp();
        Host.Step();
    }
}
