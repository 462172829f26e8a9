/*
 * Shared base for the puzzle scenes: subclasses supply the bundle path, the loading and the
 * exercise setup. This class fetches the bundle, finds the pause and hint UI by name and toggles
 * them for pause.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class GenericPuzzleManager : MonoBehaviour
{
    protected HintButton hintButton;
    protected GameObject pauseButton;

    [HideInInspector]
    public PausePanel pausePanel;
    public AsyncOperation winScreenLoadingOperation;

    #region abstract methods

    protected abstract string GetBundlePath();
    protected abstract bool LoadBundle();
    protected abstract void SetExercise(ExerciseDefinition exercise, Sprite[] hiddenObjects, Sprite[] mainImages);

    #endregion abstract methods

    /// <summary>
    /// Blocks the main thread in two busy-waits, first for the cache and then for the download, so
    /// the frame freezes until the bundle arrives.
    /// </summary>
    protected AssetBundle GetBundle()
    {
        // Clear all loaded assets from memory.
        // NOTE: We must assure that any asset bundle gets unloaded when finished using.
        AssetBundle.UnloadAllAssetBundles(false);

        while (!Caching.ready)
        {
        }

        WWW www = new WWW(GetBundlePath());
        while (!www.isDone)
        {
        }

        AssetBundle bundle = www.assetBundle;
        www.Dispose();
        return bundle;
    }

    protected virtual void Start()
    {
        hintButton = GameObject.Find("HintButton").GetComponent<HintButton>();
        pauseButton = GameObject.Find("PauseButton");
        pausePanel = GameObject.Find("PausePanel").GetComponent<PausePanel>();
        // PausePanel must be active in the scene for Find to see it; it is hidden right after.
        pausePanel.gameObject.SetActive(false);
    }

    public virtual void SetPause(bool pause)
    {
        pauseButton.transform.parent.GetComponent<UnityEngine.UI.Button>().enabled = !pause;
        hintButton.SetEnabled(!pause);
    }

    public bool IsPaused()
    {
        return pausePanel.IsOpen();
    }

    public void ActivateWinScreenAdditiveScene()
    {
        winScreenLoadingOperation.allowSceneActivation = true;
    }
}
