/*
 * Accumulates wall-clock time per named section between StartSection and EndSection calls. Every
 * numberOfFramesBetweenPrints frames it logs each section's total as a percentage of the time
 * since the last reset, then the managed memory in use. Initialize must run first because it
 * creates the dictionaries. Timing uses Time.realtimeSinceStartup, so time scale and pauses do not
 * change the results.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VD_Profiler : VD_Manager
{
    ///////////////////////////////////////////////////////
    //These are configurable on the editor
    public int numberOfFramesBetweenPrints=  1000;
    /// <summary>
    /// When false, StartSection, EndSection and the frame counting in Update do nothing.
    /// </summary>
    public bool activateProfiler = true;
    public bool resetTimeEachPrint = false;
    public bool discardMinimals = false;
    public float minPercToPrint = 0.5f;
    ////////////////////////////////////////////////////////
    
    private int frameCount;
    /// <summary>
    /// Seconds summed per section id since the last reset.
    /// </summary>
    private Dictionary<string,float> profiledTotalTime;
    private Dictionary<string,float> profiledTimeEnd;
    /// <summary>
    /// Last start time per id; a second StartSection before EndSection overwrites it, so the
    /// earlier start is lost.
    /// </summary>
    private Dictionary<string,float> profiledTimeStart;
    private float elapsedTimeAtLastReset;
    
    public override void Initialize ()
    {
        base.Initialize ();
        frameCount =0;
        elapsedTimeAtLastReset = Time.realtimeSinceStartup;
        profiledTotalTime = new Dictionary<string, float>();
        profiledTimeEnd = new Dictionary<string, float>();
        profiledTimeStart = new Dictionary<string, float>();
    }
    
    //Start and End must be called in the same frame, if not, expected behaviour may not occur
    public void StartSection(string id)
    {
        if(activateProfiler == true)
            profiledTimeStart[id]= Time.realtimeSinceStartup;
    }
    
    /// <summary>
    /// Adds end minus the latest start for this id to its total; an id never passed to StartSection
    /// throws KeyNotFoundException from the dictionary.
    /// </summary>
    public void EndSection(string id)
    {
        if(activateProfiler == true)
        {
            profiledTimeEnd[id]= Time.realtimeSinceStartup;
            if(profiledTotalTime.ContainsKey(id))
                profiledTotalTime[id]+=profiledTimeEnd[id]-profiledTimeStart[id];
            else
                profiledTotalTime[id]=profiledTimeEnd[id]-profiledTimeStart[id];
        }
    }
        
    public void Update ()
    {
        if(!canStartUpdating)
			return;
        if(activateProfiler == true)
        {
            frameCount++;
            // Must be positive; with the default 1000, prints happen on frames 1000, 2000 and so
            // on.
            if(frameCount%numberOfFramesBetweenPrints==0)
            {
                PrintStatus();
                if(resetTimeEachPrint == true)
                    ResetAllCounters();
            }

        }
    }
    
    /// <summary>
    /// Moves the percentage baseline to now and zeroes totals for every id that has been started,
    /// keeping their keys so they still print as 0 %.
    /// </summary>
    private void ResetAllCounters()
    {
        elapsedTimeAtLastReset= Time.realtimeSinceStartup;
        foreach(KeyValuePair<string,float> p_pair in profiledTimeStart)
        {
            profiledTotalTime[p_pair.Key]=0f;
        }
    }
    
    private void PrintStatus()
    {
        Debug.Log("---Profiler---" + "framecount: " + frameCount + " elapsedTime: "+ (Time.realtimeSinceStartup-elapsedTimeAtLastReset) + " --------------------------------------------------");
        foreach(KeyValuePair<string,float> p_pair in profiledTotalTime)
        {    
            // For example, a section totalling 0.2 s over 10 s since the last reset prints 2 %.
            float percentage = (p_pair.Value/(Time.realtimeSinceStartup-elapsedTimeAtLastReset))*100;

            if(discardMinimals==false)
            {
                Debug.Log( "       " + p_pair.Key + " - " + percentage + " %       elapsedTime " + p_pair.Value );
            }
            else
            {
                // The test is strict, so with minPercToPrint 0.5 a section at exactly 0.5 % is not
                // printed.
                if(percentage > minPercToPrint)
                    Debug.Log( "       " + p_pair.Key + " - " + percentage + " %       elapsedTime " + p_pair.Value );
            }
		}   
        Debug.Log( "..." );
        Debug.Log( "..." );
		// GetTotalMemory(true) forces a collection before measuring; the result is reported in
		// MiB.
		Debug.Log("Total allocated memory : " + GC.GetTotalMemory(true) / (1024.0F*1024.0F) + " Mb");
    }
}
