/*
 * Drives a NavMeshAgent character on each physics step. Awake adds any missing colliders, agent,
 * NPCHealth, NPCAudio and kinematic Rigidbody. While the NPC is alive and not posing after a win,
 * FixedUpdate plays idle breaks, refreshes dist every 1.5 s and sets animator bools, then either
 * runs the chosen Behaviour mode or turns toward a player standing in its trigger. Movement runs
 * in coroutines started by name: StartToStroll and StartToChase set the shared moving flag,
 * CheckMoving clears it when the body stalls, and Moving starts a new coroutine whenever the flag
 * is false. Other components steer the NPC through NotMove, MoveBackward, MoveRandom,
 * ChangeBehaviour and the target setters, and they read dist and target.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class NPC : MonoBehaviour 
{
	public Behaviour behaviour;
	public Transform target;				// NPCタゲ
	public bool targetIsPlayer;				// NPCタゲがPlayer ★true/false★
	public bool combat;						// 戦闘モードON/OFF ★true/false★

	/// <summary>
	/// Random.Range(0, randomBreak) gives 0 with odds of one in randomBreak, so the default of 3
	/// fires idleBreak on about a third of the idle checks.
	/// </summary>
	public int randomBreak = 3;				// 待機状態のモーションランダム-回数
	public bool slerpToPlayer = true;		// Player側に振り向くON/OFF
	private bool win;						// BOSS用 勝利ポーズ

	private Animator anim;
	private AnimatorStateInfo state;
	public NavMeshAgent nav;
	private CapsuleCollider cc;
	private GameObject player;
	/// <summary>
	/// This clock is shared. FixedUpdate raises it up to 3 s and zeroes it at each idle check, and
	/// Moving zeroes it each time it starts CheckMoving after 1 s.
	/// </summary>
	private float timer;
	private float distTimer;
	/// <summary>
	/// This is true while a stroll or chase destination is set. Moving starts a new StartToStroll
	/// or StartToChase only when it is false.
	/// </summary>
	private bool moving;
	/// <summary>
	/// OnTriggerStay sets this outside combat. While it is true, FixedUpdate skips UpdateBehaviour
	/// and turns toward the player instead.
	/// </summary>
	private bool onPlayerStay;
	private float notMoveUntil;				// NotMoveの終了時刻
	public bool swim = true;				// 水中回避ON/OFF
	/// <summary>
	/// Positions with y below this count as underwater, both for the swim animator bool and for
	/// RandomPoint's land check.
	/// </summary>
	private float waterHeight = 49.5f;		// 水中の高さ
	private NPCHealth health;

	public float triggerRadius = 0.75f;		// PlayerTriggerのラディウス
	public float walkSpeed = 1.5f;			// 歩く速度
	public float runSpeed = 3.0f;			// 走る速度
	public float targetRange = 20.0f;		// NPCがタゲする範囲
	/// <summary>
	/// This is zeroed in Start and refreshed every 1.5 s. It measures to target, or to the player
	/// when target is null.
	/// </summary>
	public float dist = 10.0f;				// Playerとの距離
	
	private void Awake () 
	{
		// **null をAddして利用する**
		// ・BoxCollider, CapsuleCollider, NavMeshAgent, NPCHealth, NPCAudio, Rigidbody

		this.gameObject.tag = "npc";
		// An Animator is required here. Root motion is off so the agent alone moves the body;
		// NPCAttack turns it on during attack-tagged states.
		anim = this.GetComponent<Animator> ();
		anim.applyRootMotion = false;
		BoxCollider box = this.GetComponent<BoxCollider> ();
		if (box == null) 
		{
			box = this.gameObject.AddComponent<BoxCollider> ();
			box.center = new Vector3 (0.0f, 0.75f, 0.0f);
			box.size = new Vector3 (0.5f, 1.5f, 0.5f);
		}
		// The capsule is the trigger that reports the player. FixedUpdate rewrites its radius
		// every step, so triggerRadius overrides any radius set here or in the editor.
		cc = this.GetComponent<CapsuleCollider> ();
		if (cc == null) 
		{
			cc = this.gameObject.AddComponent<CapsuleCollider> ();
			cc.center = new Vector3 (0.0f, 0.75f, 0.0f);
			cc.radius = triggerRadius;
			cc.height = 2.0f;
			cc.isTrigger = true;
		}
		nav = this.GetComponent<NavMeshAgent> ();
		if (nav == null) 
		{
			nav = this.gameObject.AddComponent<NavMeshAgent> ();
			nav.baseOffset = -0.10f;
			nav.height = 1.5f;
		}
		health = this.GetComponent<NPCHealth> ();
		if (health == null) 
		{
			health = this.gameObject.AddComponent<NPCHealth> ();
		}
		if (this.GetComponent<NPCAudio>() == null) 
		{
			this.gameObject.AddComponent<NPCAudio> ();
		}
		// A kinematic Rigidbody without gravity lets trigger contacts be reported while the agent,
		// not physics, positions the body.
		if (!this.GetComponent<Rigidbody> ()) 
		{
			Rigidbody rb = this.gameObject.AddComponent<Rigidbody> ();
			rb.useGravity = false;
			rb.isKinematic = true;
		}
	}

	private void Start () 
	{
		// This expects an object tagged Player. FixedUpdate reads player.transform without a null
		// check.
		player = GameObject.FindGameObjectWithTag ("Player");
		dist = 0;
		if (targetIsPlayer == true) 					// 敵側から人側に指定する場合
		{
			target = player.transform;
		}
	}
	
	private void FixedUpdate () 
	{
		// player(tag) or NPC(tag) 
		if (targetIsPlayer == true) {
			this.tag = "enemy";
		} else {
			this.tag = "npc";
		}
		
		// Once win is set, neither branch runs again, so the NPC stays in its win state.
		if (health.hp > 0 && win == false) 
		{
			// 状態モーション
			if (timer < 3.0f) {
				timer += Time.deltaTime;
			}
			// After 2 s every step checks the state. A non-idle state leaves the timer above 2, so
			// the check repeats until an idle state is reached.
			if (timer > 2.0f)
			{
				state = anim.GetCurrentAnimatorStateInfo (0);
				if (state.IsTag ("idle")) {
					timer = 0;
					int r = Random.Range (0, randomBreak);
					if (r == 0) {
						anim.SetTrigger ("idleBreak");
					}
				}
			}
			// Playerとの距離
			distTimer += Time.deltaTime;
			if (distTimer > 1.5f) {
				distTimer = 0;
				if (target == null) {
					dist = Vector3.Distance (transform.position, player.transform.position);
				} else {
					dist = Vector3.Distance (transform.position, target.position);
				}
				// This may clear target, which switches the next measurement to the player.
				CheckTargetHealth ();
			}

			// 戦闘モーション
			if (combat == true) 
			{
				anim.SetBool ("combat", true);
				cc.radius = triggerRadius;
			} 
			else 
			{
				anim.SetBool ("combat", false);
				// Outside combat the trigger is 1.5 times wider, so 0.75 becomes 1.125 and the
				// player is noticed from further away.
				cc.radius = triggerRadius * 1.5f;
			}

			// 水中(Y軸の値が指定以下の場合)
			if (swim) {
				// This only drives the animation. When swim is false, Moving steers the agent out
				// of water instead.
				if (transform.position.y < waterHeight) {
					anim.SetBool ("swim", true);
				} else {
					anim.SetBool ("swim", false);
				}
			}
			
			// 指定モード
			if (onPlayerStay == false) {
				UpdateBehaviour ();
			}
			// 強制的なモード
			if (onPlayerStay == true) {
				RaycastSlerp (player.transform);
			}
			
			// BOSS戦 ターゲットがPlayer
			if (target == player.transform && PlayerHealth.hp <= 0 && combat == true) {
				// Win sets win before its first yield, so this starts only once even though the
				// condition stays true.
				StartCoroutine ("Win");
			}
		} 
		else if (health.hp <= 0 && win == false) 					// 死亡判定
		{
			// The agent is disabled, which also halts NPCAnimBreak's timer. The die trigger is set
			// only while the current state lacks the die tag, so it is not queued again once the
			// death animation plays.
			nav.enabled = false;
			state = anim.GetCurrentAnimatorStateInfo (0);
			if (!state.IsTag ("die")) 
			{
				anim.SetTrigger ("die");
			}
		}
	}

	/// <summary>
	/// Clears the target and walks for 3 to 5 whole seconds, because the integer overload of
	/// Random.Range is used. It then stops the agent, disables NPCHealth, leaves combat and holds
	/// the win pose for 2 to 5 seconds.
	/// </summary>
	private IEnumerator Win () 
	{
		// 攻撃対象がいない状態　→　Playerに近づいて勝利ポーズ
		
		win = true;
		target = null;
		anim.SetBool ("walk", true);
		float r = Random.Range (3, 6);
		yield return new WaitForSeconds (r);
		
		nav.Stop ();
		health.enabled = false;
		combat = false;
		anim.SetBool ("walk", false);
		anim.SetBool ("winning", true);
		anim.SetTrigger ("win");
		r = Random.Range (2, 6);
		yield return new WaitForSeconds (r);
		anim.SetBool ("winning", false);
	}
		
	// NPCの指定モード
	private void UpdateBehaviour () 
	{
		// Speed and the walk and run bools are set from the mode first. The mode-specific call
		// below runs only while the agent is enabled.
		if (behaviour == Behaviour.Standing || behaviour == Behaviour.Sitting) 
		{
			nav.speed = 0.0f;
			anim.SetBool ("walk", false);
			anim.SetBool ("run", false);
		} 
		else if (behaviour == Behaviour.Walking) 
		{
			nav.speed = walkSpeed;
			anim.SetBool ("walk", true);
			anim.SetBool ("run", false);
		} 
		else if (behaviour == Behaviour.Running) 
		{
			nav.speed = runSpeed;
			anim.SetBool ("walk", true);
			anim.SetBool ("run", true);
		}
		if (nav.enabled == true) 
		{
			if (behaviour == Behaviour.Sitting) 
			{
				Sitting ();
			} 
			else if (behaviour == Behaviour.Standing) 
			{
				Standing ();
			} 
			else if (behaviour == Behaviour.Walking) 
			{
				Moving (Behaviour.Walking);
			} 
			else if (behaviour == Behaviour.Running) 
			{
				Moving (Behaviour.Running);
			}
		}
	}

	private void Sitting() 
	{
		nav.speed = 0;
		// The sitting bool guards the trigger, so sitDown fires once per change instead of every
		// step.
		if (!anim.GetBool ("sitting")) 
		{
			anim.SetBool ("sitting", true);
			anim.SetTrigger ("sitDown");
		}
	}

	private void Standing() 
	{
		nav.speed = 0;
		if (anim.GetBool ("sitting")) 
		{
			anim.SetBool ("sitting", false);
			anim.SetTrigger ("sitUp");
		}
		// Beyond 2.5 m the NPC stops walking. Within that range it turns toward the player, even
		// though dist may have been measured to target.
		if (dist > 2.5f) {
			anim.SetBool ("walk", false);
		} else {
			if (slerpToPlayer == true) {
				RaycastSlerp (player.transform);
			}
		}
	}

	private void Moving(Behaviour b)
	{
		// Sitting => Standing
		if (anim.GetBool ("sitting")) 
		{
			anim.SetBool ("sitting", false);
			anim.SetTrigger ("sitUp");
		}

		// Player&Enemyの戦闘モードの場合
		if (target != null && dist < targetRange) 
		{
			if (moving == false) 
			{
				StartCoroutine ("StartToChase");
			} 
			else 
			{
				if (timer > 1.0f) 
				{
					timer = 0;
					StartCoroutine ("CheckMoving");
				}
			}
			// Between 1 and 2 m the NPC turns toward the target. At 1 m or less it stops and
			// clears the walk and run bools.
			if (dist < 2.0f && dist > 1.0f) 
			{
				RaycastSlerp (target);
			}
			if (dist <= 1.0f) 
			{
				nav.Stop ();
				anim.SetBool ("walk", false);
				anim.SetBool ("run", false);
			}
		} 
		// 目的地設定
		else 
		{
			// ターゲットがいない場合
			if (moving == false) 
			{
				StartCoroutine ("StartToStroll");
			} 
			else 
			{
				if (timer > 1.0f) 
				{
					timer = 0;
					StartCoroutine ("CheckMoving");
				}
			}
		}

		// 水中を避ける => 陸上へ
		if (!swim) {
			if (transform.position.y < waterHeight) {
				// With swim off, every step spent below waterHeight starts another OutOfWater
				// coroutine.
				MoveOutOfWater (5);
			}
		}
	}

	/* [NavMeshAgent 移動不可]
	 * 時間指定
	 * 武器:Gun,Bowなどを使った際に、モードの種類によっては移動を一時禁止する
	 */
	public void NotMove (float sec) 
	{
		// A later call overwrites the end time, so the latest call wins. For example, NotMove(2)
		// at t=10 followed by NotMove(1) at t=10.5 gives 11.5. Each call also starts its own Stop
		// coroutine.
		notMoveUntil = Time.time + sec;
		StartCoroutine ("Stop", sec);
	}

	/// <summary>
	/// Pauses the agent for f seconds; the stroll and chase coroutines leave it stopped until then.
	/// Resume restores motion whatever other code changed in between.
	/// </summary>
	private IEnumerator Stop (float f) 
	{
		if (nav.enabled == true) {
			nav.Stop ();
		}
		yield return new WaitForSeconds (f);
		if (nav.enabled == true) {
			nav.Resume ();
		}
	}

	/* [NavMeshAgent 移動経路制御]
	 * 時間指定
	 * 水中回避:水中に入ろうとする場合に陸上へ移動を促す
	 */
	public void MoveOutOfWater (float sec) 
	{
		StartCoroutine ("OutOfWater", sec);
	}

	/// <summary>
	/// Acts only while a target exists. It picks a reachable point within 5 m (which, with swim
	/// off, is above water or the current spot), resumes the agent and holds for sec seconds.
	/// </summary>
	private IEnumerator OutOfWater (float sec) 
	{
		anim.SetBool ("walk", true);
		anim.SetBool ("run", false);
		if (target != null) {
			Vector3 point;
			if (RandomPoint (transform.position, 5, out point)) {
				if (nav.enabled == true) {
					nav.SetDestination (point);
					nav.Resume ();
					yield return new WaitForSeconds (sec);
				}
			}
			yield return new WaitForSeconds (0);
		}
	}

	/* [NavMeshAgent 移動経路制御]
	 * 時間指定
	 * 後退
	 */
	public void MoveBackward (float sec) 
	{
		StartCoroutine ("BackDestination", sec);
	}

	private IEnumerator BackDestination (float sec) 
	{
		anim.SetBool ("walk", true);
		if (target != null) {
			Vector3 point;
			// Samples within 3 m of the spot 5 m behind the NPC in local space, so the NPC
			// retreats away from the direction it faces.
			if (RandomPoint (transform.TransformPoint(0.0f, 0.0f, -5.0f), 3, out point)) 
			{
				if (nav.enabled == true) {
					nav.SetDestination (point);
					nav.Resume ();
					yield return new WaitForSeconds (sec);
				}
			}
			yield return new WaitForSeconds (0);
		}
	}

	/* [NavMeshAgent 移動経路制御]
	 * 逃げ道
	 * ランダム移動
	 */
	public void MoveRandom () 
	{
		StartCoroutine ("RandomDestination");
	}

	private IEnumerator RandomDestination () 
	{
		anim.SetBool ("walk", true);
		// r is a whole number from 0 to 9 and serves as both the search radius and the wait. With
		// r = 0 the NPC samples its own spot and waits no time. After the wait, if a target
		// exists, the NPC takes a fresh point within 7 m.
		int r = Random.Range (0, 10);
		Vector3 point;
		if (RandomPoint (transform.position, r, out point)) {
			if (nav.enabled == true) {
				nav.SetDestination (point);
			}
		}
		yield return new WaitForSeconds (r);
		if (target != null) {
			if (RandomPoint (transform.position, 7.0f, out point)) {
				if (nav.enabled == true) {
					nav.SetDestination (point);
				}
			}
		}
	}

	/* サンプルチェック (地形、レイヤー)
	 * 水中で移動できない場合 => 現在位置を返す
	 * 水中 => 陸上
	 */
	private bool RandomPoint (Vector3 center, float range, out Vector3 result) 
	{
		// 動作する範囲と精度
		for (int i = 0; i < 30; i++) 
		{
			// 座標
			Vector3 randomPoint = center + UnityEngine.Random.insideUnitSphere * range;
			// 条件に満足する値が返ってきた時
			NavMeshHit hit;
			// Navigationのレイヤー対象設定 -1すべての対象
			if (NavMesh.SamplePosition (randomPoint, out hit, 1.0f, NavMesh.AllAreas)) 
			{
				// Up to 30 random points in a sphere of radius range are each snapped to the
				// NavMesh within 1 m, and the first one that snaps decides the result. With swim
				// off, an underwater hit yields the current position and still returns true.
				if (swim == true) {
					result = hit.position;
					return true;
				} else if (hit.position.y > waterHeight) {
					result = hit.position;					
					return true;
				} else { // 動かない
					result = transform.position;					
					return true;
				}
			}
		}
		// This returns false only when all 30 samples miss the NavMesh. With a range of 0, every
		// try samples the center itself.
		result = Vector3.zero;
		return false;
	}

	/* ランダム系メソッド共通
	 * 立ち止まる
	 * ランダムに動くアニメーション設定(歩く or 止まる)
	 * RandomPoint実行(ランダムに動く&アニメーション設定)
	 * パストの切り替え＝スムーズに動けるために設定
	 * 別タイミングで、タゲが存在していた場合は、タゲを追いかける
	 */
	private IEnumerator StartToStroll () 
	{
		if (nav.enabled == true) {
			// The agent is stopped before the new destination is set and resumes only after the
			// wait. The walk bool comes from a 50/50 roll, independent of whether a point is
			// found.
			nav.Stop ();
		}
		anim.SetBool ("run", false);
		int r = Random.Range (0, 2);
		if (r == 0) {
			anim.SetBool ("walk", false);
		} else {
			anim.SetBool ("walk", true);
		}
		Vector3 point;
		if (RandomPoint (transform.position, 10.0f, out point) && nav.enabled == true) {
			nav.SetDestination (point);
			moving = true;
		} else {
			// If no point is found or the agent is disabled, moving stays false, so Moving retries
			// on the next step.
			moving = false;
		}
		float wait = 0;
		if (behaviour != Behaviour.Running) {
			wait = 0.5f;
		} else {
			// Running resumes after 0.1 s; the other modes wait 0.5 s.
			wait = 0.1f;
		}			
		yield return new WaitForSeconds (wait);
		if (nav.enabled == true && Time.time >= notMoveUntil) {
			nav.Resume ();
		}
	}

	private IEnumerator CheckMoving () 
	{
		Vector3 start = transform.position;
		yield return new WaitForSeconds (0.2f);
		Vector3 end = transform.position;
		float d = Vector3.Distance (start, end);
		// Positions are sampled 0.2 s apart. Less than 0.05 m of travel counts as a stall and
		// clears moving, so Moving picks a new route. Otherwise, a target in range becomes the
		// destination at its current position.
		if (d < 0.05f) {
			moving = false;
		} 
		else {
			if (target != null && dist < targetRange) {
				if (nav.enabled == true) {
					nav.SetDestination (target.position);
				}
			}
		}
	}

	private IEnumerator StartToChase () 
	{
		if (nav.enabled == true) {
			nav.Stop ();
		}
		anim.SetBool ("walk", false);
		anim.SetBool ("run", false);
		if (target != null) {
			Vector3 point;
			// A range of 0 snaps the target's own position to the NavMesh. With swim off, an
			// underwater point is not set as the destination, but moving still becomes true
			// whenever a point is found.
			if (RandomPoint (target.transform.position, 0, out point) && nav.enabled == true) {
				if (swim == true) {
					nav.SetDestination (point);
				} else if (point.y > waterHeight) {
					nav.SetDestination (point);
				}
				moving = true;
			} else {
				moving = false;
			}
		}
		yield return new WaitForSeconds (0.5f);
		if (nav.enabled == true && Time.time >= notMoveUntil) {
			nav.Resume ();
		}
	}

	// NPCがPlayer側に振り向く機能
	private void RaycastSlerp(Transform t) 
	{
		if (anim.GetBool ("run") == true) 
		{
			anim.SetBool ("run", false);
		}
		// The ray starts at this NPC's x and z but at t's height plus 1 m, and it points forward
		// for 2 m on the Default layer. Hitting a collider whose name equals t's means t is close
		// and straight ahead, so walking stops; otherwise walk is set so that SlerpTo keeps
		// turning.
		Vector3 origin = new Vector3 (transform.position.x, t.position.y + 1.0f, transform.position.z);
		Ray ray = new Ray(origin, transform.forward);
		RaycastHit hit;
		float rayLength = 2;
		int layerMask = LayerMask.GetMask ("Default");
		if(Physics.Raycast(ray, out hit, rayLength, layerMask)) 
		{
			if (hit.collider.name == t.name) 
			{
				anim.SetBool ("walk", false);
				moving = false;
			} 
			else 
			{
				anim.SetBool ("walk", true);
			}
		} 
		else 
		{
			anim.SetBool ("walk", true);
		}
		if (slerpToPlayer == true) {
			SlerpTo (transform.position, t.position);
		}
	}

	private void SlerpTo (Vector3 a, Vector3 b) 
	{
		if (anim.GetBool ("walk")) {
			// The NPC turns only while walk is set, and only about the vertical axis. Each step
			// covers deltaTime times 3 of the remaining angle, which is 6% at a 0.02 s fixed step.
			Vector3 dir = new Vector3 (b.x, a.y, b.z) - a;
			Quaternion newRotation = Quaternion.LookRotation (dir);
			transform.rotation = Quaternion.Slerp (transform.rotation, newRotation, Time.deltaTime * 3); 
		}
	}

	private void CheckTargetHealth () 
	{
		if (target != null) 
		{
			NPCHealth nh = target.GetComponent<NPCHealth> ();
			// Only targets that carry NPCHealth are dropped, at hp 0 or less; the player or other
			// objects without it stay targeted.
			if (nh != null && nh.hp <= 0) 
			{
				target = null;
			}
		}
	}

	/* 戦闘モードON/OFFプログラム　その１
	 * 戦闘OFF状態でPlayerが一定距離内にいる場合、Player側に振り向く
	 * Playerが一定距離外に出た場合、解除
	 */
	public void OnTriggerEnter(Collider other)
	{
	}

	public void OnTriggerStay (Collider other) 
	{
		// This sets the flag only outside combat, but OnTriggerExit clears it in any mode. A
		// player who stays inside while combat starts therefore keeps the NPC facing them until
		// they leave.
		if (other.tag == "Player" && enabled == true && combat == false) 
		{
			onPlayerStay = true;
		}
	}

	public void OnTriggerExit(Collider other) 
	{
		if (other.tag == "Player" && enabled == true) 
		{
			onPlayerStay = false;
		}
	}

	/* 戦闘モードON/OFFプログラム　その２
	 * NPCがPlayerをタゲする設定（別Scriptで）
	 * NPCがPlayerをタゲしなくなる設定(別Scriptで)
	 * NPCがタゲする範囲設定(別Scriptで)
	 * Behaviour(Player側から見たNPCのモード切替)
	 */
	public void SetTarget (Transform t) 
	{
		// dist is not recomputed here, so the new target is measured at the next refresh, up to
		// 1.5 s later.
		target = t;
	}

	public void SetTargetNull () 
	{
		target = null;
	}

	public void SetTargetRange (float range) 
	{
		targetRange = range;
	}

	public void SetCombat(bool b)
	{
		combat = b;
	}

	public void ChangeBehaviour (Behaviour b) 
	{
		behaviour = b;
	}
}
