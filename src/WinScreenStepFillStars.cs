/*
 * Animates the filled stars one after another. Each plays a numbered sound and scales its fill
 * image to full size, while its overlay grows and fades 0.1 s later. The step ends at half the
 * total animation time, so the next step starts while stars are still filling.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WinScreenStepFillStars : WinScreenStep
{
    private int numberOfStarsToFill;
    private Image[] fillImages;
    private Image[] overlayImages;

    public WinScreenStepFillStars()
    {
        WinScreenStar[] stars = WinScreenManager.GetInstance().stars;

        fillImages = new Image[stars.Length];
        overlayImages = new Image[stars.Length];

        // The filled stars are the first ones in the array, so this count is also the range the
        // animation loops over.
        for (int i = 0; i < fillImages.Length; ++i)
        {
            fillImages[i] = stars[i].transform.Find("Fill").gameObject.GetComponent<Image>();
            overlayImages[i] = stars[i].transform.Find("Overlay").gameObject.GetComponent<Image>();

            if (stars[i].isFilled)
            {
                numberOfStarsToFill++;
            }
        }
    }

    public override void TurnOn()
    {
        float delay = 0.1f;
        float interval = 0.2f;
        float star_time = 0.2f;

        for (int i = 0; i < numberOfStarsToFill; ++i)
        {
            string starSound = "Star" + (i + 1);
            DOTween.Sequence()
                .AppendInterval(i * interval + delay)
                .AppendCallback(() => {
                    SoundManager.GetInstance().Play(starSound);
                })
                .Append(fillImages[i].transform.DOScale(1.0f, star_time));

            DOTween.Sequence()
                .AppendInterval(i * interval + 0.1f + delay)
                .Append(overlayImages[i].transform.DOScale(2.0f, star_time));

            DOTween.Sequence()
                .AppendInterval(i * interval + 0.1f + delay)
                .Append(overlayImages[i].DOFade(0.0f, star_time));
        }

        // Example with 3 stars: (3 × 0.2 + 0.1 + 0.2) × 0.5 = 0.45 s.
        DOTween.Sequence()
            .AppendInterval((numberOfStarsToFill * interval + delay + star_time) * 0.5F)
            .AppendCallback(() =>
            {
                TurnOff();
            });
    }
}
