/*
 * Singleton countdown, read by UIRouterFilterMiddleware, that ticks down in real time, so it keeps
 * running while the game's time scale is zero.
 */
using UnityEngine;

public class UIRouterFilterTiming : MonoBehaviour 
{
    public static UIRouterFilterTiming instance;
    public float TimeLeft;
    private float lastTime;

    public static UIRouterFilterTiming Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        lastTime = Time.realtimeSinceStartup;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (TimeLeft>0)
        {
            // Uses unscaled elapsed time; TimeLeft can dip slightly below zero, which callers
            // treat as expired.
            TimeLeft -= (Time.realtimeSinceStartup-lastTime);
        }
        lastTime = Time.realtimeSinceStartup;
    }

    public void AddTime()
    {
		TimeLeft = 0.1f;
    }

	public void AddTime2()
    {
        TimeLeft = 5f;
    }
}
