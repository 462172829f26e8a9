/*
 * Shows how many days are left before the next week of content, as a radial fill with a color and
 * a number. Create instantiates the prefab and runs Init immediately, so the pattern and
 * background are set before Unity calls Start. Start then reads the day count from
 * SubscriptionManager and fills in the countdown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WeekCountdown : MonoBehaviour {

	/// <summary>
	/// Init is private, so this is the only way to set the pattern and background color; it must
	/// run before the object's first frame.
	/// </summary>
	public static WeekCountdown Create(GameObject prefab, int patternIndex, Color backgroundColor)
    {
		GameObject weekCountDownObject = GameObject.Instantiate(prefab);
		WeekCountdown weekCountdown = weekCountDownObject.GetComponent<WeekCountdown>();
        weekCountdown.Init(patternIndex, backgroundColor);
		return weekCountdown;
    }

    private void Init(int patternIndex, Color backgroundColor)
    {
        // A pattern index of 0 keeps Pattern1 and hides Pattern2; any other value hides Pattern1,
        // so Pattern2 shows.
        switch (patternIndex)
        {
            case 0:
				gameObject.transform.Find("Pattern2").gameObject.SetActive(false);
                break;
            default:
				gameObject.transform.Find("Pattern1").gameObject.SetActive(false);
                break;
        }
        GetComponent<Image>().color = backgroundColor;
    }

    void Start() 
    {
        // The day count is stored from today's weekday first, so the read on the next line depends
        // on this call running first.
        SubscriptionManager.GetInstance().SetDaysBeforeNextWeek(DateTime.Now.DayOfWeek);
        int daysLeft = SubscriptionManager.GetInstance().GetDaysBeforeNextWeek();

        Transform countdown = this.transform.Find("Countdown");
        if (daysLeft == 1) {
            countdown.Find("DaysLabel").GetComponent<Text>().text = "day";
        }
        Image countDownImage = countdown.GetComponent<Image>(); 
        // The fill grows as the week passes: with 3 days left it is (7 - 3) / 7, about 0.57, and
        // with 1 day left it is 6/7.
        countDownImage.fillAmount = (7 - daysLeft) / 7f;

        Color colorHex;
        // One day left, two to four days left and anything above four each get their own color.
        if (daysLeft == 1) {
            ColorUtility.TryParseHtmlString("#a5e048", out colorHex);
        }
        else if (daysLeft <= 4){
            ColorUtility.TryParseHtmlString("#ffcb57", out colorHex);
        }
        else {
            ColorUtility.TryParseHtmlString("#05dddd", out colorHex);
        }
        countDownImage.color = colorHex;
        countdown.Find("Days").GetComponent<Text>().text = daysLeft.ToString();
    }
}
