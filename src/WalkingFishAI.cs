/*
 * Moves a ground-bound fish around the screen. WalkingAI picks actions and turns each into a
 * target point, and SetPositionSwim or PanicSwim snaps that point onto the bottom polygon and
 * tweens the transform there. When a tween completes, it sends a message to a listener, which
 * waits and then asks for the next action. Height is pinned to fishWorldY, and depth comes from
 * the target's y on the z=0 plane via Get_Z_By_Y. InitAI must run first, because it fills the
 * collider sizes, fishWorldY and the depth limits that every movement method reads.
 */
using UnityEngine;
using System.Collections;
using creature;
using animation;
using item;
using util;
using System;
using DG.Tweening;
using System.Collections.Generic;

public class WalkingFishAI : FishAI
{
	/// <summary>
	/// World height the fish stands at, from the scene's bottom y, the collider offset and half the
	/// collider height; recomputed in InitAI and ChangeFishAge.
	/// </summary>
	public float fishWorldY;
	public float coef;
	/// <summary>
	/// Transform-to-collider-center offset, scaled by a per-point coef whenever targets are
	/// converted between pivot and collider positions.
	/// </summary>
	public Vector2 fishBottomOffset;
	
	/// <summary>
	/// Depth bounds passed to Get_Z_By_Y for every movement target, themselves clamped to
	/// zMinLimit..zMaxLimit.
	/// </summary>
	public float zMax;
	public float zMin;
	
	public float zMaxLimit = 5;
	public float zMinLimit = -3;
	
	/// <summary>
	/// Last y chosen by GetClosestPointOnCollider when it had to move a point onto the bottom edge.
	/// </summary>
	public float y;
	
	/// <summary>
	/// Pixel values set in InitAI by integer division to a tenth and a fifth of the screen height,
	/// e.g. 108 and 216 for 1080 pixels.
	/// </summary>
	public float minScreenYForUI;
	public float maxScreenSwimY;
	
	public class WalkingAI : AI
	{
		/// <summary>
		/// Integer Random.Range excludes its upper bound, so dice is 1 or 2 and selects that index
		/// in AI.Action's declaration order.
		/// </summary>
		public override AI.Action GetRandomAction ()
		{
			int dice = UnityEngine.Random.Range(1, 3);
			AI.Action ret = (AI.Action)Enum.GetValues(typeof(AI.Action)).GetValue(dice);
			return ret;
		}
		
