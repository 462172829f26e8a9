/*
 * Counts the racer score text up from 0 to the found-object count over one second, shown as
 * found/total, then ends the step.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WinScreenStepFillRacerBar : WinScreenStep
{
    public WinScreenStepFillRacerBar()
    {
    }

    public override void TurnOn()
    {
        int startValue = 0;
        GameObject scoreBar = WinScreenManager.GetInstance().racerScore;
        Transform scoreText = scoreBar.transform.Find("Text");

        // The integer tween rewrites the label on every update and reads the total each time.
        DOTween.Sequence()
            .Append(DOTween.To(() => { return startValue; },
                                   x => scoreText
                                            .GetComponent<Text>()
                                            .text = string.Format("{0}/{1}", x, ScoreMenu.GetObjectsNumber()),
                               ScoreMenu.GetFoundObjects(),
                               1.0f))
            .AppendCallback(() => { TurnOff(); });
    }
}
