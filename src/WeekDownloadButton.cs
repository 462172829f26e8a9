/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeekDownloadButton : MonoBehaviour {
}
