/*
 * Hides the daily-challenge label at start. On DailyChallengeUnlock it scales the label to 1.1
 * while fading it in, holds briefly, fades it out and restores its scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public abstract class HP_BonusManager : GenericPuzzleManager
{
    public Image dailyChallengeLabel;
    private Color colorClear = new Color(1, 1, 1, 0);

    protected override void Start()
    {
        base.Start();
        dailyChallengeLabel.color = colorClear;
    }

    public void DailyChallengeUnlock()
    {
        DOTween.Sequence()
               .Append(dailyChallengeLabel.transform.DOScale(1.1f, 0.75f))
               .Join(dailyChallengeLabel.DOFade(1, 0.5f))
               // Stay for a while
               .AppendInterval(0.25f)
               .Append(dailyChallengeLabel.DOFade(0, 0.25f))
               .AppendCallback(() =>
            {
                // Without this reset the label would stay at 1.1, and the next unlock would start
                // from that size.
                dailyChallengeLabel.transform.localScale = Vector3.one;
            })
               ;
    }
}
