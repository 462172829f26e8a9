/// <summary>
/// Returns a fixed display string for each stat, the same for every world since worldIndex is
/// unused, and "N/A" for any other value.
/// </summary>
public class WorldStatsWorldAverages
{
    public static string GetWorldAverage(int worldIndex, WorldStats.Stats stat)
    {
        switch(stat) {
            case WorldStats.Stats.AverageStars:
                return "1.84 stars";
                    
            case WorldStats.Stats.BestTime:
                return "02:16 minutes";
                    
            case WorldStats.Stats.PuzzlesPlayed:
                return "14.82 puzzles";
                    
            case WorldStats.Stats.ObjectsFound:
                return "228 objects";

            default: return "N/A";
        }
    }
}
