/*
 * Moves a loading screen through a chain of stages, each an ILoadingState that this
 * MonoBehaviour's Update ticks every frame. The stages run in order: asset bundle loaders, then an
 * optional default texture scene, then a level-specific texture scene looked up in a config, then
 * a tip timer. Each stage writes its own percentage field through UpdateProgress, and the screen
 * averages the five percentage fields into one overall value. A stage advances by calling
 * ChangeState, which runs the old stage's LeaveState before the new stage's EnterState. When the
 * tip timer is done, the next level is loaded additively and the screen removes its helper objects
 * and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Contract for one stage: EnterState runs once when ChangeState installs it, UpdateProgress
    /// then Update run each frame while it is current, and LeaveState runs once when ChangeState
    /// replaces it.
    /// </summary>
    public interface ILoadingState
    {
        void Update(LoadingScreen ls);
        void EnterState(LoadingScreen ls);
        void LeaveState(LoadingScreen ls);
        void UpdateProgress(LoadingScreen ls);
    }

    /// <summary>
    /// First stage: it tracks only waitable objects that carry an AssetBundleLoader and waits until
    /// every one of them reports done.
    /// </summary>
    public class AssetBundleLoadingState : ILoadingState
    {
        /// <summary>
        /// Mean progress of the tracked loaders, or 100 when there are none; UpdateProgress copies
        /// it to the screen.
        /// </summary>
        private float mProgress;

        private List<LoadingScreenWaitableObject> mAssetBundleLoaderList = new List<LoadingScreenWaitableObject>();

        public void Update(LoadingScreen ls)
        {
            // Sums progress and counts finished loaders in one pass. For example, if GetProgress
            // returns 100, 50 and 0, the sum of 150 divided by 3 gives 50.
            int assetBundles = mAssetBundleLoaderList.Count;
            int assetBundlesDone = 0;
            float progress = 0;
            foreach (LoadingScreenWaitableObject l in mAssetBundleLoaderList)
            {
                progress += l.GetProgress();
                if (l.IsDoneLoading())
                {
                    ++assetBundlesDone;
                }
            }
            if (assetBundles > 0)
            {
                Debug.Log(progress + "/" + assetBundles);
                mProgress = progress/assetBundles;
                Debug.Log("Currently Loading Asset bundle :" + mProgress);
            }
            else
            {
                // With no asset bundle loaders, the stage reports full, and the check below
                // matches 0 == 0, so it hands over to the texture stages on the first frame.
                mProgress = 100;
                if (mAssetBundleLoaderList.Count > 0)
                {
                    Debug.Log("Done Loading asset bundles(if any).");
                }
            }

            // Advances only when the done count equals the total. When default textures are turned
            // off, that stage is skipped, and its share is set to 100 here so the overall average
            // can still reach full.
            if (assetBundlesDone == assetBundles)
            {
                if (ls.mLoadDefaultTextures)
                {
                    ls.ChangeState(new DefaultTextureLoadingState());
                }
                else
                {
                    ls.mDefaultTexturesPercent = 100;
                    ls.ChangeState(new SpecificTextureLoadingState());
                }
            }
        }

        /// <summary>
        /// Filters the screen's waitable list once, on entry, so this stage never tracks objects
        /// added to that list later.
        /// </summary>
        public void EnterState(LoadingScreen ls)
        {
            foreach (LoadingScreenWaitableObject assetBundle in ls.mWaitableObjects)
            {
                if (assetBundle.GetComponent<AssetBundleLoader>() != null)
                {
                    mAssetBundleLoaderList.Add(assetBundle);
                }
            }
        }

        /// <summary>
        /// Pins this stage's share at 100 on exit, whatever value was last reported.
        /// </summary>
        public void LeaveState(LoadingScreen ls)
        {
            ls.mAssetBundlePercent = 100;
        }

        public void UpdateProgress(LoadingScreen ls)
        {
            ls.mAssetBundlePercent = mProgress;
        }
    }

    /// <summary>
    /// Second stage: it spawns a loader prefab that additively loads the scene named
    /// DefaultTextures, and waits for the prefab's waitable component to finish.
    /// </summary>
    public class DefaultTextureLoadingState : ILoadingState
    {
        private LoadingScreenWaitableObject mDefaultTextures;

        public void Update(LoadingScreen ls)
        {
            if (mDefaultTextures != null && mDefaultTextures.IsDoneLoading())
            {
                ls.ChangeState(new SpecificTextureLoadingState());
            }
        }

        /// <summary>
        /// The prefab must carry both a LoadingScreenWaitableObject, kept for progress and
        /// completion, and an AdditiveLoader, which starts the load.
        /// </summary>
        public void EnterState(LoadingScreen ls)
        {
            GameObject go =
                Instantiate(AssetLoader.Load<GameObject>("Prefabs/AdditiveLoader")) as GameObject;
            mDefaultTextures = go.GetComponent<LoadingScreenWaitableObject>();
            go.GetComponent<AdditiveLoader>().LoadAsyncAdditiveLevel("DefaultTextures");
        }

        public void LeaveState(LoadingScreen ls)
        {

            ls.mDefaultTexturesPercent = 100;
            Destroy(mDefaultTextures.gameObject);
        }

        public void UpdateProgress(LoadingScreen ls)
        {
            if (mDefaultTextures != null)
            {
                ls.mDefaultTexturesPercent = mDefaultTextures.GetProgress();
            }
        }
    }

    /// <summary>
    /// Third stage: it additively loads a texture scene chosen by the level number, or hands over
    /// at once when the config has no entry for that level.
    /// </summary>
    public class SpecificTextureLoadingState : ILoadingState
    {
        private LoadingScreenWaitableObject mSpecificTexture;

        public void Update(LoadingScreen ls)
        {
            if (mSpecificTexture != null && mSpecificTexture.IsDoneLoading())
            {
                ls.ChangeState(new TipsLoadingState());
            }
        }

        /// <summary>
        /// An empty scene name means no match, so it jumps straight to the tips stage. ChangeState
        /// then runs this stage's LeaveState from inside EnterState, which sets the percentage to
        /// 100 and skips the destroy because mSpecificTexture is still null. The return stops a
        /// loader from being spawned after the stage has already been replaced.
        /// </summary>
        public void EnterState(LoadingScreen ls)
        {
            int level = LoadLevelHelper.GetOrCreateParamObject().mLevelToLoad;
            string texturesBundleName = RetrieveSpecificSceneToLoad(level);
            if (texturesBundleName.Length == 0)
            {
                ls.ChangeState(new TipsLoadingState());
                return;
            }
            Debug.Log(texturesBundleName);
            GameObject go =
                Instantiate(AssetLoader.Load<GameObject>("Prefabs/AdditiveLoader")) as GameObject;
            mSpecificTexture = go.GetComponent<LoadingScreenWaitableObject>();
            go.GetComponent<AdditiveLoader>().LoadAsyncAdditiveLevel(texturesBundleName);
        }

        public void LeaveState(LoadingScreen ls)
        {
            ls.mSpecificTexturesPercent = 100;
            if (mSpecificTexture != null)
            {
                Destroy(mSpecificTexture.gameObject);
            }
        }

        public void UpdateProgress(LoadingScreen ls)
        {
            if (mSpecificTexture != null)
            {
                ls.mSpecificTexturesPercent = mSpecificTexture.GetProgress();
            }
        }

        /// <summary>
        /// Reads the TextureScenes config text asset and turns it into a node list for ParseConfig.
        /// </summary>
        private static string RetrieveSpecificSceneToLoad(int level)
        {
            TextAsset asset = AssetLoader.Load<TextAsset>("Configs/TextureScenes");
            List<Node> config = ConfigManager.getConfig(asset.text);

            return ParseConfig(config, level);
        }

        /// <summary>
        /// Scans the nodes in order for a LEVEL node whose value equals the level as text, and
        /// returns the value of the SPECIFICSCENE node right after it. For level 3, the nodes LEVEL
        /// 2, SPECIFICSCENE A, LEVEL 3, SPECIFICSCENE B give B. No match gives an empty string.
        /// </summary>
        private static string ParseConfig(List<Node> config, int level)
        {
            bool levelFound = false;
            foreach (Node node in config)
            {
                if (levelFound)
                {
                    if (node.name == "SPECIFICSCENE")
                    {
                        return node.value;
                    }
                    // The match is dropped when the next node is not SPECIFICSCENE. The reset
                    // comes before the LEVEL check below, so that same node can still start a new
                    // match if it is itself a matching LEVEL node.
                    levelFound = false;
                }

                if (node.name == "LEVEL" && node.value == level.ToString())
                {
                    Debug.Log("found level");
                    levelFound = true;
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Last stage: it waits on an existing scene object named LoadingTimer, then starts loading the
    /// next level.
    /// </summary>
    public class TipsLoadingState : ILoadingState
    {
        private LoadingScreenWaitableObject mLoadingTimer;

        public void Update(LoadingScreen ls)
        {
            // Starts the level load first, then clears the state. ChangeState(null) runs this
            // stage's LeaveState, and with no state installed the screen's Update stops ticking
            // stages.
            if (mLoadingTimer != null && mLoadingTimer.IsDoneLoading())
            {
                ls.startFinalLevelLoading();
                ls.ChangeState(null);
            }
        }

        public void EnterState(LoadingScreen ls)
        {
            // Requires an active object named LoadingTimer with a LoadingScreenWaitableObject
            // component.
            mLoadingTimer = GameObject.Find("LoadingTimer").GetComponent<LoadingScreenWaitableObject>();
        }

        public void LeaveState(LoadingScreen ls)
        {
            ls.mTipsPercent = 100;
            Destroy(mLoadingTimer.gameObject);
        }

        public void UpdateProgress(LoadingScreen ls)
        {
            if (mLoadingTimer != null)
            {
                ls.mTipsPercent = mLoadingTimer.GetProgress();
            }
        }
    }

    /// <summary>
    /// Null before Start and after the tips stage finishes.
    /// </summary>
    public ILoadingState mCurrentLoadingState;
    public string mNextLevel;

    /// <summary>
    /// Start replaces this with the list supplied by the params object.
    /// </summary>
    public IList<LoadingScreenWaitableObject> mWaitableObjects = new List<LoadingScreenWaitableObject>();

    private float mProgress;
    /// <summary>
    /// Per-stage percentages averaged in Update. Each is written by its stage and pinned at 100
    /// when that stage leaves.
    /// </summary>
    public float mAssetBundlePercent;
    public float mDefaultTexturesPercent;
    public float mSpecificTexturesPercent;
    public float mTipsPercent;
    /// <summary>
    /// Written only while mFinalLoading is non-null, from the async operation's 0 to 1 progress
    /// scaled to 100.
    /// </summary>
    public float mFinalLevelLoading;
    public bool mLoadDefaultTextures;

    public bool mIsLevelLoader = true;
    public float GetProgress()
    {
        return mProgress;
    }

    private Sprite mActivityIndicator;

    private AsyncOperation mFinalLoading;
    /// <summary>
    /// Copies its settings from the scene object named LoadingScreenParams, which must exist when
    /// Start runs. It destroys that object, starts the asset bundle stage, then shows the native
    /// activity view and the tip texts.
    /// </summary>
    void Start()
    {

        LoadingScreenParams mLoadingScreenParams = GameObject.Find("LoadingScreenParams").GetComponent<LoadingScreenParams>();
        mIsLevelLoader = mLoadingScreenParams.isLevelLoader;
        mWaitableObjects = mLoadingScreenParams.WaitableObjectsList;
        mNextLevel = mLoadingScreenParams.NextLevel;
        mLoadDefaultTextures = mLoadingScreenParams.loadDefaultTexture;
        mProgress = 0;
        Destroy(mLoadingScreenParams.gameObject);
        ChangeState(new AssetBundleLoadingState());

        EtceteraBinding.showActivityView();
        DisplayTips(mLoadingScreenParams.LoadingText);
    }

    /// <summary>
    /// Spins the activity sprite, ticks the current stage, then recomputes overall progress as the
    /// plain mean of five percentages. For example, 100, 100, 40, 0 and 0 give 240 / 5 = 48.
    /// </summary>
    void Update()
    {
        if (mActivityIndicator != null)
        {
            mActivityIndicator.Transform();
        }

        if (mCurrentLoadingState != null)
        {
            // UpdateProgress comes before Update, so the stage's share is written before Update
            // can replace that stage.
            mCurrentLoadingState.UpdateProgress(this);
            mCurrentLoadingState.Update(this);
        }

        if (mFinalLoading != null)
        {
            mFinalLevelLoading = mFinalLoading.progress * 100;
        }

        mProgress = (mSpecificTexturesPercent +
                     mAssetBundlePercent +
                     mDefaultTexturesPercent +
                     mFinalLevelLoading +
                     mTipsPercent) / 5;
    }

    /// <summary>
    /// A non-empty text is split on '|', and its first and second pieces become locale keys for the
    /// tip title and body. The LOADING label, the activity indicator with its LoadingRotator, and a
    /// hidden TIP_CLICK label are always created. Every text is placed on layer 11.
    /// </summary>
    private void DisplayTips(string text)
    {
        if (text.Length > 0)
        {
            string[] texts = text.Split('|');
            GameObject tipsTitle =
                LocalizationManager.GetInstance().CreateTextMeshFromLocale(texts[0], "TextLithosBlack");
            tipsTitle.renderer.material.color = new Color(0, 0, 0, 1);
            tipsTitle.name = "TIP_TITLE";
            tipsTitle.transform.position = new Vector3(300, -265, 0);
            tipsTitle.layer = 11;
            GameObject instructions =
                LocalizationManager.GetInstance().CreateTextMeshFromLocale(texts[1], "TextLithosBlack");
            instructions.renderer.material.color = new Color(0, 0, 0, 1);
            instructions.name = "TIP_TEXT";
            instructions.transform.position = new Vector3(300, -295, 0);
            instructions.layer = 11;
            StringUtils.WrapText(instructions.GetComponent<TextMesh>(), 425);
        }

        GameObject loading =
            LocalizationManager.GetInstance().CreateTextMeshFromLocale("LOADING", "TextLithosBlack");
        loading.renderer.material.color = GUIConstant.RED_CONTINUE;
        loading.name = "LOADING";
        loading.transform.position = new Vector3(500, -475, 0);
        loading.layer = 11;

        mActivityIndicator = SpriteSet.InstanciateSprite("ActivityIndicator");
        mActivityIndicator.GetGameObject().name = "ActivityIndicator";
        mActivityIndicator.GetGameObject().AddComponent<LoadingRotator>();
        mActivityIndicator.SetPosition(new Vector2(670, 440));
        mActivityIndicator.SetZ(-775);
        GameObject tipClick =
            LocalizationManager.GetInstance().CreateTextMeshFromLocale("LOADING_CONTINUE", "TextLithosBlack");
        tipClick.renderer.material.color = GUIConstant.RED_CONTINUE;
        tipClick.name = "TIP_CLICK";
        // Created hidden, and nothing in this class turns it on.
        tipClick.renderer.enabled = false;
        tipClick.transform.position = new Vector3(450, -475, 0);
        tipClick.layer = 11;
    }

    /// <summary>
    /// Leave runs before the field is replaced and Enter after. A stage that calls ChangeState from
    /// its own EnterState is therefore left itself, and the field ends up holding the newer stage.
    /// Passing null only leaves the current stage.
    /// </summary>
    public void ChangeState(ILoadingState newState)
    {
        if (mCurrentLoadingState != null)
        {
            mCurrentLoadingState.LeaveState(this);
        }
        mCurrentLoadingState = newState;
        if (mCurrentLoadingState != null)
        {
            mCurrentLoadingState.EnterState(this);
        }
    }

    /// <summary>
    /// Coroutine path: it resets the listed managers with -1 and starts an async additive load,
    /// keeping mFinalLoading so Update can report its progress. Once the load is done, it removes
    /// the loading tracker and camera, activates the scenario for the stored level and destroys
    /// this screen.
    /// </summary>
    private System.Collections.IEnumerator loadLevel()
    {
        RouteEngine.OnLevelWasLoaded(-1);
        CharacterManager.OnLevelWasLoaded(-1);
        ObjectiveManager.OnLevelWasLoaded(-1);
        ZManager.OnLevelWasLoaded(-1);
        RayCasterManager.OnLevelWasLoaded(-1);
        AudioManager.OnLevelWasLoaded(-1);
        BuildingManager.OnLevelWasLoaded(-1);
        SpriteSet.OnLevelWasLoaded(-1);
        mFinalLoading = Application.LoadLevelAdditiveAsync(mNextLevel);
        yield return mFinalLoading;

        Debug.Log("LoadingFinished");
        Destroy(GameObject.Find("ProgressTracker"));
        Destroy(GameObject.Find("Loading-AutoAdjustingCamera"));
        yield return new WaitForSeconds(0);
        ParamsObject levelParams = LoadLevelHelper.GetOrCreateParamObject();
        ScenarioManager.OnLevelWasLoaded(levelParams.mLevelToLoad);
        ScenarioManager.ActivateScenario();
        EtceteraBinding.hideActivityView();
        Destroy(gameObject);
    }

    /// <summary>
    /// After a zero-second wait, it activates the scenario only when this screen is a level loader,
    /// then hides the activity view and destroys the screen.
    /// </summary>
    private System.Collections.IEnumerator OnLevelWasLoadedLater()
    {
        yield return new WaitForSeconds(0);
        if (mIsLevelLoader)
        {
            ParamsObject levelParams = LoadLevelHelper.GetOrCreateParamObject();
            ScenarioManager.OnLevelWasLoaded(levelParams.mLevelToLoad);
            ScenarioManager.ActivateScenario();
        }
        EtceteraBinding.hideActivityView();
        Destroy(gameObject);
    }

    /// <summary>
    /// After a zero-second wait, it removes the loading tracker and camera. Without a
    /// CinematicParamObject, it limits AutoAdjustingCamera to layer 11, sets timeScale to 0,
    /// activates the pause and adds a LevelStarter. Otherwise it only removes the loading tween.
    /// </summary>
    private System.Collections.IEnumerator OnLevelWasLoadedLaterSync()
    {
        yield return new WaitForSeconds(0);

        Destroy(GameObject.Find("ProgressTracker"));
        Destroy(GameObject.Find("Loading-AutoAdjustingCamera"));


        if (GameObject.Find("CinematicParamObject") == null)
        {
            Camera cam = GameObject.Find("AutoAdjustingCamera").GetComponent<Camera>();
            cam.cullingMask = 1 << 11;
            Time.timeScale = 0;
            PauseManager.Instance().ActivatePause(false);
            new GameObject("LevelStarter").AddComponent<LevelStarter>();
        }
        else
        {
            Destroy(GameObject.Find("Loading-Tween"));
        }
        EtceteraBinding.hideActivityView();
        Destroy(gameObject);
    }

    /// <summary>
    /// Resets the same managers plus EclipseHandler, requests an additive load of the next level,
    /// and activates the scenario for the stored level. Cleanup then runs in a coroutine.
    /// </summary>
    private void loadLevelSync()
    {
        RouteEngine.OnLevelWasLoaded(-1);
        CharacterManager.OnLevelWasLoaded(-1);
        ObjectiveManager.OnLevelWasLoaded(-1);
        ZManager.OnLevelWasLoaded(-1);
        RayCasterManager.OnLevelWasLoaded(-1);
        AudioManager.OnLevelWasLoaded(-1);
        BuildingManager.OnLevelWasLoaded(-1);
        SpriteSet.OnLevelWasLoaded(-1);
        EclipseHandler.OnLevelWasLoaded(-1);

        Application.LoadLevelAdditive(mNextLevel);

        ParamsObject levelParams = LoadLevelHelper.GetOrCreateParamObject();
        ScenarioManager.OnLevelWasLoaded(levelParams.mLevelToLoad);
        ScenarioManager.ActivateScenario();
        Debug.Log("LoadingFinished");
        StartCoroutine(OnLevelWasLoadedLaterSync());
    }

    /// <summary>
    /// Called by the tips stage once its timer is done, and uses the synchronous path.
    /// </summary>
    private void startFinalLevelLoading()
    {
        Debug.Log("LoadingStarted");
        loadLevelSync();
    }
}
