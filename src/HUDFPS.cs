/*
 * Draws the smoothed frame time and FPS as a small label in the top-left of the device safe area.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	float deltaTime = 0.0f;

	void Update()
	{
		// Moves the average 10% toward each new unscaled delta, so an average of 0.02 and a frame
		// of 0.03 give 0.021.
		deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
	}

	void OnGUI()
	{
		Rect safeArea = DeviceUtils.GetInstance().GetSafeArea();

		float safeWidth = safeArea.width;
		float safeHeight = safeArea.height;

		GUIStyle style = new GUIStyle();

		Rect rect = new Rect(safeArea.x, safeArea.y, safeWidth, safeHeight * 2 / 100); 
		
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = (int)safeHeight * 2 / 100;
		style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
	}
}
