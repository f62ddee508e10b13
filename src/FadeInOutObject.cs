using UnityEngine;

/// <summary>
/// Fades the renderers of this object and its children: StartFading(-1, rate) fades them out and
/// StartFading(1, rate) in, changing their colours' alpha by rate every physics step. Fully faded
/// out renderers are switched off.
/// </summary>
public class FadeInOutObject : MonoBehaviour
{
	[Range(0f, 1f)]
	public float alpha = 1f;

	Renderer[] renderers;
	int direction;
	float rate;

	void Start()
	{
		renderers = GetComponentsInChildren<Renderer>();
	}

	public void StartFading(int dir, float r)
	{
		direction = dir;
		rate = r;
	}

	void FixedUpdate()
	{
		if (direction == 0)
		{
			return;
		}

		alpha = Mathf.Clamp01(alpha + direction * rate);
		foreach (Renderer r in renderers)
		{
			Color c = r.material.color;
			c.a = alpha;
			r.material.color = c;
			r.enabled = alpha > 0f;
		}

		if (alpha == 0f || alpha == 1f)
		{
			direction = 0;
		}
	}
}
