/*
 * A racer that stays locked until the user submits an email. The play button opens the parent
 * gate. On success the gate opens the email popup, and when the popup reports the email collected,
 * the racer unlocks with particles, a sound and a timed character reaction. At start the lock
 * state comes from the stored email flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using GalraNix;

public class EmailRacer : RacerSection, EmailPopupDelegate, ParentGateDelegate {
	public GameObject playButton;
	public GameObject racerButton;

	void Start() {
		SetLock(EmailAndSeasonalWorld.IsEMailGiven() == false);
	}

	private void SetLock(bool locked) {
		// While locked, the play button is shown and the racer's own button is disabled; unlocking
		// reverses both.
		playButton.SetActive(locked);
		racerButton.GetComponent<Button>().enabled = !locked;
	}

	// This method should be called after successfully submit the email
	private void UnlockRacerAfterEmailCollection() {
		SetLock(false);

		//Burst the particles
		ParticleSystem particles = GetComponentInChildren<ParticleSystem>();
		particles.Play();

		//Make the character react
		Character character = MainMenuController.GetInstance().GetWorldAtIndex(0).character.GetComponent<Character>(); 
		// Timeline: the surprise animation runs immediately, the unlock message balloon after 1
		// second, and the main menu layer is reactivated after 2 seconds.
		Sequence characterAnimSequence = DOTween.Sequence();
        characterAnimSequence.AppendCallback(
            () => 
            {
                character.PlaySurpriseAnimation ();
                    
            })
            .AppendInterval (1.0f)
            .AppendCallback (
                () => 
                {
                    character.ShowBalloonWithMessage (CharacterMessagesManager.GetInstance().GetRacerUnlockMessage());
                })
            .AppendInterval (1.0f)
            .AppendCallback (
                () => 
                {
                    MainMenuView.GetInstance().ActivateLayer();
                });
			
		// Plays at once, alongside the start of the sequence, not after it.
		SoundManager.GetInstance().Play("Puzzle Race Reveal", false);
	}

	public void PlayButtonCallback() {
		SoundManager.GetInstance().Play("Puzzle Click", false);
		TrackEmailButtonPressed();
		ParentGateManager.GetInstance().Open(this);
	}

	public void OnParentGateSuccess() {
		EmailPopup.GetInstance().Open(this);
	}

	public string GetReadableName() {
		return "email_world";
	}

	/// <summary>
	/// Called by EmailPopup after a valid email has been registered and the stored flag set.
	/// </summary>
	public void OnEmailCollected() {
		UnlockRacerAfterEmailCollection();
	}

	private void TrackEmailButtonPressed () {
		mixpanel.Value pairs = new mixpanel.Value();
		List<HighlightsAnalytics.AnalyticsServices> allowedServices = new List<HighlightsAnalytics.AnalyticsServices>();
		allowedServices.Add(HighlightsAnalytics.AnalyticsServices.APPSFLYER);
		HighlightsAnalytics.GetInstance().TrackEventWithProperties("tap_email_button", pairs, allowedServices);
	}
}
