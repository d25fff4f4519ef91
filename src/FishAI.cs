/*
 * Abstract base for a fish that roams the scene and is driven by a nested AI strategy object.
 * InitAI arms the fish-house timer and sets isStart, and Update does nothing until that has
 * happened. Each frame, Update drains hunger and happiness on configured intervals, shows or hides
 * the hunger bubble, and asks the subclass to search for food. Swim and tween completion callbacks
 * feed back into ChangePosition or a free state. Entering a fish house shrinks the fish and hides
 * it, then registers a timer with the game scene. When that timer completes, the fish is released
 * through CheckBirdHouse.
 */
using UnityEngine;
using util;
using System.Collections;
using DG.Tweening;

public abstract class FishAI : MonoBehaviour
{
    public GameScene gameScene;

    #region Constants 

    /// <summary>
    /// Starts equal to the delay so that a new fish may look for food on its first eligible frame.
    /// </summary>
    protected float eatDelayCounter = EAT_DELAY_SECONDS;
    public static readonly float EAT_TIMER_SECONDS = 1.5f;
    public static readonly float EAT_VALUE = 15f;

    public static readonly float FLIP_TWEEN_TIME = 0.05f;
    public static readonly float FLIP_TWEEN_TIME_BACK = 0.3f;


    public static readonly float EAT_DELAY_SECONDS = 0.3f;


    public static readonly float HUNGER_DECREASE_COUNT = 1;
    /// <summary>
    /// The configured hunger speed is multiplied by 3600, so a value of 2 gives one hunger point
    /// lost every 7200 seconds.
    /// </summary>
    public static readonly float HUNGER_DECREASE_SECONDS = DataManager.GetInstanse().userData.configData.hungerSpeed * 60 * 60;

    public static readonly float HAPPY_DECREASE_COUNT = 1;
    /// <summary>
    /// Happiness uses the same scaling: configured speed times 3600 seconds per point.
    /// </summary>
    public static readonly float HAPPY_DECREASE_DECONDS = DataManager.GetInstanse().userData.configData.happySpeed * 60 * 60;

    public AI ai { get; set; }

    public static readonly int FINGER_TIMER_SECONDS = 4;


    #endregion

    #region fish specific

    protected bool isLogSent = false;

    protected bool isStart = false;
    public creature.SpineBird spineBird { get; set; }
    protected bool blockTouch = false;
    protected Collider birdCollider { get; set; }

    public bool canDoAction { get; set; }

    protected FoodItem toHuntedFood;

    #endregion

    #region interface constants, used in AI and CreatureSpecies

    /// <summary>
    /// Scale saved just before the shrink into a fish house, and restored once the fish is hidden
    /// inside.
    /// </summary>
    public float oldSacleX, oldScaleY;
    


    #endregion

    #region fish state

    public float halfSizeY;

    protected float hungerDecreaseTimeStep;
    protected float happyDecreaseTimeStep;
    protected float height;
    protected float specieSpeed;

    public bool inFishHouse { get; set; }
    protected util.Timer timerFishHouse;


    public float playerAnimTimeScale { get; set; }

    #endregion

    #region interface functions, which differ between fish

    public abstract void MakePanic(Vector2 fromPos);
    public abstract void SetPositionSwim(Vector2 newPosition, string actionCompleted, bool sweemFast);
    protected abstract void SearchForFood();
    public abstract void SwimToFood(FoodItem toHunted);
    public abstract float GetYForHatch();


    #endregion

    #region functions, same for all birds

    protected System.Collections.Hashtable ScaleToHash = new System.Collections.Hashtable(4);
    protected System.Collections.Hashtable MoveToHash = new System.Collections.Hashtable(6);
    protected System.Collections.Hashtable RotateToHash = new System.Collections.Hashtable(3);

    /// <summary>
    /// Creates the hash for the animation
    /// </summary>
    /// <param name="hashTable">Hash table to fill.</param> 
    /// <param name="args">Key and value pairs.</param> 
	public Hashtable Hash(Hashtable hashTable, params object[] args) 
	{
		// An odd argument count logs an error and returns null instead of a table.
		if (args.Length % 2 != 0) 
		{
			Debug.LogError("Tween Error in BirdAI: Hash requires an even number of arguments!");
			return null;
		} 
		else 
		{
			// Clears the caller's table before filling it, so one table can be reused for every
			// tween.
			hashTable.Clear();
			// Keys are lowercased, and int or double values become float. For example, Hash(h,
			// "X", 1, "time", 0.5) yields x=1f and time=0.5f. A repeated key makes Hashtable.Add
			// throw.
			for(int i = 0; i <= args.Length - 2; i+=2)
			{
				if(args[i + 1].GetType() == typeof(int))
				{
					int temp = (int)args[i + 1];
					float r = temp;
					hashTable.Add(args[i].ToString().ToLower(), r);
				}
				else if (args[i + 1].GetType() == typeof(double))
				{
					double temp = (double)args[i + 1];
					float r = (float) temp;
					hashTable.Add(args[i].ToString().ToLower(), r);
				}
				else
				{
					hashTable.Add(args[i].ToString().ToLower(), args[i + 1]);
				}
			}	

			return hashTable;
		}
	}

