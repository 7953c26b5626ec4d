using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Will handle the logic to lit the trophies in room when one achievement has been unlocked
/// </summary>
public class TrophyRoomManager : MonoBehaviour {
    /// <summary>
    /// Set by the first ChangeState in Start; Update dereferences it without a check, so it must
    /// not be null while the component is enabled.
    /// </summary>
    private TrophyRoomManager.State mCurrentState = null;

    /// <summary>
    /// Entry i-1 belongs to the scene object named piece01..piece20 (i from 1), so this order must
    /// match the room layout.
    /// </summary>
    readonly Achievement[] achievementOrder = new Achievement[]
    {Achievement.Chapter1, Achievement.RocksDestroyed, Achievement.NomadsPayed, Achievement.TreasuresOpened, Achievement.ChapterGold1,
        Achievement.Chapter2, Achievement.BankWithdrawal, Achievement.ThievesBeaten, Achievement.DealsWithPort, Achievement.ChapterGold2,
        Achievement.Chapter3, Achievement.WorkerOrPriestAccumulated, Achievement.CamelOrElephantUpgrades, Achievement.CrocodileScared, Achievement.ChapterGold3,
        Achievement.Chapter4, Achievement.BuildingsBuilt, Achievement.JoyAccumulated, Achievement.GoldAccumulated, Achievement.ChapterGold4};


    /// <summary>
    /// This hashset gathers all achievements to process, it is accessed by the process step when
    /// each achievement is unlocked to check if it's a special achievement which is processed
    /// </summary>
    private HashSet<Achievement> achievementsToProcess = new HashSet<Achievement>();

    /// <summary>
    /// This queue will contain a sequence of GameObject to unlock
    /// </summary>
    private Queue<GameObject> unlockSequence = new Queue<GameObject>();


    #region initialization

    private class InitState : TrophyRoomManager.State
    {

        private readonly bool testAchievementUnlocks = false;

        private static void InitTrophies(TrophyRoomManager trm)
        {
            // adds a radiogroup to the parent tof all the pieces
            GameObject piecesParent = GameObject.Find("TropheeRoom");
            // The group components go on the common parent before any piece gets its radio button
            // in the loop below.
            piecesParent.AddComponent<RadioButtonGroup>();
            piecesParent.AddComponent<RadioButtonGroupUnselector>();

            piecesParent.AddComponent<TrophyRoomClearText>();

            // Pieces are queued in room order, not in the order the achievements were unlocked.
            for (int i = 1; i <= trm.achievementOrder.Length; i++)
            {
                // Two-digit padding, e.g. i = 7 gives "piece07"; a piece with that exact name must
                // exist or the next lines fail.
                string newName = "piece" +string.Format("{0:00}", i);
                GameObject piece = GameObject.Find(newName);
                // add the radiobutton, now the whole group is complete
                piece.AddComponent<RadioButtonGeneric>();

                // Add this script which will enable to poll the list of completed achievements
                Trophy t = piece.AddComponent<Trophy>();
                t.achievement = trm.achievementOrder[i-1];
                // Only achievements brought over from the previous scene are flagged and queued
                // for the animated reveal.
                bool addToUnlockSequence = trm.achievementsToProcess.Contains(trm.achievementOrder[i-1]);
                t.IsJustUnlocked = addToUnlockSequence;
                if (addToUnlockSequence)
                    trm.unlockSequence.Enqueue(piece);
            }
        }

        public void EnterState(TrophyRoomManager trm)
        {
            // Debug-only path: NomadsPayed is unlocked but not added to the set, so it shows as
            // lit without being animated.
            if (testAchievementUnlocks)
            {
                //Debug:
                AchievementManager.UnlockAchievement(Achievement.NomadsPayed);
                AchievementManager.UnlockAchievement(Achievement.Chapter3);
                trm.achievementsToProcess.Add(Achievement.Chapter3);
                AchievementManager.UnlockAchievement(Achievement.CrocodileScared);
                trm.achievementsToProcess.Add(Achievement.CrocodileScared);
                AchievementManager.UnlockAchievement(Achievement.Chapter1);
                trm.achievementsToProcess.Add(Achievement.Chapter1);
            }

            // Must run after the debug additions so they are queued; an empty queue sends the room
            // straight to idle.
            InitTrophies(trm);

            // Start the animated sequence which will unlock the clues one by one
            if (trm.unlockSequence.Count > 0)
                trm.ChangeState(new TrophyRoomManager.ProcessAchievements());
            else
                trm.ChangeState(new TrophyRoomManager.IdleState());
        }

