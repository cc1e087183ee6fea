// Hidden-object (HO) modes.
using System.Collections.Generic;
using System.Linq;
using Interfaces.Interactable;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// Each test first calls LoadLevel. LoadLevel fills the shared fields below, which the helpers and
/// assertions then read.
/// </summary>
public class HiddenObjectTests : GameTest
{
    private BgInteractableCollection collection;
    private HOItemsController items;
    private GameObject cover;
    /// <summary>
    /// The dictionary maps each item's display name to its object, in the order LoadLevel creates
    /// them.
    /// </summary>
    private readonly Dictionary<string, BgInteractableObject> objects = new Dictionary<string, BgInteractableObject>();

    /// <summary>
    /// The label is given a RectTransform so it can take a TextMeshProUGUI. SetParent with false
    /// keeps its local layout.
    /// </summary>
    private static TextMeshProUGUI Label(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// An HO level (HO_02_01 unless named) of the given type with one random item, as the level load leaves it: four PICK items
    /// (brass lamp and old key always listed, cup and vase candidates for the random one) with their localized names,
    /// raw asset names (no spaces), silhouettes and colliders, the tools, the click route (the level's reaction to a click on an item calls its
    /// OnInteractableClick), and the item bar with its slots and cover. The load collects the objects, then sets up
    /// the bar.
    /// </summary>
    private void LoadLevel(HO_Type type, int slots = 2, string levelName = "HO_02_01", string unnamed = null)
    {
        Host.BeginScene();
        Camera cam = Make<Camera>("Main Camera");
        cam.tag = "MainCamera";
        // The InputManager reads world clicks through this camera, which sits at z -10 facing the
        // items at z 0.
        cam.transform.position = new Vector3(0, 0, -10);
        Make<InputManager>("InputManager").staticCamera = cam;
        Make<InteractableObjectEvents>("InteractableObjectEvents");
        // Only its masking buttons (none here) are read; its Start builds the inventory bar, not this route.
        Make<AssetBar>("AssetBar").enabled = false;
        SingleLevel level = ScriptableObject.CreateInstance<SingleLevel>();
        // The level name picks the HOLevelOrder entry. HO_01_01 changes where the headband item
        // lands.
        level.name = level.levelName = levelName;
        LevelManager levelManager = Make<LevelManager>("LevelManager");
        levelManager.enabled = false;
        levelManager.singleLevel = level;
        // Only the entry's type and its single random item vary between tests.
        Make<HOLevelOrder>("HOLevelOrder").hoLevels = new List<HOLevels> { new HOLevels { level = level, hoType = type, numberOfRandomItems = 1 } };
        LanguageManager language = Make<LanguageManager>("LanguageManager");
        language.sTextContainer = ScriptableObject.CreateInstance<ScriptableTextContainer>();
        BgInteractableController tools = Make<BgInteractableController>("Tools");
        foreach (string tool in new[] { "brush", "vacuum", "paint", "leafblower", "airfreshner", "webster", "fix", "trowel", "bugSpray", "clothAndSpray" })
        {
            Set(tools, tool, new GameObject(tool));
        }
        collection = Make<BgInteractableCollection>("Level");
        collection.gameObject.AddComponent<InteractionController>();
        string[] names = { "brass lamp", "old key", "cup", "vase" };
        for (int i = 0; i < names.Length; i++)
        {
            ScriptableText text = ScriptableObject.CreateInstance<ScriptableText>();
            // The localized ids run from 1 to 4 in list order, so id 2 is the old key.
            text.SetData(i + 1, names[i]);
            language.sTextContainer.scriptableTexts.Add(text);
            BgInteractableObject item = Make<BgInteractableObject>("HO_Item_" + i, collection.transform);
            item.action = InteractableAction.PICK;
            // Item i sits at x = 2i - 3, which gives -3, -1, 1 and 3 on the y = 0 line.
            item.transform.position = new Vector3(2 * i - 3, 0, 0);
            item.gameObject.AddComponent<BoxCollider2D>();
            item.gameObject.AddComponent<ClickEventObject>();
            HOObjectData data = item.gameObject.AddComponent<HOObjectData>();
            // Only the item passed as unnamed gets no localized text.
            data.itemNameRegularLoc = names[i] == unnamed ? null : text;
            // For example, "brass lamp" becomes "brasslamp". The silhouette test then sees
            // "Brasslamp" in its slot.
            data.itemName_Regular = names[i].Replace(" ", "");
            data.objectName = "Obj" + i;
            // The brass lamp and the old key are always active. The cup and the vase are left for
            // the random draw.
            data.isAlwaysActive = i < 2;
            data.item_Silhouette = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            objects[names[i]] = item;
        }
        GameObject bar = new GameObject("HOItems", typeof(RectTransform));
        // The bar is built inactive and switched on once all slots are added, so its components
        // wake with the full slot list.
        bar.SetActive(false);
        items = bar.AddComponent<HOItemsController>();
        items.punishmentAnimator = bar.AddComponent<Animator>();
        // The headband is the old key's text.
        items.headbandLocalizedid = 2;
        cover = new GameObject("Cover");
        // The cover is registered among the background hides. The first test checks that setup
        // switched it off.
        items.bgHides.Add(cover);
        for (int i = 0; i < slots; i++)
        {
            HOItemSlot slot = new GameObject("Slot" + i, typeof(RectTransform)).AddComponent<HOItemSlot>();
            slot.transform.SetParent(bar.transform, false);
            slot.itemName = Label("Name", slot.transform);
            slot.itemNameScramble = Label("Scramble", slot.transform);
            slot.itemGroup = Label("Group", slot.transform);
            slot.itemSilhouette = new GameObject("Silhouette", typeof(RectTransform)).AddComponent<Image>();
            slot.itemSilhouette.transform.SetParent(slot.transform, false);
            items.itemSlots.Add(slot);
        }
        bar.SetActive(true);
        Host.EndScene();
        InteractableObjectEvents.instance.interactableClicked.AddListener(o => o.GetComponent<BgInteractableObject>().OnInteractableClick());
        // One frame passes before the load's two steps run in order: the collection first, then
        // the bar setup.
        Host.Step();
        collection.CollectInteractableObjects(0.3f);
        items.HOSetup();
        Host.Run(0.5f);
    }

    private HOItemSlot Slot(int i) => items.itemSlots[i];

    /// <summary>
    /// Of the two items after the first two, this picks the one the collection marked always
    /// active, which is the drawn item. Single throws unless exactly one was drawn.
    /// </summary>
    private string RandomItem => objects.Keys.Skip(2).Single(n => collection.interactablsObjects.Find(o => o.interactable == objects[n].gameObject).isAlwaysActive);

    [Fact]
    public void AClassicLevelListsTheAlwaysActiveItemsByNameAndLeavesTheOthersUntouchable()
    {
        LoadLevel(HO_Type.CLASSIC);

        Assert.True(items.hoItemsLoaded);
        Assert.False(cover.activeSelf);
        // The slots show the localized names in title case: "brass lamp" becomes "Brass Lamp".
        Assert.Equal("Brass Lamp", Slot(0).itemName.text);
        Assert.Equal("Old Key", Slot(1).itemName.text);
        Assert.True(Slot(0).itemName.gameObject.activeSelf);
        Assert.False(Slot(0).itemNameScramble.gameObject.activeSelf);
        Assert.False(Slot(0).itemSilhouette.gameObject.activeSelf);

        Assert.True(objects["brass lamp"].allowAction);
        Assert.True(objects["old key"].GetComponent<BoxCollider2D>().enabled);
        // One of the other two is drawn to be listed later; neither can be used yet.
        Assert.Contains(RandomItem, new[] { "cup", "vase" });
        Assert.False(objects["cup"].allowAction || objects["vase"].allowAction);
        Assert.False(objects["cup"].GetComponent<BoxCollider2D>().enabled || objects["vase"].GetComponent<BoxCollider2D>().enabled);
        // Nothing is found yet, out of three: the two listed items plus the drawn one.
        Assert.Equal(new Vector2(0, 3), collection.CurrentProgress());
    }

    [Fact]
    public void AnItemWithNoLocalizedNameLeavesTheLevelLoadingItsList()
    {
        LoadLevel(HO_Type.CLASSIC, 2, "HO_02_01", "cup");

        Assert.True(collection.collectedInteractableObjects);
        // With no localized text, the cup's entry uses its own name "cup". The list still loads.
        Assert.Equal("cup", collection.interactablsObjects.Find(o => o.interactable == objects["cup"].gameObject).itemName);
        Assert.True(items.hoItemsLoaded);
        Assert.Equal("Old Key", Slot(1).itemName.text);
    }

    [Fact]
    public void TheFirstHOLevelPutsTheHeadbandInTheFirstSlot()
    {
        LoadLevel(HO_Type.CLASSIC, 2, "HO_01_01");

        // On this level the headband item, the old key, takes slot 0 and the brass lamp moves to
        // slot 1.
        Assert.Equal("Old Key", Slot(0).itemName.text);
        Assert.Equal("Brass Lamp", Slot(1).itemName.text);
    }

    [Fact]
    public void FindingAListedItemDoesItAndItsSlotTakesTheDrawnItem()
    {
        LoadLevel(HO_Type.CLASSIC);
        string drawn = RandomItem;

        Host.ClickObject(objects["brass lamp"].gameObject);
        Assert.True(objects["brass lamp"].isDone);
        // The found lamp's slot now shows the drawn item with its first letter capitalized. The
        // drawn item's collider and action are switched on.
        Assert.Equal(char.ToUpper(drawn[0]) + drawn.Substring(1), Slot(0).itemName.text);
        Assert.Equal("Old Key", Slot(1).itemName.text);
        Assert.True(objects[drawn].allowAction);
        Assert.True(objects[drawn].GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(new Vector2(1, 3), collection.CurrentProgress());

        Host.ClickObject(objects[drawn].gameObject);
        Assert.True(objects[drawn].isDone);
        // Progress counts up by one for each find: 1 of 3, then 2 of 3.
        Assert.Equal(new Vector2(2, 3), collection.CurrentProgress());
    }

    [Fact]
    public void ASilhouetteLevelShowsTheShapesUnderTheRawNamesAndRefillsByObjectName()
    {
        LoadLevel(HO_Type.SILHOUETTE);
        Sprite Shape(string item) => objects[item].GetComponent<HOObjectData>().item_Silhouette;

        Assert.True(Slot(0).itemSilhouette.gameObject.activeSelf);
        Assert.False(Slot(0).itemName.gameObject.activeSelf);
        Assert.Same(Shape("brass lamp"), Slot(0).itemSilhouette.sprite);
        // The name label is hidden but still holds the raw name with its first letter capitalized.
        Assert.Equal("Brasslamp", Slot(0).itemName.text);
        Assert.True(objects["old key"].allowAction);

        string drawn = RandomItem;
        Host.ClickObject(objects["old key"].gameObject);
        Assert.True(objects["old key"].isDone);
        // Finding the old key refills slot 1 with the drawn item's shape.
        Assert.Same(Shape(drawn), Slot(1).itemSilhouette.sprite);
        Assert.True(Slot(1).itemSilhouette.gameObject.activeSelf);
        Assert.True(objects[drawn].GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void ATapOnTheBackgroundCountsAMisclick()
    {
        LoadLevel(HO_Type.CLASSIC);
        Host.BeginScene();
        Make<BgLevelChoseMainHub>("BgLevelChoseMainHub").mainHubLevel = ScriptableObject.CreateInstance<SingleLevel>();
        GameObject loading = new GameObject("Loading");
        loading.SetActive(false);
        Make<LoadingPanel>("LoadingPanel").loadingObject = loading;
        Make<UIManager>("UIManager").enabled = false;
        BgMisclickController misclicks = Make<BgMisclickController>("BgMisclickController");
        // A limit of 3 leaves one misclick well below it.
        misclicks.misclickLimit = 3;
        Host.EndScene();
        Host.Step();
        // The gameplay menu is listed as an open dialog before the click.
        UIManager.instance.currentlyOpenDialogs.Add(DialogIDs.GamePlayMenu);

        // (0,3) lies above every item collider on y = 0, so the tap hits only background.
        Host.ClickWorld(new Vector3(0, 3, 0));
        Assert.Equal(1, misclicks.misclickCount);
    }

    /// <summary>
    /// The word's lowercase characters are sorted, spaces included. Two strings compare equal
    /// exactly when they hold the same characters in any order.
    /// </summary>
    private static string Letters(string word) => new string(word.ToLower().OrderBy(c => c).ToArray());

    [Fact]
    public void AScrabbleLevelShufflesTheInnerLettersOfEachWordButLeavesShortWords()
    {
        LoadLevel(HO_Type.SCRABBLE);

        string scrambled = Slot(0).itemNameScramble.text;
        Assert.True(Slot(0).itemNameScramble.gameObject.activeSelf);
        Assert.False(Slot(0).itemName.gameObject.activeSelf);
        Assert.NotEqual("Brass Lamp", scrambled);
        // Only the inner letters of each word move. "Brass" keeps its B and final s around a
        // shuffle of "ras", and "Lamp" keeps its L and p around "am". "Old" and "Key" have one
        // inner letter each, so they never change.
        Assert.Matches("^B[ras]{3}s L[am]{2}p$", scrambled);
        Assert.Equal(Letters("brass lamp"), Letters(scrambled));
        Assert.Equal("Old Key", Slot(1).itemNameScramble.text);

        string drawn = RandomItem;
        Host.ClickObject(objects["brass lamp"].gameObject);
        // The refilled slot 0 shows the drawn item scrambled, with its letters kept.
        Assert.Equal(Letters(drawn), Letters(Slot(0).itemNameScramble.text));
        Assert.True(Slot(0).itemNameScramble.gameObject.activeSelf);
    }

    [Fact]
    public void AMixLevelShowsEachSlotEitherByNameOrScrambled()
    {
        // The seed fixes each slot's choice of mode. Eight slots give room for both modes to
        // appear.
        Random.InitState(7);
        LoadLevel(HO_Type.MIX, 8);

        // Every slot shows exactly one of its two labels, either the name or the scramble.
        Assert.All(items.itemSlots, s => Assert.NotEqual(s.itemName.gameObject.activeSelf, s.itemNameScramble.gameObject.activeSelf));
        bool[] byName = items.itemSlots.Select(s => s.itemName.gameObject.activeSelf).ToArray();
        Assert.Contains(true, byName);
        Assert.Contains(false, byName);
    }
}
