/*
 * Gates entry into the next scene on the Android expansion (OBB) file. Off Android it loads
 * nextScene at once. On Android, FetchOBB asks GooglePlayDownloader for the storage and OBB paths.
 * If there is no main OBB it starts a Play download, and OnApplicationFocus checks again when the
 * app regains focus. Once the OBB is found, LoadLevel opens it through WWW and then loads
 * nextScene asynchronously. The fetched and loading flags tie these steps together, and each
 * status is shown through ShowMessage using localized texts.
 */
using System;
using System.Collections;
using Malee.Hive.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AndroidObbDownloader : MonoBehaviour
{
    [Serializable]
    private class LocalizedText
    {
        public SystemLanguage code;
        public string text;
    }


    [Serializable]
    private class LocalizedEntry
    {
        public string key;
        public LocalizedText[] texts;
    }


    [Serializable]
    private class Localization
    {
        public LocalizedEntry[] entries;

        /// <summary>
        /// Finds the first entry with a matching key, then that entry's text for the device
        /// language. If either lookup misses, it returns defaultText.
        /// </summary>
        public string Get(string key, string defaultText)
        {
            LocalizedEntry entry = entries.FirstOrDefault(t => t.key == key);

            if (entry != null)
            {
                SystemLanguage code = Application.systemLanguage;
                
                LocalizedText localizedText = entry.texts.FirstOrDefault(t => t.code == code);

                return localizedText != null ? localizedText.text : defaultText;
            }

            return defaultText;
        }
    }


    public GameObject ui;
    public Text message;
    public Image loader;

    public string nextScene;

    [SerializeField]
    private Localization localization;

    /// <summary>
    /// True while a LoadLevel coroutine is running, so LoadOBB does not start a second one.
    /// </summary>
    private bool loading;
    /// <summary>
    /// Set once a download was requested or a load failed; only then does regaining focus trigger a
    /// new check.
    /// </summary>
    private bool fetched;


    /// <summary>
    /// Hides every UI element so nothing shows until ShowMessage is called.
    /// </summary>
    private void Awake()
    {
        loading = false;
        fetched = false;

        ui.SetActive(false);
        message.gameObject.SetActive(false);
        loader.gameObject.SetActive(false);
    }

    private void Start()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            SceneManager.LoadScene(nextScene);
        }
        else
        {
            FetchOBB();
        }
    }

    private string GetText(string key, string defaultText)
    {
        return localization.Get(key, defaultText);
    }

    private void ShowMessage(string text)
    {
        ui.SetActive(true);
        loader.gameObject.SetActive(false);
        message.gameObject.SetActive(true);

        // Texts are always shown in upper case, including the localized ones.
        message.text = text.ToUpper();
    }

    /// <summary>
    /// Has three outcomes: no storage path shows an error, a missing main OBB starts the Play
    /// download, and an existing OBB is loaded at once.
    /// </summary>
    private void FetchOBB()
    {
        string expPath, mainPath, patchPath;

        bool canLoadGame = CanLoadGame(out expPath, out mainPath, out patchPath);

        Debug.Log("Can Load Game? " + canLoadGame + ", expPath: " + expPath + ", mainPath: " + mainPath + ", patchPath: " + patchPath);

        // NO EXP PATH MEANS NO STORAGE
        if (string.IsNullOrEmpty(expPath))
        {
            ShowMessage(GetText("no_storage", "No storage is available on your device!"));
        }
        else if (!canLoadGame)
        {
            // Set before the download starts, so the focus change that follows the download UI
            // makes OnApplicationFocus check again.
            fetched = true;

            Debug.Log("Fetching");
            GooglePlayDownloader.FetchOBB();
        }
        else
        {
            LoadOBB(mainPath);
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationFocus " + focus + ", fetched: " + fetched);

        // PERMISSION WAS GRANTED FOR SETTINGS
        if (focus && fetched)
        {
            string expPath, mainPath, patchPath;

            bool canLoadGame = CanLoadGame(out expPath, out mainPath, out patchPath);

            if (canLoadGame)
            {
                LoadOBB(mainPath);
            }
            else
            {
                ShowMessage("Cannot find OBB\n"+ "expPath: " + expPath + "\nmain path: " + mainPath + "\npatch path: " + patchPath);
            }
        }
    }

    /// <summary>
    /// Clears all three outputs first. Returns true only on Android when both the expansion path
    /// and the main OBB path are non-empty. patchPath is reported but never affects the result.
    /// </summary>
    private bool CanLoadGame(out string expPath, out string mainPath, out string patchPath)
    {
        expPath = patchPath = mainPath = null;

        if (Application.platform == RuntimePlatform.Android && GooglePlayDownloader.RunningOnAndroid())
        {
            expPath = GooglePlayDownloader.GetExpansionFilePath();

            // NO EXP PATH MEANS NO STORAGE
            if (!string.IsNullOrEmpty(expPath))
            {
                mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

                return !string.IsNullOrEmpty(mainPath);
            }
        }

        return false;
    }

    private void LoadOBB(string mainPath)
    {
        Debug.Log("Load OBB, already loading: " + loading);

        // Focus can return more than once, and this flag stops a second coroutine. It is reset
        // after a failed load, so a later focus change can try again.
        if (!loading)
        {
            loading = true;

            StartCoroutine(LoadLevel(mainPath));
        }
    }

    private IEnumerator LoadLevel(string mainPath)
    {
        ShowMessage(GetText("loading", "Loading..."));

        Debug.Log("Load OBB " + mainPath);

        var uri = "file://" + mainPath;

        // Reads the main OBB through the WWW cache API with version 0.
        WWW www = WWW.LoadFromCacheOrDownload(uri, 0);

        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Download Error: " + www.error);

            // Both flags are reset so a later focus return runs CanLoadGame and LoadOBB again.
            loading = false;
            fetched = true;

            ShowMessage(GetText("permission_error", "External storage was denied read access. Please enable storage permission in your Application Manager."));
        }
        else
        {
            Debug.Log("Download Success, Loading next scene: " + nextScene);

            // Raises background loading priority before the async scene load so it finishes
            // sooner.
            Application.backgroundLoadingPriority = ThreadPriority.High;

            AsyncOperation loadOp = SceneManager.LoadSceneAsync(nextScene);

            yield return loadOp;

            Debug.Log("Application Load Complete!");
        }
    }
}
