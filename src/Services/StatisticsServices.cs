/*
 * Maps a fixed set of game statistics to label strings and forwards them to the third-party
 * manager on RoadGame. Each stat is recorded through only one RecordStat overload: the five event
 * stats through the one that adds 1, and TotalOfDeaths through the one taking a value. Calling the
 * other overload for a stat returns false without recording.
 */
namespace Road.Services;

public static class StatisticsServices
{
    public enum StatsSupported
    {
        GiftedCornToHelena,
        FinishedFirstPart,
        FinishedSecondPart,
        FishedInSimulation,
        PlantedACrop,
        TotalOfDeaths
    }

    /// <summary>
    /// Returns false when there is no save or no label; otherwise returns what the manager reports
    /// for an increment of 1.
    /// </summary>
    public static bool RecordStat(StatsSupported stat)
    {
        if (SaveServices.TryGetSave() == null)
        {
            return false;
        }
        var statLabel = GetLabelForStat(stat);
        if (string.IsNullOrEmpty(statLabel))
        {
            return false;
        }
        
        switch(stat)
        {

            case StatsSupported.GiftedCornToHelena:
            case StatsSupported.FinishedFirstPart:
            case StatsSupported.FinishedSecondPart:
            case StatsSupported.FishedInSimulation:
            case StatsSupported.PlantedACrop:
                {
                    return RoadGame.ThirdPartyManager.RecordStat(statLabel, 1);
                }
        }

        return false;
    }

     // with value param
    public static bool RecordStat(StatsSupported stat, int value)
    {
        var statLabel = GetLabelForStat(stat);
        if (string.IsNullOrEmpty(statLabel))
        {
            return false;
        }
        
        switch(stat)
        {
            case StatsSupported.TotalOfDeaths:
                {
                    RoadGame.ThirdPartyManager.RecordStat(statLabel, value);
                    return true;
                }
               
        }

        return false;
    }
    
    /// <summary>
    /// These labels are the strings passed to the manager, and one differs from its enum name. Any
    /// other value gives null, which both callers treat as having no label.
    /// </summary>
    private static string GetLabelForStat(StatsSupported stat)
    {
        switch (stat)
        {
            case StatsSupported.GiftedCornToHelena:
                return "GaveCornToHelena";
            case StatsSupported.FinishedFirstPart:
                return "FinishedFirstPart";
            case StatsSupported.FinishedSecondPart:
                return "FinishedSecondPart";
            case StatsSupported.FishedInSimulation:
                return "FishedInSimulation";
            case StatsSupported.PlantedACrop:
                return "PlantedACrop";
            case StatsSupported.TotalOfDeaths:
                return "TotalOfDeaths";
            default:
                return null;
        }
    }
}
