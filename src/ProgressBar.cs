/*
 * Slider animated through fixed stages. Each changeStep snaps the slider to the previous target
 * and takes the next target from steps. Update then moves toward that target over the stage's
 * time.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {
    private float stepStart; 
    private float stepEnd; 
    private int curStep; 
    private UISlider slider; 
    public float[] steps { get; set;}  
    public float[] stepTimes { get; set; }  
    public bool startLoading { get; set; }
    
    void Start () {
        slider = this.gameObject.GetComponent<UISlider>(); 
        slider.value = 0; 
        steps = new float[] { 0.2f, 1f, 1.0f}; 
        stepTimes = new float[] { 2f, 1f, 1.0f}; 
        // A value of -1 keeps Update idle until the first changeStep.
        curStep = -1; 
        stepStart = 0f; 
        stepEnd = 0f; 
	}
	
	void Update () {
        if (curStep >= 0) {
            float delta = Time.deltaTime; 
            float totalTime = stepTimes[curStep]; 
            // Stage 0 runs from 0 to 0.2 over 2 seconds, so a 0.016 s frame adds 0.0016; the last
            // stage spans 1 to 1 and adds nothing.
            float step = (delta * (stepEnd - stepStart) / totalTime); 
            if (slider.value + step > stepEnd) { 
                step = stepEnd - slider.value; 
            } 
            slider.value += step; 
        } 
    }
    
    public void changeStep() { 
        if (curStep + 1 < steps.Length) { 
            slider.value = stepEnd; 
            curStep ++; 
            stepStart = stepEnd; 
            stepEnd = steps[curStep]; 
        } 
    }

}
