/*
 * Fills a fixed set of hidden-object item slots from the scene's interactable collection and
 * refills them as objects are clicked. HOSetup waits for the level order and a non-empty
 * collection and reads the level's HO type. PopulateHoInventory then gathers objects carrying
 * HOObjectData, merging grouped ones, and marks a random subset always active. It turns off
 * colliders on matching scene objects and fills slots only from always-active entries, re-enabling
 * their interaction and colliders. While the component is enabled, each reported click empties the
 * matching slot, and AddNewItemToInvnetory loads the next waiting always-active object. bgHides
 * cover the slots until loading has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HOItemsController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference; the last instance to run Awake replaces any earlier one.
    /// </summary>
    public static HOItemsController instance;
    /// <summary>
    /// Slot state that other methods match against: isEmpty, the displayed itemName.text and
    /// objectName.
    /// </summary>
    public List<HOItemSlot> itemSlots;

    /// <summary>
    /// Set from HOLevelOrder in SetupInventory and passed to each slot's ActivateItemSlotGraphic,
    /// so an OnEnable before setup uses whatever value it already holds.
    /// </summary>
    [ReadOnly]
    public HO_Type currentHOType;
    /// <summary>
    /// Rebuilt by PopulateHoInventory with one entry per ungrouped HOObjectData object and one
    /// shared entry per group name.
    /// </summary>
    public List<HOInteractableObject> hOInteractableObjects;
    public Animator punishmentAnimator;
    public ScriptableText headbandLocalized;
    /// <summary>
    /// Localized-text id; on levels whose name contains HO_01_01, slot 0 only accepts the entry
    /// whose localized name equals this text.
    /// </summary>
    public int headbandLocalizedid;
    /// <summary>
    /// Covers switched on in OnEnable and switched off once the inventory has been populated.
    /// </summary>
    public List<GameObject> bgHides;

    /// <summary>
    /// Set at the end of PopulateHoInventory so that a later OnEnable can remove the covers at
    /// once.
    /// </summary>
    public bool hoItemsLoaded;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the covers and refreshes slot graphics for the stored HO type. It also subscribes to
    /// interactable clicks; OnDisable removes the same handler, so each enable and disable pair
    /// stays balanced.
    /// </summary>
    private void OnEnable()
    {
        for (int i = 0; i < bgHides.Count; i++)
        {
            bgHides[i].SetActive(true);
        }

        for (int i = 0; i < itemSlots.Count; i++)
        {
            itemSlots[i].ActivateItemSlotGraphic(currentHOType);
        }

        BgInteractableCollection.instance.onInteractableObjectClickAction += RemoveClickedItemFromInventory;
        
        // After the first population the slots already hold items, so the covers come down
        // immediately.
        if(hoItemsLoaded)
            CloseHoItemsHides();
    }

    /// <summary>
    /// Starts the build asynchronously, so the slots are not filled yet when this returns.
    /// </summary>
    public void HOSetup()
    {
        StartCoroutine(SetupInventory());
    }

    private void OnDisable()
    {
        // Clears a pending punish trigger so it cannot fire when the object is next enabled.
        ResetPunishScreenTrigger();

        for (int i = 0; i < itemSlots.Count; i++)
        {
            itemSlots[i].DisableAllGraphic();
        }

        BgInteractableCollection.instance.onInteractableObjectClickAction -= RemoveClickedItemFromInventory;
    }

    /// <summary>
    /// Waits for HOLevelOrder first because the HO type comes from it, then for the collection to
    /// hold at least one interactable before populating.
    /// </summary>
    IEnumerator SetupInventory()
    {
        yield return new WaitUntil(() => HOLevelOrder.instance != null);
        GetCuttentHoType();
        yield return new WaitUntil(() => BgInteractableCollection.instance.interactablsObjects.Count != 0);

        StartCoroutine(PopulateHoInventory());
    }

    private void GetCuttentHoType()
    {
        currentHOType = HOLevelOrder.instance.GetLevelHoType();
    }

    /// <summary>
    /// Each ungrouped object (empty groupName) gets its own entry with groupEnteties 0. For grouped
    /// objects, the first object with a given group name creates an entry named after the group
    /// with groupEnteties 1. Each later member only increments that entry's count. Example: three
    /// objects in group "Keys" leave one entry with groupEnteties 3.
    /// </summary>
    private void AddHOInteractableObject(BgInteractable bgi)
    {
        HOInteractableObject hOBject = new HOInteractableObject();

        if (bgi.groupName == "")
        {
            hOBject.itemName = bgi.itemName;
            hOBject.itemNameLoc = bgi.itemNameLoc;
            hOBject.itemNameScramble = bgi.itemName_Scramble;
            hOBject.groupName = bgi.groupName;
            hOBject.itemSilhouette = bgi.item_Silhouette;
            hOBject.groupEnteties = 0;
            hOBject.isAlwaysActive = bgi.isAlwaysActive;
            hOBject.objectName = bgi.objectName;
            hOBject.isInInventory = false;
            hOInteractableObjects.Add(hOBject);
        }
        else
        {
            bool groupActive = false;

            foreach (var item in hOInteractableObjects)
            {
                if (item.groupName == bgi.groupName)
                {
                    groupActive = true;
                }
            }

            if (!groupActive)
            {
                // Only the group name, scramble name and silhouette are copied; a group entry's
                // itemNameLoc and objectName stay unset.
                hOBject.itemName = bgi.groupName;
                hOBject.groupName = bgi.groupName;
                hOBject.itemNameScramble = bgi.itemName_Scramble;
                hOBject.itemSilhouette = bgi.item_Silhouette;

                foreach (var item in hOInteractableObjects)
                {
                    if (item.groupName.Equals(hOBject.groupName))
                    {
                        item.groupEnteties++;
                        hOBject.groupEnteties++;
                    }
                }

                hOBject.groupEnteties++;
                hOInteractableObjects.Add(hOBject);
            }
            else
            {
                // The group already has an entry, so only that entry's count grows; hOBject is
                // never added to the list.
                hOBject.groupName = bgi.groupName;

                foreach (var item in hOInteractableObjects)
                {
                    if (item.groupName.Equals(hOBject.groupName))
                    {
                        item.groupEnteties++;
                        hOBject.groupEnteties++;
                    }
                }

                hOBject.groupEnteties++;
            }
        }
    }

    /// <summary>
    /// The order of steps matters: the interaction-disabling pass reads slot texts left over from
    /// before, and only afterwards are new slot contents written.
    /// </summary>
    IEnumerator PopulateHoInventory()
    {
        Debug.Log("Populate ho inventory");
        // Starting from an empty list keeps a repeated call from duplicating entries.
        hOInteractableObjects = new List<HOInteractableObject>();

        // When the HO type is NONE nothing is collected, so the list stays empty and this method
        // places no items in slots.
        foreach (BgInteractable bgi in BgInteractableCollection.instance.interactablsObjects)
        {
            if (currentHOType != HO_Type.NONE) // na niektorych levelach items sa neobjavia, lebo su HC, takze netreba 
            {
                // Yields until each object's GameObject is available, so collection may span
                // several frames.
                yield return new WaitUntil(() => bgi.interactable.gameObject != null);

                yield return new WaitUntil(() => BgInteractableCollection.instance.interactablsObjects.Count > 0);

                // go through all interactable objects that have HOData script
                if (bgi.interactable.GetComponent<HOObjectData>() != null)
                {
                    AddHOInteractableObject(bgi);
                }
            }
        }

        Debug.Log("Collected HO objects");

        // Every slot is marked empty here, but its old text is kept, and that text is what
        // CheckIfObjectIsActive compares against below.
        foreach (HOItemSlot hios in itemSlots)
        {
            hios.ActivateItemSlotGraphic(currentHOType);
            hios.isEmpty = true;
        }

        // needed for disabling level interactable before appearing in ho items
        // normal in game
        if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.SILHOUETTE)
        {
            // PICK objects with HOObjectData whose localized name is not shown in any slot lose
            // interaction; the silhouette branch below runs the same steps.
            foreach (BgInteractable bgi in BgInteractableCollection.instance.interactablsObjects)
            {
                if (!CheckIfObjectIsActive(bgi.itemNameLoc))
                {
                    // go through all interactable objects that have HOData script
                    if (bgi.action == InteractableAction.PICK && bgi.interactable.GetComponent<HOObjectData>() != null)
                    {
                        // disable them if they don't appear in list of possible items
                        BgInteractableController.instance.SetObjectInteraction(bgi.itemNameLoc, false);
                    }
                }
            }
        }
        else // silhouette style different version
        {
            foreach (BgInteractable bgi in BgInteractableCollection.instance.interactablsObjects)
            {
                if (!CheckIfObjectIsActive(bgi.itemNameLoc)) // ak sa objekt vyskytuje v zozname ktore sa vyskytuju vo zvolenych HO , tak si tuto podmienku neprejde
                {
                    // go through all interactable objects that have HOData script
                    if (bgi.action == InteractableAction.PICK && bgi.interactable.GetComponent<HOObjectData>() != null)
                    {
                        // disable them if they don't appear in list of possible items
                        BgInteractableController.instance.SetObjectInteraction(bgi.itemNameLoc, false);
                    }
                }
            }
        }


        // Only entries not already always active are candidates for the random draw.
        List<HOInteractableObject> hoObjectsNotAlwaysActive = new List<HOInteractableObject>();

        foreach (HOInteractableObject ho in hOInteractableObjects)
        {
            if (!ho.isAlwaysActive)
            {
                hoObjectsNotAlwaysActive.Add(ho);
            }
        }

        // Takes effect through side effects: the chosen entries and their matching interactables
        // get isAlwaysActive set to true.
        GetRandomElements(hoObjectsNotAlwaysActive);

        // Turns off the collider of every scene object that matches a collected entry, by
        // localized name or, on silhouette levels, by objectName. Slot filling below turns
        // colliders back on only for placed items.
        for (int i = 0; i < hOInteractableObjects.Count; i++)
        {
            foreach (BgInteractable bgi in BgInteractableCollection.instance.interactablsObjects)
            {
                if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.SILHOUETTE)
                {
                    if (bgi.itemNameLoc.Equals(hOInteractableObjects[i].itemNameLoc, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        BoxCollider2D col = bgi.interactable.gameObject.GetComponent<BoxCollider2D>();
                        if (col != null)
                        {
                            col.enabled = false;
                        }
                        else
                        {
                            // With no BoxCollider2D present, a PolygonCollider2D is expected on
                            // the object instead.
                            bgi.interactable.gameObject.GetComponent<PolygonCollider2D>().enabled = false;
                        }
                    }
                }
                else
                {
                    if (bgi.objectName.Equals(hOInteractableObjects[i].objectName, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        BoxCollider2D col = bgi.interactable.gameObject.GetComponent<BoxCollider2D>();
                        if (col != null)
                        {
                            col.enabled = false;
                        }
                        else
                        {
                            bgi.interactable.gameObject.GetComponent<PolygonCollider2D>().enabled = false;
                        }
                    }
                }
            }
        }

        // Each slot takes the first always-active entry not yet in the inventory, and isEmpty then
        // blocks further matches for that slot. Example: four slots and six always-active entries
        // place the first four in list order and leave two for AddNewItemToInvnetory.
        for (int i = 0; i < itemSlots.Count; i++)
        {
            if (itemSlots[i] != null)
            {
                for (int j = 0; j < hOInteractableObjects.Count; j++)
                {

                    // On a level whose name contains HO_01_01, slot 0 skips every entry except the
                    // one whose localized name equals the headbandLocalizedid text.
                    if (LevelManager.instance.singleLevel.name.Contains("HO_01_01"))
                    {
                        if (i == 0 && !hOInteractableObjects[j].itemNameLoc.Equals(LanguageManager.instance.GetLocalizedTextById(headbandLocalizedid), System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            continue;
                        }
                    }

                    if (itemSlots[i].isEmpty && hOInteractableObjects[j].isAlwaysActive && !hOInteractableObjects[j].isInInventory)
                    {
                        // Silhouette levels show the raw itemName and other types show the
                        // localized name. Both pass through CheckForWhitespaces, and the second
                        // field is forced into scrambled form.
                        if (HOLevelOrder.instance.GetLevelHoType() == HO_Type.SILHOUETTE)
                        {
                            itemSlots[i].itemName.text = CheckForWhitespaces(hOInteractableObjects[j].itemName, false);
                        }
                        else
                        {
                            itemSlots[i].itemName.text = CheckForWhitespaces(hOInteractableObjects[j].itemNameLoc, false);
                        }
                        Debug.Log("Item slot " + i + " name: " + CheckForWhitespaces(hOInteractableObjects[j].itemName, false));
                        if (HOLevelOrder.instance.GetLevelHoType() == HO_Type.SILHOUETTE)
                        {
                            itemSlots[i].itemNameScramble.text = CheckForWhitespaces(hOInteractableObjects[j].itemName, true);
                        }
                        else
                        {
                            itemSlots[i].itemNameScramble.text = CheckForWhitespaces(hOInteractableObjects[j].itemNameLoc, true);
                        }
                        itemSlots[i].itemGroup.text = hOInteractableObjects[j].groupName;
                        itemSlots[i].itemSilhouette.sprite = hOInteractableObjects[j].itemSilhouette;
                        itemSlots[i].isEmpty = false;

                        itemSlots[i].objectName = hOInteractableObjects[j].objectName;
                        // Interaction is switched on by itemName, while colliders are switched on
                        // by objectName.
                        BgInteractableController.instance.SetObjectInteraction(hOInteractableObjects[j].itemName, true);
                        hOInteractableObjects[j].isInInventory = true;
                        BgInteractableController.instance.SetObjectColliders(hOInteractableObjects[j].objectName, true);
                    }
                }
            }
        }

        Debug.Log("Populating HO done");

        // Set before the covers come down so that a later OnEnable removes them at once.
        hoItemsLoaded = true;

        for (int i = 0; i < bgHides.Count; i++)
        {
            bgHides[i].SetActive(false);
        }
    }

    public void CloseHoItemsHides()
    {
        Debug.Log("Close ho items hides");
        for (int i = 0; i < bgHides.Count; i++)
        {
            bgHides[i].SetActive(false);
        }
    }

    /// <summary>
    /// Splits only at the last whitespace character, so earlier words stay in the left half. On
    /// SCRABBLE levels, or when scrambleField is true, each half is scrambled separately and
    /// rejoined with one space. Otherwise each half is title-cased, so "RED apple" gives "Red
    /// Apple" and "big red apple" gives "Big red Apple". Input must be non-empty and must not start
    /// or end with whitespace, because the first character of each part is indexed.
    /// </summary>
    public string CheckForWhitespaces(string regular, bool scrambleField)
    {
        int whiteSpaceIndex = -1;
        List<char> stringArray = new List<char>(regular.ToCharArray());

        for (int i = 0; i < stringArray.Count; i++)
        {
            if (char.IsWhiteSpace(stringArray[i]))
            {
                whiteSpaceIndex = i;
            }
        }

        if (HOLevelOrder.instance.GetLevelHoType() == HO_Type.SCRABBLE || scrambleField == true)
        {
            if (whiteSpaceIndex != -1)
            {
                string leftObject = "";
                string rightObject = "";

                for (int i = 0; i <= whiteSpaceIndex - 1; i++)
                {
                    leftObject += stringArray[i].ToString();
                }
                for (int i = whiteSpaceIndex + 1; i <= stringArray.Count - 1; i++)
                {
                    rightObject += stringArray[i].ToString();
                }

                string scrambleLeft = ScrambledWord(leftObject);
                string scrambleRight = ScrambledWord(rightObject);
                string scrambledTotal = scrambleLeft + " " + scrambleRight;
                Debug.Log("Two halves scrambled " + scrambledTotal.ToString());
                return scrambledTotal;
            }

            return ScrambledWord(regular);
        }
        else
        {
            // set to up first char and down the other
            if (whiteSpaceIndex != -1)
            {
                string leftObject = "";
                string rightObject = "";

                for (int i = 0; i <= whiteSpaceIndex - 1; i++)
                {
                    leftObject += stringArray[i].ToString();
                }
                for (int i = whiteSpaceIndex + 1; i <= stringArray.Count - 1; i++)
                {
                    rightObject += stringArray[i].ToString();
                }

                string regularLeft = char.ToUpper(leftObject[0]) + leftObject.Substring(1).ToLower();
                string regularRight = char.ToUpper(rightObject[0]) + rightObject.Substring(1).ToLower();

                return regularLeft + " " + regularRight;
            }

            return char.ToUpper(regular[0]) + regular.Substring(1).ToLower();
        }

    }

    /// <summary>
    /// Keeps the first and last characters and shuffles the ones between by drawing random
    /// positions without replacement, then capitalises the first letter and lowercases the rest.
    /// Example: "candle" keeps c and e and may return "Cdnale". Words of three or fewer characters
    /// come back unshuffled. The input must be non-empty, since index 0 is read at once.
    /// </summary>
    public string ScrambledWord(string regular)
    {
        string scrambledWord = "";

        List<char> stringArray = new List<char>(regular.ToCharArray());

        char firstElement = stringArray[0];
        char lastElement = stringArray[stringArray.Count - 1];

        // For a one-character word the last-character removal empties the list, so the guarded
        // removal of the first character is skipped.
        stringArray.RemoveAt(stringArray.Count - 1);
        if (stringArray.Count > 0)
            stringArray.RemoveAt(0);

        string originalCharArray = "";

        for (int i = 0; i < stringArray.Count; i++)
        {
            originalCharArray += stringArray[i].ToString();
        }

        if (stringArray.Count > 1)
        {
            while (stringArray.Count > 0)
            {
                int randomIndex = Random.Range(0, stringArray.Count);
                scrambledWord += stringArray[randomIndex].ToString();
                stringArray.RemoveAt(randomIndex);
            }

            string tempString = scrambledWord;
            scrambledWord = firstElement.ToString() + tempString + lastElement.ToString();

            // A two-character middle made of one repeated letter cannot change. With two distinct
            // letters, a result equal to the input is retried by recursion, and each try has a
            // one-in-two chance of repeating the input.
            if (originalCharArray.Length == 2)
            {
                if (originalCharArray[0].Equals(originalCharArray[1]))
                {
                    Debug.Log("Both chars are the same, not gonna scramble again");
                    scrambledWord = regular;
                }
                else if (scrambledWord.Equals(regular))
                {
                    scrambledWord = ScrambledWord(regular);
                }
            }
            else if (scrambledWord.Equals(regular) && originalCharArray.Distinct().Count() > 1)
            {
                // Longer middles are retried only when they hold at least two different
                // characters, so a middle like "aaa" is never shuffled again and again.
                scrambledWord = ScrambledWord(regular);
            }

        }
        else
        {
            scrambledWord = regular;
        }

        // Capitalisation is applied after the comparison with the input, so the retries above
        // compare the raw letter case.
        return char.ToUpper(scrambledWord[0]) + scrambledWord.Substring(1).ToLower();
    }

    /// <summary>
    /// Picks count distinct entries at random, where count comes from HOLevelOrder. Each pick, and
    /// every interactable sharing its localized name (item name on silhouette levels), is marked
    /// always active. Repeat draws of a chosen entry are retried, so count must not exceed the
    /// number of candidates. Also, when count is above zero, the list must not be empty, or the
    /// loop never finishes or indexes an empty list.
    /// </summary>
    private List<HOInteractableObject> GetRandomElements(List<HOInteractableObject> allRandomElements)
    {

        int count = HOLevelOrder.instance.GetLevelRandomItemsAmount();


        List<HOInteractableObject> randomElements = new List<HOInteractableObject>();

        while (randomElements.Count < count)
        {
            int randomIndex = Random.Range(0, allRandomElements.Count);
            HOInteractableObject ho = allRandomElements[randomIndex];

            if (!randomElements.Contains(ho))
            {
                ho.isAlwaysActive = true;

                foreach (BgInteractable item in BgInteractableCollection.instance.interactablsObjects)
                {
                    if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.SILHOUETTE)
                    {
                        if (ho.itemNameLoc.Equals(item.itemNameLoc, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            item.isAlwaysActive = true;
                        }
                    }
                    else
                    {
                        if (ho.itemName.Equals(item.itemName, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            item.isAlwaysActive = true;
                        }
                    }
                }

                randomElements.Add(ho);
            }
        }

        return randomElements;
    }

    /// <summary>
    /// Handles at most one object per call. It takes the first interactable that has HOObjectData,
    /// is always active and does not yet allow its action, and enables its interaction and
    /// colliders. The object is placed in the first empty slot. If no slot is empty, the object
    /// stays enabled and the method still returns.
    /// </summary>
    public void AddNewItemToInvnetory()
    {
        foreach (BgInteractable interactable in BgInteractableCollection.instance.interactablsObjects)
        {
            if (!interactable.allowAction && interactable.interactable.GetComponent<HOObjectData>() != null && interactable.isAlwaysActive)
            {
                BgInteractableController.instance.SetObjectInteraction(interactable.itemName, true);

                BgInteractableController.instance.SetObjectColliders(interactable.objectName, true);

                foreach (HOItemSlot hios in itemSlots)
                {
                    if (hios.isEmpty)
                    {
                        Debug.Log("Adding item to inventory: " + interactable.itemName);
                        hios.isEmpty = false;
                        // On silhouette levels this raw localized name stays as the shown text,
                        // and the scramble text keeps its previous value.
                        hios.itemName.text = interactable.itemNameLoc;

                        if (HOLevelOrder.instance.GetLevelHoType() != HO_Type.SILHOUETTE)
                        {
                            hios.itemName.text = CheckForWhitespaces(interactable.itemNameLoc, false);
                            hios.itemNameScramble.text = CheckForWhitespaces(interactable.itemNameLoc, true);
                        }

                        hios.itemSilhouette.sprite = interactable.item_Silhouette;
                        hios.objectName = interactable.objectName;
                        hios.ActivateItemSlotGraphic(currentHOType);
                        return;
                    }
                }

                // Stops after the first qualifying object even when no slot was free.
                return;
            }
        }
    }

    /// <summary>
    /// Runs for each interactable click while the component is enabled; objects without
    /// HOObjectData are ignored. Only the first matching slot is emptied and its graphics hidden.
    /// AddNewItemToInvnetory then runs even when no slot matched.
    /// </summary>
    public void RemoveClickedItemFromInventory(BgInteractableObject bgio)
    {
        if (bgio.GetComponent<HOObjectData>() != null)
        {
            foreach (HOItemSlot hios in itemSlots)
            {
                if (HOLevelOrder.instance.GetLevelHoType() == HO_Type.NONE)
                {
                    // On NONE levels a slot is matched by comparing the localized regular name of
                    // the clicked object with the slot's shown text, ignoring case.
                    if (!LanguageManager.instance.GetLocalizedTextById(bgio.gameObject.GetComponent<HOObjectData>().itemNameRegularLoc.numberInXML).Equals(hios.itemName.text, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }

                    Debug.Log("Removing clicked item: " + hios.itemName.text);
                    hios.isEmpty = true;
                    hios.DisableAllGraphic();
                    break;
                }
                else if (HOLevelOrder.instance.GetLevelHoType() == HO_Type.SCRABBLE)
                {
                    Debug.Log("ho object data name: " + bgio.gameObject.GetComponent<HOObjectData>().objectName + " item slot object name: " + hios.objectName);
                    // SCRABBLE and all other types match on objectName instead, ignoring case; the
                    // two branches differ only in logging.
                    if (!bgio.gameObject.GetComponent<HOObjectData>().objectName.Equals(hios.objectName, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }

                    Debug.Log("Removing clicked item: " + hios.itemName.text);
                    hios.isEmpty = true;
                    hios.DisableAllGraphic();
                    break;
                }
                else
                {
                    if (!bgio.gameObject.GetComponent<HOObjectData>().objectName.Equals(hios.objectName, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }

                    Debug.Log("Removing clicked item: " + hios.itemName.text);
                    hios.isEmpty = true;
                    hios.DisableAllGraphic();
                    break;
                }
            }

            AddNewItemToInvnetory();
        }
    }

    /// <summary>
    /// Returns true when any slot's shown text equals itemName under current-culture
    /// case-insensitive comparison, so "red apple" matches a slot showing "Red Apple". Empty slots
    /// are still compared using whatever text they hold.
    /// </summary>
    public bool CheckIfObjectIsActive(string itemName)
    {
        bool active = false;

        for (int i = 0; i < itemSlots.Count; i++)
        {
            if (itemSlots[i].itemName.text.Equals(itemName, System.StringComparison.CurrentCultureIgnoreCase))
            {
                active = true;
            }
        }

        return active;
    }

    /// <summary>
    /// Resetting before setting clears a trigger still pending from an earlier call. Input is then
    /// blocked through InputManager for the duration 5, and the sound is skipped when no
    /// SoundManager exists.
    /// </summary>
    public void ShowPunishScreen()
    {
        punishmentAnimator.ResetTrigger("punish");
        punishmentAnimator.SetTrigger("punish");
        InputManager.instance.DisableInputsForDuration(5);
        if(SoundManager.instance)
            SoundManager.instance.PlaySound(SoundItem.ho_punish_alert);
    }

    public void ResetPunishScreenTrigger()
    {
        punishmentAnimator.ResetTrigger("punish");
    }
}
