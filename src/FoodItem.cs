/*
 * Makes a food piece sway sideways and sink at a random speed until it reaches the scene's
 * bottomItemsY, where it rests. Fifteen seconds after it stops, it fades out for a second, then
 * removes itself from GameScene.foodList and destroys itself. State moves from DROP to REST to
 * DELETE, and while state is EATING, Update skips all movement and timing.
 */
using UnityEngine;

public class FoodItem : MonoBehaviour {
	
	public static readonly int STATE_DROP = 1;
	public static readonly int STATE_REST = 2;
	public static readonly int STATE_EATING = 3;
	public static readonly int STATE_DELETE = 4;
	public static readonly int STATE_INVALID = -1;
	
	
	public bool stopMove {get; set;}
	public int state{get; set;}
	
	private float xDelta = 0f;
	private float yDelta = 0f;
	private float zDelta = 0f;
	private float delta = 0.009f;
	private Vector2 vec;
	private float foodSpeed = 0.005f;
	private Vector3 vecPos = new Vector3();
	private float timerDelate = 0;
	private readonly float TIME_FOOD_DELETE = 15f;
	private Vector3 vecRotate = new Vector3();
	void Start () {
		state = STATE_INVALID;
		vec = new Vector2(0,((GameScene)Camera.main.GetComponent<GameScene>()).bottomItemsY);
		// The integer overload of Random.Range excludes 4, so the speed is either 0.002 or 0.003.
		foodSpeed = (UnityEngine.Random.Range (2, 4))/1000f;
		//speed per second
		state = STATE_DROP;
	}
	
	void Update () {
		if(state != STATE_EATING){
			MoveFood();
			if(stopMove){
				// Because this check sits outside the increment, the timer stops once it passes
				// the limit, so the fade starts only once.
				if(timerDelate <= TIME_FOOD_DELETE){
					timerDelate += Time.deltaTime;
					if(timerDelate >= TIME_FOOD_DELETE){
						iTween.FadeTo(gameObject,iTween.Hash("alpha",0f,"time",1f,"oncomplete","OnFadeToComplete"));
						state = STATE_DELETE;
					}
				}
			}
		}
	}
	
	public void OnFadeToComplete(){
		((GameScene)Camera.main.GetComponent<GameScene>()).foodList.Remove(gameObject);
		Destroy(gameObject);
	}
	
	private void MoveFood(){
		if(!stopMove){
			// xDelta is a per-frame offset that swings between about -0.009 and 0.009 in steps of
			// 0.0003. Delta flips to the opposite bound at each turn. Every time a bound is
			// crossed, a new random z drift is drawn.
			if(xDelta > delta){
				xDelta-=0.0003f;
				delta = -0.009f;
				if(xDelta < delta){
					zDelta = UnityEngine.Random.Range(-0.005f,0.005f); 
				}
			}else if(xDelta < delta){
				xDelta+=0.0003f;
				delta = 0.009f;
				if(xDelta > delta){
					zDelta = UnityEngine.Random.Range(-0.005f,0.005f); 
				}
			}
			
			// yDelta keeps accumulating, so the drop per frame grows and the sinking speeds up.
			yDelta -= foodSpeed * Time.deltaTime;
			
			vecPos.Set(transform.position.x + xDelta,transform.position.y + yDelta,transform.position.z + zDelta);
			transform.position = vecPos;
			
			
			if(gameObject.transform.position.y <= vec.y){
				stopMove = true;
				state = STATE_REST;
			}
			// The z angle added each frame also accumulates, so the spin speeds up while the food
			// falls.
			vecRotate.Set(0,0,vecRotate.z + Time.deltaTime / UnityEngine.Random.Range(1.5f,2.5f));
			transform.Rotate(vecRotate);
		}
	}
}
