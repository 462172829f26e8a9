/*
 * Shows the player's star level as an avatar sprite and a progress bar that slides in from the
 * right, and can run a looping shine on the avatar's material. Start hides the object for
 * non-subscribers, for users outside flow segment B, and at level 0. Otherwise it picks the
 * "starcounter_lv" plus level sprite and parks the counter xOffset units right of its layout
 * position until ShowWithAnimation. The shine sequence is static, so all instances share it, and
 * destroying any one of them stops it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using DG.Tweening;

public class StarCounter : MonoBehaviour
{
    public Image avatar;
    public Image progressBar;
    public SpriteAtlas atlas;
    protected float buttonPositionX;
    protected float xOffset = 850f;
    protected static StarCounter sharedInstance = null;
    protected static Sequence shiningSequence = null;

    public static StarCounter GetInstance()
    {
        return sharedInstance;
    }

    void Start()
    {
        sharedInstance = this;

        if (!UserManager.GetInstance().IsSubscriber() || GalraNix.HighlightsAbTest.GetInstance().flowSegment != GalraNix.HighlightsAbTest.FlowSegment.B){
            gameObject.SetActive(false);
        }
        
        buttonPositionX = transform.localPosition.x;

        // Stars counted as "decide later" are subtracted from the total before the level is worked
        // out.
        int starsCount = StarSystemHelper.GetTotalNumberOfStars() - StarSystemHelper.GetDecideLaterNumberOfStars();

        int level = StarSystemHelper.GetLevelFromStars(starsCount);
        int starsForLevel = StarSystemHelper.GetStarsForLevel(level);

        // start is the number of stars earned within the current level, and count is the span to
        // the next one. If the level begins at 20, the next starts at 30 and starsCount is 25,
        // then start is 5, count is 10 and the bar is half full.
        int start = starsCount - starsForLevel;
        int count = StarSystemHelper.GetStarsToNextLevel(starsCount) - starsForLevel;

        if(level == 0)
        {
            gameObject.SetActive(false);
            return;
        }


        string spriteName = "starcounter_lv"+level;
        avatar.sprite = atlas.GetSprite(spriteName);
        avatar.SetNativeSize();
        progressBar.fillAmount = (float) start / (float) count;

        // The counter is parked off to the right; ShowWithAnimation and HideWithAnimation tween
        // between this position and buttonPositionX.
        transform.localPosition = new Vector3(buttonPositionX + xOffset, transform.localPosition.y, transform.localPosition.z);

        if(MainMenuView.isLevelingUp)
        {
            MakeItShine();
        }
    }

    protected virtual void OnDestroy()
    {
        StopShining();
    }

    private void ResetMaterial()
    {
        // Sets the shader's _ShineLocation to -1, the same value the shine tween starts from.
        avatar.material.SetFloat("_ShineLocation", -1);
    }

    public Tweener ShowWithAnimation()
    {
        ResetMaterial();
        return transform.DOLocalMoveX(buttonPositionX, 0.5f).SetEase(Ease.OutElastic, 1.3f, 1f);
    }

    public Tweener HideWithAnimation()
    {
        ResetMaterial();
        return transform.DOLocalMoveX(buttonPositionX + xOffset, 0.5f);
    }

    public void MakeItShine()
    {
        float shinePos = -1f;
        Image avatarBackground = avatar.GetComponent<Image>();
        
        // Drives _ShineLocation towards 1 in two one-second sweeps with a half-second pause,
        // looping forever until StopShining kills it.
        shiningSequence = DOTween.Sequence()
            .Append(DOTween.To(() => shinePos, x => avatarBackground.material.SetFloat("_ShineLocation", x), 1f, 1f))
            .AppendCallback(() => {
                shinePos = -0.5f;
            })
            .Append(DOTween.To(() => shinePos, x => avatarBackground.material.SetFloat("_ShineLocation", x), 1f, 1f))
            .AppendInterval(0.5f)
            .SetLoops(-1);
    }

    public void StopShining()
    {
        // Nulling after Kill means a second call, such as the one from OnDestroy, does nothing.
        if(shiningSequence != null)
        {
            shiningSequence.Kill();
            shiningSequence = null;
            ResetMaterial();
        }
    }

    public void OnClick()
    {
        // Forwards the click to the character of the world currently shown in the main menu.
        Character characterRef = MainMenuController.GetInstance().worlds[MainMenuController.CurrentWorldIndex].character.GetComponent<Character>();
        characterRef.OnStarCounterClick();
    }
}
