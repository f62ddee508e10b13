using UnityEngine;

/// <summary>
/// The day-night clock on "Skyboxes": hour runs from 0 to 24 and wraps, one hour every
/// secondsPerHour seconds of game time. Saves store it and loading sets it back.
/// </summary>
public class Skyboxes : MonoBehaviour
{
	[Range(0f, 24f)]
	public float hour = 8f;
	public float secondsPerHour = 60f;

	void FixedUpdate()
	{
		hour += Time.deltaTime / secondsPerHour;
		if (hour >= 24f)
		{
			hour -= 24f;
		}
	}
}
