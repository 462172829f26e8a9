/*
 * Shows the entry button for daily challenges. Its icon is taken from the sprite atlas by the name
 * DailyChallengesManager gives, and its alert marker turns on when the manager reports a date
 * change. The button starts pushed 850 units right of its placed position and slides in and out
 * with ShowWithAnimation and HideWithAnimation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.U2D;
using UnityEngine.UI;

public class DailyChallengesButton : MonoBehaviour
{
    public enum State
    {
        Idle,
        Alert,
    }

    public GameObject alert;
    public Image objectIcon;
    public SpriteAtlas iconAtlas;

    private float buttonPositionX;
    private const float xOffset = 850;

    /// <summary>
    /// Kept so that OnDestroy can pass the same delegate to StopListening.
    /// </summary>
    private UnityAction onDateChangedListener;

    void Start()
    {
        UpdateAspect();

        onDateChangedListener = new UnityAction(OnDateChanged);
        DailyChallengesManager.GetInstance().StartListening(onDateChangedListener);

        // The placed position is recorded before the offset is applied. Both animations move
        // relative to it.
        buttonPositionX = transform.localPosition.x;
        transform.localPosition = new Vector3(buttonPositionX + xOffset, transform.localPosition.y, transform.localPosition.z);
    }

    void OnDestroy()
    {
        DailyChallengesManager.GetInstance().StopListening(onDateChangedListener);
    }

    private void UpdateAspect()
    {
        objectIcon.sprite = iconAtlas.GetSprite(DailyChallengesManager.GetInstance().GetIconName());
        objectIcon.SetNativeSize();
    }

    private void OnDateChanged()
    {
        SetState(State.Alert);
        UpdateAspect();
    }

    public void SetState(State state)
    {
        switch (state)
        {
        case State.Idle:
            alert.SetActive(false);
            break;
        case State.Alert:
            alert.SetActive(true);
            break;
        }
    }

    public void ShowWithAnimation()
    {
        // Slides back to the placed position with an elastic overshoot (amplitude 1.3, period 1).
        transform.DOLocalMoveX(buttonPositionX, 0.5f).SetEase(Ease.OutElastic, 1.3f, 1f);
    }

    public void HideWithAnimation()
    {
        transform.DOLocalMoveX(buttonPositionX + xOffset, 0.5f);
    }

}
