/*
 * A serializable category of collectables whose two counts are plain fields, stale until countdata
 * recounts the list.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A collection of collectables, with the counts that countdata fills.
/// </summary>
[Serializable]
public class CollectablesInfoList
{
    public string categoryName;
    public string categoryIconName;
    public List<CollectablesInfo> collectablesList = new List<CollectablesInfo>();
    public int numberCollected;
    public int totalCollectables;

    public void countdata()
    {
        // Reset first, so repeated calls don't add up; an empty list gives 0 of 0.
        numberCollected = 0;
        foreach (CollectablesInfo collectable in collectablesList)
        {
            if (collectable.collected)
            {
                numberCollected++;
            }
        }
        totalCollectables = collectablesList.Count;
    }
}