	public virtual void Start()
    {

    }

    public virtual void InitAI()
    {
        // Random.Range with ints excludes the upper bound, so the house stay is 4 to 7 seconds.
        timerFishHouse = new Timer(Random.Range(4, 8), false);
        // When the timer completes, the fish leaves the house through CheckBirdHouse.
        timerFishHouse.completeTimerHandler += new TimerCompleteHandler(OutFromFishHouse);
        inFishHouse = false;
        isStart = true;
    }

    public virtual void Update()
    {
        if (!isStart)
            return;
        try
        {
            // The bubble shows at or below half of maxValue. With a maxValue of 100, a hunger of
            // 50 shows it. Once hunger rises above the limit, the visible bubble is hidden and a
            // feed goal is reported.
            if (spineBird.birdData.hunger <= spineBird.birdData.maxValue * 0.5f)
                ShowHungerBuble();
            else if (spineBird.birdData.hunger > spineBird.birdData.maxValue * 0.5f && hungerBubble != null &&
                hungerBubble.activeSelf == true)
            {
                hungerBubble.SetActive(false);
                manager.GoalManager.getInstance().HandleGoal(data.GoalData.TYPE_FEED_BIRD);
            }

            // The accumulator resets to zero rather than subtracting the interval, so any time
            // past the threshold is dropped.
            hungerDecreaseTimeStep += Time.deltaTime;
            if(hungerDecreaseTimeStep >= HUNGER_DECREASE_SECONDS)
            {
                hungerDecreaseTimeStep = 0;
                spineBird.birdData.hunger -= HUNGER_DECREASE_COUNT;
                // Clamped so that hunger never goes below zero.
                if (spineBird.birdData.hunger < 0)
                    spineBird.birdData.hunger = 0;
            }
            happyDecreaseTimeStep += Time.deltaTime;
            if(happyDecreaseTimeStep >= HAPPY_DECREASE_DECONDS)
            {
                happyDecreaseTimeStep = 0;
                spineBird.birdData.happy -= HAPPY_DECREASE_COUNT;
                if (spineBird.birdData.happy < 0)
                    spineBird.birdData.happy = 0;
            }
            // The delay counter only grows while the fish is not searching. Once it passes 0.3
            // seconds it stays past, until OnSwimToFoodComplete resets it after a meal.
            if (eatDelayCounter > EAT_DELAY_SECONDS && spineBird.birdData.hunger < spineBird.birdData.maxValue && !inFishHouse)
            {
                SearchForFood();
            }
            else
            {
                eatDelayCounter += Time.deltaTime;
            }
        }
        catch (System.Exception e)
        {
            // Only the first exception is sent to the server, while every exception is still
            // logged locally.
            if (!isLogSent)
            {
                manager.HttpClientManager.getInstance().SendLog(e);
                isLogSent = true;
            }
            Debug.LogException(e);
        }
    }

    public virtual void OnDestroy()
    {
        if (hungerBubble != null)
        {
            // The bubble is a separate scene object, not a child of the fish, so it must be
            // destroyed explicitly.
            Destroy(hungerBubble);
        }
        Dispose();

    }

    public void Dispose()
    {
        // Without a game scene, the AI and the timer are left untouched.
        if (gameScene != null)
        {
            ai.Dispose();
            if (timerFishHouse != null)
                gameScene.RemoveUpdateable(timerFishHouse);

        }
    }

    public void ShowHungerBuble()
    {
        // Nothing is shown before InitAI or while the fish is not rendered.
        if (!isStart || gameObject.renderer.enabled == false)
            return;
        if (hungerBubble == null)
        {
            // The bubble is created lazily, on first need. In edit-item mode it is kept invisible.
            hungerBubble = Instantiate(Resources.Load("Prefabs/fishFeeder")) as GameObject;
            UpdateHungerBubbleHeight();
            hungerBubble.renderer.sortingOrder = 5;
            if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
            {
                hungerBubble.renderer.enabled = false;
            }
        }
        else if (!hungerBubble.activeSelf)
        {
            hungerBubble.SetActive(true);
        }
        // Repositioned on every call so that the bubble follows the fish at its computed height
        // offset.
        hungerBubble.transform.position = new Vector3(transform.position.x,
                                                            transform.position.y + height,
                                                                transform.position.z);
    }
    public virtual void ChangeFishAge()
    {
        UpdateHungerBubbleHeight();
    }

