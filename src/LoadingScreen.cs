/*
 * Base for the loading overlays: Animate leaves one random child of Pins visible and rocks
 * RotatingWheel between -180 and 0 degrees forever.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoadingScreen : MonoBehaviour
{	
	public LoadingScreen ()
	{
	}

	protected void Animate() {
		Transform pins = transform.Find("Canvas").Find("Panel").Find("Pins");
		// The integer Range excludes 3, so only the first three pins can be chosen.
		int index = UnityEngine.Random.Range(0, 3);

		int i = 0;
		foreach(Transform pin in pins) {
			if(i != index)
				pin.gameObject.SetActive(false);
			i++;
		}
		
		Transform rotatingWheel = transform.Find("Canvas").Find("Panel").Find("RotatingWheel");

		DOTween.Sequence()
			.Append(rotatingWheel.DOLocalRotate(new Vector3(0f, 0f, -180f), 1f).SetEase(Ease.Linear))
			.Append(rotatingWheel.DOLocalRotate(new Vector3(0f, 0f, 0f), 1f).SetEase(Ease.Linear))
			.SetLoops(-1);
	}
}