        public void Update(TrophyRoomManager trm)
        {
        }

        public void LeaveState(TrophyRoomManager trm)
        {
        }
    }
    #endregion

    #region process new achievement

    /// <summary>
    /// This state is only entered if there were new achievements unlocked since the game was started
    /// It will unlock all sequentially with a 2 seconds delay and show the right effect
    /// </summary>
    private class ProcessAchievements : TrophyRoomManager.State
    {
        /// <summary>
        /// The first reveal waits 1 second, every later one waits 2 seconds.
        /// </summary>
        const float unlockNextDuration = 2.0f;
        float unlockDuration = 1.0f;

        Sprite effectSprite;

        private void InitNewAchievementProcessing(TrophyRoomManager trm)
        {
            // Input stays off for the whole reveal sequence; it is turned back on when the queue
            // empties or when IdleState is entered.
            RayCasterManager.Instance().mRaycasting = false;

            // States are not MonoBehaviours, so their coroutines run on the manager.
            trm.StartCoroutine(ProcessUnlocks(trm));

            // replace button go to menu with a go to map button
            GameObject goToMenu = GameObject.Find("BackToMenuButton");
            // Once new achievements have been shown, the back button leads to the world map
            // instead of the menu.
            Destroy(goToMenu.GetComponent<GoToMenuButton>());
            goToMenu.AddComponent<GoToWorldMapButton>();
        }

        public void EnterState(TrophyRoomManager trm)
        {
            // The coroutine starts before SetupEffect, but its first step yields for a second, so
            // effectSprite exists before it is used.
            InitNewAchievementProcessing(trm);
            SetupEffect();
        }

        public void Update(TrophyRoomManager trm)
        {
        }

        public void LeaveState(TrophyRoomManager trm)
        {
            // Frees the effect sprite whenever this state is left, including through
            // ChangeState(null) in OnDisable.
            effectSprite.FreeSprite();
            effectSprite = null;
        }

        private void SetupEffect()
        {
            effectSprite = SpriteSet.InstanciateAnimatedSprite("building_effects");
            effectSprite.SetZ(-500);
            effectSprite.StopAnim();
            effectSprite.hidden = true;
            effectSprite.client.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
        }

        /// <summary>
        /// Each run reveals one piece and then starts a fresh run, which waits 2 seconds before the
        /// next piece. When the queue is empty it restores input, clears the text and goes idle.
        /// </summary>
        private IEnumerator ProcessUnlocks(TrophyRoomManager trm)
        {
            yield return new WaitForSeconds(unlockDuration);
            // After the first wait, all later waits use the 2 second delay.
            unlockDuration = unlockNextDuration;
            GameObject bottomText = GameObject.Find("BottomText");
            if (trm.unlockSequence.Count > 0)
            {
                AudioManager.PlaySFX("71_World_map_unlock_level");
                GameObject obj = trm.unlockSequence.Dequeue();

                // make the piece change color
                obj.GetComponent<TrophyRotator>().StartRotating();

                // update the bottom text
                Achievement achievement = obj.GetComponent<Trophy>().achievement;
                TextLabel label = bottomText.GetComponent<TextLabel>();
                // The key is the enum name, e.g. "Msg_Chapter1". {0} and {1} take the current and
                // maximum progress, so [3, 10] with "{0}/{1}" gives "3/10".
                StringSizePair text = LocalizationManager.GetInstance().GetLocalizedText("Msg_"+achievement.ToString());
                int[] currentMaxProgress = AchievementManager.AchievementProgress(achievement);
                label.characterSize = text.fontSize;
                label.Text = string.Format(text.str, currentMaxProgress[0], currentMaxProgress[1]);

                effectSprite.hidden = false;
                // The sprite is placed with the piece's y negated.
                effectSprite.SetCenterPosition(new Vector2(obj.transform.position.x, -obj.transform.position.y));
                effectSprite.SetZ(-500);
                effectSprite.PlayAnim("construction", false);
                // When the animation completes, EffectsFinished hides the sprite until the next
                // piece reuses it.
                effectSprite.SetAnimCompleteDelegate(EffectsFinished);

                // The next run is scheduled while this effect may still be playing.
                trm.StartCoroutine(ProcessUnlocks(trm));
            }
            else
            {
                RayCasterManager.Instance().mRaycasting = true;
                bottomText.GetComponent<TextLabel>().Text = string.Empty;

                trm.ChangeState(new TrophyRoomManager.IdleState());
            }
        }

