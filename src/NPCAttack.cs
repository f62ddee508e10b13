/*
 * On each physics step while alive, this mirrors the animator's attack tag into the attack flag
 * and root motion, optionally switches the NPC between running and walking by distance, then picks
 * an action by weapon. Gun and Bow fire projectiles from the Hits object in coroutines that hold
 * the agent with NotMove. Melee weapons call Attack or MoveRandom, gated by the shared timer and
 * by the dash flag that first spends an opening strike. value keeps the damage of the latest
 * attack.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class NPCAttack : MonoBehaviour 
{
	public Weapon weapon;				// 武器モード
	/// <summary>
	/// This follows the animator and is true while the current state is tagged attack. Attack sets
	/// it early, but the next step overwrites it from the tag.
	/// </summary>
	public bool attack;					// 攻撃判定
	public float power = 10.0f;			// 攻撃力
	public float value;					// 実質的ダメージ
	public float startRunDist = 8.0f;
	public bool run;
	
	private Animator anim;
	private AnimatorStateInfo state;
	private NPC npc;
	private NPCHealth health;
	/// <summary>
	/// This cooldown clock is capped at 5 s. Each weapon branch compares it and zeroes it when the
	/// branch acts.
	/// </summary>
	private float timer;
	private bool slerp;
	/// <summary>
	/// This is armed while the target is 4 m or more away. The first step inside 4 m spends it on a
	/// 1.5x opening strike, and melee combos wait until it is spent.
	/// </summary>
	private bool dash = true;
	private Hits hits;
	private NPCAudio na;
	
	private void Start () 
	{
		anim = GetComponent<Animator> ();
		npc = GetComponent<NPC> ();
		health = GetComponent<NPCHealth> ();
		hits = GameObject.Find ("Hits").GetComponent<Hits>();
		na = GetComponent<NPCAudio> ();
	}
	
	private void FixedUpdate () 
	{
		if (health.hp > 0) 
		{
			if (timer < 5.0f) 
			{
				timer += Time.deltaTime;
			}

			// 攻撃判定（アニメーションのタグに対して判定）
			state = anim.GetCurrentAnimatorStateInfo (0);
			if (state.IsTag ("attack")) 
			{
				// Root motion lets attack animations move the body; outside them the agent moves
				// it.
				anim.applyRootMotion = true;
				attack = true;
			} 
			else
			{
				anim.applyRootMotion = false;
				attack = false;
			}

			// 死亡した場合 => 攻撃判定をしない&value値をゼロにする
			if (health != null && health.hp <= 0) 
			{
				attack = false;
				value = 0;
			}

			// 移動速度の切り替え
			if (run == true) 
			{
				// This runs before the weapon branches, which for Gun and Bow may overwrite
				// behaviour in the same step.
				if (npc.dist < startRunDist) 
				{
					npc.ChangeBehaviour (Behaviour.Running);
				} 
				else 
				{
					npc.ChangeBehaviour (Behaviour.Walking);
				}
			}

			// 攻撃の種類
			if (npc.target != null && npc.combat == true) 
			{	// 遠距離攻撃者(銃と弓）
				if (weapon == Weapon.Gun) 
				{
					// The gun keeps to 6 to 12 m, walking and firing every 2 s. Under 6 m it runs
					// and starts a new MoveBackward each step. At exactly 6 or 12 m neither branch
					// applies.
					if (npc.dist < 12.0f && npc.dist > 6.0f) 
					{
						npc.behaviour = Behaviour.Walking;
						if (timer > 2.0f) 
						{
							timer = 0;
							StartCoroutine ("Gun");
						}
					} 
					else if (npc.dist < 6.0f) 
					{
						npc.behaviour = Behaviour.Running;
						npc.MoveBackward (2.0f);
					}
				}
				// 遠距離攻撃者(銃と弓）
				if (weapon == Weapon.Bow) 
				{
					// The bow holds 4 to 12 m and fires every 3 s. Closer in it retreats, and
					// under 1 m it also strikes with the sword at half power.
					if (npc.dist < 12.0f && npc.dist > 4.0f) 
					{
						npc.behaviour = Behaviour.Walking;
						if (timer > 3.0f) 
						{
							timer = 0;
							StartCoroutine ("Bow");
						}
					} 
					else if (npc.dist < 4.0f) 
					{
						npc.behaviour = Behaviour.Running;
						npc.MoveBackward (4.0f);
						// 接近してきた場合にSwordで攻撃する
						if (npc.dist < 1.0f && timer > 1.0f) 
						{
							timer = 0;
							Attack ("sword_1", power / 2);
						}
					}
				}
				// 近距離攻撃者(槍) => 距離が内であれば複数回攻撃
				if (weapon == Weapon.Spear) 
				{
					if (npc.dist < 3.0f && timer > 1.0f && dash == false) 
					{
						timer = 0;
						// There are four equal outcomes: three spear attacks, or a reposition
						// through MoveRandom.
						int r = Random.Range (0, 4);
						if (r == 0) {
							Attack ("spear_0", power * 1.0f);
						} else if (r == 1) {
							Attack ("spear_1", power * 1.0f);
						} else if (r == 2) {
							Attack ("spear_2", power * 1.0f);
						} else if (r == 3) {
							npc.MoveRandom ();
						}
					}
				}						
				// 重剣使い
				if (weapon == Weapon.HeavySword) 
				{
					// This has a shorter 2 m reach and a slower 1.5 s cadence than the spear, with
					// the same 3-in-4 attack odds.
					if (npc.dist < 2.0f && timer > 1.5f && dash == false) 
					{
						timer = 0;
						int r = Random.Range (0, 4);
						if (r == 0) 
						{
							Attack ("heavySword_0", power * 1.0f);
						} 
						else if (r == 1) 
						{
							Attack ("heavySword_1", power * 1.0f);
						} 
						else if (r == 2) 
						{
							Attack ("heavySword_2", power * 1.0f);
						} 
						else if (r == 3) 
						{
							npc.MoveRandom ();
						}
					}
				}
				// 近距離攻撃者(剣、片手盾） => 距離が内であれば複数回攻撃
				if (weapon == Weapon.Sword) 
				{
					if (npc.dist < 2.0f && timer > 1.0f && dash == false) {
						timer = 0;
						// There are five outcomes: three sword attacks, a half-power shield blow,
						// or a reposition.
						int r = Random.Range (0, 5);
						if (r == 0) {
							Attack ("sword_0", power * 1.0f);
						} else if (r == 1) {
							Attack ("sword_1", power * 1.0f);
						} else if (r == 2) {
							Attack ("sword_2", power * 1.0f);
						} else if (r == 3) {
							Attack ("shildBlow", power / 2);
						} else if (r == 4) {
							npc.MoveRandom ();
						}
					}
				}

				// ダッシュ攻撃（剣、重剣と槍）
				if (weapon == Weapon.Spear || weapon == Weapon.Sword || weapon == Weapon.HeavySword) {
					// In the step the dash fires, dash was still true during the melee checks
					// above, so no combo attack adds to it. With power 10, the opening value lands
					// near 15.
					if (npc.dist < 4.0f) {
						if (dash == true) {
							dash = false;
							timer = 0;
							if (weapon == Weapon.Spear) {
								Attack ("spear_0", power * 1.5f);
							}
							if (weapon == Weapon.Sword) {
								Attack ("sword_0", power * 1.5f);
							}
							if (weapon == Weapon.HeavySword) {
								Attack ("heavySword_0", power * 1.5f);
							}
						}
					} else {
						dash = true;
					}
				}

				// 攻撃中に目標に向く
				if (slerp == true) {
					// slerp is set only inside the Gun and Bow coroutines.
					SlerpToTarget (transform.position, npc.target.position);
				}
			}
		} 
		else 
		{
			attack = false;
		}
	}

	// 銃
	private IEnumerator Gun () 
	{
		// NotMove(2) holds the agent while the shot lines up. The bullet leaves 1.5 s after the
		// trigger, and turning continues for 0.5 s after that.
		slerp = true;
		npc.NotMove (2.0f);
		anim.SetTrigger ("gun");
		hits.AudioGun (transform);

		yield return new WaitForSeconds (1.5f);
		hits.GunShot (transform);
		// Velocity is dir x 8, so projectile speed grows with distance (e.g. 10 m gives 80). The
		// target is read again after 1.5 s; one cleared meanwhile gets no bullet.
		if (npc.target != null) 
		{
			Vector3 dir = npc.target.position - transform.position;
			// The bullet spawns 1 m up and 1 m ahead in local space and is parented to the NPC.
			GameObject go = hits.Bullet (transform.TransformPoint (0.0f, 1.0f, 1.0f), Quaternion.LookRotation (-dir));
			go.transform.SetParent (transform);
			go.tag = "npcWeapon";
			go.GetComponent<Rigidbody> ().velocity = (dir * 8);
			value = RandomValue (power);
		}
		yield return new WaitForSeconds (0.5f);
		slerp = false;
	}

	// 弓矢（チャージしてから攻撃）
	private IEnumerator Bow () 
	{
		// Turning lasts only for the 1 s charge. A target cleared during the charge gets no arrow.
		npc.NotMove (2.0f);
		anim.SetTrigger ("bow");
		hits.AudioBow (transform);
		slerp = true;
		yield return new WaitForSeconds (1);
		slerp = false;
		if (npc.target != null) 
		{
			Vector3 dir = npc.target.position - transform.position;					
			GameObject go = hits.Arrow (transform.TransformPoint (0.0f, 1.0f, 1.0f), Quaternion.LookRotation (-dir));
			go.transform.SetParent (transform);
			go.tag = "npcWeapon";
			go.GetComponent<Rigidbody> ().velocity = (dir * 5);
			value = RandomValue (power);
			yield return new WaitForSeconds (1);
			// After 1 s the arrow is detached to the NPC's parent and its ItemObject is enabled.
			go.transform.SetParent (transform.parent);
			go.GetComponent<ItemObject> ().enabled = true;
		}
	}

	// NPCが敵側に振り向く機能
	private void SlerpToTarget (Vector3 a, Vector3 b) 
	{
		if (anim.GetBool ("walk")) {
			Vector3 dir = new Vector3 (b.x, a.y, b.z) - a;
			Quaternion newRotation = Quaternion.LookRotation (dir);
			transform.rotation = Quaternion.Slerp (transform.rotation, newRotation, Time.deltaTime * 4); 
		}
	}

	// 攻撃モーションとヒットストップさせる
	private void Attack (string name, float v) 
	{
		npc.NotMove (1);
		attack = true;
		value = RandomValue (v);
		anim.SetTrigger (name);
	}
		
	// ダメージの振れ値
	private float RandomValue (float v) 
	{
		// i is 7 to 12, so the spread d is v divided by i, rounded; v = 100 with i = 10 gives 90
		// to 110. Small values can lose all spread: v = 5 gives d = 1 for i = 7 but 0 for i = 12.
		int i = Random.Range (7, 13);
		float d = Mathf.Round(v / i);
		return Mathf.Round(v - UnityEngine.Random.Range (-d, d));
	}
}
