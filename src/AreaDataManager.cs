using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AreaDataManager : ZalviZo.Singleton<AreaDataManager>
{
    [SerializeField]
    private AllAreaDataReference m_allAreaData;

    [SerializeField]
    AllAreaDataReference[] m_builtInAreaData;

    List<AllAreaData> m_extraLevelSets;

    /// <summary>
    /// Waits until the catalogue is ready, then refreshes again whenever new data arrives.
    /// </summary>
    IEnumerator Start()
    {
        while (!ZalviZo.Singleton<AssetVersionCatalogue>.Instance.Initialised)
        {
            yield return null;
        }
        Refresh();
        ZalviZo.Singleton<AssetVersionCatalogue>.Instance.OnAnyNewData += Refresh;
    }

    private void Refresh()
    {
        // Rebuilds the list from scratch, so repeated refreshes do not add duplicates.
        m_extraLevelSets = new List<AllAreaData>();

        List<AllAreaData> files = ZalviZo.Singleton<AssetVersionCatalogue>.Instance.LoadAllFromAssetBundles<AllAreaData>();
        foreach (AllAreaData newSet in files)
        {
            // Bundled sets without a reference are skipped, since the empty reference means the
            // main set.
            if (!string.IsNullOrEmpty(newSet.GetLevelSetReference()))
            {
                m_extraLevelSets.Add(newSet);
            }
        }

        // built in ones from the resource folder, skipping any whose assets are not present
        foreach (AllAreaDataReference newSet in m_builtInAreaData)
        {
            if (newSet.Get() != null)
            {
                m_extraLevelSets.Add(newSet.Get());
            }
        }
    }

    /// <summary>
    /// Null or empty selects the main set; an unknown name returns null.
    /// </summary>
    public AllAreaData GetAllAreaData(string levelSet)
    {
        if (string.IsNullOrEmpty(levelSet))
        {
            return m_allAreaData.Get();
        }
        else
        {
            AllAreaData ret = null;
            foreach (AllAreaData ald in m_extraLevelSets)
            {
                if (ald.GetLevelSetReference() == levelSet)
                {
                    ret = ald;
                    break;
                }
            }
            return ret;
        }
    }

    /*
     * this function is used by the map screen to set the initial area on the map that is
     * displayed, NOT by the level complete flow for showing new areas. This is because it
     * returns the area that the player's progress is currently on
     */
    public int GetAreaIndexForLevelSetProgress(string levelSet)
    {
        int progress = GetLevelProgressForLevelSet(levelSet);
        // Uses the areas of the requested level set.
        return GetAllAreaData(levelSet).GetAreaIndexFor(progress);
    }

    public int GetLevelProgressForLevelSet(string levelSet)
    {
        if (string.IsNullOrEmpty(levelSet))
        {
            return ZalviZo.Singleton<SaveData>.Instance.StatusModel.CurrentLevel;
        }
        else
        {
            return ZalviZo.Singleton<SaveData>.Instance.ProgressModel.GetNextLevelToComplete(levelSet);
        }
    }

    /// <summary>
    /// Returns null for an unknown level set; GetArea throws on an out-of-range index.
    /// </summary>
    public AreaDefinition GetAreaDefinition(string levelSet, int areaIndex)
    {
        if (string.IsNullOrEmpty(levelSet))
        {
            return m_allAreaData.Get().GetArea(areaIndex);
        }
        else
        {
            foreach (AllAreaData ald in m_extraLevelSets)
            {
                if (ald.GetLevelSetReference() == levelSet)
                {
                    return ald.GetArea(areaIndex);
                }
            }
            return null;
        }
    }

    public AreaDefinition GetAreaDefinition(LevelReference lr)
    {
        AllAreaData ald = GetAllAreaData(lr.GetLevelSet());
        return ald.GetAreaDefinitionFor(lr.GetIndex());
    }

    // this gets a count of the actual number of stars achieved, NOT including the original default 1 star.
    // to add in default (perhaps for drawing purposes) add in 1 * The number of levels in the area
    public int GetPlayerStarsForArea(string levelSet, int areaIndex)
    {
        AreaDefinition ad = GetAreaDefinition(levelSet, areaIndex);
        AllAreaData ald = GetAllAreaData(levelSet);

        // Throws if the level set is unknown, since both lookups return null.
        int startIndex = ald.GetStartLevelIndexForAreaDefinition(ad);
        int endIndex = startIndex + ad.GetNumLevels();
        int sumStars = 0;
        for (int starCount = startIndex; starCount < endIndex; ++starCount)
        {
            sumStars += ZalviZo.Singleton<SaveData>.Instance.ProgressModel.GetStarsForLevel(new LevelReference(levelSet, starCount));
        }
        return sumStars;
    }

    public bool GetIsFinalLevelInLevelSet(LevelReference level)
    {
        AllAreaData ald = GetAllAreaData(level.GetLevelSet());
        int numberLevelsInSet = ald.GetMapTemplate().TotalNumberOfLevels();
        if (level.GetIndex() == numberLevelsInSet - 1)
        {
            return true;
        }
        return false;
    }
	
	public bool GetHasCompletedAreaForTheFirstTime(LevelReference level)
	{
        AreaDefinition ad = ZalviZo.Singleton<AreaDataManager>.Instance.GetAreaDefinition(level);
		int numLevels = ad.GetNumLevels();
        string levelSet = level.GetLevelSet();
        int startOfAreaIndex = ZalviZo.Singleton<AreaDataManager>.Instance.GetAllAreaData(level.GetLevelSet()).GetStartLevelIndexForAreaDefinition(ad);
        int endOfAreaIndex = startOfAreaIndex + numLevels - 1;
       
        AllAreaData ald = ZalviZo.Singleton<AreaDataManager>.Instance.GetAllAreaData(levelSet);

        bool isLevelEndOfArea = level.GetIndex() == endOfAreaIndex;
        // A lead of more than one level means the area was finished earlier, not just now.
        bool isPlayerFurtherInSet = (ZalviZo.Singleton<AreaDataManager>.Instance.GetLevelProgressForLevelSet(levelSet) > level.GetIndex() + 1); // +1 because you can complete a level and go back with back in level complete
        bool checkUnlockSequence = ZalviZo.Singleton<SaveData>.Instance.ProgressModel.GetHasAreaUnlockSequencePlayed(level.GetLevelSet(), ald.GetAreaIndexFor(level.GetIndex()));
        // True only on the area's last level, when the player has gone no further and the area's
        // unlock sequence has not played yet.
        return isLevelEndOfArea && !isPlayerFurtherInSet && !checkUnlockSequence;
	}
};
