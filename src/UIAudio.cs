using UnityEngine;

/// <summary>
/// The UI sounds, played on the AudioSource of "UIs". Craft picks its clip by the craft type
/// (CraftController.type): craftClips[i] belongs to craftTypes[i].
/// </summary>
public class UIAudio : MonoBehaviour
{
	public AudioClip okClip;
	public AudioClip cancelClip;
	public AudioClip openClip;
	public AudioClip closeClip;
	public AudioClip buyClip;
	public AudioClip sellClip;

	public string[] craftTypes = { "wood" };
	public AudioClip[] craftClips = new AudioClip[1];

	AudioSource src;

	void Awake()
	{
		src = GetComponent<AudioSource>();
		if (src == null)
		{
			src = gameObject.AddComponent<AudioSource>();
			src.playOnAwake = false;
		}
	}

	void Play(AudioClip clip)
	{
		src.clip = clip;
		src.Play();
	}

	public void OK()
	{
		Play(okClip);
	}

	public void Cancel()
	{
		Play(cancelClip);
	}

	public void Open()
	{
		Play(openClip);
	}

	public void Close()
	{
		Play(closeClip);
	}

	public void Buy()
	{
		Play(buyClip);
	}

	public void Sell()
	{
		Play(sellClip);
	}

	public void Craft(string type)
	{
		for (int i = 0; i < craftTypes.Length; i++)
		{
			if (craftTypes[i] == type)
			{
				Play(craftClips[i]);
				break;
			}
		}
	}
}
