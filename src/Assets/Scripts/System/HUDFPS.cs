using UnityEngine;

public class HUDFPS : MonoBehaviour {
    public float updateInterval = 0.5f;
    
    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    
    void Start()
    {
        // Without a GUIText the component disables itself. The log message shows only in the
        // editor.
        if( !guiText )
        {
            Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
            enabled = false;
            return;
        }
        
        timeleft = updateInterval;    
    }
    
    void Update()
    {
        timeleft -= Time.deltaTime;
        // This sums per-frame rates scaled by timeScale. For example, 30 frames at 60 fps over 0.5
        // s give an accum of 1800, and 1800/30 = 60.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;
        
        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {
            // display two fractional digits (f2 format)
            float fps = accum/frames;
            string format = System.String.Format("{0:F2} FPS",fps);
            guiText.text = format;

            if(fps < 10)
                guiText.material.color = Color.red;
            else if(fps < 30)
                guiText.material.color = Color.yellow;
            else
                guiText.material.color = Color.green;
            // Reset rather than carried over, so any overshoot past the interval is dropped.
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
