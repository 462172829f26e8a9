/*
 * Per-star flags set by WinScreenManager and read by the fill step.
 */
using UnityEngine;

public class WinScreenStar : MonoBehaviour
{
    public bool isFilled;

    public bool isNew;
}
