using UnityEngine;

/// <summary>
/// Controller of the racer puzzle ("Scenes/Racer", not part of this code); only its static state
/// is used from here: the current racer (one per world) and where it was started from.
/// </summary>
public class RacerManager : MonoBehaviour
{
    // Tracking source of the racer start: "world", "win screen" or "not set".
    public static string startingSource = "not set";

    private static int currentExercise;

    public static void SetCurrentExercise(int racerIndex)
    {
        currentExercise = racerIndex;
    }

    public static int GetCurrentExercise()
    {
        return currentExercise;
    }
}