        public void EffectsFinished()
        {
            effectSprite.hidden = true;
            effectSprite.StopAnim();
        }
    }

    #endregion

    #region posting on facebook

    /// <summary>
    /// Public method for exterior goal to post on facebook
    /// </summary>
    public void PostAchievementOnFacebook(Achievement achievement)
    {
        // Only the requested achievement is posted; any other entries still in the set are
        // discarded.
        achievementsToProcess.Clear();
        achievementsToProcess.Add(achievement);
        ChangeState(new TrophyRoomManager.FacebookAskIfPlayerWantsToPost());
    }


    /// <summary>
    /// We ask directly through the native UI because it's better than the internal UI
    /// </summary>
    private class FacebookAskIfPlayerWantsToPost: TrophyRoomManager.State
    {
        /// <summary>
        /// The alert reports the label of the button that was pressed, so the answer is matched
        /// against the localized YES text.
        /// </summary>
        private bool clicked = false; // clicked on a button ?
        private string yesString = string.Empty; // localized YES
        private string noString = string.Empty; // localized NO
        private string answer = string.Empty; // the answer given by the player

        private void ButtonClicked(string text)
        {
            Debug.Log(text);
            clicked = true;
            answer = text;
        }

        public void EnterState(TrophyRoomManager trm)
        {
            RayCasterManager.Instance().mRaycasting = false;
            yesString = LocalizationManager.GetInstance().GetLocalizedText("YES").str;
            noString = LocalizationManager.GetInstance().GetLocalizedText("NO").str;
            string title = LocalizationManager.GetInstance().GetLocalizedText("FACEBOOK_POST_TITLE").str;
            string message = LocalizationManager.GetInstance().GetLocalizedText("FACEBOOK_POST_BODY").str;
            Debug.Log("EnterState FacebookAskIfPlayerWantsToPost");
            // Subscribed here and removed in LeaveState, so clicks only count while this state is
            // current.
            EtceteraManager.alertButtonClicked += ButtonClicked;
            EtceteraBinding.showAlertWithTitleMessageAndButtons(title, message, yesString, noString);
        }

        public void Update(TrophyRoomManager trm)
        {
            // The callback only sets flags; the state change happens here, once per frame.
            if (clicked)
            {
                if (answer == yesString)
                {
                    // The 1 second pause lets the native alert close before login starts.
                    trm.ChangeState(new TrophyRoomManager.WaitForSecondsState(1.0f, new TrophyRoomManager.FacebookLogin()));
                }
                else
                {
                    trm.ChangeState(new TrophyRoomManager.IdleState());
                }
            }
        }

        public void LeaveState(TrophyRoomManager trm)
        {
            Debug.Log("LeaveState FacebookAskIfPlayerWantsToPost");
            EtceteraManager.alertButtonClicked -= ButtonClicked;
        }
    }

    /// <summary>
    /// Will ask for login in case the login doesn't succeed or success
    /// </summary>
    private class FacebookLogin : TrophyRoomManager.State
    {
        private bool successfullyLoggedIn = false;
        private bool failedToLogIn = false;

        public void LoginSucceeded()
        {
            successfullyLoggedIn = true;
        }

        public void LoginFailed(string error)
        {
            failedToLogIn = true;
        }

        public void EnterState(TrophyRoomManager trm)
        {
            Debug.Log("EnterState FacebookLogin");
            // Handlers are added before the early exit below, so the removal in LeaveState always
            // has a matching subscription.
            SocialNetworkingManager.facebookLogin += LoginSucceeded;
            SocialNetworkingManager.facebookLoginFailed += LoginFailed;
            // check if user has internet
            if (!NetworkUtils.isNetworkAvailable())
            {
                // ChangeState called inside EnterState leaves this state at once; the return stops
                // any login call.
                trm.ChangeState(new TrophyRoomManager.FacebookAlertState("FACEBOOK_NETWORK_UNAVAILABLE_TITLE", "FACEBOOK_NETWORK_UNAVAILABLE_BODY", "OK", new TrophyRoomManager.IdleState()));
                return;
            }

            // An existing session is trusted only if the profile already has a stored ID.
            // Otherwise logging out and back in raises the login event, and ValidateAccount then
            // records the account.
            if (FacebookBinding.isLoggedIn())
            {
                // in this case do a logout to request to actually login again to correctly check 
                if (SaveGameGlobals.Instance.CurrentProfile.FacebookID.Length == 0)
                {
                    FacebookBinding.logout();
                    FacebookBinding.login();
                }
                else
                    trm.ChangeState(new TrophyRoomManager.ValidateAccount());
            }
            else
                FacebookBinding.login();
        }

