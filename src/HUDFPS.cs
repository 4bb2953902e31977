using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5F;
	
	private float accum   = 0; // FPS accumulated over the interval
	private int   frames  = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	
	private UILabel label;
	
	void Start() 
	{
		 label = this.GetComponent<UILabel>();
		 
		 if (!label) { 
			Debug.Log("UtilityFramesPerSecond needs a UILabel component!"); 
			enabled = false;
			return; 
		 }
		 timeleft = updateInterval;  
	}
	
	void Update() 
	{
		timeleft -= Time.deltaTime;
		// Sums instant frame rates scaled by timeScale, so a half-speed game reads half the rate.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
			
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
		    // Average of per-frame rates over the interval, shown as a whole number.
		    float fps = accum / frames;
			string format = System.String.Format("{0}",(int)fps);
			label.text = format;
			
			// Below 10 red, 10 to 29 yellow, 30 and up green.
			if(fps < 10) { 
				label.color = Color.red; 
			} else if(fps < 30) { 
				label.color = Color.yellow; 
			} else { 
				label.color = Color.green; 
			}
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
