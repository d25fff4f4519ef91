/*
 * Runs a breeding sequence between two adult birds of opposite gender and the same specie.
 * CheckBreed checks cage capacity and eligibility, picks a partner, locks both birds out of
 * further breeding and calls InitAndStart, which hides widgets, sends the other birds off-screen
 * and swims the pair to the nest. When both swim callbacks have arrived, the breed request is sent
 * once and a timer of ANIMATION_SECONDS is set to call CompleteBreeding, which restores view mode,
 * game mode, music and birds and opens the result dialog; Skip reaches the same end early.
 * BreedHandle turns the server reply into a new bird and fills the breed log entry.
 */
using System;
using System.Collections;
using UnityEngine;
using creature;
using data;
using loader;
using util;
using animation;

namespace manager
{
    /// <summary>
    /// Reached through GetInstanse; its fields hold one breeding at a time, so starting another
    /// breeding overwrites the pair, controllers, names and timers of the previous one.
    /// </summary>
    public class BreedManager
    {
        public static readonly int SMALL_HEART_COUNT = 100;
        /// <summary>
        /// Breed type values sent to the server; SendBreedRequestOneTime always uses
        /// BREED_TYPE_PARENTS, while the six-argument CheckBreed passes whatever breedType it is
        /// given.
        /// </summary>
        public static readonly int BREED_TYPE_PARENTS = 1;
        public static readonly int BREED_TYPE_COLORED2 = 2;
        public static readonly int BREED_TYPE_COLORED3 = 3;
        public static readonly int BREED_TYPE_COLORED4 = 4;
        public static readonly int BREED_TYPE_COLORED5 = 5;
        public static readonly int BREED_TYPE_COLORED6 = 6;

        /// <summary>
        /// Length of the timer StartAnimation registers; when it fires CompleteBreeding runs,
        /// unless Skip has already disposed it.
        /// </summary>
        public static readonly float ANIMATION_SECONDS = 27.0f;
        public static readonly float FIRST_HEART_DELAY_SECONDS = 2.9f;
        public static readonly float SMALL_HEART_DELAY_SECONDS = 7.2f;
        public static readonly float MAIN_HEART_DELAY_SECONDS = 7.5f;
        public static readonly float MAIN_HEART_GO_TO_UP_TIME_SECONDS = 2.2f;
        
        public static readonly float birdStepLenght = 0.08f;
        public static readonly float firstDelaySeconds = 2f;
        public static readonly float secondDelaySeconds = 2.5f;
        public static readonly float thirdDelaySeconds = 3f;
        public static readonly float fingerAnimateDelay = 5f;
        /// <summary>
        /// время последнего сообщения в комнату клуба
        /// </summary>
        private string lastTimeStamp = "0";
        //data
        private GameObject firstBird;
        private GameObject secondBird;
        /// <summary>
        /// Controllers of the breeding pair, set by InitAndStart or by the six-argument CheckBreed;
        /// BreedBirds and BreedHandle read their birdData to tell male from female.
        /// </summary>
        private BirdController fController;
        private BirdController sController;
        /// <summary>
        /// Filled by BreedBirds from the pair so that BreedHandle can write father and mother names
        /// into the log entry after the reply arrives.
        /// </summary>
        private string maleName;
        private string femaleName;
        /// <summary>
        /// Log entry supplied from outside; BreedHandle fills it only when it is not null, and
        /// lists it only while BreedLabDialog.isRequestSentFlag is set.
        /// </summary>
        public BreedLogData newCrossBasketData;
        /// <summary>
        /// Set by Skip so that a second Skip does nothing and InitAndAnimateHearts creates no
        /// particles; Init and CheckBreed reset it.
        /// </summary>
        public bool skiped { get; set; }
        
