/*
 * Plays this NPC's attack, damaged and die clips on its own AudioSource, which is added if missing
 * and set to fully 3D. Whoosh, bow, gun and hammer sounds are forwarded to the shared object named
 * Hits, which must exist at Start.
 */
using UnityEngine;

public class NPCAudio : MonoBehaviour 
{
	public AudioClip attack;
	public AudioClip damaged;
	public AudioClip die;

	public float attackPitch = 1;
	public float damagedPitch = 1;
	public float diePitch = 1;

	private AudioSource src;
	private string groundTag = string.Empty;
	private CharacterController cc;
	private bool jumping;
	private Hits hits;

	private void Start () 
	{
		src = GetComponent<AudioSource> ();
		if (src == null) 
		{
			src = this.gameObject.AddComponent<AudioSource> ();
		}
		src.playOnAwake = false;
		src.spatialBlend = 1.0f; // -> 0 or 1
		cc = GetComponent<CharacterController>();
		hits = GameObject.Find ("Hits").GetComponent<Hits>();
	}

	/* AudioClip
	 * AudioSource　と　ローカルのsrc　を利用するAudioPlay　※ｎｕｌｌチェックあり
	 */
	public void PlayClip (AudioSource s, AudioClip c, float v, float p) 
	{
		// A null source falls back to this object's own source. Clip, volume and pitch are
		// overwritten on each call, so a new clip replaces the one playing.
		if (s == null) { s = src; }
		s.clip = c;
		s.volume = v;
		s.pitch = p;
		s.loop = false;
		s.Play ();
	}

	private void AudioWalk () 
	{}

	private void AudioRun () 
	{}

	private void AudioJump () 
	{}

	public void AudioAttack () 
	{
		PlayClip (src, attack, 1, attackPitch);
	}

	private void AudioDamaged () 
	{
		PlayClip (src, damaged, 1, damagedPitch);
	}

	private void AudioDie () 
	{
		PlayClip (src, die, 1, diePitch);
	}

	private void AudioWhoosh () 
	{
		hits.AudioWhoosh (transform);
	}

	private void AudioBow () 
	{
		hits.AudioBow (transform);
	}

	private void AudioGun () 
	{
		hits.AudioGun (transform);
	}

	private void AudioDrink () 
	{}

	private void AudioEat () 
	{}

	private void AudioHammer () 
	{
		hits.AudioHammer (transform);
	}
}