        public void Update(TrophyRoomManager trm)
        {
            if (successfullyLoggedIn)
            {
                trm.ChangeState(new TrophyRoomManager.ValidateAccount());
            }
            if (failedToLogIn)
            {
                trm.ChangeState(new TrophyRoomManager.IdleState());
            }
        }

        public void LeaveState(TrophyRoomManager trm)
        {
            SocialNetworkingManager.facebookLogin -= LoginSucceeded;
            SocialNetworkingManager.facebookLoginFailed -= LoginFailed;
            Debug.Log("LeaveState FacebookLogin");
        }
    }
    
    /// <summary>
    /// Shows a one-button alert and moves to nextState once it is dismissed; the keys are localized
    /// in the constructor.
    /// </summary>
    private class FacebookAlertState : TrophyRoomManager.State
    {
        private bool clicked = false;
        private string title = string.Empty;
        private string body = string.Empty;
        private string ok = string.Empty;

        private TrophyRoomManager.State nextState = null;

        public FacebookAlertState(string title, string body, string ok, TrophyRoomManager.State nextState)
        {
            this.title = LocalizationManager.GetInstance().GetLocalizedText(title).str;
            this.body = LocalizationManager.GetInstance().GetLocalizedText(body).str;
            this.ok = LocalizationManager.GetInstance().GetLocalizedText(ok).str;
            this.nextState = nextState;
        }

        private void ButtonClicked(string text)
        {
            Debug.Log(text);
            // Any button press dismisses the alert; its text is not checked.
            clicked = true;
        }

        public void EnterState(TrophyRoomManager trm)
        {
            Debug.Log("EnterState Alert: "+title);
            EtceteraManager.alertButtonClicked += ButtonClicked;
            EtceteraBinding.showAlertWithTitleMessageAndButton(title, body, ok);
        }

        public void Update(TrophyRoomManager trm)
        {
            if (clicked)
                trm.ChangeState(nextState);
        }

        public void LeaveState(TrophyRoomManager trm)
        {
            EtceteraManager.alertButtonClicked -= ButtonClicked;
            Debug.Log("LeaveState Alert: " + title);
        }
    }
    
    /// <summary>
    /// Wait for a little time befor changing state. Useful to let an alert disappear before showing another one
    /// </summary>
    private class WaitForSecondsState : TrophyRoomManager.State
    {
        private TrophyRoomManager.State nextState = null;
        private float duration;
        private bool mustLeave = false;

        public WaitForSecondsState(float duration, TrophyRoomManager.State nextState)
        {
            this.duration = duration;
            this.nextState = nextState;
        }

        /// <summary>
        /// Runs on the manager and only sets a flag; the state change happens in Update.
        /// </summary>
        private IEnumerator Wait(TrophyRoomManager trm)
        {
            yield return new WaitForSeconds(duration);
            mustLeave = true;
        }

        public void EnterState(TrophyRoomManager trm)
        {
            Debug.Log("EnterState WaitForSecondsState");
            trm.StartCoroutine(Wait(trm));
        }

        public void Update(TrophyRoomManager trm)
        {
            if (mustLeave)
                trm.ChangeState(nextState);
        }

        public void LeaveState(TrophyRoomManager trm)
        {
            Debug.Log("LeaveState WaitForSecondsState");
        }
    }

    /// <summary>
    /// Validate the player's facebook account. This state will check different things
    /// 1) The player can have the popup closed on iOS (grr Apple rules !!!) in which case FB retrieved ID and stored ID are 0
    /// This will not make us a account so we let the operation silently pass
    /// 2) If the stored FB ID is EMPTY we store the ID value inside and continue seamlessly because we are on the first post action
    /// 3) If the stored FB ID is FILLED we compare it to the retrieved FB ID. If this is the same we continue seamlessly otherwise will block the posting
    /// operation
    /// We request directly our facebook ID from the server
    /// </summary>
    private class ValidateAccount : TrophyRoomManager.State
    {
        private bool receivedData = false;
        private bool failed = false;
        private string id = string.Empty;
        private string name = string.Empty;

