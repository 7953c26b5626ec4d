using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class CinematicLoader : MonoBehaviour
{
    public interface ICinematicOnAnimationFinished
    {
        void OnAnimationFinished(int cinematicIndex);
    }

    public class LoadLevel : ICinematicOnAnimationFinished
    {
        private string levelToLoad = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public LoadLevel(string levelToLoad)
        {
            this.levelToLoad = levelToLoad;
        }

        public void OnAnimationFinished(int cinematicIndex)
        {
            AudioManager.StopBGM();
            LoadLevelHelper.LoadLevel(levelToLoad);
        }
    }

    public class LoadWorldMap : ICinematicOnAnimationFinished
    {
        public void OnAnimationFinished(int cinematicIndex)
        {
            AudioManager.StopBGM();
            if (ProgressManager.HighestLevelCompleted == 40 && cinematicIndex == 5)
            {
                ParamsObject paramsObject = LoadLevelHelper.GetOrCreateParamObject();
                paramsObject.mCameFromWorldMap = true;
                paramsObject.mMenuToLoad = "Credits";
                LoadLevelHelper.LoadLevel("Menu");
            }
            else
            {
                LoadLevelHelper.LoadWorldMap();
            }
        }
    }

    private enum FadeStatus { Visible, FadeIn, FadeOut, Hidden }

    private int cinematicIndex;

    private TextLabel subtitles;
    private GameObject cinematic;
    private MeshRenderer subtitlesBackground;
    private ICinematicOnAnimationFinished onAnimationFinished;
    private Hashtable mCharacters = new Hashtable();
    private MeshRenderer fadeMask;

    //Need two animation and camera objects to quickly cut between two pre-determined
    //camera angles
    private GameObject camObj;
    private GameObject camObj_2;

    private bool mFirstFrame = true;

    private FadeStatus currentFade = FadeStatus.FadeOut;
    private float currentFadeTime = 3.0f;
    private float fadeLevel = 1.0f;

    private IEnumerator endOfFrame()
    {
        yield return new WaitForEndOfFrame();
        CinematicParamsObject obj = CinematicParamsObject.GetOrCreate();
        AudioManager.PlayBGM(obj.SoundAsset);
        Destroy(obj.gameObject);
    }

    private void Start()
    {
        CinematicParamsObject obj = CinematicParamsObject.GetOrCreate();
        cinematic = Instantiate(AssetLoader.Load<GameObject>(obj.AssetToLoad)) as GameObject;
        cinematic.transform.localScale = new Vector3(0.88f, 0.88f, 0.88f);

        cinematicIndex = obj.cinematicIndex;
        subtitles = GameObject.Find("Subtitles").GetComponent<TextLabel>();
        subtitlesBackground = GameObject.Find("SubtitlesBackground").GetComponent<MeshRenderer>();
        fadeMask = GameObject.Find("FadeMask").GetComponent<MeshRenderer>();
        onAnimationFinished = obj.onAnimationFinished;

        GameObject characterLocation = GameObject.Find(obj.AttachToName);
        GameObject characterLocation02 = GameObject.Find(obj.AttachToName + "02");
        if (characterLocation02 == null)
        {
            Debug.Break();
        }

        if (obj.ortho)
        {
            GameObject pespectivecam = GameObject.Find("AutoAdjustingCamera");
            GameObject orthocam = GameObject.Find("AutoAdjustingCameraOrtho");
            GameObject camera_02 = GameObject.Find("AutoAdjustingCameraOrtho_2");
            camObj_2 = camera_02;
            camObj = orthocam;
            orthocam.name = "AutoAdjustingCamera";
            camera_02.name = "AutoAdjustingCamera_2";
            Destroy(pespectivecam);
        }
        else
        {
            GameObject cam = GameObject.Find("AutoAdjustingCamera");
            GameObject orthocam = GameObject.Find("AutoAdjustingCameraOrtho");
            camObj = cam;
            Destroy(orthocam);

            AutoAdjustingCamera adjustCamera = camObj.GetComponent<AutoAdjustingCamera>();
            if (adjustCamera.PlatformCamera == AutoAdjustingCamera.Platform.PC)
            {
                camObj.GetComponent<Camera>().fieldOfView = 30.3f;
            }
            else
            {
                camObj.GetComponent<Camera>().fieldOfView = 33.7f;
            }
        }

        camObj.transform.parent = characterLocation.transform;
        camObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        camObj_2.transform.parent = characterLocation02.transform;
        camObj_2.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        camObj_2.GetComponent<Camera>().enabled = true;
        RegisterCallback();

        LoadSubtitles(obj.SubtitleAsset);
        HideSubtitle(string.Empty);
        StartCoroutine(endOfFrame());
    }

    private void RegisterCallback()
    {
        CutsceneEventReceiver eventReceiver = cinematic.GetComponent<CutsceneEventReceiver>();
        if (eventReceiver == null)
        {
            eventReceiver = cinematic.AddComponent<CutsceneEventReceiver>();
        }
        eventReceiver.RegisterOwner(this);
    }

    private void LoadSubtitles(string subtitleAsset)
    {
        TextAsset file = AssetLoader.Load<TextAsset>(subtitleAsset);
        if (file == null)
        {
            return;
        }

        StringReader reader = new StringReader(file.text);

        for (; ; )
        {
            string currentLine = reader.ReadLine();

            if (currentLine == null)
            {
                break;
            }

            if (string.IsNullOrEmpty(currentLine))
            {
                continue;
            }
            string line2 = reader.ReadLine(); // 2nd frame, duration

            if (line2 == null)
            {
                break;
            }
            StringBuilder line34 = new StringBuilder();
            for (; ; )
            {
                string temp = reader.ReadLine(); // Content

                if (string.IsNullOrEmpty(temp))
                {
                    break; // after this is a new sub title
                }
                line34.AppendLine(temp); // new subtitle line, append
            }

            AddSubtitle(line2, line34.ToString());
        }
    }

    private void AddSubtitle(string durationString, string content)
    {
        durationString = durationString.Replace(" --> ", "|");
        string[] timeStrings = durationString.Split('|');
        float startTime = ParseSRTTime(timeStrings[0]);
        float endTime = ParseSRTTime(timeStrings[1]);

        switch (content.Trim())
        {
            case "CameraCut":
                {
                    AnimationEvent newEvent = new AnimationEvent();
                    newEvent.functionName = "CameraCutEvent";
                    newEvent.time = startTime;
                    cinematic.GetComponent<Animation>().clip.AddEvent(newEvent);
                }
                break;
            case "CinematicEnd":
                {
                    AnimationEvent newEvent = new AnimationEvent();
                    newEvent.functionName = "CinematicEndEvent";
                    newEvent.time = startTime;
                    cinematic.GetComponent<Animation>().clip.AddEvent(newEvent);
                }
                break;
            case "Mute":
                {
                    AnimationEvent newEvent = new AnimationEvent();
                    newEvent.functionName = "MuteEvent";
                    newEvent.time = startTime;
                    cinematic.GetComponent<Animation>().clip.AddEvent(newEvent);
                }
                break;
            default:
                if (content.StartsWith("FadeIn"))
                {
                    AnimationEvent newEvent = new AnimationEvent();
                    newEvent.functionName = "FadeIn";
                    newEvent.floatParameter = float.Parse(content.Split('=')[1], System.Globalization.CultureInfo.InvariantCulture);
                    newEvent.time = startTime;
                    cinematic.GetComponent<Animation>().clip.AddEvent(newEvent);
                }
                else if (content.StartsWith("FadeOut"))
                {
                    AnimationEvent newEvent = new AnimationEvent();
                    newEvent.functionName = "FadeOut";
                    newEvent.floatParameter = float.Parse(content.Split('=')[1], System.Globalization.CultureInfo.InvariantCulture);
                    newEvent.time = startTime;
                    cinematic.GetComponent<Animation>().clip.AddEvent(newEvent);
                }
                else if (content.StartsWith("ShowCharacter"))
                {
                    AnimationEvent newEvent = new AnimationEvent();
                    newEvent.functionName = "ShowCharacter";
                    newEvent.stringParameter = content.Split('=')[1];
                    newEvent.time = startTime;
                    cinematic.GetComponent<Animation>().clip.AddEvent(newEvent);
                }
                else if (content.StartsWith("HideCharacter"))
                {
                    AnimationEvent newEvent = new AnimationEvent();
                    newEvent.functionName = "HideCharacter";
                    newEvent.stringParameter = content.Split('=')[1];
                    newEvent.time = startTime;
                    cinematic.GetComponent<Animation>().clip.AddEvent(newEvent);
                }
                else
                {
                    AnimationEvent beginNewEvent = new AnimationEvent();
                    beginNewEvent.functionName = "CutsceneEvent";
                    beginNewEvent.stringParameter = "Begin|" + content;
                    beginNewEvent.time = startTime;
                    cinematic.GetComponent<Animation>().clip.AddEvent(beginNewEvent);

                    AnimationEvent endNewEvent = new AnimationEvent();
                    endNewEvent.functionName = "CutsceneEvent";
                    endNewEvent.stringParameter = "End|" + content;
                    endNewEvent.time = endTime;
                    cinematic.GetComponent<Animation>().clip.AddEvent(endNewEvent);
                }
                break;
        }
    }

    private static float ParseSRTTime(string timeString)
    {
        string[] firstBreakdown = timeString.Split(':');
        string[] secondBreakdown = firstBreakdown[2].Split(',');

        return float.Parse(firstBreakdown[0]) * 3600 +
            float.Parse(firstBreakdown[1]) * 60 +
            float.Parse(secondBreakdown[0]) +
            float.Parse(secondBreakdown[1]) * 0.001f;
    }

    private void Update()
    {
        if (mFirstFrame)
        {
            camObj_2.GetComponent<Camera>().enabled = false;
            camObj.GetComponent<Camera>().enabled = true;
            mFirstFrame = false;
        }

        Animation cinematicAnimation = cinematic.GetComponent<Animation>();

        switch (currentFade)
        {
            case FadeStatus.Visible:
                fadeLevel = 0.0f;
                break;
            case FadeStatus.FadeIn:
                fadeLevel += Time.deltaTime / currentFadeTime;
                break;
            case FadeStatus.FadeOut:
                fadeLevel -= Time.deltaTime / currentFadeTime;
                break;
            case FadeStatus.Hidden:
                fadeLevel = 1.0f;
                break;
        }

        if (fadeLevel < 0.0f)
        {
            currentFade = FadeStatus.Visible;
            fadeLevel = 0.0f;
        }
        if (fadeLevel > 1.0f)
        {
            currentFade = FadeStatus.Hidden;
            fadeLevel = 1.0f;
        }

        if (!cinematicAnimation.isPlaying)
        {
            onAnimationFinished.OnAnimationFinished(cinematicIndex);
        }

        HandleClick();

        fadeMask.material.SetColor("_Color", new Color(0.0f, 0.0f, 0.0f, fadeLevel));
    }

    private void HandleClick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            GameObject subCam = GameObject.Find("SubtitleCamera");
            Camera camera = subCam.GetComponent<Camera>();
            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = Physics.RaycastAll(ray);
            if (hits.Length > 0)
            {
                onAnimationFinished.OnAnimationFinished(cinematicIndex);
            }
        }
    }

    private void OnHitByRayCast(int nbHits)
    {
        if (nbHits > 1)
        {
            onAnimationFinished.OnAnimationFinished(cinematicIndex);
        }
    }

    public void CutsceneEvent(string text)
    {
        string[] split = text.Split('|');
        switch (split[0])
        {
            case "Begin":
                {
                    DisplaySubtitle(split[1]);
                    break;
                }
            case "End":
                {
                    HideSubtitle(split[1]);
                    break;
                }
            default:
                {
                    Debug.LogWarning("Unhandled cutscene event: " + split[0]);
                    break;
                }
        }
    }

    public void FadeEvent(bool fadeIn, float time)
    {
        if (fadeIn)
        {
            currentFade = FadeStatus.FadeIn;
        }
        else
        {
            currentFade = FadeStatus.FadeOut;
        }

        currentFadeTime = time;
    }

    public void ShowCharacter(string name)
    {
        ChangeCharacterVisibility(name, true);
    }

    public void HideCharacter(string name)
    {
        ChangeCharacterVisibility(name, false);
    }

    private void ChangeCharacterVisibility(string name, bool isVisible)
    {
        GameObject character = null;
        if (mCharacters.Contains(name))
        {
            character = (GameObject)mCharacters[name];
        }
        else
        {
            character = GameObject.Find(name);
        }

        if (character != null)
        {
            character.GetComponent<Renderer>().enabled = isVisible;
            mCharacters[name] = character;
        }
    }

    public void CameraCutEvent()
    {
        if (camObj.GetComponent<Camera>().enabled)
        {
            camObj_2.GetComponent<Camera>().enabled = true;
            camObj.GetComponent<Camera>().enabled = false;
        }
        else
        {
            camObj_2.GetComponent<Camera>().enabled = false;
            camObj.GetComponent<Camera>().enabled = true;
        }
    }

    public void CinematicEndEvent()
    {
        onAnimationFinished.OnAnimationFinished(cinematicIndex);
    }

    public void MuteEvent()
    {
        AudioManager.FadeOutAndDestroyBGM(1.0f);
    }

    private void DisplaySubtitle(string content)
    {
        subtitlesBackground.GetComponent<Renderer>().enabled = true;
        subtitles.Visible = true;

        string[] split = content.Split(' ');
        foreach (string s in split)
        {
            string[] subSplit = s.Trim().Split('=');
            switch (subSplit[0])
            {
                case "Character":
                    {
                        break;
                    }
                case "Color":
                    {
                        int r = int.Parse(subSplit[1].Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        int g = int.Parse(subSplit[1].Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        int b = int.Parse(subSplit[1].Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                        subtitles.Color = new Color(r / 255.0f, g / 255.0f, b / 255.0f);
                        break;
                    }
                case "Text":
                    {
                        subtitles.Text = subSplit[1];
                        break;
                    }
            }
        }
    }

    private void HideSubtitle(string content)
    {
        subtitlesBackground.GetComponent<Renderer>().enabled = false;
        subtitles.Visible = false;
    }

    private void OnDisable()
    {
        ProgressManager.CurrentProgress.OnCinematicPlayed(cinematicIndex);
    }
}