    public void UpdateHungerBubbleHeight()
    {
        if (hungerBubble != null)
            height = collider.bounds.size.y / 2 + hungerBubble.renderer.bounds.size.y;
    }

    public void ChangePosition()
    {
        // A fish inside a house is released first, and CheckBirdHouse then starts a swim.
        if (inFishHouse)
        {
            CheckBirdHouse();
        }
        else
        {
            ai.DoAction(AI.Action.ACTION_SWIM);
        }
            
    }

    public void OutFromFishHouse()
    {
        CheckBirdHouse();
    }

    public void CheckBirdHouse()
    {
        if (inFishHouse)
        {
            // Reverses ScaleToFishHouse: shows the fish and its bubble again, stops the timer, and
            // lets the item release the fish.
            gameObject.SetActive(true);
            if (hungerBubble != null)
                hungerBubble.SetActive(true);
            gameScene.RemoveUpdateable(timerFishHouse);
            spineBird.interactingItem.ReleaseBird(gameObject);
            inFishHouse = false;
            ai.DoAction(AI.Action.ACTION_SWIM);
        }
    }

    public void ScaleToFishHouse()
    {
        if (spineBird.interactingItem != null)
        {
            // Called when the shrink tween ends. The fish is hidden first, then given back its
            // pre-shrink scale so it reappears at normal size.
            gameObject.SetActive(false);
            if (hungerBubble != null)
                hungerBubble.SetActive(false);
            transform.localScale = new Vector3(oldSacleX, oldScaleY, transform.localScale.z);

            // The timer is re-registered and restarted with a new random 4 to 7 second stay on
            // every visit.
            gameScene.AddUpdateable(timerFishHouse);
            timerFishHouse.reset();
            timerFishHouse.seconds = Random.Range(4, 8);
            timerFishHouse.start();

            spineBird.interactingItem.AcceptBird(gameObject);

        }
    }

    private void SetPositionCompleteListenerFishHouse()
    {
        // Stops running tweens and pending Invoke calls so they cannot move the fish while it
        // enters the house.
        DOTween.Kill(transform, false);
        CancelInvoke();
        if (spineBird.interactingItem != null)
        {
            // The flag is set before the shrink, so the fish counts as in the house during the 0.5
            // second tween.
            inFishHouse = true;
            oldSacleX = transform.localScale.x;
            oldScaleY = transform.localScale.y;
            // Shrinks to zero over 0.5 seconds, then calls ScaleToFishHouse through the oncomplete
            // message.
            iTween.ScaleTo(gameObject, iTween.Hash("x", 0, "y", 0, "oncomplete", "ScaleToFishHouse", "time", 0.5f));
        }
        else
        {
            inFishHouse = false;
            ai.DoAction(AI.Action.ACTION_SWIM);
        }
    }

    public void OnSwimToFoodComplete()
    {
        if (toHuntedFood != null)
        {
            // Only dropped or resting food can be eaten. Marking it as eating stops a second fish
            // from eating it too.
            if (toHuntedFood.state == FoodItem.STATE_DROP || toHuntedFood.state == FoodItem.STATE_REST)
            {
                toHuntedFood.state = FoodItem.STATE_EATING;
                // Each meal adds 50, clamped to maxValue. With a maxValue of 100 and hunger at 70,
                // the result is 100.
                spineBird.birdData.hunger += 50f;

                if (spineBird.birdData.hunger > spineBird.birdData.maxValue)
                    spineBird.birdData.hunger = spineBird.birdData.maxValue;
                eatDelayCounter = 0;

                // A local copy is needed because toHuntedFood is cleared below, before the 0.2
                // second fade finishes.
                FoodItem eatenFood = toHuntedFood;
                eatenFood.renderer.material.DOFade(0,0.2f).OnComplete(() => {
                    eatenFood.gameObject.SendMessage("OnFadeToComplete");
                });
            }
        }
        // The fish moves on whether or not it ate.
        ChangePosition();
        toHuntedFood = null;
    }

