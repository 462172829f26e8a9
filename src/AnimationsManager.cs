/*
 * Builds the hidden-picture game's DOTween feedback: found-object particles and menu removal,
 * zooming back out, the win pulse, the hint circle and the hint shine. Awake caches the zoom, hint
 * button and hint circle components, and the public methods return or start sequences that callers
 * may extend. ZoomOut opens the StartGame, WinAnimation and hint-circle sequences; it pauses
 * HiddenPicturesManager, and StartGame and HintCircleAnimation append the unpause.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimationsManager : MonoBehaviour
{
    private PinchZoom zoomController;
    private HintButton hintButton;
    private HintCircle hintCircle;

    public GameObject objFoundFeedback;
    public GameObject objFoundTrail;
    public GameObject objFoundMenuFeedback;
    public GameObject endGameParticles;
    public GameObject racerHintSparkle;

    private const float ZOOM_OUT_DELAY = 0.5f;
    private const float FOUND_OBJ_BAR_SHIFT_DURATION = 0.25f;
    private const float FOUND_OBJ_ANIMATION_DURATION = 0.5f;
    private const float HINT_ZOOM_TIME = 0.3f;
    private const float HINT_PANEL_ALPHA = 0.75f;
    private const float END_ANIMATION_DURATION = 0.1f;

    /// <summary>
    /// Without an HP_Image object all three references stay null and the zoom and hint methods
    /// return early; with it, active HintButton and HintCircle objects must exist too, or
    /// GetComponent is called on null.
    /// </summary>
    void Awake()
    {
        GameObject imageBackground = GameObject.Find("HP_Image");
        if (imageBackground != null)
        {
            zoomController = imageBackground.GetComponent<PinchZoom>();
            hintButton = GameObject.Find("HintButton").GetComponent<HintButton>();
            hintCircle = GameObject.Find("HintCircle").GetComponent<HintCircle>();
        }
        else
        {
            zoomController = null;
            hintButton = null;
            hintCircle = null;
        }
    }

    /// <summary>
    /// Clones a particle prefab under parent at local (0, 0, -5) with unit scale; callers fetch and
    /// play its ParticleSystem.
    /// </summary>
    private GameObject InstantiateEmitter(GameObject original, GameObject parent)
    {
        var emitter = GameObject.Instantiate(original);
        emitter.transform.SetParent(parent.transform);
        emitter.transform.localPosition = new Vector3(0f, 0f, -5f);
        emitter.transform.localScale = Vector3.one;
        return emitter;
    }

    /// <summary>
    /// With menuObjects and newX set, the steps run: burst on the object, 0.25 s bar shift, 0.5 s,
    /// trail launched, 0.5 s, menu burst, 0.5 s, icon shrinks over 0.5 s, 0.5 s,
    /// RemoveObjectFromMenu, touch off; 2.75 s in all. When menuObjects is null it lasts 1.5 s and
    /// skips both the shift and the removal.
    /// </summary>
    public Sequence FoundObject(MenuObjects menuObjects, int index, HiddenObject hiddenObj, GameObject menuObject, float? newX)
    {
        var origin = menuObject.transform.position;
        var seq = DOTween.Sequence();
        seq.AppendCallback(() => {
            InstantiateEmitter(objFoundFeedback, hiddenObj.gameObject).GetComponent<ParticleSystem>().Play();
        });

        if (menuObjects != null && newX != null)
        {
            seq.Append(menuObjects.transform.GetChild(0).DOLocalMoveX((float)newX, FOUND_OBJ_BAR_SHIFT_DURATION));
        }

        seq.AppendInterval(FOUND_OBJ_ANIMATION_DURATION)
            .AppendCallback(() => {
                var trail = InstantiateEmitter(objFoundTrail, hiddenObj.gameObject);
                trail.GetComponent<ParticleSystem>().Play();
                // This tween is not part of seq, so killing seq leaves it running; it targets the
                // icon's position at the moment the callback fires.
                trail.transform.DOMove(menuObject.transform.position, FOUND_OBJ_ANIMATION_DURATION).SetEase(Ease.OutSine);
            })
            .AppendInterval(FOUND_OBJ_ANIMATION_DURATION)
            .AppendCallback(() => {
                var feedback = InstantiateEmitter(objFoundMenuFeedback, menuObject);
                feedback.GetComponent<ParticleSystem>().Play();
            })
            .AppendInterval(FOUND_OBJ_ANIMATION_DURATION);
        if (menuObjects != null)
        {
            seq.Append(menuObject.transform.DOScale(Vector3.zero, FOUND_OBJ_ANIMATION_DURATION))
                .AppendInterval(FOUND_OBJ_ANIMATION_DURATION)
                .AppendCallback(() => {
                    menuObjects.RemoveObjectFromMenu(index);
                });
        }

        seq.AppendCallback(() => hiddenObj.SetTouchEnabled(false));

        // Created at call time rather than inside the sequence, at z = -10 under the hidden
        // object; WinAnimation later plays the first ParticleSystem found under it.
        var particles = GameObject.Instantiate(endGameParticles);
        particles.transform.SetParent(hiddenObj.transform);
        particles.transform.localPosition = new Vector3(0, 0, -10);

        return seq;
    }

    public void StartGame()
    {
        if (zoomController == null)
            return;

        Transform zoomTransform = zoomController.GetZoomController().transform;
        // Starting from MAX_SCALE gives ZoomOut a zoom to animate after its 0.25 s delay.
        zoomTransform.localScale = PinchZoom.MAX_SCALE;

        var seq = ZoomOut(FOUND_OBJ_BAR_SHIFT_DURATION);
        seq.AppendCallback(() => {
            HiddenPicturesManager manager = GameObject.Find("HiddenPicturesManager").GetComponent<HiddenPicturesManager>();
            manager.SetPause(false);
        });
    }

    /// <summary>
    /// With no zoom controller, or the image already at MIN_SCALE, this returns an empty sequence
    /// and leaves pause alone. Otherwise it pauses the game. A returned sequence then scales the
    /// image to MIN_SCALE, while an unreturned one moves the first child to originalPos and calls
    /// ResetImage. Each takes startingDelay + 1 s.
    /// </summary>
    public Sequence ZoomOut(float startingDelay = 0f)
    {
        if (zoomController == null || zoomController.GetZoomController().transform.localScale == PinchZoom.MIN_SCALE)
            return DOTween.Sequence();

        var hiddenPicturesManager = GameObject.Find("HiddenPicturesManager").GetComponent<HiddenPicturesManager>();
        hiddenPicturesManager.SetPause(true);

        var zoomSeq = DOTween.Sequence()
                        .AppendInterval(startingDelay)
                        .Append(zoomController.GetZoomController().transform.DOScale(PinchZoom.MIN_SCALE, ZOOM_OUT_DELAY))
                        .AppendInterval(ZOOM_OUT_DELAY);

        DOTween.Sequence()
            .AppendInterval(startingDelay)
            .Append(zoomController.GetZoomController().transform.GetChild(0).DOMove(zoomController.originalPos, ZOOM_OUT_DELAY))
            .AppendInterval(ZOOM_OUT_DELAY)
            .AppendCallback(() => {
                zoomController.ResetImage();
            });

        return zoomSeq;
    }

    public Sequence WinAnimation(List<int> foundObjects)
    {
        var seq = ZoomOut();

        // Each object's sound and 0.1 s punch to 1.5x start together, then its particles play, so
        // the objects pulse 0.1 s apart; an empty list leaves just the zoom-out and a 1 s wait.
        foreach (var index in foundObjects)
        {
            var hiddenObj = GameObject.Find("HiddenPicturesManager").GetComponent<HiddenPicturesManager>().GetHiddenObject(index).gameObject;
            seq.AppendCallback(() => {
                SoundManager.GetInstance().Play("Tap Success", false);
            }).Join(hiddenObj.transform.DOPunchScale(Vector3.one * 1.5f, END_ANIMATION_DURATION, 10, 0.5f)).AppendCallback(() => {
                hiddenObj.GetComponentInChildren<ParticleSystem>().Play();
            });
        }

        return seq.AppendInterval(FOUND_OBJ_ANIMATION_DURATION * 2);
    }

    /// <summary>
    /// Returns null without a hint circle. Otherwise the stored hintSequence zooms out, unpauses
    /// and moves the circle onto the target. It then fades the circle to 0.75 alpha in 0.2 s and
    /// shrinks it from 5x to 1x in 0.3 s.
    /// </summary>
    public Sequence HintCircleAnimation(Transform hiddenObjectPosition)
    {
        if (!hintCircle)
        {
            return null;
        }
        hintCircle.hintSequence = ZoomOut()
            .AppendCallback(() => GameObject.Find("HiddenPicturesManager").GetComponent<HiddenPicturesManager>().SetPause(false));

        hintCircle.hintSequence.AppendCallback(() =>
        {
            hintCircle.rectTransform.position = hiddenObjectPosition.position;
            SoundManager.GetInstance().Play("Hint Button", false);
        });

        hintCircle.rectTransform.localScale = Vector3.one * 5;

        hintCircle.hintSequence
            .Append(hintCircle.image.DOFade(HINT_PANEL_ALPHA, 0.2f))
            .Append(hintCircle.rectTransform.DOScale(1, HINT_ZOOM_TIME))
            .AppendCallback(() => hintCircle.image.raycastTarget = true);

        return hintCircle.hintSequence;
    }

    /// <summary>
    /// Needs hintSequence to have been set by HintCircleAnimation. Kills it, restores the circle's
    /// starting state (transparent, 5x, no raycasts) and re-enables the hint button.
    /// </summary>
    public Sequence KillHintCircle()
    {
        if (!hintButton || !hintCircle)
        {
            return null;
        }

        hintCircle.hintSequence.Kill();
        hintCircle.image.DOFade(0, 0);
        hintCircle.rectTransform.localScale = Vector3.one * 5;
        hintCircle.image.raycastTarget = false;
        hintButton.SetEnabled(true);

        return hintCircle.hintSequence;
    }

    /// <summary>
    /// Takes 0.4 s in all and destroys the dot at the end, so the dot cannot be used after this
    /// call.
    /// </summary>
    public Sequence AnimateWrongDot(GameObject dot, float targetScale)
    {
        return DOTween.Sequence()
            .Append(dot.transform.DOScale(Vector3.one * targetScale, 0.2f))
            .Append(dot.transform.DOScale(Vector3.zero, 0.2f))
            .AppendCallback(() => GameObject.Destroy(dot));
    }

    /// <summary>
    /// Each object gets its own sequence: sparkle, image shown, _ShineLocation swept from -0.5 to 1
    /// over 1 s twice, then the image hidden again.
    /// </summary>
    public Sequence IgniteObjects(HintButton hintButton, HiddenObject[] hiddenObjects)
    {
        Sequence seqShineEffect = DOTween.Sequence();

        SoundManager.GetInstance().Play("Hint Button", false);

        foreach (HiddenObject obj in hiddenObjects)
        {
            float shinePos = -0.5f;

            seqShineEffect = DOTween.Sequence().AppendCallback(() =>
            {
                InstantiateEmitter(racerHintSparkle, obj.gameObject).GetComponent<ParticleSystem>().Play();
                obj.GetComponent<Image>().color = Color.white;
            }).Append(DOTween.To(() => shinePos, (float x) =>
            {
                obj.GetComponent<Image>().material.SetFloat("_ShineLocation", x);
            }, 1f, 1f))
            .AppendCallback(() =>
            {
                shinePos = -0.5f;
            })
            .Append(DOTween.To(() => shinePos, (float x) =>
            {
                obj.GetComponent<Image>().material.SetFloat("_ShineLocation", x);
            }, 1f, 1f))
            .AppendCallback(() =>
            {
                shinePos = -0.5f;
                obj.GetComponent<Image>().color = Color.clear;
            });
        }

        // seqShineEffect holds only the last object's sequence, so the button comes back when that
        // one ends, or at once for an empty array.
        seqShineEffect.AppendCallback(() => {
            hintButton.SetEnabled(true);
        });

        return seqShineEffect;
    }
}
