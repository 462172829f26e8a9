/*
 * Builds one racer tile for a world. Create instantiates the prefab, and Init sets the thumbnail,
 * background colour, one of two patterns, the score label and a click handler that loads the Racer
 * scene for that world. Showing and hiding fades every child image except the tile's own
 * background and pattern images, together with the score text. ShowWithAnimation pairs that fade
 * with a looping shine on the thumbnail material.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class RacerSection : MonoBehaviour
{
    private int worldIndex;
    private Button button;
    private Text scoreText;

    /// <summary>
    /// The prefab must carry a RacerSection component.
    /// </summary>
    public static RacerSection Create(GameObject prefab, Sprite thumbnail, int worldIndex, Color backgroundColor, int patternIndex)
    {
        GameObject sectionObject = Instantiate(prefab);
        RacerSection racerSection = sectionObject.GetComponent<RacerSection>();
        racerSection.Init(thumbnail, worldIndex, backgroundColor, patternIndex);
        return racerSection;
    }

    private void Init(Sprite thumbnail, int worldIndex, Color backgroundColor, int patternIndex)
    {
        this.worldIndex = worldIndex;

        GameObject racerButtonChild = transform.Find("RacerButton").gameObject;
        Image racerButtonImage = racerButtonChild.GetComponent<Image>();
        racerButtonImage.sprite = thumbnail;
        racerButtonImage.SetNativeSize();

        Image backgroundImage = GetComponent<Image>();
        backgroundImage.color = backgroundColor;

        // Pattern index 0 keeps Pattern1; any other value keeps Pattern2.
        switch (patternIndex)
        {
            case 0:
                transform.Find("Pattern2").gameObject.SetActive(false);
                break;
            default:
                transform.Find("Pattern1").gameObject.SetActive(false);
                break;
        }

        button = racerButtonChild.GetComponent<Button>();
        button.onClick.AddListener(OnClick);

        int racerScore = StarSystemHelper.GetRacerHiScore(worldIndex);
        int racerMaxScore = StarSystemHelper.GetRacerMaxScore(worldIndex);

        scoreText = transform.Find("ThumbnailOutline").Find("RacerScore").GetComponent<Text>();
        // A zero high score shows New; a score of 7 with a maximum of 10 shows 7/10.
        if(racerScore == 0)
        {
            scoreText.text = "New";
        }
        else
        {
            scoreText.text = (racerScore.ToString() + "/" + racerMaxScore.ToString());
        }

        // When the tile has an Outline child and the world's racer unlock flag is set, the tile
        // starts faded out.
        if(transform.Find("ThumbnailOutline").Find("Outline") != null)
        {
            if(StarSystemHelper.GetRacerUnlockFlag(worldIndex))
            {
                Hide();
            }
        }
    }


    private void OnClick()
    {
        SoundManager.GetInstance().Play("Puzzle Click");

        // The exercise and starting source are set before the loading screen loads the Racer
        // scene.
        RacerManager.SetCurrentExercise(worldIndex);

        SceneLoadingScreen loadingScreen = SceneLoadingScreen.Create();

        RacerManager.startingSource = "world";

        loadingScreen.LoadScene("Scenes/Racer");
    }


    /// <summary>
    /// Plays the sound and switches the thumbnail to the shine material with the shine at -0.5. It
    /// then starts the particles, and after 0.1 s fades in over 1.5 s. When the fade ends, it
    /// starts the shine loop.
    /// </summary>
    public void ShowWithAnimation() // the racer race reveal
    {
		SoundManager.GetInstance().Play("Puzzle Race Reveal");
        float shinePos = -0.5f;
        Image racerButtonImage = button.GetComponent<Image>();
        racerButtonImage.material = Resources.Load("Materials/RacerHintMaterial", typeof(Material)) as Material;
        racerButtonImage.material.SetFloat("_ShineLocation", shinePos);
        GetComponentInChildren<ParticleSystem>().Play();
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.1f);
        sequence.AppendCallback(delegate
        {
            Fade(1, 1.5f);
        });
        sequence.AppendInterval(1.5f);
        sequence.AppendCallback(delegate
        {
            // The shine sweeps from -0.5 to 1 over one second, then runs again. The second sweep
            // starts from the value reset in the callback, and the sequence loops until the
            // section is destroyed.
            DOTween.Sequence()
                .Append(DOTween.To(() => shinePos, x => button.GetComponent<Image>().material.SetFloat("_ShineLocation", x), 1, 1f))
                .AppendCallback(delegate
                {
                    shinePos = -0.5f;
                })
                .Append(DOTween.To(() => shinePos, x => button.GetComponent<Image>().material.SetFloat("_ShineLocation", x), 1, 1f))
                .AppendInterval(0.5f)
                .SetLoops(-1)
                .SetLink(gameObject);
        });
    }

    public void Show()
    {
        Fade(1, 0);
    }

    public void Hide()
    {
        Fade(0, 0);
    }

    /// <summary>
    /// The tile's own background and the pattern images are skipped, so a hidden tile still shows
    /// them.
    /// </summary>
    private void Fade(float opacity, float duration)
    {
        Image[] containerImages = GetComponentsInChildren<Image>();
        foreach (Image image in containerImages)
        {
            if (image.gameObject != gameObject && !image.gameObject.name.Contains("Pattern"))
            {
                image.DOFade(opacity, duration);
            }
        }
        scoreText.DOFade(opacity, duration);
    }
}