    protected virtual void PanicCompleteListenerFree()
    {
        DOTween.Kill(transform, false);
        CancelInvoke();
        // turn off panicParticles
        bubbleParticles.Stop();
        // return to normal tempo
        spineBird.playerAnim.timeScale = 1;
        // Re-enables touch and new actions after a panic has ended.
        blockTouch = false;
        canDoAction = true;
    }


    protected virtual void PositionCompleteListenerFree()
    {
        DOTween.Kill(transform, false);
        CancelInvoke();
        // Restores normal animation speed, which a fast swim or a panic may have changed.
        spineBird.playerAnim.timeScale = 1;
        blockTouch = false;
        canDoAction = true;
    }

    #endregion

    #region particles and helpers

    public void SetInteractingItem(item.ItemController interactingItem)
    {
        spineBird.interactingItem = interactingItem;
    }

    public ParticleSystem bubbleParticles { get; set; }

    public void AddBubbleParticles()
    {
        // add particle system
        bubbleParticles = (Instantiate(Resources.Load("Prefabs/FishParticleSystem")) as GameObject).
            GetComponent<ParticleSystem>();
        bubbleParticles.playOnAwake = false;
        bubbleParticles.transform.parent = transform;
        // Dividing by the parent scale turns the world offset into local units. With a collider
        // width of 2 and scale.x of 0.5, local x is -2, which is -1 in world units, placing the
        // emitter at the fish's edge.
        bubbleParticles.transform.localPosition = new Vector3(-(birdCollider.bounds.size.x / 2) / transform.localScale.x,
            0, (0.01f / transform.localScale.z));


        // Sorted at 4, below the fish and the hunger bubble at 5.
        bubbleParticles.renderer.sortingOrder = 4;
        if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
        {
            bubbleParticles.gameObject.SetActive(false);
        }
    }

    public GameObject hungerBubble { get; set; }

    protected abstract float refreshTimeScale(float newX, float newY, float time);

    public void FlyBirdsOffScreenCompleted()
    {
        stop();
    }

    public void stop()
    {
        spineBird.stop();
    }

    public void pauseAI()
    {
        
    }

    #endregion

    public virtual void OnMouseDown()
    {
        if (InputController.GetInstance().AllowWorldTouch() == false)
            return;
        // In bird edit mode any open bird dialog is hidden before this fish's dialog is shown.
        if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_bird)
        {
            if(gameScene.birdDialogScript.IsOpen || gameScene.friendsBirdDialogScript.IsOpen)
                manager.DialogManager.GetInstance().HideBirdDialog();
            manager.DialogManager.GetInstance().ShowBirdDialog(this);
        }
        else if (GameScene.gameMode == GameScene.GameMode.game_mode_cafe)
        {
            ai.DoAction(AI.Action.ACTION_FINGER);
        }

    }

    public virtual void OnMouseUp()
    {
        if (InputController.GetInstance().AllowWorldTouch() == false)
            return;

        if (GameScene.gameMode == GameScene.GameMode.game_mode_cafe && !blockTouch)
        {
            // Petting only counts below 90 percent. With a maxValue of 100, a happiness of 89
            // triggers the love action and refills happiness to 100.
            if (spineBird.birdData.happy < spineBird.birdData.maxValue * 0.9f)
            {
                ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_LOVE, spineBird.birdObject, true);
                spineBird.birdData.happy = spineBird.birdData.maxValue;
            }
            return;
        }
    }

    /// <summary>
    /// Strategy object that chooses and runs actions. InitFish must be called before Start or any
    /// action, because both use the fishAI back reference.
    /// </summary>
    public abstract class AI
    {
        public Action currentAction;
        protected FishAI fishAI;

        public Vector2 newPos = new Vector2();
        protected Vector2 newSwimCoords = new Vector2();

        public abstract Action GetRandomAction();
        public abstract void DoAction(Action newAction);

        public void InitFish(FishAI fishAI)
        {
            this.fishAI = fishAI;
        }

        public void Start()
        {
            fishAI.canDoAction = true;
        }

        public void Dispose()
        {
        }

        public void AnimStandEndListaner(animation.AnimationController pActor, animation.AnimationController.KeyFrame listenerKeyFrame)
        {
            // At the end of the stand animation the fish is detached from any item, and a random
            // next action is started.
            fishAI.spineBird.interactingItem = null;
            Action nextAction = GetRandomAction();
            DoAction(nextAction);
        }

        public enum Action
        {
            ACTION_FREE = 0,
            ACTION_SWIM = 1,
            ACTION_GOINTO_FISHHOUSE = 2,
            ACTION_FINGER = 3
        }
    }
}
