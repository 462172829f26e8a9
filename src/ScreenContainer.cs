/*
 * Fits this object's RectTransform to the device safe area on Awake, only when
 * DeviceUtils.IsIPhoneX reports true; otherwise the editor-set anchors stay.
 */
using UnityEngine;

public class ScreenContainer : MonoBehaviour
{
    void Awake()
    {
        if(DeviceUtils.IsIPhoneX())
        {
            ApplyRect(DeviceUtils.GetInstance().GetSafeArea());
        }
    }

    private void ApplyRect(Rect area)
    {
        Vector2 anchorMin = area.position;
        Vector2 anchorMax = area.position + area.size;

        // Pixel coordinates become normalized anchors, e.g. a safe area starting at x=100 on a
        // 2000-pixel-wide screen gives anchorMin.x = 0.05.
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;
    }
}
