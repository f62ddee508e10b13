using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A black overlay over the whole screen. In fades it from black to clear, Out from clear to
/// black, each over seconds after delay seconds. The overlay is made on first use in each scene.
/// </summary>
public class ScreenFade : MonoBehaviour
{
	static ScreenFade instance;

	CanvasGroup group;

	/// <summary>
	/// The overlay's opacity: 0 clear, 1 black.
	/// </summary>
	public static float alpha
	{
		get { return instance != null ? instance.group.alpha : 0f; }
	}

	public static void In(float seconds, float delay)
	{
		Get().Fade(1f, 0f, seconds, delay);
	}

	public static void Out(float seconds, float delay)
	{
		ScreenFade fade = Get();
		fade.Fade(fade.group.alpha, 1f, seconds, delay);
	}

	static ScreenFade Get()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("ScreenFade", typeof(Canvas), typeof(CanvasGroup), typeof(Image));
			go.GetComponent<Image>().color = Color.black;
			instance = go.AddComponent<ScreenFade>();
			instance.group = go.GetComponent<CanvasGroup>();
			instance.group.alpha = 0f;
		}
		return instance;
	}

	void Fade(float from, float to, float seconds, float delay)
	{
		StopAllCoroutines();
		StartCoroutine(Fading(from, to, seconds, delay));
	}

	IEnumerator Fading(float from, float to, float seconds, float delay)
	{
		// The overlay holds its start value through the delay (In keeps the screen black).
		group.alpha = from;
		group.blocksRaycasts = true;
		yield return new WaitForSeconds(delay);
		float t = 0f;
		while (t < seconds)
		{
			t += Time.deltaTime;
			group.alpha = from + (to - from) * Mathf.Clamp01(t / seconds);
			yield return null;
		}
		group.alpha = to;
		// A clear overlay lets taps through to the UI below.
		group.blocksRaycasts = to > 0f;
	}
}
