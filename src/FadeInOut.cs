using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen flash: StartAnimation shows the image at maxAlpha and fades it out over duration.
/// </summary>
public class FadeInOut : MonoBehaviour
{
    public Image image;
    public float maxAlpha = 0.5f;
    public float duration = 0.4f;

    private void Awake()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        SetAlpha(0);
    }

    public void StartAnimation()
    {
        // A new hit restarts the flash from full strength.
        StopAllCoroutines();
        StartCoroutine(Flash());
    }

    IEnumerator Flash()
    {
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            SetAlpha(maxAlpha * (1 - t / duration));
            yield return null;
        }
        SetAlpha(0);
    }

    private void SetAlpha(float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
