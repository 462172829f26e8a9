/*
 * Tracks a hint cooldown shown as a fill on the first child's image. StartCooldownCallBack sets
 * ten seconds only when none remains, and also clears isEnabled. Update drains the cooldown only
 * while isEnabled is true, so the countdown waits for SetEnabled(true).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HintButton : OrientableButton
{
	Image progressBar;
	const float MAX_COOLDOWN = 10f;
	float current_cooldown = 0f;
    bool isEnabled = true;
    public static int hintsUsed = 0;

	void Start()
    {
		progressBar = transform.GetChild(0).GetComponent<Image>();
    }

	void Update()
    {
        if (isEnabled)
        {
			current_cooldown = Mathf.Clamp(current_cooldown - Time.deltaTime, 0f, MAX_COOLDOWN);
        }

        UpdateProgress();
	}

    public void SetEnabled(bool enabled)
    {
        this.isEnabled = enabled;
        this.transform.parent.GetComponent<Button>().enabled = enabled;
    }

	public void StartCooldownCallBack()
    {
		if (GetCountdownValue() == 0)
        {
			current_cooldown = MAX_COOLDOWN;
            isEnabled = false;
		}
	}

	public float GetCountdownValue()
    {
		return current_cooldown / MAX_COOLDOWN;
	}

	void UpdateProgress()
    {
        if (progressBar)
        {
			// The fill is 1 minus the remaining fraction, so with 2.5 s left it is 1 - 0.25 =
			// 0.75.
			progressBar.fillAmount = Mathf.Clamp(1f-GetCountdownValue(), 0f, 1f);
        }
	}
}
