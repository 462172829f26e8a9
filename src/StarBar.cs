/*
 * Shows one slice of a star bar. Init sets its range to start at id times singleBarDuration and
 * span one duration. UpdateBar fills the first child's image across that range and lights the
 * stars once the value passes the start.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarBar : MonoBehaviour {
	public Image[] stars;
    private Image progressBar;
	private float local_min;

	[Range(0f, 1f)] public float DecrementVelocity = 1.0f;

	private float localMaxValue;
	private Sprite starOn;
	private Sprite starOff;

	void Start()
    {
        progressBar = transform.GetChild(0).GetComponent<Image>();
    }

	public void Init(int id, float singleBarDuration, Sprite starOn, Sprite starOff)
    {
		local_min = id * singleBarDuration;
		localMaxValue = singleBarDuration;

		this.starOn = starOn;
		this.starOff = starOff;
    }

	public void UpdateBar(float currentValue)
    {
		// With duration 10 and id 2, a value of 25 gives (25 - 20) / 10 = 0.5; at 20 or below, the
		// stars are off.
		float fillAmount = (currentValue - local_min) / localMaxValue;

        bool isFilling = fillAmount > 0f;

		foreach (Image img in stars) {
			img.sprite = isFilling ? starOn : starOff;
		}

		progressBar.fillAmount = Mathf.Clamp(fillAmount, 0f, 1f);
    }
}
