/*
 * Tooltip over a producer item showing its claim countdown. Show places it above the item in UI
 * camera space, formats claimTime, and registers a one-second Timer with the GameScene that
 * refreshes the label. Hide disposes that timer through the scene. The formatter also narrows the
 * background as fewer time units remain.
 */
using UnityEngine;
using creature;
using item;
using util;
using data;

public class ProducerItemDialog : Dialog {
	public UISprite		background;
    public UISprite arrow; 
    public UILabel   timerLbl; 
    
    private int defaultSize;
    /// <summary>
    /// Width removed for each dropped time unit: the background width minus the timer label width,
    /// measured on the first Show.
    /// </summary>
    private int delta;
    private GameScene gameScene;
    private Timer claimTimer;
    
    private bool isFirstTime = true; 
    
	void Start () {
	    	
	}
	
	void Update () {

	}
	
    public void Show(ProducerItem item) {
        base.Show();  
        
        if (isFirstTime) {
            gameScene = Camera.main.GetComponent<GameScene>(); 
            defaultSize = background.width; 
            delta = background.width - timerLbl.width; 
            isFirstTime = false; 
        }
        // The width is reset before formatting because SecondsToFormattedTime may shrink it.
        background.width = defaultSize;
        string leftTime = SecondsToFormattedTime(item.itemData.claimTime); 
        timerLbl.text = leftTime; 

        float backgroundHeight = background.worldCorners[1].y - background.worldCorners[0].y; 
        float arrowHeight =  arrow.worldCorners[1].y - arrow.worldCorners[0].y; 
        Vector2 basePoint = Camera.main.WorldToScreenPoint (item.transform.position); 
        // Projects the item's sprite size through both cameras to get its height in UI world
        // units.
        Vector2 screenPoints = Camera.main.WorldToScreenPoint (item.transform.position + item.curRegion.sprite.bounds.size); 
        Vector2 regionSize = (Vector2) (InputController.GetInstance().uiCamera.ScreenToWorldPoint( screenPoints ) - InputController.GetInstance().uiCamera.ScreenToWorldPoint( basePoint ));
        
        Vector2 screenPos = (Vector2)Camera.main.WorldToScreenPoint(item.transform.position); 
        Vector2 backgroundPos = (Vector2)InputController.GetInstance().uiCamera.ScreenToWorldPoint(screenPos);


        // Centres the dialog at the item's x and at the item's y plus half the region height, half
        // the background height and the arrow height, so it sits clear of the sprite.
        transform.position = new Vector2(backgroundPos.x, backgroundPos.y + regionSize.y/2 + backgroundHeight/2 + arrowHeight);

        claimTimer = new Timer(1f, true, true ); 
        claimTimer.completeTimerHandler += delegate { 
            leftTime = SecondsToFormattedTime(item.itemData.claimTime); 
            timerLbl.text = leftTime; 
        }; 
        gameScene.AddUpdateable(claimTimer);   
    }
    
    public string SecondsToFormattedTime(int time) {
        string result; 
        int inputTime = time; 
        // Example: 3725 gives "1h 2m 5s"; 125 gives "2m 5s" at default width minus delta; 5 gives
        // "5s" at default minus 2 delta; 0 gives an empty string.
        int hours = inputTime/3600; 
        int minus =  inputTime - hours * 3600; 
        int min = minus/60; 
        minus -= min * 60; 
        int sec = minus; 
        result = hours + "h " + min + "m " + sec + "s"; 
        if (hours == 0) {
            background.width = defaultSize - delta; 
            result = min + "m " + sec + "s"; 
            if (min == 0) {
                background.width = defaultSize - 2 * delta; 
                result = sec + "s"; 
                if (sec == 0) { 
                    result = string.Empty; 
                }
            }
        }
        return result; 
    }
    
    public override void Hide() 
    {
        // claimTimer exists only after the first Show, so the dispose is skipped before that.
        if (!isFirstTime) {
            claimTimer.Dispose(gameScene); 
        }
        base.Hide(); 
    }
}
