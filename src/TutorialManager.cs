/*
 * Keeps a lazily created instance and, when the tutorial is shown, records in preferences that the
 * tutorial has been passed.
 */
using UnityEngine;
using manager;
using util;


public class TutorialManager : MonoBehaviour {

    private int currentSlide;
    private static TutorialManager instanse;
    public Texture2D[] slides = new Texture2D[5];
    Vector2 touchDelta = new Vector2();
    int RIGHT_CONST = 5;
    int LEFT_CONST = -5;

    private TutorialManager()
    {

    }

    public static TutorialManager GetInstanse()
    {
        if (instanse == null)
        {
            instanse = new TutorialManager();
        }

        return instanse;
    }

    public static void ClearInstance()
    {
        instanse = null;
    }

	// Use this for initialization
	void Start () {
	}

    public void HideTutorial()
    {
    }

    public void ShowTutorial()
    {
        // The flag is written only once; later calls find it already set and do nothing.
        if( ! PreferenceManager.getInstance().IsTutorialPassed())
        {
            PreferenceManager.getInstance().SetTutorialPassed(true);
        }
    }

	// Update is called once per frame
	void Update () {
	}

}
