/*
 * Holds the hint circle's image, rect and DOTween sequence. Start looks up the scene's MenuObjects
 * and AnimationsManager by object name. FadeOutCallBack clears the menu highlight and has
 * AnimationsManager kill the circle, and SetPause pauses or resumes hintSequence.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
public class HintCircle : MonoBehaviour
{
    private MenuObjects menuObjects;
    private AnimationsManager animationsManager;

    [HideInInspector] public Image image;
    [HideInInspector] public RectTransform rectTransform;

    [HideInInspector] public const float maxScale = 5f;
    [HideInInspector] public Sequence hintSequence;

	void Start()
    {
        menuObjects = GameObject.Find("MenuObjects").GetComponent<MenuObjects>();
        animationsManager = GameObject.Find("AnimationsManager").GetComponent<AnimationsManager>();

        image = this.GetComponent<Image>();
        rectTransform = this.GetComponent<RectTransform>();
        // Keeps the circle from catching touches meant for what lies under it.
        image.raycastTarget = false;
    }

    public void FadeOutCallBack()
    {
        menuObjects.SetHighlight(false);
        animationsManager.KillHintCircle();
    }

    public void SetPause(bool pause)
    {
        if (pause)
        {
            hintSequence.Pause();
        }
        else
        {
            hintSequence.Play();
        }
    }
}