        /// <summary>
        /// Set by Dispose; CompleteBreeding returns at once when it is true, so the completion
        /// steps run once whether Skip or the timer gets there first.
        /// </summary>
        public bool disposed { get; set; }
        //data
        private bool firstBirdOnPosition;
        /// <summary>
        /// StartAnimation acts only when both flags are true, so the two swim callbacks may arrive
        /// in either order.
        /// </summary>
        private bool secondBirdOnPosition;
        private Timer animationCompleteTimer;
        //timer for animation birds breeding
        private Timer birdsFirstTimer;
        private Timer birdSecondTimer;
        private Timer birdThridTimer;
        private Timer heartsTimer;
        
        private static BreedManager instanse;
        
        /// <summary>
        /// Guards SendBreedRequestOneTime so that reaching the nest and pressing Skip together send
        /// at most one request per breeding.
        /// </summary>
        private bool isBreedRequestSent;
        private bool startHeartAnim;
        /// <summary>
        /// True from InitAndStart until BreedHandle processes the server reply.
        /// </summary>
        public bool isBreeding;
        private BirdData curBird;
        private GameObject particleSystem;
        private GameScene gameScene;
        private int clubExp;
        /// <summary>
        /// Holds the game mode that Init replaces with the invalid state, so that CompleteBreeding
        /// can put it back.
        /// </summary>
        private GameScene.GameMode savedTapMode = GameScene.gameMode;

        /// <summary>
        /// Looks up GameScene on the main camera, so the first GetInstanse call needs Camera.main
        /// to carry a GameScene component.
        /// </summary>
        public BreedManager()
        {
            skiped = false;
            disposed = false;
            gameScene = Camera.main.GetComponent<GameScene>();
        }
        /// <summary>
        /// Creates the shared instance lazily; after ClearInstance the next call builds a fresh one
        /// with default flags and timestamp.
        /// </summary>
        public static BreedManager GetInstanse()
        {
            if (instanse == null)
            {
                instanse = new BreedManager();
            }
            return instanse;
        }

        public static void ClearInstance()
        {
            instanse = null;
        }

        public string GetLastTimeStamp()
        {
            return lastTimeStamp;
        }

        public void SetLastTimeStamp(string lastTimeStamp)
        {
            this.lastTimeStamp = lastTimeStamp;
        }

        /// <summary>
        /// Resets the per-breeding flags and names, hides the bottom widgets, then saves the
        /// current game mode and switches it to the invalid state; InitAndStart calls it after
        /// setting the controllers and before any bird moves.
        /// </summary>
        private void Init()
        {
            startHeartAnim = false;
            isBreedRequestSent = false;
            firstBirdOnPosition = false;
            secondBirdOnPosition = false;
            maleName = null;
            femaleName = null;
            skiped = false;
            disposed = false;  
            gameScene.HideBottomWidgets();
            savedTapMode = GameScene.gameMode;
            GameScene.gameMode = GameScene.GameMode.game_mode_invalid_state;
        }