        /// <summary>
        /// A non-null result is read as a table holding "id" and "first_name"; a null result counts
        /// as failure.
        /// </summary>
        public void ReceiveData(object resultsObj)
        {
            if (resultsObj != null)
            {
                Hashtable results = resultsObj as Hashtable;
                id = results["id"] as string;
                name = results["first_name"] as string;
                receivedData = true;
            }
            else
            {
                failed = true;
            }
        }

        public void RequestFailed(string error)
        {
            failed = true;
        }

        public void EnterState(TrophyRoomManager trm)
        {
            Debug.Log("EnterState ValidateAccount");
            SocialNetworkingManager.facebookReceivedCustomRequest += ReceiveData;
            SocialNetworkingManager.facebookCustomRequestFailed += RequestFailed;
            // "me" asks for the account that is currently logged in.
            FacebookBinding.graphRequest("me", "GET", new Hashtable());
        }

        public void Update(TrophyRoomManager trm)
        {
            // Received data takes priority over a failure flag.
            if (receivedData)
            {
                string profileID = SaveGameGlobals.Instance.CurrentProfile.FacebookID;
                // An empty stored ID binds this account to the profile and saves it before the
                // first post.
                if (profileID.Length == 0)
                {
                    // OK : this is the first time a profile is used
                    SaveGameGlobals.Instance.CurrentProfile.FacebookID = id;
                    SaveGameGlobals.Instance.CurrentProfile.FacebookName = name;
                    SaveGameGlobals.Instance.CurrentProfile.Save();
                    Debug.Log("First time ID is logged in this profile");
                    trm.ChangeState(new TrophyRoomManager.FacebookPostMessageState());
                }
                else if (profileID != id)
                {
                    // Logging out on a mismatch makes the next attempt go through a fresh login;
                    // nothing is posted.
                    FacebookBinding.logout();
                    trm.ChangeState(new TrophyRoomManager.FacebookAlertState("FACEBOOK_CONNECTION_ERROR_TITLE", "FACEBOOK_CONNECTION_ERROR_BODY", "OK", new TrophyRoomManager.IdleState()));
                }
                else
                {
                    trm.ChangeState(new TrophyRoomManager.FacebookPostMessageState());
                }
            }
            else if (failed)
            {
                trm.ChangeState(new TrophyRoomManager.FacebookAlertState("FACEBOOK_VALIDATION_ERROR_TITLE", "FACEBOOK_VALIDATION_ERROR_BODY", "OK", new TrophyRoomManager.IdleState()));
            }
        }

        public void LeaveState(TrophyRoomManager trm)
        {
            SocialNetworkingManager.facebookReceivedCustomRequest -= ReceiveData;
            SocialNetworkingManager.facebookCustomRequestFailed -= RequestFailed;
            Debug.Log("LeaveState ValidateAccount");
        }
    }

    /// <summary>
    /// This class is the one taking care of manipulating the posting actions
    /// It will build a Facebook post for each achievement and push it in a queue, each time order to post
    /// is sent a new one is extracted from the queue and posted
    /// Note that the facebook post events are updated in the Update method otherwise the event is never
    /// triggered ... #FBExample
    /// </summary>
    private class FacebookPostMessageState : TrophyRoomManager.State
    {
        private bool succeeded = false;
        private bool failed = false;
        private string errorMessage = string.Empty;

        /// <summary>
        /// Holds one message per achievement; each success event posts the next one.
        /// </summary>
        private Queue<Achievement> postQueue = new Queue<Achievement>();

        private void facebookPostSucceeded()
        {
            succeeded = true;
        }

        private void facebookPostFailed(string error)
        {
            failed = true;
            errorMessage = error;
        }

        private static string GetFacebookText(Achievement achievement)
        {
            int[] progress = AchievementManager.AchievementProgress(achievement);
            string localized = LocalizationManager.GetInstance().GetLocalizedText("Facebook_" + achievement.ToString()).str;
            // Key is "Facebook_" plus the enum name, formatted with the current and maximum
            // progress, like the on-screen text.
            return string.Format(localized, progress[0], progress[1]);
        }

