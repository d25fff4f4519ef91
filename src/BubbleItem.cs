/*
 * Moves a decorative bubble that starts at a random point near the bottom of the view and sways
 * sideways. It rises with growing speed until its y passes 7, where it destroys itself.
 */
using UnityEngine;

public class BubbleItem : MonoBehaviour {
    public static readonly int STATE_DROP = 1;
    public static readonly int STATE_REST = 2;
    public static readonly int STATE_EATING = 3;
    public static readonly int STATE_DELETE = 4;
    public static readonly int STATE_INVALID = -1;
	 
	private float xDelta;
	private float yDelta;
	private float	delta = 0.009f;
	private float	bubbleSpeed = 0.005f;
	private Vector2 startVec;
	private Vector2 vecPos = new Vector2();
	private float timerDelate;
    private readonly float TIME_FOOD_DELETE = 20f;

	public int state { get; set; }

    // Use this for initialization
    void Start()
	{
		transform.position = new Vector2 (50, 1);

		// The int overload of Random.Range leaves out the upper bound, so the speed is either
		// 0.002 or 0.003.
		bubbleSpeed = Random.Range (2, 4)/1000f;
		startVec = new Vector2 (Random.Range(-4.5f,4.5f), Random.Range(-2f,-1.8f));
		transform.position = startVec;

		float range = Random.Range (0.1f, 0.13f);
        transform.localScale = new Vector2 (range, range);
    }

    // Update is called once per frame
    void Update()
	{
        MoveBubble();
    }

    // Перемещение пузырька
    void MoveBubble()
	{
		// xDelta steps by 0.0003 toward delta, and delta flips sign once xDelta passes it, so
		// xDelta swings between about -0.009 and 0.009 each frame and the bubble drifts left and
		// right.
		if (xDelta > delta){
			xDelta -= 0.0003f;
			delta = -0.009f;
		}else if (xDelta < delta){
			xDelta += 0.0003f;
			delta = 0.009f;
		}
		// yDelta keeps growing, so each frame's upward step is larger than the last and the rise
		// accelerates.
		yDelta += bubbleSpeed * Time.deltaTime;
		vecPos.Set(transform.position.x + xDelta, transform.position.y + yDelta);
		transform.position = vecPos;

		if (gameObject.transform.position.y > 7)
			Destroy(gameObject);
    }
}
