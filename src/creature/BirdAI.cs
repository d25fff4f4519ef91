/*
 * Drives a bird's movement through its SpineBird component as a FishAI subclass. InitAI runs once
 * while isStart is false. It gathers the scene, the SpineBird, the collider half height and the
 * species speed, then starts a DefaultAI that picks actions. Every move goes through
 * SetPositionSwim or PanicSwim. Each one turns the bird to face the target, sets the animation
 * time scale with refreshTimeScale, kills the running tween and pending Invokes, and starts a
 * linear DOTween move. When the move ends, the named completion method is sent with SendMessage;
 * PositionCompleteListenerFree and PanicCompleteListenerFree then put the AI back into
 * ACTION_FREE.
 */
using System;
using animation;
using DG.Tweening;
using manager;
using UnityEngine;
using creature;
using item;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace creature
{
public class BirdAI : FishAI
{
    #region Swim

    public override void MakePanic(Vector2 fromPos)
    {
        // A bird inside a house ignores panic.
        if (inFishHouse)
        {
            return;
        }

        // fromPos arrives in screen space (DefaultAI passes Input.mousePosition). The bird's world
        // position is taken to the screen and back, so both points share the same plane space for
        // the comparisons below.
        fromPos = util.Util.GetWorldPositionOnPlane(fromPos);

        Vector2 position = util.Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(transform.position));
        float randomOffsetMin = 0.2f;
        float randomOffsetMax = 1.2f;
        // Each offset lies between 0.2 and 1.2, so the distance falls between about 0.28 and 1.70.
        // fearFish = 1 - distance/10 is then clamped to [0.3, 1]; for example, offsets 0.6 and 0.8
        // give distance 1 and fearFish 0.9.
        float offsetX = transform.position.x + Random.Range(randomOffsetMin, randomOffsetMax);
        float offsetY = transform.position.y + Random.Range(randomOffsetMin, randomOffsetMax);

        Vector2 panicToVector = new Vector2();

        var x = transform.position.x - offsetX;
        var y = transform.position.y - offsetY;

        float panicToLength = (float)Math.Sqrt(x * x + y * y);
        float fearFish = panicToLength / 10;
        fearFish = 1 - fearFish;

        if (fearFish > 1)
        {
            fearFish = 1;
        }

        if (fearFish <= 0.3f)
        {
            fearFish = 0.3f;
        }

        float minPanic = -5;
        float myAgility = 0.7f;
        float panicSpeed = 10;

        // On each axis the bird flees away from the touch, with a random magnitude from 5 to 10; a
        // touch below the bird sends it upward.
        if (fromPos.y < position.y)
        {
            panicToVector.y = Random.Range(panicSpeed / 2, panicSpeed);
        }
        else
        {
            panicToVector.y = Random.Range(-panicSpeed, -panicSpeed / 2);
        }

        if (fromPos.x < position.x)
        {
            panicToVector.x = Random.Range(panicSpeed / 2, panicSpeed);
        }
        else
        {
            panicToVector.x = Random.Range(-panicSpeed, -panicSpeed / 2);
        }

        float maxSpeed = 3f;
        // Species speed is capped at 3, then divided by 10, and half the y component also feeds
        // into x. Example: specieSpeed 2 and panic (8, 6) give target offsets x +0.2*(8+3) = 2.2
        // and y +0.2*3 = 0.6.
        panicToVector = new Vector2(transform.position.x + (specieSpeed > maxSpeed ? maxSpeed : specieSpeed) / 10 * (panicToVector.x + panicToVector.y / 2),
            transform.position.y + (specieSpeed > maxSpeed ? maxSpeed : specieSpeed) / 10 * panicToVector.y / 2);

        // Keeps the target no lower than the bottom item line plus half the collider height.
        if (panicToVector.y < gameScene.bottomItemsY + halfSizeY)
        {
            panicToVector.y = gameScene.bottomItemsY + halfSizeY;
        }

        bubbleParticles.Play();
        // fearFish becomes the speed factor for PanicSwim, and PanicCompleteListenerFree is called
        // by name when the move ends.
        PanicSwim(panicToVector, fearFish, "PanicCompleteListenerFree");
    }

    public override void SetPositionSwim(Vector2 newPosition, String actionCompleted, bool sweemFast)
    {
        Vector2 position = util.Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(transform.position));
        float vecX = position.x - newPosition.x;
        float vecY = position.y - newPosition.y;

        float length;

        // A fast move uses the straight distance. Otherwise the distance is multiplied by the
        // integer 2 or 3 (the upper bound is exclusive), which makes the move longer.
        if (sweemFast)
        {
            length = (float)Math.Sqrt(vecX * vecX + vecY * vecY);
        }
        else
        {
            length = (float)Math.Sqrt(vecX * vecX + vecY * vecY) * Random.Range(2, 4);
        }

        float x;
        float y;

        // The bird faces the direction of travel, and the target is shifted by half the scaled
        // foot offset, with the sign reversed when flipped.
        if (newPosition.x > position.x)
        {
            spineBird.Flip(false);

            x = newPosition.x - transform.localScale.x * spineBird.footOffset.x / 2;
            y = newPosition.y - transform.localScale.y * spineBird.footOffset.y / 2;
        }
        else
        {
            spineBird.Flip(true);

            x = newPosition.x + transform.localScale.x * spineBird.footOffset.x / 2;
            y = newPosition.y + transform.localScale.y * spineBird.footOffset.y / 2;
        }

        // The cap on swimSpeed stays on spineBird for later moves until something sets it again,
        // as SwimToFood does.
        if (length < spineBird.swimSpeed)
        {
            spineBird.swimSpeed = length;
        }

        // Time grows with the square of the distance over swimSpeed, divided by species
        // speed times a random factor of 0.7 to 1; the tween then runs for the square root of
        // this. Example: length 2, swimSpeed 0.4, specieSpeed 1, factor 1 gives 10, so the move
        // takes about 3.16 seconds.
        float timeSpend = length * length / spineBird.swimSpeed / (specieSpeed * Random.Range(0.7f, 1f));
        playerAnimTimeScale = timeSpend * SpineAnimationController.FRAMES_PER_SECOND;
        float z = 0;
        // Slow moves pick a random depth within the fish z range; fast moves use z 0.
        if (!sweemFast)
        {
            z = Random.Range(gameScene.fishZMin, gameScene.fishZMax);
        }

        // A bird-house target overrides the depth to 0.3 below the house's z.
        if (spineBird.interactingItem != null && spineBird.interactingItem.itemData.isBirdHouse)
        {
            z = spineBird.interactingItem.transform.position.z - 0.3f;
        }

        // The animation speed follows the distance covered over the real tween duration, the
        // square root of timeSpend.
        spineBird.playerAnim.timeScale = refreshTimeScale(x, y, Mathf.Sqrt(timeSpend));

        // One time in three a random idle animation plays instead of swim; with randomAnimCount 3
        // the suffix is 1 or 2, since the integer upper bound is excluded.
        if (Random.Range(0, 3) == 0)
        {
            if (spineBird.randomAnimCount != 0)
            {
                spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_RANDOM + Random.Range(1, spineBird.randomAnimCount));
            }
        }
        else
        {
            spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
        }
        // Killing the earlier tween and cancelling Invokes means only the newest move finishes and
        // sends its message.
        DOTween.Kill(transform, false);

        CancelInvoke();

        transform.DOMove(new Vector3(x, y, z), (float)Math.Sqrt(timeSpend), false)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                // SendMessage finds the named method on any component of this GameObject; by
                // default Unity reports an error if none has it.
                gameObject.SendMessage(actionCompleted);
            }
        );
    }

    protected override float refreshTimeScale(float newX, float newY, float time)
    {
        float vecX = transform.position.x - newX;
        float vecY = transform.position.y - newY;
        float length = Mathf.Sqrt(vecX * vecX + vecY * vecY);
        // timeScale is 2.3 times the speed, clamped to [0.2, 3]. Example: 3 units over 1.5 s gives
        // speed 2, which gives 4.6, clamped to 3.
        float speedNow = length / time;
        float timeScale = 2.3f * speedNow;

        if (timeScale > 3)
        {
            timeScale = 3;
        }

        if (timeScale < 0.2)
        {
            timeScale = 0.2f;
        }

        return timeScale;
    }

    /// <summary>
    /// Arrival messages of BreedManager.MoveBirdsToBreedPosition, sent by name when the swim ends.
    /// </summary>
    public void OnBreedFirstMoveCompleted()
    {
        BreedManager.GetInstanse().OnBreedFirstMoveCompleted();
    }

    public void OnBreedSecondMoveCompleted()
    {
        BreedManager.GetInstanse().OnBreedSecondMoveCompleted();
    }

    #endregion Swim

    #region Food

    protected override void SearchForFood()
    {
        // While a target exists, no new search runs. The target is only dropped once it leaves the
        // drop state, and the next call then searches again.
        if (toHuntedFood != null)
        {
            if (toHuntedFood.state != FoodItem.STATE_DROP)
            {
                toHuntedFood = null;
            }

            return;
        }

        float minimum_final_len = 2f;
        float more_minimum_final_len = 1.5f;
        float more_more_minimum_final_len = 3f;
        float min_x = float.MaxValue;
        float min_y = float.MaxValue;
        float min_xy = float.MaxValue;
        FoodItem min_x_food = null,
            min_y_food = null,
            min_xy_food = null;

        // Among dropped food only, it tracks the smallest horizontal gap, the smallest vertical
        // gap and the smallest squared distance.
        for (int i = 0; i < gameScene.foodList.Count; i++)
        {
            FoodItem foodItem = gameScene.foodList[i].GetComponent<FoodItem>();
            if (foodItem.state == FoodItem.STATE_DROP)
            {
                float a = Math.Abs(transform.position.x - foodItem.transform.position.x);
                float b = Math.Abs(transform.position.y - foodItem.transform.position.y);
                float c = a * a + b * b;
                if (a < min_x)
                {
                    min_x_food = foodItem;
                    min_x = a;
                }

                if (b < min_y)
                {
                    min_y_food = foodItem;
                    min_y = b;
                }

                if (c < min_xy)
                {
                    min_xy = c;
                    min_xy_food = foodItem;
                }
            }
        }

        // A horizontal gap under 2, or a squared distance under 9 (a distance under 3), selects
        // the nearest food. For example, food 1 unit aside and 5 below is chosen because a = 1.
        // With no dropped food, min_x stays at MaxValue and nothing is chosen.
        if (min_x < minimum_final_len)
        {
            toHuntedFood = min_xy_food;
        }
        else if (min_xy < more_more_minimum_final_len * more_more_minimum_final_len)
        {
            toHuntedFood = min_xy_food;
        }
        else if (min_xy < more_minimum_final_len)
        {
            toHuntedFood = min_y_food;
        }

        if (toHuntedFood != null)
        {
            SwimToFood(toHuntedFood);
        }
    }

    public override void SwimToFood(FoodItem toHunted)
    {
        // Integer Random.Range gives 5 or 6, and this replaces any speed lowered earlier.
        spineBird.swimSpeed = Random.Range(5, 7);
        SetPositionSwim(new Vector2(toHunted.transform.position.x, toHunted.transform.position.y), "OnSwimToFoodComplete", true);
    }

    #endregion Food

    public override void InitAI()
    {
        if (!isStart)
        {
            base.InitAI();
            try
            {
                gameScene = Camera.main.GetComponent<GameScene>() as GameScene;
                spineBird = gameObject.GetComponent<SpineBird>();
                this.birdCollider = spineBird.birdCollider;
                halfSizeY = this.birdCollider.bounds.size.y / 2;

                // Clean-cage mode disables clicks on the collider, and edit-item mode hides the
                // bird.
                if (GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
                {
                    birdCollider.enabled = false;
                }
                else if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
                {
                    gameObject.renderer.enabled = false;
                }

                this.ai = new DefaultAI();
                this.ai.InitFish(this);
                this.ai.Start();

                if (!spineBird.birdData.fromEgg)
                {
                    // Integer bounds give x from -5 to 4 and y from -2 to 1. Birds that came from
                    // an egg keep their position.
                    transform.position = new Vector2(Random.Range(-5, 5), Random.Range(-2, 2));
                }

                // The species string is parsed as an index into the species config. A bad value
                // throws and is caught below, which stops the rest of the setup.
                specieSpeed = DataManager.GetInstanse().userData.configData.specie[int.Parse(spineBird.birdData.specie)].speed;

                AddBubbleParticles();
                renderer.sortingOrder = 4;
            }
            catch (Exception e)
            {
                HttpClientManager.getInstance().SendLog(e);
                Debug.LogException(e);
            }
        }
    }

    public void PanicSwim(Vector2 newPosition, float spd, string actionCompleted)
    {
        // Uses the difference of absolute coordinates between the bird's foot point and the
        // target.
        float vecX = Math.Abs(spineBird.getX()) - Math.Abs(newPosition.x);
        float vecY = Math.Abs(spineBird.getY()) - Math.Abs(newPosition.y);
        float x = newPosition.x;
        float y = newPosition.y;
        float w = spineBird.birdSpriteRenderer.bounds.size.x;

        if (newPosition.x < transform.position.x)
        {
            spineBird.Flip(true);
        }
        else
        {
            spineBird.Flip(false);
        }

        float length = (float)Math.Sqrt(vecX * vecX + vecY * vecY);

        if (length < spineBird.swimSpeed)
        {
            spineBird.swimSpeed = length;
        }

        float timeSpend = length / spineBird.swimSpeed;
        // panicSpeed = 1 + 2(1 - (1 - spd)^2), running from 1 to 3. Example: length 2 and
        // swimSpeed 0.4 give timeSpend 5; spd 0.9 gives panicSpeed 2.98; time is sqrt(1.68) ≈
        // 1.30, capped at 1 second.
        float panicSpeed = 1f + 2f * (1 - (1 - spd) * (1 - spd));
        float time = (float)Math.Sqrt(timeSpend / panicSpeed);

        if (time > 1)
        {
            time = 1;
        }

        float z = transform.position.z;

        playerAnimTimeScale = timeSpend / 5f;

        // Any value below 1 is replaced by 1.2.
        if (playerAnimTimeScale < 1f)
        {
            playerAnimTimeScale = 1.2f;
        }

        spineBird.playerAnim.timeScale = refreshTimeScale(x, y, time);
        spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);

        if (Math.Abs(vecY) > 0.3f)
        {
            float offX = transform.localScale.x * Random.Range(5, 15);
        }

        DOTween.Kill(transform, false);

        CancelInvoke();

        transform.DOMove(new Vector3(x, y, z), time, false).
            SetEase(Ease.Linear).
            OnComplete(() =>
        {
            gameObject.SendMessage(actionCompleted);
        }
        );
    }

    /// <summary>
    /// Both listeners run the base handling first, then return the AI to free.
    /// </summary>
    protected override void PositionCompleteListenerFree()
    {
        base.PositionCompleteListenerFree();
        ai.DoAction(AI.Action.ACTION_FREE);
    }

    protected override void PanicCompleteListenerFree()
    {
        base.PanicCompleteListenerFree();
        ai.DoAction(AI.Action.ACTION_FREE);
    }

    public override float GetYForHatch()
    {
        // The same floor line that MakePanic uses for its lower bound.
        return gameScene.bottomItemsY + halfSizeY;
    }

    #region AI

    #region class DefaultAI

    public class DefaultAI : AI
    {
        public override Action GetRandomAction()
        {
            // The integer range gives 1 or 2, so only the second or third value of Action, in
            // declaration order, is picked.
            int i = Random.Range(1, 3);
            var newAction = (Action)Enum.GetValues(typeof(Action)).GetValue(i);

            return newAction;
        }

        public override void DoAction(Action newAction)
        {
            if (fishAI.inFishHouse)
            {
                return;
            }

            switch (newAction)
            {
                case Action.ACTION_FREE:
                    // With a swim start frame, it replays swim and listens for the end frame.
                    // Without one, it releases any item and immediately runs a random action.
                    if (fishAI.spineBird.flyKeyFrameStart != null)
                    {
                        fishAI.spineBird.gotoAndPlay(fishAI.spineBird.flyKeyFrameStart.mIndex);
                        fishAI.spineBird.flyKeyFrameEnd.startAnimation += AnimStandEndListaner;
                    }
                    else
                    {
                        fishAI.spineBird.interactingItem = null;
                        Action randAction = GetRandomAction();
                        DoAction(randAction);
                    }

                    currentAction = newAction;
                    break;

                case Action.ACTION_SWIM:
                    if (!fishAI.inFishHouse)
                    {
                        fishAI.spineBird.interactingItem = null;
                        // Above y 0 the bird moves down, below it moves up, by between a third and
                        // all of the distance to the bottom line, adjusted by half the height.
                        // Example: y 1, bottomItemsY -3 and halfSizeY 0.5 give a range of -1.5 to
                        // 0.5. On x it moves 3 to 6 units toward the centre.
                        float stageLowest = Mathf.Abs(fishAI.gameScene.bottomItemsY);

                        if (fishAI.transform.position.y > 0)
                        {
                            newSwimCoords.y = Random.Range(fishAI.transform.position.y - stageLowest + fishAI.halfSizeY, fishAI.transform.position.y - stageLowest / 3 + fishAI.halfSizeY);
                        }
                        else
                        {
                            newSwimCoords.y = Random.Range(fishAI.transform.position.y + stageLowest / 3 - fishAI.halfSizeY, fishAI.transform.position.y + stageLowest - fishAI.halfSizeY);
                        }

                        if (fishAI.transform.position.x > 0)
                        {
                            newSwimCoords.x = Random.Range(fishAI.transform.position.x - 6f, fishAI.transform.position.x - 3f);
                        }
                        else
                        {
                            newSwimCoords.x = Random.Range(fishAI.transform.position.x + 3f, fishAI.transform.position.x + 6f);
                        }

                        fishAI.SetPositionSwim(newSwimCoords, "PositionCompleteListenerFree", false);
                        currentAction = newAction;
                    }

                    break;

                case Action.ACTION_FINGER:
                    // Without a finger animation a touch causes panic. With one, canDoAction is
                    // switched off and the finger animation plays.
                    if (fishAI.canDoAction)
                    {
                        if (!fishAI.spineBird.haveFingerAction)
                        {
                            fishAI.MakePanic(Input.mousePosition);
                        }
                        else
                        {
                            fishAI.canDoAction = false;
                            fishAI.spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_FINGER);
                        }

                        currentAction = newAction;
                    }

                    break;

                case Action.ACTION_GOINTO_FISHHOUSE:
                    ItemController goToFishHouseController = null;

                    goToFishHouseController = fishAI.gameScene.GetRandomBirdHouseForFlyingBirds(null);

                    if (goToFishHouseController != null)
                    {
                        Vector2 curPos = util.Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(fishAI.transform.position));
                        Vector2 newPos = util.Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(goToFishHouseController.transform.position));
                        // The move goes ahead only if the horizontal gap is over 1 and capacity is
                        // below 2; otherwise it falls back to FREE.
                        float xoffset = Math.Abs(Math.Abs(newPos.x) - Math.Abs(curPos.x));

                        if ((goToFishHouseController != null) && xoffset > 1f && fishAI.spineBird.birdData.capacity < 2)
                        {
                            fishAI.spineBird.interactingItem = goToFishHouseController;
                            this.newPos.x = goToFishHouseController.getX() + goToFishHouseController.fishHousePoint.x;
                            // The target is the house point raised by half the bird's rendered
                            // height.
                            this.newPos.y = goToFishHouseController.getY() + goToFishHouseController.fishHousePoint.y + fishAI.gameObject.renderer.bounds.size.y / 2;

                            fishAI.SetPositionSwim(this.newPos, "SetPositionCompleteListenerFishHouse", false);
                            currentAction = newAction;
                        }
                        else
                        {
                            DoAction(Action.ACTION_FREE);
                        }
                    }
                    else
                    {
                        DoAction(Action.ACTION_FREE);
                    }

                    break;

                default:
                    // Any other action falls back to free.
                    DoAction(Action.ACTION_FREE);
                    break;
            }
        }
    }

    #endregion class DefaultAI

    #endregion AI
}
}