        public void EnterState(TrophyRoomManager trm)
        {
            Debug.Log("EnterState FacebookPostMessageState");
            SocialNetworkingManager.facebookPost += facebookPostSucceeded;
            SocialNetworkingManager.facebookPostFailed += facebookPostFailed;
            
            // The shared set is copied and then cleared, so a later post starts from only what
            // PostAchievementOnFacebook adds.
            foreach(Achievement achievement in trm.achievementsToProcess)
            {
                postQueue.Enqueue(achievement);
            }
            
            trm.achievementsToProcess.Clear();

            // Dequeue throws on an empty queue, so at least one achievement must be in the set;
            // PostAchievementOnFacebook always adds one.
            FacebookBinding.postMessage(GetFacebookText(postQueue.Dequeue()));
        }

        public void Update(TrophyRoomManager trm)
        {
            if (succeeded)
            {
                if (postQueue.Count == 0)
                    trm.ChangeState(new TrophyRoomManager.FacebookAlertState("FACEBOOK_POST_SUCCEEDED_TITLE", "FACEBOOK_POST_SUCCEEDED_BODY", "OK", new TrophyRoomManager.IdleState()));
                else
                {
                    // Reset before posting, so each success event advances the queue once.
                    succeeded = false;
                    string message = GetFacebookText(postQueue.Dequeue());
                    Debug.Log("Message to post: "+message);
                    FacebookBinding.postMessage(message);
                    Debug.Log("Message posted");
                }
            }
            else if (failed)
            {
                Debug.Log("Error when posting on facebook: " + errorMessage);
                trm.ChangeState(new TrophyRoomManager.FacebookAlertState("FACEBOOK_POST_ERROR_TITLE", "FACEBOOK_POST_ERROR_BODY", "OK", new TrophyRoomManager.IdleState()));
            }
        }
        
        public void LeaveState(TrophyRoomManager trm)
        {
            SocialNetworkingManager.facebookPost -= facebookPostSucceeded;
            SocialNetworkingManager.facebookPostFailed -= facebookPostFailed;
            Debug.Log("LeaveState FacebookPostMessageState");
        }
    }
    #endregion
    #region idle

    /// <summary>
    /// Idle state
    /// </summary>
    private class IdleState : TrophyRoomManager.State
    {
        public void EnterState(TrophyRoomManager trm)
        {
            Debug.Log("EnterState IdleState");
            // Every flow ends here, directly or through an alert, so input is always restored.
            RayCasterManager.Instance().mRaycasting = true;
        }

        public void Update(TrophyRoomManager trm)
        {
        }

        public void LeaveState(TrophyRoomManager trm)
        {
            Debug.Log("LeaveState IdleState");
        }
    }

    #endregion

    private interface State
    {
        /// <summary>
        /// Called when state is entered.
        /// </summary>
        void EnterState(TrophyRoomManager trm);

        /// <summary>
        /// Called every frame while in this state.
        /// </summary>
        void Update(TrophyRoomManager trm);

        /// <summary>
        /// Called when the state is left.
        /// </summary>
        void LeaveState(TrophyRoomManager trm);
    }

    /// <summary>
    /// LeaveState runs before the swap and EnterState after it, so a ChangeState called from inside
    /// EnterState leaves the new state correctly. A null newState only leaves the current one.
    /// </summary>
    void ChangeState(TrophyRoomManager.State newState)
    {
        if (mCurrentState != null)
        {
            mCurrentState.LeaveState(this);
        }

        mCurrentState = newState;

        if (mCurrentState != null)
        {
            mCurrentState.EnterState(this);
        }
    }

    private void RecoverAchievementsUnlocks()
    {
        // Recover the achievements to display from the TrophyRoomParams
        TrophyRoomParams trp = TrophyRoomParams.GetOrCreate();
        // The set object stays valid after its carrier GameObject is destroyed. Destroying the
        // carrier makes the next visit start with a new, empty set.
        achievementsToProcess = trp.achievementsUnlocked;
        Destroy(trp.gameObject);
    }

    void Start()
    {
        // recover params from world map or score screen
        RecoverAchievementsUnlocks();
        // Must follow the recovery, because InitState reads achievementsToProcess.
        ChangeState(new TrophyRoomManager.InitState());
    }
    
    void Update()
    {
        mCurrentState.Update(this);
    }

    void OnDisable()
    {
        // Leaving the state removes its event handlers and frees the effect sprite before the
        // scene goes away.
        ChangeState(null);
    }

}
