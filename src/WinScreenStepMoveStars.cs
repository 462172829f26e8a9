/*
 * Win screen step that tweens the character's scale and local position over one second and then
 * calls TurnOff. An upward instance records the start position and size in statics and grows the
 * character toward a target that depends on orientation; a downward instance returns it to those
 * statics, so an upward one must be built first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WinScreenStepMoveStars : WinScreenStep
{
	GameObject character;

	static Vector3 origScale;
	static Vector3 origPos;
	static Vector2 origSize;

	const int final_height = 574;
	const int final_pos_portrait = 680;
	const int final_pos_landscape = 600;
	const int final_pos_portrait_starCounter = 380;
	bool moveUpwards = true;
	float positionMultiplier = 1.0f;

	public WinScreenStepMoveStars(bool upwards) : base()
	{
		moveUpwards = upwards;
		character = WinScreenManager.GetInstance().character;

		// Every instance overwrites this, so the downward step restores the scale seen when it was
		// constructed.
		origScale = character.transform.localScale;

		if (upwards) {
			origPos = character.transform.localPosition;
			origSize = character.GetComponent<RectTransform>().sizeDelta;
		}

		// The ratio of safe-area height to screen height is 1 when they match and smaller
		// otherwise, and it scales both the target y and the final size.
		positionMultiplier = DeviceUtils.GetInstance().GetSafeArea().height / Screen.height;
	}

	public override void TurnOn()
	{
		if (moveUpwards) {
			Vector3 destPos;

			if (WinScreenManager.landscapeMode) 
				destPos = new Vector3 (origPos.x, final_pos_landscape * positionMultiplier, origPos.z);
			else {
				if (!WinScreenManager.GetInstance().starCounter.isActive)
					destPos = new Vector3 (origPos.x, final_pos_portrait * positionMultiplier, origPos.z);
				else
					destPos = new Vector3 (origPos.x, final_pos_portrait_starCounter * positionMultiplier , origPos.z);
			}

			// Aims for a height of about 574 units: origSize.y 287 with a multiplier of 1 gives a
			// scale of 2.
			float scale = final_height / origSize.y * positionMultiplier;

			DOTween.Sequence()
				.Append(character.transform.DOScale(Vector3.one* scale, 1.0f))
				// Join: animate while the previous animation plays
				.Join(character.transform.DOLocalMove(destPos, 1.0f))
				// After: animate after the all tweens finish
				.AppendCallback(() => { TurnOff(); });
		}
		else {
			DOTween.Sequence()
				.Append(character.transform.DOScale(origScale, 1.0f))
				// Join: animate while the previous animation plays
				.Join(character.transform.DOLocalMove(origPos, 1.0f))
				// After: animate after the all tweens finish
				.AppendCallback(() => { TurnOff(); });
		}
	}
}