        /// <summary>
        /// Entry point for a breed started from one bird: a toast refuses it when the current cage
        /// is at or above BIRD_MAX_COUNT, when the bird cannot breed, or when no adult of the other
        /// gender and same specie exists; otherwise a random eligible partner is chosen and the
        /// breeding starts.
        /// </summary>
        public void CheckBreed(BirdController firstBirdController)
        {
            skiped = false;
            disposed = false;
            // Refetched here, so the instance uses the GameScene of the current main camera rather
            // than the one found by the constructor.
            gameScene = Camera.main.GetComponent<GameScene>();
            
            if(DataManager.GetInstanse().GetUserCurCage().getBirdCount() > Constants.BIRD_MAX_COUNT)
            {
                Util.ShowToastMassage(string.Format(StringsConstants.breedCountLilitMore, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
                return;
            }
            if(DataManager.GetInstanse().GetUserCurCage().getBirdCount() == Constants.BIRD_MAX_COUNT)
            {
                Util.ShowToastMassage(string.Format(StringsConstants.birdCountLimitEqual, Constants.BIRD_MAX_COUNT), Color.white, Constants.TOAST_TIME);
                return;
            }
            if(!firstBirdController.birdData.canBreed)
            {
                Util.ShowToastMassage(StringsConstants.breeded, Color.white, Constants.TOAST_TIME);
                return;
            }            
            // The partner must have the opposite gender to the chosen bird.
            int gender;
            if(firstBirdController.birdData.gender == BirdData.male)
            {
                gender = BirdData.female;
            }
            else
            {
                gender = BirdData.male;
            }
            
            // HasAdultGenderBird ignores canBreed, so it can pass while GetRandomBirdForBreed
            // still returns null; that case ends in the toast below.
            if(!HasAdultGenderBird(gender, firstBirdController.birdData.specie))
            {
                // The specie string is parsed as an index into the config specie array; a
                // non-numeric specie makes int.Parse throw.
                string specie = DataManager.GetInstanse().userData.configData.specie[int.Parse(firstBirdController.birdData.specie)].name;
                Util.ShowToastMassage(string.Format(StringsConstants.thereIsNoGenderBird,
                    gender == BirdData.female ? "female" : "male", specie), Color.white, Constants.TOAST_TIME);
                return;
            }
            //searching for a random bird for breeding
            GameObject secondBirdGO = GetRandomBirdForBreed(gender, firstBirdController.birdData.specie);
            // A first bird that is not adult gets the same toast as a bird that cannot breed, and
            // nothing is changed.
            if(secondBirdGO == null || firstBirdController.birdData.age != BirdData.adult)
            {
                Util.ShowToastMassage(StringsConstants.breeded, Color.white, Constants.TOAST_TIME);
            }
            else
            {
                // Both birds are locked out of breeding and their breed timers set to the full
                // breedPeriod before the animation starts.
                firstBirdController.birdData.canBreed = false;
                BirdController secondBirdController;
                // Birds carry either an AnimatedBird or a SpineBird controller; the AnimatedBird
                // one is used when both are present.
                if(secondBirdGO.GetComponent<AnimatedBird>() != null)
                {
                    secondBirdController = secondBirdGO.GetComponent<AnimatedBird>();
                }
                else
                {
                    secondBirdController = secondBirdGO.GetComponent<SpineBird>();
                }
                secondBirdController.birdData.canBreed = false;
                firstBirdController.birdData.updateBreedTimeMillis = firstBirdController.birdData.breedPeriod;
                secondBirdController.birdData.updateBreedTimeMillis = secondBirdController.birdData.breedPeriod;
                InitAndStart(firstBirdController.birdObject, secondBirdGO);
            }
        }

        /// <summary>
        /// Sends the breed request right away with the given type, experience, cage level and
        /// elixir; it skips the eligibility checks, Init and the nest animation.
        /// </summary>
        public void CheckBreed(BirdController firstBirdController, BirdController secondBirdController,
                               int breedType, int breedExp, int cageLevel, int elixirId)
        {
            fController = firstBirdController;
            sController = secondBirdController;
            BreedBirds(breedType, breedExp, cageLevel, elixirId);
        }

        /// <summary>
        /// Linear scan over all bird controllers; returns true on the first adult with matching
        /// gender and specie, and false for an empty list.
        /// </summary>
        public bool HasAdultGenderBird(int gender, string birdSpecie)
        {
            for(int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
            {
                BirdController bird = DataManager.GetInstanse().birdObjects[i];
                if(bird.birdData.gender == gender 
                && bird.birdData.age == BirdData.adult
                && bird.birdData.specie.Equals(birdSpecie))
                {
                    return true;
                }
            }
            return false;
        }

        public void AddClanExpSuccess(object jsonObject)
        {
            gameScene.RunOnMainThread(delegate
            {
            }
            );
        }
        
        /// <summary>
        /// Builds a chat request from the current user's club id, name, id and role, URL-encodes
        /// the text and sends it with this manager's lastTimeStamp; the success callback reads the
        /// status on the main thread.
        /// </summary>
        public void SendMessage(string message, string strJson, string messageType)
        {
            string clubId = DataManager.GetInstanse().userData.getClanId();
            string userName = DataManager.GetInstanse().userData.firstName;
            string userId = DataManager.GetInstanse().userData.id;
            string role = DataManager.GetInstanse().userData.clanRole;
            HttpClientManager.RequestObject sendMessageRequest = new HttpClientManager.RequestObject();
            sendMessageRequest.onSuccess = delegate(object jsonObject)
            {
                 gameScene.RunOnMainThread(delegate
                 {
                     IDictionary data = (IDictionary)jsonObject;
                     if(data["status"].ToString().Equals("ok"))
                     {
                     }
                 }
                 );
            };
            HttpClientManager.getInstance().SendChatMessage(messageType, Util.UrlEncode(message), clubId, userName, userId, role, lastTimeStamp, strJson, sendMessageRequest);
        }

        /// <summary>
        /// Walks the birds in list order; each match replaces result and, with a one-in-two chance,
        /// ends the search. With matches A, B and C, A comes back with chance 1/2, B with 1/4 and C
        /// with 1/4, since C is also the fallback. Returns null when nothing matches.
        /// </summary>
        public GameObject GetRandomBirdForBreed(int gender, string birdSpecie)
        {
            GameObject birdObject = null;
            BirdController birdController;
            GameObject result=null;
            for(int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
            {
                birdObject = DataManager.GetInstanse().birdObjects[i].getGameObject();
                if(birdObject.GetComponent<AnimatedBird>() != null)
                {
                    birdController = birdObject.GetComponent<AnimatedBird>();
                }
                else
                {
                    birdController = birdObject.GetComponent<SpineBird>();
                }
                if(birdController.birdData.gender == gender 
                && birdController.birdData.age == BirdData.adult
                && birdController.birdData.specie.Equals(birdSpecie)
                && birdController.birdData.canBreed)
                {
                    result = birdObject;
                    if(UnityEngine.Random.Range(0, 2) == 1)//randomize
                    {
                        return result;
                    }
                }
            }  
            return result;
        }

        /// <summary>
        /// The second bird's controller is taken with the same kind as the first bird's. The order
        /// is controllers, Init, scattering the other birds, then swimming the pair, so the game
        /// mode is already switched before movement starts.
        /// </summary>
        public void InitAndStart(GameObject firstBird, GameObject secondBird)
        {
            isBreeding = true;
            this.firstBird = firstBird;
            this.secondBird = secondBird;
            if(firstBird.GetComponent<AnimatedBird>() != null)
            {
                fController = firstBird.GetComponent<AnimatedBird>();
                sController = secondBird.GetComponent<AnimatedBird>();
            }
            else
            {
                fController = firstBird.GetComponent<SpineBird>();
                sController = secondBird.GetComponent<SpineBird>();
            }
            Init();
            FlyBirdsOffScreen(firstBird, secondBird);            
            MoveBirdsToBreedPosition(); 
            SoundManager.getInstance().playMusic("FallingInLove", gameScene.musicSource);
            // Bird sound is muted only when sound is on in the preferences; CompleteBreeding
            // unmutes it under the same check.
            if(PreferenceManager.getInstance().GetSound() != 0)
            {
                gameScene.birdSoundSource.mute = true;//disable bird sound during breeding
            }
        }

        /// <summary>
        /// Pauses each bird's AI and swims it to the nest, the second bird half a unit to the right
        /// of the first; the string arguments match the names of the two completion methods below.
        /// </summary>
        public void MoveBirdsToBreedPosition()
        {
            Vector2 firstBirdPosition = new Vector2(Constants.NEST_X, Constants.NEST_Y);
            Vector2 secondBirdPosition = new Vector2(Constants.NEST_X + 0.5f, Constants.NEST_Y);
            BirdAI firstAI = firstBird.GetComponent<BirdAI>();
            firstAI.pauseAI();
            firstAI.SetPositionSwim(
                        firstBirdPosition,// забраться в гнездо
                        "OnBreedFirstMoveCompleted",
                        true
                    );
            BirdAI secondAI = secondBird.GetComponent<BirdAI>();
            secondAI.pauseAI();
            secondAI.SetPositionSwim(
                        secondBirdPosition,// забраться в гнездо
                        "OnBreedSecondMoveCompleted",
                        true
                    );
        }

        public void OnBreedFirstMoveCompleted()
        {
            firstBirdOnPosition = true;
            StartAnimation();
        }

        public void OnBreedSecondMoveCompleted()
        {
            secondBirdOnPosition = true;
            StartAnimation();
        }

        /// <summary>
        /// Called on each arrival, but acts only once both birds are in place: the request goes out
        /// and a timer of ANIMATION_SECONDS, registered with the scene, calls CompleteBreeding.
        /// </summary>
        private void StartAnimation()
        {
            if(firstBirdOnPosition && secondBirdOnPosition)
            {          
                SendBreedRequestOneTime();
                animationCompleteTimer = new Timer(ANIMATION_SECONDS, false, true);
                animationCompleteTimer.completeTimerHandler += CompleteBreeding;
                gameScene.AddUpdateable(animationCompleteTimer);
            }
        }

        private void SendBreedRequestOneTime()
        {
            if(!isBreedRequestSent)
            {
                isBreedRequestSent = true;
                // A quick breed mixes no colours and brings no club exp, cage level or elixir.
                BreedBirds(BREED_TYPE_PARENTS, 0, -1, -1);
            }
        }

        /// <summary>
        /// Places the particle prefab halfway between the birds; birds at (1.0, 0.0) and (2.0, 0.4)
        /// put it at (1.5, 0.2). Nothing is created after a skip.
        /// </summary>
        private void InitAndAnimateHearts()
        {
            if(!skiped)
            {
                particleSystem = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ParticleSystem")) as GameObject;
                particleSystem.transform.position = new Vector3((fController.birdTransform.position.x + sController.birdTransform.position.x)/2, (fController.birdTransform.position.y + sController.birdTransform.position.y)/2);
                startHeartAnim = true;
            }
        }

        /// <summary>
        /// Makes sure the request has been sent, disposes every timer that exists, then runs the
        /// completion directly; disposing the animation timer first means it cannot call
        /// CompleteBreeding a second time.
        /// </summary>
        public void Skip()
        {
            if(!skiped && !disposed)
            {
                SendBreedRequestOneTime();
                DisposeTimerIfNotNull(animationCompleteTimer);
                DisposeTimerIfNotNull(birdsFirstTimer);
                DisposeTimerIfNotNull(birdSecondTimer);
                DisposeTimerIfNotNull(birdThridTimer);
                DisposeTimerIfNotNull(heartsTimer);
                FlipBat();
                CompleteBreeding();
                UnityEngine.Object.Destroy(particleSystem);
                skiped = true;
            }
        }

        private void DisposeTimerIfNotNull(Timer disp)
        {
            if(disp != null)
            {
                disp.Dispose(gameScene);
            }
        }

        /// <summary>
        /// Order: Dispose sets the disposed flag and stops the timer, the widgets and other birds
        /// come back, the saved game mode is restored, the result dialog opens and normal music
        /// resumes.
        /// </summary>
        private void CompleteBreeding()
        {
            // A second call, after Skip or after the timer, stops here because Dispose below sets
            // this flag.
            if(disposed)//work strange with skip
            {
                return;
            }
            FlipBat();
            Global.currentViewMode = Global.ViewMode.viewModeUser;
            Dispose();
            gameScene.ShowBottomWidgets();
            FlyBirdsToScreen();
            GameScene.gameMode = savedTapMode;
            ShowBreedCompleteDialog();
            SoundManager.getInstance().playMusic("normalsoundtrack", gameScene.musicSource);
            if(PreferenceManager.getInstance().GetSound() != 0)
            {
                gameScene.birdSoundSource.mute = false;
            }
        }

        public void FlipBat()
        {          
        }

        #region Логика запроса и отработки скрещивания

        /// <summary>
        /// запрос на скрещивание
        /// </summary>
        /// <param name="breedType">ТИП СКРЕЩИВАНИЯ: parents=1, colored=2, colored=3, etc</param>
        /// <param name="breedExp">количество опыта в закладке скрещивания</param>
        private void BreedBirds(int breedType, int breedExp, int cageLevel, int elixirId)
        {
            BirdData firstBird, secondBird;
            BirdData fBird = fController.birdData;
            BirdData sBird = sController.birdData;
            // For a mixed pair the male becomes firstBird; the server receives the two ids in this
            // order, and the names are recorded the same way.
            if(fBird.gender == BirdData.male)
            {
                firstBird = fBird;
                secondBird = sBird;
            }
            else
            {
                firstBird = sBird;
                secondBird = fBird;
            }
            maleName = firstBird.name;
            femaleName = secondBird.name;

            // Integer Random.Range excludes its maximum, so the +1 makes BirdData.male itself
            // reachable; any value from female to male inclusive can come out.
            int gender = UnityEngine.Random.Range(BirdData.female, BirdData.male + 1);//random gender
            string name;
            if(gender == BirdData.male)
            {
                name = Util.GetRandomMaleName();
            }
            else
            {
                name = Util.GetRandomFemaleName();
            }
            
            HttpClientManager.RequestObject requestBreedBirds = new HttpClientManager.RequestObject();
            // BreedHandle receives the response and posts its work to the main thread.
            requestBreedBirds.onSuccess = BreedHandle;
            HttpClientManager.getInstance().BreedBirds(firstBird.userBirdId, secondBird.userBirdId, name, gender.ToString(),
                                                       Global.sizeString, Global.animQualityString, breedType, breedExp,
                                                       cageLevel, elixirId, requestBreedBirds);
        }

        /// <summary>
        /// Обработка ответа на запрос breed
        /// </summary>
        /// <param name="jsonObject">Текст с сервера после запроса скрещивания</param>
        private void BreedHandle(object jsonObject)
        {
            // All handling runs inside RunOnMainThread, where the scene, the data manager and the
            // log lists are changed.
            gameScene.RunOnMainThread(delegate
            {
                if(DataManager.GetInstanse().GetUserCurCage().getBirdTypeCount() >
                        DataManager.GetInstanse().userData.configData.maxTypeCount && 
                        PreferenceManager.getInstance().IsShowTooManyTypeBirdBreedDialog() == 1)
                {
                }
                isBreeding = false;
                IDictionary data = (IDictionary)jsonObject;            
                // The child is built from the reply's "parrot" entry and added to the scene before
                // the log entry is filled.
                BirdData bird = new BirdData((IDictionary)data["parrot"]);          
                gameScene.AddBirdByData(bird);
                // Marked as not loaded until BirdDownloadSuccess sets it once the "resources"
                // download finishes.
                bird.isResLaded = false;
                curBird = bird;
                gameScene.ScheduleEggHatchNotification();
                if(newCrossBasketData != null)
                {
                    newCrossBasketData.parrotId = bird.birdId;
                    newCrossBasketData.name = bird.name;
                    newCrossBasketData.motherName = femaleName;
                    newCrossBasketData.fatherName = maleName;
                    newCrossBasketData.birdsSpecie = bird.specie;
                    newCrossBasketData.childProp = new BirdProperties(bird.colours, bird.eggType);
                    
                    // Parents are picked by gender from the pair; only their colours go into the
                    // parent properties, with egg type 0.
                    BirdData male = fController.birdData.gender == BirdData.male ? fController.birdData : sController.birdData;
                    BirdData female = fController.birdData.gender == BirdData.female ? fController.birdData : sController.birdData;
                    newCrossBasketData.fatherProp = new BirdProperties(male.colours, 0);
                    newCrossBasketData.motherProp = new BirdProperties(female.colours, 0);
                    // int.Parse throws if the server's userBirdId is not numeric.
                    newCrossBasketData.userPetId = int.Parse(bird.userBirdId);
                    newCrossBasketData.petCurCageId = DataManager.GetInstanse().userData.curCage;                    
                    // The entry goes to the front of both log lists only while the lab dialog's
                    // request flag is set; otherwise it is filled but not listed.
                    if(BreedLabDialog.isRequestSentFlag)
                    {
                        DataManager.GetInstanse().userData.logDataList.Insert(0, newCrossBasketData);
                        gameScene.breedLabScript.logsDataList.Insert(0, newCrossBasketData);
                    }
                }
                DialogManager.GetInstance().HideLoadingScreen();
                // BirdDownloadSuccess marks whatever curBird holds when the download finishes.
                DataLoader.getInstance().DownloadBirdResources((IDictionary)data["resources"], BirdDownloadSuccess);
                // Both goal checks get the child's price, with its specie and bird id parsed as
                // integers.
                GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_BIRD_Y_SPECIE_Z_CAGE, bird.price, int.Parse(bird.specie));
                GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE, bird.price, int.Parse(bird.birdId));
            }
            );
        }

        /// <summary>
        /// Notifies both colour goal types for the given specie, passing 0 as the value.
        /// </summary>
        public void CheckColoursGoals(int specie)
        {
            GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_AMOUNT_OF_COLORS_IN_Z_CAGE, 0, specie);
            GoalManager.getInstance().HandleGoal(GoalData.TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_EXACT_COLORS_IN_Z_CAGE, 0, specie);
        }

        private void BirdDownloadSuccess()
        {
            curBird.isResLaded = true;
        }
        
        private void ShowBreedCompleteDialog()
        {
            gameScene.InitBreedCompletedDialog();
        }

        #endregion
        /// <summary>
        /// Marks the breeding finished and disposes only the animation timer; the other timers are
        /// left as they are.
        /// </summary>
        public void Dispose()
        {
            disposed = true;
            DisposeTimerIfNotNull(animationCompleteTimer);
        }

        /// <summary>
        /// Sends every bird except the two given to x at 1.3 screen widths, right of the screen, at
        /// a random height from 100 pixels up to just below Screen.height; with a width of 1000 the
        /// x is 1300 before Util.GetWorldPositionOnPlane converts the point. Birds without BirdAI
        /// stay where they are.
        /// </summary>
        public void FlyBirdsOffScreen(GameObject except1, GameObject except2)
        {
            for(int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
            {
                GameObject birdObject = DataManager.GetInstanse().birdObjects[i].getGameObject();
                if(birdObject != except1 && birdObject != except2)
                {
                    Vector2 coords = new Vector2(1.3f*Screen.width,(float)UnityEngine.Random.Range(100, Screen.height));
                    coords = Util.GetWorldPositionOnPlane(coords, 0f);
                    BirdAI birdAI = birdObject.GetComponent<BirdAI>();
                    if(birdAI != null)
                    {
                        birdAI.ai.newPos.Set(coords.x, coords.y);
                        birdAI.pauseAI();
                        birdAI.SetPositionSwim((Vector2)birdAI.ai.newPos,
                                               "FlyBirdsOffScreenCompleted",
                                               true);
                    }
                }
            }
        }

        /// <summary>
        /// Restarts every bird that has a FishAI, including the breeding pair; birds without that
        /// component are left alone.
        /// </summary>
        public void FlyBirdsToScreen()
        {
            for(int i = 0; i < DataManager.GetInstanse().birdObjects.Count; i++)
            {
                GameObject birdObject = DataManager.GetInstanse().birdObjects[i].getGameObject();
                FishAI birdAI = birdObject.GetComponent<FishAI>();
                if(birdAI != null)
                {
                    birdAI.spineBird.play();
                    birdAI.ChangePosition();
                    birdAI.ai.Start();
                }
            }
        }
        
        /// <summary>
        /// Stores the club experience that Util.getClubExp derives from the bird experience;
        /// getBirdClubExp returns it.
        /// </summary>
        public void setBirdClubExp(int birdExp)
        {
            clubExp = Util.getClubExp(birdExp);
        }
        
        public int getBirdClubExp()
        {
            return clubExp;
        }
    }
}
