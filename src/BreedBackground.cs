/*
 * Runs a one-off overlay for the crossbreed moment: Start switches the music to the crossbreed
 * track, then a chain of iTween fades calls Show, Wait, Hide and DeleteObject in turn through
 * their onComplete names. The last step restores the normal soundtrack and bird sound before
 * destroying the object.
 */
using System;

public class BreedBackground : UnityEngine.MonoBehaviour
{
    GameScene gameScene;

    public UnityEngine.ParticleSystem pc;

    float waitingTime;
    float delta = 1;

	void Start () 
	{
        gameScene = UnityEngine.Camera.main.GetComponent<GameScene>();
        manager.SoundManager.getInstance().playMusic("crossbreed", gameScene.musicSource);

	    if (manager.PreferenceManager.getInstance().GetSound() != 0)
	        gameScene.birdSoundSource.mute = true;

	    // Visible time between the two fades. For example, lifetime 4, duration 5 and delta 1 give
	    // 2 + 5 - 2 - 1 = 4.
	    waitingTime = (pc.startLifetime/2) + pc.duration - 2*delta - 1;

        iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", 0f, "onComplete", "Show"));
	}

    void Show()
    {
        iTween.FadeTo(gameObject, iTween.Hash("alpha", 1f, "time", delta, "onComplete", "Wait"));
    }

    void Wait()
    {
        Invoke("Hide", waitingTime);
    }

    void Hide()
    {
        iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", delta, "onComplete", "DeleteObject"));
    }

    void DeleteObject()
    {
        manager.SoundManager.getInstance().playMusic("normalsoundtrack", gameScene.musicSource);

        if (manager.PreferenceManager.getInstance().GetSound() != 0)
            gameScene.birdSoundSource.mute = false;

        UnityEngine.Object.Destroy(gameObject);
    }
}
