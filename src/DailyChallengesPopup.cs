/*
 * Shows the daily challenges popup, which is loaded additively as its own scene, and keeps it in
 * step with DailyChallengesManager. Open stores in a static field whether the done stamp should
 * animate, because the popup only reads it in Start once the scene is up. UpdatePopupStatus
 * refreshes the description, accept button, challenge slots and done stamp, first on Start and
 * again on each date change.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.U2D;

public class DailyChallengesPopup : MonoBehaviour
{
    private const string ONGOING_BUTTON_TEXT = "Ongoing...";
    private const string ACCEPT_BUTTON_TEXT = "Start Challenge!";

    [SerializeField]
    public GameObject acceptChallengeButton;
    [SerializeField]
    public DailyChallengeStatusSlot[] slots;
    [SerializeField]
    public Transform DoneStamp;

    [SerializeField]
    public Text description;
    [SerializeField]
    public SpriteAtlas iconAtlas;

    private UnityAction onDateChangedListener;
    /// <summary>
    /// Not reset after use, so it keeps the last value passed to Open.
    /// </summary>
    private static bool shouldShowAnimation = false;

    public static void Open(bool showAnimation)
    {
        shouldShowAnimation = showAnimation;

        SceneManager.LoadSceneAsync("Scenes/DailyChallenges", LoadSceneMode.Additive);
    }

    void Start()
    {
        UpdatePopupStatus();

        onDateChangedListener = new UnityAction(UpdatePopupStatus);
        DailyChallengesManager.GetInstance().StartListening(onDateChangedListener);
    }

    void OnDestroy()
    {
        DailyChallengesManager.GetInstance().StopListening(onDateChangedListener);
    }

    void UpdatePopupStatus()
    {
        description.text = DailyChallengesManager.GetInstance().GetCurrentChallenge().GetDescription();

        UpdateAcceptChallengeButtonStatus();
        UpdateSlotsStatus();
        UpdateDoneButtonStatus();
    }

    private void UpdateSlotsStatus()
    {
        Challenge[] challenges = DailyChallengesManager.GetInstance().GetChallenges();
        Challenge currentChallenge = DailyChallengesManager.GetInstance().GetCurrentChallenge();

        // Slot i shows challenges[i], so the manager must return at least as many challenges as
        // there are slots. The current challenge is matched by reference.
        for (int i = 0; i < slots.Length; ++i)
        {
            slots[i].SetChallenge(challenges[i]);

            if (challenges[i] == currentChallenge)
            {
                slots[i].SetAsCurrent();
            }
        }
    }

    private void UpdateAcceptChallengeButtonStatus()
    {
        if (DailyChallengesManager.GetInstance().GetCurrentChallenge().CurrentState != Challenge.State.Entered)
        {
            // Any state other than Entered turns the button upside down, tints it darker and
            // disables its Button. The label is rotated a further 180 degrees so its text stays
            // upright.
            acceptChallengeButton.transform.localRotation = Quaternion.Euler(0, 0, 180);

            Color customColor;
            ColorUtility.TryParseHtmlString("#C77337", out customColor);
            acceptChallengeButton.GetComponent<Image>().color = customColor;
            acceptChallengeButton.GetComponent<Button>().enabled = false;

            Transform txt = acceptChallengeButton.transform.GetChild(0);
            txt.localRotation = Quaternion.Euler(0, 0, 180);
            txt.GetComponent<Text>().text = ONGOING_BUTTON_TEXT;
        }
        else
        {
            acceptChallengeButton.transform.localEulerAngles = Vector3.zero;

            Color customColor;
            ColorUtility.TryParseHtmlString("#FFAE4F", out customColor);
            acceptChallengeButton.GetComponent<Image>().color = customColor;
            acceptChallengeButton.GetComponent<Button>().enabled = true;

            Transform txt = acceptChallengeButton.transform.GetChild(0);
            txt.localEulerAngles = Vector3.zero;
            txt.GetComponent<Text>().text = ACCEPT_BUTTON_TEXT;
        }
    }

    private void UpdateDoneButtonStatus()
    {
        if (DailyChallengesManager.GetInstance().GetCurrentChallenge().CurrentState != Challenge.State.Done)
        {
            DoneStamp.localScale = Vector3.zero;
        } else
        {
            if (shouldShowAnimation)
            {
                DoneStamp.localScale = Vector3.zero;

                // The stamp starts at zero, waits one second, then grows to full size over 0.75
                // seconds with an overshooting OutBack ease.
                DOTween.Sequence().AppendInterval(1f).Append(DoneStamp.DOScale(Vector3.one, 0.75f).SetEase(Ease.OutBack));
            }
            else
            {
                DoneStamp.localScale = Vector3.one;
            }
        }
    }

    public void CloseButtonCallback()
    {
        // Unloads the same scene path that Open loads.
        SceneManager.UnloadSceneAsync("Scenes/DailyChallenges");
    }

    public void AcceptChallengeButtonCallback()
    {
        // Only the button and slots are refreshed here. The description and done stamp keep their
        // values until UpdatePopupStatus runs again.
        DailyChallengesManager.GetInstance().ActivateChallenge();
        UpdateAcceptChallengeButtonStatus();
        UpdateSlotsStatus();
    }
}
