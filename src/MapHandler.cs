using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the mini map and fades it out before GUI_Handler closes it. Lives on an always-active
/// object so the fade coroutine can run.
/// </summary>
public class MapHandler : MonoBehaviour
{
    public static MapHandler Instance { get; private set; }

    [SerializeField] private Image imgMap;

    private float fadeDuration = 0.5f;

    private void Awake()
    {
        Instance = this;
    }

    public void OnMapOpened()
    {
        setAlpha(1f);
    }

    public void GUI_FadeOut()
    {
        StartCoroutine(fadeOut());
    }

    private IEnumerator fadeOut()
    {
        float alpha = imgMap.color.a;
        while (alpha > 0f)
        {
            alpha -= Time.deltaTime / fadeDuration;
            setAlpha(Mathf.Clamp01(alpha));
            yield return Yielders.EndOfFrame;
        }
        GUI_Handler.Instance.CloseMap();
    }

    private void setAlpha(float alpha)
    {
        Color color = imgMap.color;
        imgMap.color = new Color(color.r, color.g, color.b, alpha);
    }
}
