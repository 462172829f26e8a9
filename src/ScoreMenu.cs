using UnityEngine;

/// <summary>
/// Score bar of the racer ("found/total"); the win screen reads the last run's counts. The racer
/// scene that fills them is not part of this code.
/// </summary>
public class ScoreMenu : MonoBehaviour
{
    private static int objectsNumber;
    private static int foundObjects;

    public static int GetObjectsNumber()
    {
        return objectsNumber;
    }

    public static int GetFoundObjects()
    {
        return foundObjects;
    }
}
