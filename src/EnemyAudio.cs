using UnityEngine;

/// <summary>
/// The enemy's own sounds, played in 3D on its AudioSource.
/// </summary>
public class EnemyAudio : MonoBehaviour
{
	public AudioClip attack_0;
	public float attackPitch = 1f;

	AudioSource src;

	void Awake()
	{
		src = GetComponent<AudioSource>();
		if (src == null)
		{
			src = gameObject.AddComponent<AudioSource>();
			src.playOnAwake = false;
			src.spatialBlend = 1f;
		}
	}

	public void AudioAttack_0()
	{
		src.clip = attack_0;
		src.pitch = attackPitch;
		src.Play();
	}
}
