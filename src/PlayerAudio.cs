/*
 * Plays the player's sound effects, mostly from animation events named Audio*, on two
 * AudioSources: one for actions and one for footsteps and placement sounds, so a step does not cut
 * off an action clip. A jump is remembered so the next contact plays a splash on entering a water
 * trigger or a thud on touching any non-water collider, whichever comes first; either one clears
 * the flag.
 */
using UnityEngine;

public class PlayerAudio : MonoBehaviour 
{
	public AudioClip grassStep;
	public AudioClip pierStep;
	public AudioClip jump;
	public AudioClip thud;
	public AudioClip splash;
	public AudioClip damaged;
	public AudioClip die;
	public AudioClip attack_0;
	public AudioClip attack_1;
	public AudioClip drink;
	public AudioClip eat;
	public AudioClip doorOpen;
	public AudioClip doorClose;
	public AudioClip picked;
    public AudioClip whoosh;

    public AudioClip setTorch;
    public AudioClip setCampfire;
    public AudioClip setTent;

    private string groundTag = string.Empty;

	private AudioSource src;
	private AudioSource srcFootstep;

	private CharacterController cc;

	private bool jumping = false;

	Hits hits;

	void Start ()
	{
		// create new audio source if not exist
		if(GetComponent<AudioSource>() == null)
		{
			AudioSource a = gameObject.AddComponent<AudioSource>();
			a.playOnAwake = false;
			a.spatialBlend = 0.75f;

			AudioSource b = gameObject.AddComponent<AudioSource>();
			b.playOnAwake = false;
			b.spatialBlend = 0.75f;
		}

        // The first source plays actions and the second plays steps and placement, in the order
        // GetComponents returns them.
        AudioSource[] aus = GetComponents<AudioSource>();

        src = aus[0];
		srcFootstep = aus[1];

		cc = GetComponent<CharacterController>();

		hits = GameObject.Find("Hits").GetComponent<Hits>();
	}

	public void PlayClip(AudioSource s, AudioClip c, float v, float p)
	{
		if(s == null)
			s = src;

		s.clip = c;
		s.volume = v;
		s.pitch = p;
		s.loop = false;
		s.Play();
	}

	void OnTriggerEnter(Collider other)
	{
		// check if jumping in water
		if(jumping && other.tag == "water")
		{
			jumping = false;
			PlayClip(src, splash, 1, 1);
		}
	}

	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		groundTag = hit.collider.tag;
		// check if landing on anything but water
		if(jumping && hit.collider.tag != "water")
		{
			jumping = false;
			PlayClip(src, thud, 1,1.2f);
		}
	}

	#region animation triggers
	/// <summary>
	/// Steps sound only while grounded, so walk events fired in mid-air stay silent; running reuses
	/// the same grass clip.
	/// </summary>
	void AudioWalk()
	{
		// footsteps
		if(cc.isGrounded)
		{
			PlayClip(srcFootstep, grassStep, 1, 1);
		}
	}

	void AudioRun()
	{
		AudioWalk();
	}

	void AudioJump()
	{
		jumping = true;
		PlayClip(src, jump, 1, 1.1f);
	}

	void AudioDamaged()
	{
		PlayClip(src, damaged, 0.75f, 1);
	}

	void AudioDie()
	{
		PlayClip(src, die, 1, 1.1f);
	}

	void AudioAttack_0()
	{
		PlayClip(src, attack_0, 1, 1f);
	}

	void AudioAttack_1()
	{
		PlayClip(src, attack_1, 1, 1f);
	}

	void AudioDrink()
	{
		PlayClip(src, drink, 1, 1f);
	}

	void AudioEat()
	{
		PlayClip(src, eat, 1, 1f);
	}

    void AudioWhoosh()
    {
        // Int Range excludes 9, so the pitch is 0.7 or 0.8 at random.
        float f = (float)Random.Range(7,9) / 10;

        PlayClip(srcFootstep, whoosh, 1.0f, f);
    }

    public void AudioSetTorch()
    {
        PlayClip(srcFootstep, setTorch, 1.0f, 1);
    }

    public void AudioSetTent()
    {
        PlayClip(srcFootstep, setTent, 1.0f, 1);
    }

    public void AudioSetCampfire()
    {
        PlayClip(srcFootstep, setCampfire, 1.0f, 1);
    }

    public void AudioBow()
    {
        // Played through the Hits object instead of this player's sources, passing this transform.
        hits.AudioBow(transform);
    }
    #endregion
}
