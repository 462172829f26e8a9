/*
 * Fades both win-screen canvases in from zero alpha over half a second, and ends the step when the
 * foreground fade finishes.
 */
using DG.Tweening;
using UnityEngine;

public class WinScreenStepFadeIn : WinScreenStep
{
    private GameObject foregroundCanvas;
    private GameObject backgroundCanvas;

    /// <summary>
    /// The alphas are zeroed at construction, during the manager's Start, so both canvases stay
    /// hidden until this step runs.
    /// </summary>
    public WinScreenStepFadeIn()
    {
        foregroundCanvas = GameObject.Find("CanvasForeground");
        foregroundCanvas.GetComponent<CanvasGroup>().alpha = 0;
        backgroundCanvas = GameObject.Find("CanvasBackground");
        backgroundCanvas.GetComponent<CanvasGroup>().alpha = 0;
    }

    public override void TurnOn()
    {
        float time = 0.5f;
        backgroundCanvas.GetComponent<CanvasGroup>().DOFade(1, time);
        DOTween.Sequence()
            .Append(foregroundCanvas.GetComponent<CanvasGroup>().DOFade(1, time))
            .AppendCallback(() => { TurnOff(); });
    }
}