		public override void DoAction (AI.Action newAction)
		{
			if (fishAI.inFishHouse)
				return;
			switch(newAction)
			{
				case AI.Action.ACTION_FREE:
				{
					// With stand keyframes the fish plays them and waits for AnimStandEndListaner;
					// without them it clears its target and immediately runs another random
					// action.
					if(fishAI.spineBird.flyKeyFrameStart != null)
					{
						fishAI.spineBird.gotoAndPlay(fishAI.spineBird.flyKeyFrameStart.mIndex);
						fishAI.spineBird.flyKeyFrameEnd.startAnimation += AnimStandEndListaner;
					}
					else
					{
						fishAI.spineBird.interactingItem = null;
						AI.Action nextAction = GetRandomAction();
						DoAction(nextAction);
					}
					// Assigned after the branch, so it reads ACTION_FREE even when the nested call
					// above started another action.
					currentAction = newAction;
					break;
				}
				case AI.Action.ACTION_SWIM:
				{
						if(!fishAI.inFishHouse)
						{
							fishAI.spineBird.interactingItem = null;
							Vector2 position = Camera.main.WorldToScreenPoint(fishAI.transform.position);
							// The target lands in the opposite screen half: x starts in the left
							// half and shifts right only when the fish is on the left. Left-half
							// targets keep y above minScreenYForUI, the band MakePanic also
							// avoids.
							newSwimCoords.x = UnityEngine.Random.Range(0, Screen.width/2);
							
							WalkingFishAI walkingAI = fishAI as WalkingFishAI;
							
							// если находимся слева
							if(position.x < Screen.width/2)
							{
								newSwimCoords.x += Screen.width/2;
								newSwimCoords.y = UnityEngine.Random.Range(0f, walkingAI.maxScreenSwimY);
							}
							else
							{
								newSwimCoords.y = UnityEngine.Random.Range(walkingAI.minScreenYForUI, walkingAI.maxScreenSwimY);
							}
							
							// SetPositionSwim takes a z=0 plane point despite its parameter name,
							// and PositionCompleteListenerFree runs when the tween ends.
							fishAI.SetPositionSwim(Util.GetWorldPositionOnPlane(newSwimCoords, 0), "PositionCompleteListenerFree", false);
							currentAction = newAction;
						}
						break;
					}
				case AI.Action.ACTION_FINGER:
				{
						if(fishAI.canDoAction)
						{							
							// Without a finger animation the fish flees the pointer; with one it
							// stops moving and plays it, and InitAI wires that animation's
							// completion to PositionCompleteListenerFree.
							if(!fishAI.spineBird.haveFingerAction)
							{
								fishAI.MakePanic(Input.mousePosition);
							}
							else
							{
								
								fishAI.transform.DOKill();
								fishAI.CancelInvoke();
								fishAI.canDoAction = false;
								fishAI.spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_FINGER);
							}							
							
							currentAction = newAction;
						}
						break;
					}
				case AI.Action.ACTION_GOINTO_FISHHOUSE:
				{
						ItemController fishHouse = null;
						fishHouse = fishAI.gameScene.GetRandomBirdHouseForFlyingBirds(null);
						if(fishHouse != null)
						{
							Vector2 position = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(fishAI.transform.position), 0);
							Vector2 housePosition = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(fishHouse.transform.position), 0);
							
							// A house less than one unit away horizontally, or a capacity of 2 or
							// more, falls back to ACTION_FREE.
							float diffX = System.Math.Abs(System.Math.Abs(housePosition.x) - System.Math.Abs(position.x));
							
							if(fishHouse != null && diffX > 1 && fishAI.spineBird.birdData.capacity < 2)
							{
								fishAI.spineBird.interactingItem = fishHouse;
								// Target is the house's entry point at standing height, 0.3 in
								// front of the house, reprojected onto the z=0 plane.
								Vector3 pos = new Vector3(fishHouse.getX() + fishHouse.fishHousePoint.x,
									(fishAI as WalkingFishAI).fishWorldY,
									fishHouse.transform.position.z-0.3f );
								
								newPos = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(pos), 0);
								fishAI.SetPositionSwim(newPos, "SetPositionCompleteListenerFishHouse", false);
								currentAction = newAction;
							}
							else
							{
								DoAction(AI.Action.ACTION_FREE);
							}
						}
						else
						{
							DoAction(AI.Action.ACTION_FREE);
						}
						break;
					}
				default:
				{
					// Any other action degrades to ACTION_FREE.
					DoAction(AI.Action.ACTION_FREE);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Flee offsets lie between 5 and 10 units per axis, signed away from fromPos, scaled by
	/// min(specieSpeed, 3)/10; world x gets x plus half of y, z gets half of y. Example:
	/// specieSpeed 2 and offset (7, 6) move 2 on x and 0.6 on z, step about 2.09, so halfPanic = 1
	/// - 0.209 = 0.79, kept within 0.3..1.
	/// </summary>
	public override void MakePanic (Vector2 fromPos)
	{		
		if(inFishHouse)
        {
			return;
        }
		fromPos = Util.GetWorldPositionOnPlane(fromPos, 0);
		Vector3 oldPosition = transform.position;
		Vector2 currentScreenPos  = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(oldPosition), 0);
		
		float dist = 10;
		
		Vector2 randomPos = new Vector2();
		
		// если находимся ниже
		if(fromPos.y < currentScreenPos.y)
		{
			randomPos.y = UnityEngine.Random.Range(dist/2, dist);
		}
		else
		{
			randomPos.y = UnityEngine.Random.Range(-dist, -dist/2);
		}
		
		// если находимся слева
		if(fromPos.x < currentScreenPos.x)
		{
			randomPos.x = UnityEngine.Random.Range(dist/2, dist);
		}
		else
		{
			randomPos.x = UnityEngine.Random.Range(-dist, -dist/2);
		}	
		
		float maxSpeed = 3;
		
		Vector3 newScreenPos = oldPosition;
		newScreenPos.x = oldPosition.x + ((specieSpeed > maxSpeed ? maxSpeed : specieSpeed) / 10) * (randomPos.x + randomPos.y/2);
		newScreenPos.z = oldPosition.z + ((specieSpeed > maxSpeed ? maxSpeed : specieSpeed) / 10) * (randomPos.y/2);

		float distX = oldPosition.x - newScreenPos.x;
		float distZ = oldPosition.z - newScreenPos.z;
		
		// поулчаем длину шага
		float dif = (float)System.Math.Sqrt(distX*distX + distZ*distZ);
		
		float halfPanic = dif/10;
		
		halfPanic = 1 - halfPanic;
		if(halfPanic > 1)
			halfPanic = 1;
		else if(halfPanic <= 0.3f)
			halfPanic = 0.3f;

		// меняем расстояние
		randomPos = Camera.main.WorldToScreenPoint(newScreenPos);
		// Back in screen space, x is clamped to the screen width and a lower-left point below
		// minScreenYForUI is lifted by that amount.
		if(randomPos.x < 0)
		{
			randomPos.x = 0;
		}
		else if(randomPos.x > Screen.width)
		{
			randomPos.x = Screen.width;
		}

		if(randomPos.x < Screen.width/2 && randomPos.y < minScreenYForUI)
		{
			randomPos.y += minScreenYForUI;
		}	
		
		randomPos = Util.GetWorldPositionOnPlane(randomPos, 0);

		bubbleParticles.Play();
		PanicSwim(randomPos, halfPanic, "PanicCompleteListenerFree");
	}
	
	/// <summary>
	/// Any running tween and pending Invoke are cancelled before the new tween, so only the latest
	/// move sends its completion message.
	/// </summary>
	public override void SetPositionSwim(Vector2 newScreenPos, string actionCompleted, bool sweemFast)
	{
		newScreenPos = GetClosestPointOnCollider(newScreenPos, newScreenPos);
		
		// позиция, в которой находимся
		Vector2 currentScreenPos  = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(transform.position), 0);
		// позиция, в которую нужно передвинуться
		Vector3 newPos = GetPositionFromScreenByY(newScreenPos);
		
		Vector3 oldPos = transform.position;
		
		float distX = oldPos.x - newPos.x;
		float distZ = oldPos.z - newPos.z;
		
		float dif;
		if(sweemFast)
		{
			// поулчаем длину шага
			dif = (float)System.Math.Sqrt(distX*distX + distZ*distZ);
		}
		else
		{			
			// поулчаем длину шага
			dif = (float)System.Math.Sqrt(distX*distX + distZ*distZ) * UnityEngine.Random.Range(2,4);
			
		}
		
		// поворачиваем модельку в сторону передвижения
		if(newScreenPos.x > currentScreenPos.x)
		{
			spineBird.Flip(false);
		}
		else
		{
			spineBird.Flip(true);
		}
		
		// The lowered swimSpeed stays on spineBird for later moves until SwimToFood resets it.
		if(dif < spineBird.swimSpeed)
			spineBird.swimSpeed = dif;
		
		// получаем время следования
		float timeSwim = dif * dif / spineBird.swimSpeed / (specieSpeed * UnityEngine.Random.Range(0.7f, 1f));
		playerAnimTimeScale = timeSwim * SpineAnimationController.FRAMES_PER_SECOND;		
				
		// выставляем заранее определённую скорость для анимации передвижения
		spineBird.playerAnim.timeScale = refreshTimeScale (newPos.x, newPos.z, Mathf.Sqrt(timeSwim));
		
		// One move in three plays a random animation numbered 1 to randomAnimCount - 1.
		if (UnityEngine.Random.Range(0, 3) == 0)
		{
			if (spineBird.randomAnimCount != 0)
				spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_RANDOM + UnityEngine.Random.Range (1, spineBird.randomAnimCount));
		}
		else
			spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);
		
		transform.DOKill();
		CancelInvoke();
		
		transform.DOMove(newPos, (float)System.Math.Sqrt(timeSwim) , false).SetEase(Ease.Linear).OnComplete(()=>
		{
			gameObject.SendMessage(actionCompleted);
		});
	}

	/// <summary>
	/// Clamps 2.3 times planar speed to 0.2..3; 4 units in 2 seconds gives 4.6, clamped to 3.
	/// </summary>
	protected override float refreshTimeScale (float newX, float newZ, float time)
	{
		// ищем растояние куда плывет рыба в пространстве
		float distX = this.transform.position.x - newX;
		float distZ = this.transform.position.z - newZ;
		float distance = Mathf.Sqrt(distX * distX + distZ * distZ);
		
		// скорость, с определенной анимацией. 
		// Равна пройденому расстоянию деленому на время которое нужно чтобы плыть в этом направлении
		float curSpeed = distance / time;
		
		float animSpeed = 2.3f * curSpeed;
		if(animSpeed > 3)
			animSpeed = 3;
		if(animSpeed < 0.2f)
			animSpeed = 0.2f;

		return animSpeed;
	}

	/// <summary>
	/// An existing target is only dropped once it leaves the rest state; a fresh search happens on
	/// a later call.
	/// </summary>
	protected override void SearchForFood ()
	{
		if(toHuntedFood != null)
		{
			if(toHuntedFood.state != FoodItem.STATE_REST)
				toHuntedFood = null;
		}
		else
		{
			float minDistance = 2;
			float minDistance2 = 1.5f;
			float minDistance3 = 3;
			
			float resp = float.MaxValue;
			
			float x = float.MaxValue;
			float y = float.MaxValue;
			
			FoodItem toHuntedFoodByX = null;
			FoodItem toHuntedFoodByY = null;
			FoodItem toHuntedFoodByAll = null;
			
			for(int i=0; i<gameScene.foodList.Count; i++)
			{
				FoodItem foodItem = gameScene.foodList[i].GetComponent<FoodItem>();
				if(foodItem.state == FoodItem.STATE_REST)
				{
					Vector2 position = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(transform.position), 0);
					Vector2 foodPos = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(foodItem.transform.position), 0);
					float difx = System.Math.Abs(position.x - foodPos.x);
					float dify = System.Math.Abs(position.y - foodPos.y);
					
					float dist = difx * difx + dify * dify;
					
					if(difx < resp)
					{
						toHuntedFoodByX = foodItem;
						resp = difx;
					}
					
					if(dify < y)
					{
						toHuntedFoodByY = foodItem;
						y = dify;
					}					
					
					if(dist < x)
					{
						x = dist;
						toHuntedFoodByAll = foodItem;
					}
				}
			}
			
			// Food within 2 units on x, or within 3 units overall (x is squared, so compared with
			// 9), selects the overall nearest item.
			if(resp < minDistance)
			{
				toHuntedFood = toHuntedFoodByAll;
			}
			else if(x < minDistance3 * minDistance3)
			{
				toHuntedFood = toHuntedFoodByAll;
			}
			else if(x < minDistance2)
			{
				toHuntedFood = toHuntedFoodByY;
			}
			
			if(toHuntedFood != null)
			{
				SwimToFood(toHuntedFood);
			}
		}
	}
	
	/// <summary>
	/// The fast flag skips the 2 to 3 times distance multiplier in SetPositionSwim.
	/// </summary>
	public override void SwimToFood(FoodItem toHunted)
	{
		spineBird.swimSpeed = UnityEngine.Random.Range(5, 7);
		Vector3 newFoodCoords = toHunted.transform.position;
		newFoodCoords.y += halfSizeY;
		newFoodCoords = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(newFoodCoords), 0);
		
		SetPositionSwim(newFoodCoords, "OnSwimToFoodComplete", true);
	}

	/// <summary>
	/// The fish stands, then FreeListener starts ACTION_FREE after 1 to 5 seconds unless a new move
	/// cancels the Invoke.
	/// </summary>
	protected override void PositionCompleteListenerFree ()
	{
		base.PositionCompleteListenerFree ();
		
		spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_STAND);
		
		Invoke("FreeListener", UnityEngine.Random.Range(1f, 5f));
	}
	
	protected override void PanicCompleteListenerFree ()
	{
		base.PanicCompleteListenerFree ();
		
		spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_STAND);
		
		Invoke("FreeListener", UnityEngine.Random.Range(1f, 5f));
	}
	
	public override float GetYForHatch ()
	{
		return fishWorldY;
	}
	
	/// <summary>
	/// Order matters: the collider offset feeds fishWorldY, which zMax and zMin need, and these
	/// plus maxScreenSwimY must exist before a fish not hatched from an egg is placed. An exception
	/// is logged and sent, and the remaining steps are skipped.
	/// </summary>
	public override void InitAI ()
	{
		if(!isStart)
		{
			base.InitAI();
			
			try
			{
				// получаем фишку сцены
				gameScene = Camera.main.GetComponent<GameScene>();
				
				spineBird = gameObject.GetComponent<SpineBird>();
				spineBird.OnFingerAnimationCompleteEvent += PositionCompleteListenerFree;

				birdCollider = spineBird.birdCollider;

				halfSizeY = birdCollider.bounds.size.y/2;
				
				maxScreenSwimY = Screen.height/5;
				minScreenYForUI = Screen.height/10;
				
				fishBottomOffset = birdCollider.bounds.center - transform.position;

				// получаем Y прикрепления рыб к земле
				fishWorldY = gameScene.bottomItemsY - fishBottomOffset.y + halfSizeY;
				
				// если игра в режиме "Чистка клетки" то отключаем у рыб коллайдер для корректного показа
				if(GameScene.gameMode == GameScene.GameMode.game_mode_clean_cage)
				{
					birdCollider.enabled = false;
				}
				else if(GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
				{
					renderer.enabled = false;
				}
				
				// создаем состояния
				ai = new WalkingAI();
				ai.InitFish(this);
				ai.Start();
				
				zMax = Get_Z_FOR_BOTTOM(gameScene.bottomColliderMaxY);
				zMin = Get_Z_By_Y(gameScene.bottomColliderMinY, zMaxLimit, zMinLimit);
				
				if(!spineBird.birdData.fromEgg)
				{
					v = GetRandomPosition();
					transform.position = GetPositionFromScreenByY(GetClosestPointOnCollider(v, v));
				}
				
				// A non-numeric specie throws and is caught below.
				specieSpeed = DataManager.GetInstanse().userData.configData.specie[int.Parse(spineBird.birdData.specie)].speed;
				
				AddBubbleParticles();
	
				renderer.sortingOrder = 2;
			}
			catch(Exception ex)
			{
				manager.HttpClientManager.getInstance().SendLog(ex);
				Debug.LogException(ex);
			}
		}
	}

	/// <summary>
	/// Stops motion and pins the fish to the new standing height before ChangePosition runs.
	/// </summary>
	public override void ChangeFishAge ()
	{
		base.ChangeFishAge ();
		
		halfSizeY = birdCollider.bounds.size.y/2;
				
		fishBottomOffset = birdCollider.bounds.center - transform.position;
		
		// получаем Y прикрепления рыб к земле
		fishWorldY = gameScene.bottomItemsY - fishBottomOffset.y + halfSizeY;

		zMax = Get_Z_FOR_BOTTOM(gameScene.bottomColliderMaxY);
		zMin = Get_Z_By_Y(gameScene.bottomColliderMinY, zMaxLimit, zMinLimit);
		
		transform.DOKill();
		CancelInvoke();
		// исправляем позицию рыбы на новую
		transform.position = new Vector3(transform.position.x, fishWorldY, transform.position.z);

		// обновляем позицию на правильную
		ChangePosition();
	}
	
	public void FreeListener()
	{
		ai.DoAction(AI.Action.ACTION_FREE);
	}
	
	/// <summary>
	/// For a nonzero distance, time is at least 1 since swimSpeed drops to difA when larger.
	/// halfPanic maps spd 0..1 to 1..3; spd 0.79 gives about 2.91, so time 2 yields sqrt(2 / 2.91)
	/// ≈ 0.83 seconds, capped at 1.
	/// </summary>
	public void PanicSwim(Vector2 newScreenPos, float spd, string actionCompleted)
	{
		newScreenPos = GetClosestPointOnCollider(newScreenPos, newScreenPos);
		
		// позиция, в которой находимся
		Vector2 currentScreenPos  = Util.GetWorldPositionOnPlane(Camera.main.WorldToScreenPoint(transform.position), 0);
		// позиция, в которую нужно передвинуться
		Vector3 newPos = GetPositionFromScreenByY(newScreenPos);
		
		Vector3 oldPos = transform.position;
		
		float distX = (float)System.Math.Abs(oldPos.x) - System.Math.Abs(newPos.x);
		float distY = (float)System.Math.Abs(oldPos.z) - System.Math.Abs(newPos.z);
		
		if(newScreenPos.x < currentScreenPos.x)
		{
			spineBird.Flip(true);
		}
		else
		{
			spineBird.Flip(false);
		}
		
		// поулчаем длину шага
		float difA = (float)System.Math.Sqrt(distX*distX + distY*distY);
		
		if(difA < spineBird.swimSpeed)
			spineBird.swimSpeed = difA;
			
		
		float time = difA/spineBird.swimSpeed;
			
		float halfPanic = 1+2*(1-(1 - spd)*(1 - spd));// длина шага в паники, чем больше, тем быстрее убегание

		// получаем время следования
		float timeSwim = (float)System.Math.Sqrt(time/halfPanic);
		if(timeSwim > 1)
			timeSwim = 1;

		playerAnimTimeScale = time/5;
		if(playerAnimTimeScale < 1)
			playerAnimTimeScale = 1.2f;

		spineBird.playerAnim.timeScale = refreshTimeScale (newPos.x, newPos.z, timeSwim);		
		
		spineBird.gotoAndPlay(BaseAnimation.ANIM_NAME_SWIM);

		transform.DOKill();
		CancelInvoke();
		
		transform.DOMove(newPos, timeSwim , false).SetEase(Ease.Linear).OnComplete(()=>
		{
			gameObject.SendMessage(actionCompleted);
		});
	}
	
	/// <summary>
	/// Subtracts the scaled collider offset so GetClosestPointOnCollider, which adds it back with
	/// its own factor, starts from a pivot point.
	/// </summary>
	public Vector2 GetRandomPosition()
	{
		float y = UnityEngine.Random.Range(Util.GetWorldPositionOnPlane(Vector2.zero, 0).y, Util.GetWorldPositionOnPlane(new Vector2(0, maxScreenSwimY), 0).y);
		float x = UnityEngine.Random.Range(Util.GetWorldPositionOnPlane(Vector2.zero, 0).x, Util.GetWorldPositionOnPlane(new Vector2(Screen.width, 0), 0).x);
		
		coef = Mathf.Abs(y) / Mathf.Abs(gameScene.bottomItemsY + halfSizeY);
		
		return new Vector2(x - fishBottomOffset.x * coef, y - fishBottomOffset.y * coef);
	}
	
	/// <summary>
	/// If both scaled bottom corners lie inside the bottom collider, v is returned unchanged.
	/// Otherwise lines from (center x, 0) to each edge at bottomItemsY are intersected with every
	/// polygon edge, wrapping last to first, collecting sorted crossing ys; no crossing on either
	/// side returns oldPosition.
	/// </summary>
	public Vector2 GetClosestPointOnCollider(Vector3 v, Vector3 oldPosition)
	{		
		float coef = Mathf.Abs(v.y) / Mathf.Abs(fishWorldY);

		Vector2 newCenter = new Vector2(v.x +fishBottomOffset.x*coef, v.y + fishBottomOffset.y*coef);
		float sizeX = birdCollider.bounds.size.x*coef;

		Vector2 d = new Vector2(newCenter.x - sizeX/2, newCenter.y - halfSizeY); // left bottom
		Vector2 d2 = new Vector2(newCenter.x + sizeX/2, d.y); // right bottom

		if(gameScene.bgBottomCollider.OverlapPoint(d) && gameScene.bgBottomCollider.OverlapPoint(d2))
			return v;

		Vector2 rayPoint = new Vector2(newCenter.x, 0);
		Vector2 r1 = new Vector2(rayPoint.x - sizeX/2, gameScene.bottomItemsY);
		Vector2 r2 = new Vector2(rayPoint.x + sizeX/2, gameScene.bottomItemsY);
		
		Vector2 crossedPoint = Vector2.zero;
		IList<float> leftCrossed = new List<float>();
		IList<float> rightCrossed = new List<float>();
		
		dots = gameScene.bgBottomColliderPoints;
		
		for(int i=0; i < dots.Length; i++)
		{
			dot1 = dots[i];
			dot2 = dots[(i+1)%dots.Length];
			
			if(IsRayCrossLine(rayPoint, r1,  dot1, dot2, ref crossedPoint))
			{
				AddInListWithSort(leftCrossed, crossedPoint.y);
			}
			if(IsRayCrossLine(rayPoint, r2,  dot1, dot2, ref crossedPoint))
			{
				AddInListWithSort(rightCrossed, crossedPoint.y);
			}
		}

		if(leftCrossed.Count == 0 || rightCrossed.Count == 0)
			return oldPosition;

		float bestY;
		float maxY;
		// Below the lowest crossing, y becomes the higher of the two lowest crossings; otherwise
		// the lower of the two highest, and coef is rescaled from it.
		if(d.y < leftCrossed[0] || d2.y < rightCrossed[0])
		{
			y = bestY = leftCrossed[0] > rightCrossed[0] ? leftCrossed[0] : rightCrossed[0];
			leftCrossed.RemoveAt(0);
			rightCrossed.RemoveAt (0);
			
			// меняем рамку на минималку
			coef = Mathf.Abs(bestY) / Mathf.Abs(gameScene.bottomItemsY);
			
			// лучшая координата по оси У
			maxY = leftCrossed.Count == 0 || rightCrossed.Count == 0 ? bestY :
				leftCrossed[0] < rightCrossed[0] ? leftCrossed[0] : rightCrossed[0];
		}
		else
		{
			// иначе выбираем самую большую разрешенную координату по оси У
			maxY = y = leftCrossed[leftCrossed.Count - 1] < rightCrossed[rightCrossed.Count - 1] ? leftCrossed[leftCrossed.Count - 1] : rightCrossed[rightCrossed.Count - 1];
			leftCrossed.RemoveAt(leftCrossed.Count - 1);
			rightCrossed.RemoveAt(rightCrossed.Count - 1);
			
			// меняем рамку на минималку
			coef = Mathf.Abs(maxY) / Mathf.Abs(gameScene.bottomItemsY);
			
			bestY = leftCrossed.Count == 0 || rightCrossed.Count == 0 ? maxY : 
				leftCrossed[leftCrossed.Count-1] > rightCrossed[rightCrossed.Count-1] ? leftCrossed[leftCrossed.Count-1] : rightCrossed[rightCrossed.Count-1];
		}

		
		// центр рассчитывается путем приведения позиции к рамке, находим центр рамки, приводим к позиции рыбки
		sizeX = birdCollider.bounds.size.x*coef;
		d = new Vector2(newCenter.x - sizeX/2, y);
		d2 = new Vector2(newCenter.x + sizeX/2, y);
		// Center y equals the chosen y; subtracting the rescaled offset gives the pivot.
		newCenter = new Vector2(newCenter.x, (d.y + d.y) /2);
		
		return new Vector2(newCenter.x - fishBottomOffset.x*coef, newCenter.y - fishBottomOffset.y*coef);
	}

	/// <summary>
	/// Derives depth from the plane y, reprojects through the screen at that depth, and pins y to
	/// fishWorldY.
	/// </summary>
	Vector3 GetPositionFromScreenByY (Vector3 vec)
	{
		float workZ = Get_Z_By_Y(vec.y, zMax, zMin);
		
		vec = Camera.main.WorldToScreenPoint(vec);
		
		vec = Util.GetWorldPositionOnPlane(vec, workZ);
		
		vec.y = fishWorldY;
		vec.z = workZ;
		
		return vec;
	}

	/// <summary>
	/// Example: camera z -10, fishWorldY -3 and y -4 give 10 × (-1) / 4 = -2.5 before clamping.
	/// </summary>
	public float Get_Z_By_Y(float y, float maxLimit, float minLimit)
	{
		float ret = Mathf.Abs(Camera.main.transform.position.z) * (y - fishWorldY) / Mathf.Abs(y);
		return ret > maxLimit ? maxLimit : ret < minLimit ? minLimit : ret;
	}	
	
	/// <summary>
	/// Same formula with the collider offset removed, clamped to fixed limits.
	/// </summary>
	public float Get_Z_FOR_BOTTOM(float y)
	{
		float ret = Mathf.Abs(Camera.main.transform.position.z) * (y - fishWorldY - fishBottomOffset.y) / Mathf.Abs(y);
		return ret > zMaxLimit ? zMaxLimit : ret < zMinLimit ? zMinLimit : ret;
	}
	
	Vector2[] dots;
	Vector2 dot1;
	Vector2 dot2;
	
	Vector2 v;
	
	/// <summary>
	/// Keeps the list ascending, equal values after existing ones; 2 into [1, 3] gives [1, 2, 3].
	/// </summary>
	public void AddInListWithSort(IList<float> list, float value)
	{
		for(int i=0; i<list.Count; i++)
		{
			if(list[i] > value)
			{
				list.Insert(i, value);
				return;
			}
		}
		
		list.Add(value);
	}
	
	/// <summary>
	/// Intersects the infinite line through the ray points with a segment; parallel lines return
	/// false, and vertical or horizontal cases avoid division by zero. Line x = 0 meets
	/// (-1,-2)–(1,-2) at (0,-2).
	/// </summary>
	private static bool IsRayCrossLine(Vector2 rayD1, Vector2 rayD2, Vector2 lineD1, Vector2 lineD2, ref Vector2 crossedPoint) 
	{
        if ((rayD1.y - rayD2.y) * (lineD2.x - lineD1.x) - (lineD1.y - lineD2.y) * (rayD2.x - rayD1.x) == 0)
            return false;

        float eqX;
        float eqY;

        if (rayD1.x == rayD2.x)
        {
            eqX = rayD1.x;
            eqY = ((lineD2.y - lineD1.y) * eqX + (lineD2.x*lineD1.y - lineD1.x*lineD2.y)) / (lineD2.x - lineD1.x);
        }
        else if (lineD1.x == lineD2.x)
        {
            eqX = lineD1.x;
            eqY = ((rayD2.y - rayD1.y) * eqX + (rayD2.x*rayD1.y - rayD1.x*rayD2.y)) / (rayD2.x - rayD1.x);
        }
        else if (rayD1.y == rayD2.y)
        {
            eqY = rayD1.y;
            eqX = ((lineD2.x - lineD1.x) * eqY + (lineD1.x * lineD2.y - lineD2.x * lineD1.y)) / (lineD2.y - lineD1.y);
        }
        else if (lineD1.y == lineD2.y)
        {
            eqY = lineD1.y;
            eqX = ((rayD2.x - rayD1.x) * eqY + (rayD1.x * rayD2.y - rayD2.x * rayD1.y)) / (rayD2.y - rayD1.y);
        }
        else
        {
            eqX = ((rayD2.x - rayD1.x) * (lineD2.x * lineD1.y - lineD1.x * lineD2.y) - (lineD2.x - lineD1.x) * (rayD2.x * rayD1.y - rayD1.x * rayD2.y)) / ((lineD2.x - lineD1.x) * (rayD2.y - rayD1.y) - (rayD2.x - rayD1.x) * (lineD2.y - lineD1.y));
            eqY = ((rayD2.y - rayD1.y) * eqX + (rayD2.x * rayD1.y - rayD1.x * rayD2.y)) / (rayD2.x - rayD1.x);
        }

        // Only the segment's bounding box is checked, not the ray points' range.
        bool isOnX = ((eqX >= lineD1.x && eqX <= lineD2.x) || (eqX >= lineD2.x && eqX <= lineD1.x));
        bool isOnY = ((eqY >= lineD1.y && eqY <= lineD2.y) || (eqY >= lineD2.y && eqY <= lineD1.y));

        if (isOnX && isOnY)
        {
            crossedPoint.x = eqX;
            crossedPoint.y = eqY;
            return true;
        }

        return false;
}


}
