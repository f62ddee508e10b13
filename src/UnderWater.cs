using UnityEngine;

/// <summary>
/// On the main camera: while the camera is below the water height (Player.waterHeight) the scene
/// is seen through a dense blue fog; above it the scene's own fog comes back.
/// </summary>
public class UnderWater : MonoBehaviour
{
	public Color fogColor = new Color(0.1f, 0.3f, 0.45f, 1f);
	public float fogDensity = 0.08f;
	public bool below;

	bool defaultFog;
	Color defaultFogColor;
	float defaultFogDensity;

	void Start()
	{
		defaultFog = RenderSettings.fog;
		defaultFogColor = RenderSettings.fogColor;
		defaultFogDensity = RenderSettings.fogDensity;
	}

	void Update()
	{
		bool belowNow = transform.position.y < Player.waterHeight;
		if (belowNow != below)
		{
			below = belowNow;
			if (below)
			{
				RenderSettings.fog = true;
				RenderSettings.fogColor = fogColor;
				RenderSettings.fogDensity = fogDensity;
			}
			else
			{
				RenderSettings.fog = defaultFog;
				RenderSettings.fogColor = defaultFogColor;
				RenderSettings.fogDensity = defaultFogDensity;
			}
		}
	}
}
