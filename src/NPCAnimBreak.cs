/*
 * Every loopSeconds of agent-enabled time, this rolls 1 to 100. When the roll is at most
 * randomPercent (50 gives even odds, 0 never, 100 always), it stops the agent and plays the
 * animName trigger at animSpeed for animSeconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class NPCAnimBreak : MonoBehaviour 
{
	public string animName = string.Empty;
	public float animSpeed = 1.0f;
	public float animSeconds = 3.0f;
	public float loopSeconds = 10.0f;
	public int randomPercent = 50;

	private Animator anim;
	private NPC npc;
	private NavMeshAgent nav;
	private float timer;

	private void Start () 
	{
		anim = GetComponent<Animator> ();
		npc = GetComponent<NPC> ();
		nav = GetComponent<NavMeshAgent> ();
	}
	
	private void FixedUpdate () 
	{
		if (nav.enabled == true) 
		{
			timer += Time.deltaTime;
			if (timer > loopSeconds) 
			{
				timer = 0;
				int r = Random.Range (1, 101);
				if (r <= randomPercent) 
				{
					AnimBreak ();
				}
			}
		}		
	}

	public void AnimBreak () 
	{
		StartCoroutine (Break(animName, animSpeed, animSeconds));
	}

	private IEnumerator Break (string name, float speed, float sec) 
	{
		nav.Stop ();
		anim.speed = speed;
		anim.SetTrigger (name);
		yield return new WaitForSeconds (sec);
		// The speed is reset to 1, not to whatever it was before.
		anim.speed = 1.0f;
		nav.Resume ();
	}
}
