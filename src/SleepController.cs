using UnityEngine;

/// <summary>
/// On "UIs": picks the day's weather when a game starts or is loaded, showing one of the weather
/// objects (rain, snow, fog...) and hiding the others.
/// </summary>
public class SleepController : MonoBehaviour
{
	public GameObject[] weathers = new GameObject[0];
	public int weather;

	public void SetWeather()
	{
		weather = Random.Range(0, weathers.Length);
		for (int i = 0; i < weathers.Length; i++)
		{
			weathers[i].SetActive(i == weather);
		}
	}
}
