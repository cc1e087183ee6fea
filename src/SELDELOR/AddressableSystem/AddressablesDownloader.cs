/*
 * Fetches remote Addressables content for level packages and dialogue speaker sprites, shows
 * progress on optional UI and keeps chunk progress in PlayerPrefs. A chunk download goes from
 * LoadServerData to LateLoadServerData, which refreshes catalogs and fills referencesToDownload
 * with the valid references of packages whose chunkID equals the chunk. BeginDownload then
 * downloads those dependencies, polls progress each frame and raises OnDownloadFinished.
 * Separately, IsThereSomethingToDownload gathers every package up to the next level and sets the
 * static haveUpdate flag that DownloadIfThereIsUpdate consumes. Per-package isDownloaded flags are
 * refreshed asynchronously by CheckIfAssetDownloaded at Start and after each successful download.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Linq;
using System;
using UnityEngine.UI;
using UnityEngine.AddressableAssets.ResourceLocators;

namespace SELDELOR.AddressableSystem
{
    public class AddressablesDownloader : MonoBehaviour
    {
        /// <summary>
        /// Level content grouped by chunk. chunkID is compared with the player's level by
        /// IsThereSomethingToDownload and CheckIfCanDownloadNewLevels, and with the requested chunk
        /// by LateLoadServerData.
        /// </summary>
        [Serializable]
        public struct AddressableBundleToDownload
        {
            [SerializeField] private int chunkID;
            /// <summary>
            /// Runtime flag set to true only by CheckIfAssetDownloaded; nothing in this class sets
            /// it back to false.
            /// </summary>
            public bool isDownloaded;
            [SerializeField] private List<AddressablePackage> packages;

            public int DownloadOnReachedLevel => chunkID;

            /// <summary>
            /// Builds a new list on every read, prefab before atlas for each package, skipping null
            /// references. For example, two packages where the second has no atlas give three
            /// entries. Callers that index [0] need at least one non-null reference.
            /// </summary>
            public List<AssetReference> AssetsToDownload {
                get {
                    List<AssetReference> assets = new List<AssetReference>();

                    for (int i = 0; i < packages.Count; i++) {
                        if (packages[i].levelPrefab != null) {
                            assets.Add(packages[i].levelPrefab);
                        }

                        if (packages[i].levelAtlas != null) {
                            assets.Add(packages[i].levelAtlas);
                        }
                    }

                    return assets;
                }
            }
        }

        [Serializable]
        public struct AddressablePackage
        {
            public AssetReference levelPrefab;
            public AssetReference levelAtlas;
        }

        private bool canLoad = false;
        private bool canLoadAdditonal;

        /// <summary>
        /// One past the array index of the last package that IsThereSomethingToDownload selected.
        /// CheckIfCanDownloadNewLevels starts its scan here, so packages before it are not
        /// reconsidered.
        /// </summary>
        int packageBundleToDownload;

        /// <summary>
        /// Both chunk counters are restored from PlayerPrefs in Awake. They are written back
        /// whenever a non-special chunk starts or succeeds.
        /// </summary>
        public int lastChunkDownloaded = 0;
        public int lastChunkStarted = 0;

        public bool canPlayNextLevel = false;
        /// <summary>
        /// Set by IsThereSomethingToDownload when the selected references still need bytes, and
        /// cleared by DownloadIfThereIsUpdate. Because it is static, it outlives any single
        /// instance.
        /// </summary>
        internal static bool haveUpdate;

        /// <summary>
        /// Shared between LateLoadServerData and BeginDownload. BeginDownload passes whatever list
        /// is current to DownloadDependenciesAsync, so another check that reassigns it in between
        /// changes what is fetched.
        /// </summary>
        List<AssetReference> referencesToDownload;
        private Image downloadingFill;

        private TextMeshProUGUI amountToDownloadText;

        /// <summary>
        /// Unit for the progress text; its name is printed as it stands, e.g. MB.
        /// </summary>
        enum DownloadSize { MB, KB, B }

        /// <summary>
        /// Set in Awake by the first instance; a later component on another GameObject destroys
        /// itself.
        /// </summary>
        internal static AddressablesDownloader Instance { get; private set; }

        /// <summary>
        /// Raised with true after a successful download or when there is nothing new, and with
        /// false when DownloadDependenciesAsync fails.
        /// </summary>
        internal static event OnDownloadCheckFinishedDe OnDownloadFinished;
        internal static event OnDownloadCheckStartDe OnDownloadCheckStart;

        internal delegate void OnDownloadCheckFinishedDe(bool success);
        internal delegate void OnDownloadCheckStartDe();

        /// The variable contains all the level packages that will be downloaded.
        [Space, SerializeField] AddressableBundleToDownload[] levelPackagesToDownload;

        /// <summary>
        /// Cleared when BeginDownload starts and set only after a successful download. It is set
        /// after OnDownloadFinished has been raised, so listeners of that event still see false.
        /// </summary>
        [HideInInspector] public bool downloadComplete = false;

        List<string> downloadableCharacters;

        /// <summary>
        /// Set by any failed speaker sprite load in LoadDialogCharacters and never cleared in this
        /// class, so a single failure stays visible.
        /// </summary>
        [HideInInspector] public bool uiCharsDownloadFailed = false;
        /// <summary>
        /// Becomes true once LoadDialogCharacters has requested every sprite load, not when those
        /// loads complete.
        /// </summary>
        [HideInInspector] public bool charsDownload = false;

        private void Awake()
        {
            // Only this component is destroyed, not its GameObject. A second copy on the same
            // GameObject passes this check and replaces Instance.
            if (Instance != null && Instance.gameObject != gameObject)
            {
                Destroy(this);
                return;
            }

            Instance = this;

            // Missing keys leave both counters at their default of 0.
            if (PlayerPrefs.HasKey("lastChunkStarted"))
            {
                lastChunkStarted = PlayerPrefs.GetInt("lastChunkStarted");
            }

            if (PlayerPrefs.HasKey("lastChunkDownloaded"))
            {
                lastChunkDownloaded = PlayerPrefs.GetInt("lastChunkDownloaded");
            }
        }

        /// <summary>
        /// Runs on every enable, so each re-enable restarts sprite loading and resets
        /// charsDownload.
        /// </summary>
        private void OnEnable() {
            StartCoroutine(LoadDialogCharacters());
        }

        /// <summary>
        /// Runs asynchronously. isCheckFinished is called with true whether or not anything needs
        /// downloading, and callers read the actual answer from haveUpdate.
        /// </summary>
        internal void IsThereSomethingToDownload(Action<bool> isCheckFinished) {
            StartCoroutine(Main());

            IEnumerator Main() {
                List<string> catalogsToUpdate = new List<string>();
                AsyncOperationHandle<List<string>> handle = Addressables.CheckForCatalogUpdates(false);
                // If the check fails, the list stays empty, so no catalog update is attempted and
                // the size check uses the current catalogs.
                handle.Completed += (AsyncOperationHandle<List<string>> obj) => {
                    if (obj.Status == AsyncOperationStatus.Succeeded) {
                        catalogsToUpdate = obj.Result;
                    }

                    Addressables.Release(obj);
                };
                yield return handle;

                // Updating catalogs first makes the size check below use the newest remote
                // locations.
                if (catalogsToUpdate.Count > 0) {
                    var op = Addressables.UpdateCatalogs(catalogsToUpdate);
                    yield return op;
                }

                referencesToDownload = new List<AssetReference>();

                for (int i = 0; i < levelPackagesToDownload.Length; i++) {
                    // Selects every package whose chunkID is at most the active level index plus
                    // 1. For example, with active index 2, chunkIDs 1 and 3 qualify but 5 does
                    // not, and packageBundleToDownload becomes the last qualifying array index
                    // plus 1.
                    if (levelPackagesToDownload[i].DownloadOnReachedLevel <= LevelOrder.instance.GetActiveLevelIndex() + 1) {
                        referencesToDownload.AddRange(levelPackagesToDownload[i].AssetsToDownload);
                        packageBundleToDownload = i + 1;
                    }
                }

                AsyncOperationHandle<long> checkDownloadSizeLevels = Addressables.GetDownloadSizeAsync(referencesToDownload);
                yield return checkDownloadSizeLevels;

                // Both conditions are required: an empty list or a zero byte size both mean
                // nothing remains to fetch.
                haveUpdate = referencesToDownload.Count > 0 && checkDownloadSizeLevels.Result > 0;

                isCheckFinished.Invoke(true);
                Addressables.Release(checkDownloadSizeLevels);
            }
        }

        /// <summary>
        /// Starts no download itself. With an update pending, it only clears the flag and resets
        /// the progress fill and text, which must already be assigned at that point.
        /// </summary>
        internal void DownloadIfThereIsUpdate() {
            if (haveUpdate) {
                haveUpdate = false;

                downloadingFill.fillAmount = 0;
                amountToDownloadText.text = "";

                Debug.Log("ST_BG: addressables download update");
            } else {
                // With no update pending, listeners are told the download stage finished
                // successfully.
                OnDownloadFinished?.Invoke(true);
            }
        }

        /// <summary>
        /// Scans only the packages after those already selected. If one has now reached the level
        /// threshold, it hands off to CheckAndDownloadNewContent and returns without raising
        /// OnDownloadFinished.
        /// </summary>
        internal void CheckIfCanDownloadNewLevels() {
            for (int i = packageBundleToDownload; i < levelPackagesToDownload.Length; i++) {
                if (levelPackagesToDownload[i].DownloadOnReachedLevel <= LevelOrder.instance.GetActiveLevelIndex() + 1) {
                    CheckAndDownloadNewContent();
                    return;
                }
            }

            OnDownloadFinished?.Invoke(true);
        }

        private void CheckAndDownloadNewContent(bool forceOpenCheckPanel = false)
        {
        }

        // Start is called before the first frame update
        void Start()
        {
            // Checks only the first asset of each package to set isDownloaded. The checks run as
            // parallel coroutines and finish in later frames.
            for (int i = 0; i < levelPackagesToDownload.Length; i++)
            {
                StartCoroutine(CheckIfAssetDownloaded(levelPackagesToDownload[i].AssetsToDownload[0], i));
            }
        }

        /// Method is called from a different class for when the download chunks should be modified.
        public void LoadServerData(int chunk, bool specialChunk = false)
        {
            // The caller learns the outcome only through OnDownloadFinished, which is not raised
            // when no valid reference matches the chunk.
            if (!PlayerPrefs.HasKey("finishDownload"))
            {
                StartCoroutine(LateLoadServerData(chunk, specialChunk));

                return;
            }

            StartCoroutine(LateLoadServerData(chunk, specialChunk));
        }

        /// Method is used to catch the download chunk and initialize the download.
        IEnumerator LateLoadServerData(int chunk, bool specialChunk = false)
        {

            // Unlike IsThereSomethingToDownload, packages are selected by an exact match of
            // chunkID to chunk, so passing 3 downloads only the assets of chunk 3.
            List<string> catalogsToUpdate = new List<string>();
            // On catch, store the catalog name to the list for updating specific ones.
            AsyncOperationHandle<List<string>> handle = Addressables.CheckForCatalogUpdates(false);
            handle.Completed += (AsyncOperationHandle<List<string>> obj) =>
            {
                if (obj.Status == AsyncOperationStatus.Succeeded)
                {
                    // Store catalog list in a different string array.
                    catalogsToUpdate = obj.Result;
                }
                Addressables.Release(obj); // clean up
            };
            yield return handle;

            // Check if there are any
            if (catalogsToUpdate.Count > 0)
            {

                var op = Addressables.UpdateCatalogs(catalogsToUpdate);
                yield return op;
            }

            // Declare the list of new download assets.
            referencesToDownload = new List<AssetReference>();

            // Crate a list of new download assets by adding only the new files based on the download chunk.
            for (int i = 0; i < levelPackagesToDownload.Length; i++)
            {
                if (levelPackagesToDownload[i].DownloadOnReachedLevel == chunk)
                {
                    referencesToDownload.AddRange(levelPackagesToDownload[i].AssetsToDownload);
                }
            }

            // Special chunks download without touching the persisted chunk counters.
            if (!specialChunk)
            {
                lastChunkStarted = chunk;
                PlayerPrefs.SetInt("lastChunkStarted", chunk);
            }

            // Drops references with no valid runtime key, such as unassigned inspector slots, so
            // they are never passed to the size or download calls.
            List<AssetReference> bounceReferences = new List<AssetReference>();

            foreach (AssetReference reference in referencesToDownload)
            {
                if (reference.RuntimeKeyIsValid())
                {
                    bounceReferences.Add(reference);
                }
            }

            referencesToDownload = bounceReferences;

            // Check if there is an fixing to do.
            if (referencesToDownload.Count == 0)
            {
                // Returning here skips BeginDownload, leaves downloadComplete unchanged and raises
                // no event.
                Debug.Log("Nothing to download, return from method");
                yield break;
            }

            // If there is still content left to download, check the size.
            AsyncOperationHandle<long> checkDownloadSizeLevels = Addressables.GetDownloadSizeAsync(referencesToDownload);
            yield return checkDownloadSizeLevels;



            // If an update of the data is needed, reset the game loading bar
            if (referencesToDownload.Count > 0 && checkDownloadSizeLevels.Result > 0)
            {
                if (downloadingFill != null)
                {
                    downloadingFill.fillAmount = 0;
                }

                if (amountToDownloadText != null)
                {
                    amountToDownloadText.text = "";
                }
            }



            Addressables.Release(checkDownloadSizeLevels);

            // Initialize the download process
            BeginDownload(chunk, specialChunk);
        }

        /// The method begins the process of downloading the content.
        private void BeginDownload(int chunk, bool specialChunk = false)
        {
            downloadComplete = false;
            StartCoroutine(LoadLevelFixes());

            IEnumerator LoadLevelFixes()
            {
                // Union merges the dependencies of all references into one operation, so the
                // progress covers the whole chunk.
                AsyncOperationHandle handle = Addressables.DownloadDependenciesAsync(referencesToDownload, Addressables.MergeMode.Union);

                if (!specialChunk)
                {
                    lastChunkStarted = chunk;
                    PlayerPrefs.SetInt("lastChunkStarted", lastChunkStarted);
                }


                // Declare the size to dynamically determine the size till download
                long total = referencesToDownload.Count == 0 ? 0 : handle.GetDownloadStatus().TotalBytes;

                DownloadSize downloadSize;

                // The long division truncates. For example, 5,242,880 bytes gives 5, so MB is
                // used; 3,000 bytes gives 0 MB but 2 KB, so KB is used.
                if (Mathf.FloorToInt(total / 1024 / 1024) > 0)
                {
                    downloadSize = DownloadSize.MB;
                }
                else if (Mathf.FloorToInt(total / 1024) > 0)
                {
                    downloadSize = DownloadSize.KB;
                }
                else
                {
                    downloadSize = DownloadSize.B;
                }

                DownloadStatus status = handle.GetDownloadStatus();
                // Store the size value, based on the downloaded size
                long downloadSizeValue = total / (downloadSize == DownloadSize.MB ? 1024 * 1024 : (downloadSize == DownloadSize.KB ? 1024 : 1));

                // Update the download until all the files have been downloaded.
                while (!handle.IsDone)
                {
                    status = handle.GetDownloadStatus();
                    if (total > 0)
                    {
                        if (downloadingFill != null)
                        {
                            // For example, 2,621,440 of 5,242,880 bytes gives a fill of 0.5 and
                            // text reading Downloading (2 MB / 5 MB).
                            downloadingFill.fillAmount = status.DownloadedBytes / (float)total;
                        }

                        if (amountToDownloadText != null)
                        {
                            amountToDownloadText.text = $"{status.DownloadedBytes / (downloadSize == DownloadSize.MB ? 1024 * 1024 : (downloadSize == DownloadSize.KB ? 1024 : 1))} {downloadSize} / {downloadSizeValue} {downloadSize}";

                            // Add a prefix for the amount to download text field
                            string theAmounttoDownloadTextString = amountToDownloadText.text;
                            amountToDownloadText.text = $"Downloading ({theAmounttoDownloadTextString})";
                        }
                    }
                    yield return null;
                }

                Debug.Log(handle.Status);
                // The status is read before Release because the handle must not be used after it
                // is released.
                bool downloadSucceeded = handle.Status == AsyncOperationStatus.Succeeded;
                Addressables.Release(handle);

                if (!downloadSucceeded)
                {
                    // On failure, no progress is saved and downloadComplete stays false.
                    OnDownloadFinished?.Invoke(false);
                    yield break;
                }

                // Progress is recorded after the handle is released, only when the status was
                // Succeeded.
                if (!specialChunk)
                {
                    lastChunkDownloaded = chunk;
                    PlayerPrefs.SetInt("lastChunkDownloaded", chunk);
                }

                // Re-checks the first asset of every package so that isDownloaded reflects the
                // newly downloaded content.
                for (int i = 0; i < levelPackagesToDownload.Length; i++)
                {
                    StartCoroutine(CheckIfAssetDownloaded(levelPackagesToDownload[i].AssetsToDownload[0], i));
                }

                OnDownloadFinished?.Invoke(true);

                downloadComplete = true;

                // The finishDownload flag is written after the event. A scene load follows only
                // when the scene manager instance exists.
                PlayerPrefsX.SetBool("finishDownload", true);

                if (BG_SceneManager.instace)
                {
                    BG_SceneManager.instace.LoadScene(1);
                }
            }
        }

        /// <summary>
        /// A zero download size means the asset is already available locally; a nonzero size leaves
        /// the flag as it was.
        /// </summary>
        IEnumerator CheckIfAssetDownloaded(AssetReference reference, int listIndex)
        {
            AsyncOperationHandle<long> getDownloadSize = Addressables.GetDownloadSizeAsync(reference);

            yield return getDownloadSize;

            if (getDownloadSize.Result == 0)
            {
                // The flag is written through the array index because AddressableBundleToDownload
                // is a struct; a change made to a copy would be lost.
                levelPackagesToDownload[listIndex].isDownloaded = true;

            }
        }

        public void CheckDownloadedLevels()
        {
        }

        /// This method can be used to check how many levels have a downloaded set.
        public int CountDownloadedLevels()
        {
            // The count depends on the asynchronous CheckIfAssetDownloaded coroutines, so it can
            // be too low if called before they finish.
            int count = 0;

            for (int i = 0; i < levelPackagesToDownload.Length; i++)
            {
                if (levelPackagesToDownload[i].isDownloaded)
                {
                    count++;
                }
            }

            return count;
        }

        public void DownloadCharacters()
        {
            StartCoroutine(DownloadCharactersCO());
        }

        /// <summary>
        /// Each character needs a child of the timeline parent named by its assetReferenceKey, and
        /// that child must carry an Animator.
        /// </summary>
        IEnumerator DownloadCharactersCO()
        {
            Transform parentToDownload = BgTimelineCharacters.instance.gameObject.transform;

            foreach (DownloadableCharacters character in BgTimelineCharacters.instance.characters)
            {
                Transform characterRoot = parentToDownload.Find(character.assetReferenceKey);

                // Instantiated under the parent in local space; only its children are kept.
                var loadOp = Addressables.InstantiateAsync(character.assetReferenceKey, parentToDownload, false);
                yield return loadOp;

                loadOp.Result.transform.rotation = characterRoot.rotation;

                // SetParent removes the child from the instance, so index 0 always points at the
                // next remaining child until none are left.
                while(loadOp.Result.transform.childCount > 0)
                {
                    loadOp.Result.transform.GetChild(0).SetParent(characterRoot);
                }

                // Rebinding after the move lets the Animator and each timeline director pick up
                // the transplanted objects.
                characterRoot.GetComponent<Animator>().Rebind();

                foreach (CharacterTimeline cd in BgTimelineController.instance.characterDirectors)
                {
                    cd.playableDirector.RebindPlayableGraphOutputs();
                }

                // Only the emptied shell is destroyed; its former children now live under
                // characterRoot.
                Destroy(loadOp.Result.transform.gameObject);
            }
        }


        /// <summary>
        /// Loads are started without waiting for them. Each lambda captures its own per-iteration
        /// DialogueSequence, so every callback writes its sprite into the right sequence.
        /// </summary>
        IEnumerator LoadDialogCharacters()
        {
            downloadableCharacters = new List<string>();
            charsDownload = false;
            // Waits until the end of the current frame before reading BgDayController.instance.
            yield return new WaitForEndOfFrame();
            if (BgDayController.instance != null)
            {
                foreach (BgDay day in BgDayController.instance.days)
                {
                    foreach (BgTasks bgTasks in day.tasks)
                    {
                        if (bgTasks.cutscene != null)
                        {
                            if (bgTasks.cutscene.dialogue != null)
                            {
                                foreach (DialogueSequence ds in bgTasks.cutscene.dialogue.sequences)
                                {
                                    // References without a valid key are skipped, leaving the
                                    // matching sprite field untouched.
                                    if (ds.speakerImageAsset.RuntimeKeyIsValid())
                                    {
                                        Addressables.LoadAssetAsync<Sprite>(ds.speakerImageAsset).Completed += (handle) => {
                                            if (handle.Status == AsyncOperationStatus.Succeeded)
                                            {
                                                ds.speakerImage = handle.Result;
                                            }
                                            else
                                            {
                                                uiCharsDownloadFailed = true;
                                            }
                                        };
                                    }

                                    if(ds.secondSpeakerImageAsset.RuntimeKeyIsValid())
                                    {
                                        Addressables.LoadAssetAsync<Sprite>(ds.secondSpeakerImageAsset).Completed += (handle) => {
                                            if (handle.Status == AsyncOperationStatus.Succeeded)
                                            {
                                                ds.secondSpeakerImage = handle.Result;
                                            }
                                            else
                                            {
                                                uiCharsDownloadFailed = true;
                                            }
                                        };
                                    }
                                }
                            }

                            // Additional cutscene elements get the same sprite loading as the main
                            // dialogue.
                            if (bgTasks.cutscene.additinalCutscene.Count > 0)
                            {
                                foreach (CutsceneElement cutsceneElement in bgTasks.cutscene.additinalCutscene)
                                {
                                    if (cutsceneElement.cutsceneDialogue != null)
                                    {
                                        foreach (DialogueSequence ds in cutsceneElement.cutsceneDialogue.sequences)
                                        {
                                            if (ds.speakerImageAsset.RuntimeKeyIsValid())
                                            {
                                                Addressables.LoadAssetAsync<Sprite>(ds.speakerImageAsset).Completed += (handle) => {
                                                    if (handle.Status == AsyncOperationStatus.Succeeded)
                                                    {
                                                        ds.speakerImage = handle.Result;
                                                    }
                                                    else
                                                    {
                                                        uiCharsDownloadFailed = true;
                                                    }
                                                };
                                            }

                                            if (ds.secondSpeakerImageAsset.RuntimeKeyIsValid())
                                            {
                                                Addressables.LoadAssetAsync<Sprite>(ds.secondSpeakerImageAsset).Completed += (handle) => {
                                                    if (handle.Status == AsyncOperationStatus.Succeeded)
                                                    {
                                                        ds.secondSpeakerImage = handle.Result;
                                                    }
                                                    else
                                                    {
                                                        uiCharsDownloadFailed = true;
                                                    }
                                                };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Set as soon as every request has been issued; completions and failures arrive later
            // through the callbacks.
            charsDownload = true;
        }

        /// <summary>
        /// Returns true when every main dialogue sequence has its speaker sprite, plus its second
        /// sprite when showOtherSpeaker is set. It also returns true when BgDayController.instance
        /// is null.
        /// </summary>
        public bool CheckIfUICharactersDownloaded()
        {
            bool allUICharsDownloaded = true;

            if (BgDayController.instance != null)
            {
                foreach (BgDay day in BgDayController.instance.days)
                {
                    foreach (BgTasks bgTasks in day.tasks)
                    {
                        if (bgTasks.cutscene != null)
                        {
                            if (bgTasks.cutscene.dialogue != null)
                            {
                                foreach (DialogueSequence ds in bgTasks.cutscene.dialogue.sequences)
                                {
                                    if (ds.speakerImage == null)
                                    {
                                        allUICharsDownloaded = false;
                                    }

                                    if(ds.showOtherSpeaker && ds.secondSpeakerImage == null)
                                    {
                                        allUICharsDownloaded = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return allUICharsDownloaded;
        }
    }
}
