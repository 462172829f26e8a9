/*
 * Drives a draining meter split across star bars. Each frame the value falls at a rate scaled by
 * item count and the current star band, AddPoints refills it, and the bars show a lagging buffered
 * copy. Start sets maxValue from the bar count, and Init's item count turns draining on. A pulse
 * effect on a shared material runs through a static DOTween sequence and a loop counter shared by
 * all instances.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class StarSystem : MonoBehaviour {
    private const float bonusSeconds = 5.0f;
    private float maxValue;
    private const float singleBarDuration = 10f;
    private const int expectedItemsNumber = 15;

    private int itemsNumber;
    private float currentValue;
    private float bufferedValue;
    private bool isStopped = false;

    public StarBar[] starBars;

    public Sprite starOn, starOff;

    public Material material;

	protected static int loops;
	protected static Sequence pulsingSequence = null;

    public void Init(int itemCount) {
        itemsNumber = itemCount;
        for (int i = 0; i < starBars.Length; ++i) {
            starBars[i].Init(i, singleBarDuration, starOn, starOff);
		}

		bufferedValue = currentValue = maxValue;

        ResetMaterial();
    }

    void Update() {
        if(itemsNumber > 0) {
            CalculateBarsStatus();
        }
	}

    void CalculateBarsStatus() {
        // The rate scales inversely with item count: with 30 items and a velocity of 1 it drains
        // 15/30 = 0.5 units per second.
        float valueDelta = (Time.deltaTime * expectedItemsNumber) / (itemsNumber);
		// Bars are indexed by star count minus one, so reaching three stars needs at least three
		// bars.
		valueDelta *= starBars[GetStars() - 1].DecrementVelocity;

		if(!isStopped)
			currentValue = Mathf.Clamp(currentValue - valueDelta, 0, maxValue);

		// The displayed value climbs toward a higher current value at five times the drain step,
		// but snaps straight down when the current value falls.
		if(bufferedValue < currentValue) {
			bufferedValue = Mathf.Clamp(bufferedValue + bonusSeconds * valueDelta, bufferedValue, currentValue);
		} else {
			bufferedValue = currentValue;
		}

        foreach (StarBar bar in starBars) {
            bar.UpdateBar(bufferedValue);
		}
	}

	public void AddPoints() {
		currentValue = Mathf.Clamp(currentValue + bonusSeconds, 0, maxValue);
		CalculateBarsStatus();
	}

	public int GetStars() {
		// Example: max 30 and current 15 give 2.5, truncated to 2; a full meter gives 4, clamped
		// to 3.
		float starNumber = (currentValue / maxValue) * 3 + 1;
		return (int) Mathf.Clamp(starNumber, 1, 3);
	}

    public void Start() {
        isStopped = false;
        maxValue = singleBarDuration * starBars.Length;
	}

	public void Stop() {
		isStopped = true;
	}

    private void ResetMaterial() {
        material.SetFloat("_PulsePhase", 0.0f);
    }

    public void MakeItPulse() {
		// Each call queues one more half-second up-and-down pass. The callback restarts the
		// sequence until the count runs out, then kills it.
		loops += 1;
        if(pulsingSequence == null) {
            pulsingSequence = DOTween.Sequence()
                .Append(DOTween.To(() => { return 0.0f; }, x => material.SetFloat("_PulsePhase", x), 1.0f, 0.25f))
                .Append(DOTween.To(() => { return 1.0f; }, x => material.SetFloat("_PulsePhase", x), 0.0f, 0.25f))
                .AppendCallback(delegate {
                    if (--loops <= 0) {
                        pulsingSequence.Kill();
                        pulsingSequence = null;
                    } else {
                        pulsingSequence.Restart();
                    }
                });
        }
    }

    public void StopPulsing() {
        loops = 0;
        if(pulsingSequence != null) {
            pulsingSequence.Kill();
            pulsingSequence = null;
            ResetMaterial();
        }
    }

    protected void OnDestroy() {
        StopPulsing();
    }
}
