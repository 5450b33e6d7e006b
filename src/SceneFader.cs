/*
 * Keeps one instance alive across scene loads and hooks it to Unity's sceneLoaded event. FadeTo
 * darkens fadeImage to opaque and only then loads the scene. Each load hides the overlay and
 * message, then fades back in, or shows the scene at once when allowFadeIn was cleared. Loading
 * code calls ShowOverlay, SetProgress and SetError in between.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Persistent singleton over every scene: fades between scenes, blocks the screen while something
/// loads and shows the download progress or its error.
/// </summary>
public class SceneFader : MonoBehaviour
{
    public static SceneFader instance;
    public Image fadeImage;
    public GameObject overlay;
    public Text messageText;
    public float fadeTime = 0.3f;

    /// <summary>
    /// Cleared by whoever wants the next scene to show at once; set back after every load.
    /// </summary>
    public bool allowFadeIn = true;

    Coroutine fadeCoroutine;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            // Only the surviving instance subscribes, so each load runs one handler; OnDestroy
            // unsubscribes only for that instance.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        overlay.SetActive(false);
        messageText.gameObject.SetActive(false);

        if (allowFadeIn)
        {
            // The handle is kept so a later FadeTo can stop this fade-in.
            fadeCoroutine = StartCoroutine(Fade(1f, 0f));
        }
        else
        {
            SetAlpha(0f);
            fadeImage.gameObject.SetActive(false);
        }
        // Resetting here makes a cleared flag affect only the next load.
        allowFadeIn = true;
    }

    public void FadeTo(string scene)
    {
        if (fadeCoroutine != null)
        {
            // Stops a running fade so two coroutines never write the alpha at once.
            StopCoroutine(fadeCoroutine);
        }
        fadeCoroutine = StartCoroutine(FadeOut(scene));
    }

    IEnumerator FadeOut(string scene)
    {
        yield return Fade(0f, 1f);
        SceneManager.LoadScene(scene);
    }

    IEnumerator Fade(float from, float to)
    {
        fadeImage.gameObject.SetActive(true);
        float t = 0f;
        while (t < fadeTime)
        {
            t += Time.deltaTime;
            // On the last frame t / fadeTime can pass 1, and Lerp clamps it. With fadeTime 0.3 and
            // 0.1 s frames, alpha goes 0.33, 0.67, 1.
            SetAlpha(Mathf.Lerp(from, to, t / fadeTime));
            yield return null;
        }
        SetAlpha(to);

        // A clear image is switched off so it no longer covers the buttons.
        if (to == 0f)
        {
            fadeImage.gameObject.SetActive(false);
        }
    }

    void SetAlpha(float alpha)
    {
        Color color = fadeImage.color;
        color.a = alpha;
        fadeImage.color = color;
    }

    public void ShowOverlay()
    {
        messageText.gameObject.SetActive(false);
        overlay.SetActive(true);
    }

    public void HideOverlay()
    {
        overlay.SetActive(false);
    }

    public void SetError(string message)
    {
        // Drops the blocking overlay so the player can act on the error.
        overlay.SetActive(false);
        messageText.text = message;
        messageText.gameObject.SetActive(true);
    }

    public void SetProgress(float progress)
    {
        // A progress of 0.456 puts "46" in place of {0}.
        messageText.text = LocalizationManager.instance.GetLocalizedValue("DOWNLOADING").Replace("{0}", Mathf.RoundToInt(progress * 100f).ToString());
        messageText.gameObject.SetActive(true);
    }
}
