/*
 * Tracks the player's health, mana, experience and level in static fields shared by every
 * instance, and mirrors them into sliders and texts looked up by name in Start. Start must run
 * before any other method here, because SetLevel, Damaged and the Add methods write to those UI
 * references. Damage comes in from gun calls and trigger contacts, is cut by protection and
 * randomized in Damaged. FixedUpdate clamps the values, drains health while mana is empty, and
 * starts the death coroutine once hp reaches zero.
 */
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerHealth : MonoBehaviour {
    
    //ステータス--------
    static public float hp;
    static public float mp;
    /// <summary>
    /// Static, so the values outlive one instance; Start still resets level to 1 and refills hp and
    /// mp through SetLevel.
    /// </summary>
    static public float exp = 0f;
    static public float maxHp;
    static public float maxMp;
    static public float maxExp;
    /// <summary>
    /// Percent taken off incoming damage in Damaged: 25 turns a 40-point hit into 30 before the
    /// random spread.
    /// </summary>
    static public float protection;
    static public int level = 1;
    /// <summary>
    /// Growth factor computed by SetLevel, 1.05 to the power of level minus one.
    /// </summary>
    public float rate;
    private float defaultHp = 100f;
    private float defaultMp = 100f;
    private float defaultExp = 100f;
    //-------------
    private Animator anim; 
    private Text levelText;
    private Text hpText;
    private Slider hpSlider;
    private Slider mpSlider;
    private Slider expSlider;
    /// <summary>
    /// Seconds since the last contact hit, capped near 3 in FixedUpdate; a hit needs more than 0.5,
    /// which gives a short window of immunity after each one.
    /// </summary>
    private float timer;
    /// <summary>
    /// Latches the first time hp reaches zero, so the Die coroutine starts only once.
    /// </summary>
    private bool die;
    private Hits hits;
    private Canvas playerUI;
    
    void Start () {
        anim = GetComponent<Animator>();        
        levelText = GameObject.Find("LevelText").GetComponent<Text> ();  
        hpText = GameObject.Find("HpText").GetComponent<Text> ();
        hpSlider = GameObject.Find("HpSlider").GetComponent<Slider> ();
        mpSlider = GameObject.Find("MpSlider").GetComponent<Slider> ();
        expSlider = GameObject.Find("ExpSlider").GetComponent<Slider> ();
        hits = GameObject.Find("Hits").GetComponent<Hits>();
        playerUI = GameObject.Find("UIs").transform.Find("PlayerUI").GetComponent<Canvas>();
        
        // SetLevel with recoverFull true also sets hp and mp to their new maxima.
        level = 1 ;
        SetLevel(level,0f,true);
       
    }
    
    void FixedUpdate () {
    
        if(timer < 3f) timer += Time.deltaTime;
        
        if(hp > maxHp) hp = maxHp;
        if(mp > maxMp) mp = maxMp;
       
        if(mp < 0f) mp = 0f;
        // Sets the injured flag below a fifth of max health, 22 of 110, or with no mana;
        // PlayerTPController reads this flag to halve speed.
        if(hp < maxHp/5f || mp <=0f) anim.SetBool("injured", true);
        else  anim.SetBool("injured", false);
        
        
        // With no mana, health drains by one point per second of physics time.
        if(mp <= 0f) {
            hp -= Time.deltaTime;
            if(hp < 0f) hp =0f;
            hpSlider.value = hp;
            int h = (int) hp ;
            hpText.text = h.ToString() + "/" +maxHp.ToString();
        }
        
        if(hp <= 0f && !die) {
            die = true;
            StartCoroutine("Die");
        } 
    }
  
    //gunのatackから呼ばれます
    public void DamagedByGun(Transform t,float value) {
       
        // The value is spread here and again inside Damaged, so gun damage is randomized twice.
        float damage = RandomValue(value);
        
        hits.GunHit(t);
        Damaged(damage);
   }
    
    private void OnTriggerEnter(Collider other) {

        // Contacts do nothing while the PlayerUI canvas is disabled.
        if(playerUI.enabled) {
            if(other.tag == "enemyWeapon" && hp > 0f && timer > 0.5f) {
                EnemyAttack e = other.transform.GetComponentInParent<EnemyAttack>();
                
                if(e != null && e.attack && !e.disable) {
                    timer = 0f;
                    hits.PlayerDamaged(other.transform);
                    Damaged(e.value);
                }
                
            }
            
            //npc inuの噛みつき
            if(other.tag == "npcWeapon" && hp > 0f && timer > 0.5f) {
                NPCAttack n  = other.transform.GetComponentInParent<NPCAttack>();
                
                if(n != null && n.attack) {
                    timer = 0f;
                    hits.PlayerDamaged(other.transform);
                    Damaged(n.value);
                }
            }
            
            //footstepによる攻撃
            if(other.tag == "enemyFoot" && hp > 0f && timer > 0.5f) {
                // The timer resets before the attacker is checked, so any foot contact starts the
                // half-second window, even one that deals no damage.
                timer = 0f;
                EnemyAttack e = other.transform.GetComponentInParent<EnemyAttack>();
                
                if(e != null && e.attack && !e.disable) {
                    hits.Damaged(other.transform);
                    Damaged(20f);
                }  
            }
            
            // Unlike the other branches, a bomb does not check hp, and it deals a whole number
            // from 50 to 100, since the integer overload of Random.Range excludes 101.
            if(other.tag == "bomb" && timer > 0.5f) {
                timer = 0f;
                hits.BombDamaged(transform.TransformPoint(0f,1f,0f));
                float bombdamage = Random.Range(50,101);
                Damaged(bombdamage);
                
            }
        }
    }
     
    
    private void Damaged(float f) {
      
        // With protection 25 and f 40, the base is 30, then spread by RandomValue and floored.
        float damage = RandomValue(f * (100 -  protection) / 100);
        damage = Mathf.Floor (damage);
        hits.HitText(transform.position,damage.ToString(),Color.white);
        hp -= damage;
        if(hp < 0f) hp = 0f;
        // The slider takes hp before the floor below, so it can show a fraction that the text does
        // not.
        hpSlider.value = hp;
        hp = Mathf.Floor (hp);
        hpText.text = hp.ToString() + "/" +maxHp.ToString();
        if(hp > 0f) anim.SetTrigger("damaged");
        
    }
    
    /// <summary>
    /// Stops the attack and both movement controllers, then waits 2.5 s for the death animation,
    /// 2.5 s on the message, and 5 s through the fade, so the scene at build index 0 loads about 10
    /// seconds after death.
    /// </summary>
    IEnumerator Die() {
        GetComponent<PlayerAttack>().enabled = false;
        PlayerTPController ptc = GetComponent<PlayerTPController>();
        
        if(ptc != null) ptc.enabled = false;
        
        TouchTPController ttc = GameObject.Find("PlayerTouchPad").GetComponent<TouchTPController>();
        if(ttc != null) ttc.enabled = false;

        anim.SetTrigger("die");
        yield return new WaitForSeconds(2.5f);
        hits.CenterTextUI("You Are Dead","red");
        yield return new WaitForSeconds(2.5f);
       
        ScreenFade.Out(0.2f, 0f);
        yield return new WaitForSeconds(5f);
        
        SceneManager.LoadScene(0);
    }
    
    /// <summary>
    /// Spreads v by about a seventh to a twelfth: for v 30 and divisor 10, vv is 3 and the result lies
    /// in roughly 27 to 33. Values below the divisor give vv 0 and no spread.
    /// </summary>
    float RandomValue(float v) {
        
        float divisor = Random.Range(7,13);
        float vv = Mathf.Floor(v / divisor);
        return v - Random.Range(-vv,vv);
    }
    
    public void AddHp(float f) {
        hp += f;
        // Rounds up, so a fractional heal never leaves hp below a whole point.
        hp = Mathf.Ceil (hp);
        if(hp > maxHp) hp = maxHp;
        hpSlider.value = hp;
        hpText.text = hp.ToString() + "/" +maxHp.ToString()  ;    
    }
    public void AddMp(float f) {
        mp += f;
        if(mp > maxMp) mp = maxMp;
        mpSlider.value = mp;
    }
    public void RecoverFull() {
        
        hp = maxHp;
        // Also resets the slider maxima, which SetLevel may have just changed.
        hpSlider.maxValue = hp;
        hpSlider.value = hp;
        mp = maxMp;
        mpSlider.maxValue = mp;
        mpSlider.value = mp;
        
        hpText.text = hp.ToString() + "/" +maxHp.ToString();
    }
    
     public void AddExp(float f) {
        exp += f;
        // A gain that reaches maxExp raises the level by one only: with maxExp 100, exp 90 and f
        // 30, exp becomes 20 at the next level, and a larger surplus stays in exp past its
        // slider's maximum.
        if(exp < maxExp) expSlider.value = exp;
        else {
            hits.CenterText ("Level Up");
            hits.AudioLevelUp();
           
            exp -= maxExp;
            expSlider.value = exp;
            level ++;
              SetLevel(level,exp,true);
        }
    }
    
    //全てはここから
    public void SetLevel(int l,float currentExp,bool recoverFull) {
        
        // The loop multiplies only for i from 2 to l, so level 1 gives rate 1, level 2 gives 1.05,
        // and level 3 gives 1.1025, for maxHp 110.
        rate = 1f;
        for(int i = 0; i<= l ; i++) {
            if(i > 1 ) rate *= 1.05f;
        }
        
        maxHp = Mathf.Round(defaultHp*rate);
        maxMp = Mathf.Round(defaultMp*rate);
        maxExp = Mathf.Round(defaultExp*rate);
        
        hpSlider.maxValue= maxHp;
        // When recoverFull is false, hp and mp keep their current values under the new maxima.
        hpSlider.value = hp;
        mpSlider.maxValue= maxMp;
        mpSlider.value = mp;
        expSlider.maxValue= maxExp;
        expSlider.value = currentExp;
        exp = currentExp;
        
        if(recoverFull) RecoverFull();
        levelText.text = "Lv" + l.ToString();
        hpText.text = hp.ToString() + "/" +maxHp.ToString();
        
    }
    
   
    
    public void UseItem(string animationName , float h , float m) {
        anim.SetTrigger(animationName);
        float addHp = 0f;
        float addMp = 0f;
        // Values above 1 are flat amounts, while values up to 1 are fractions of the maximum: h
        // 0.3 with maxHp 110 heals 33, and h exactly 1 heals maxHp.
        if(h > 0f) {
            if(h > 1f) addHp = h;
            else addHp = Mathf.Floor(maxHp * h); 
            AddHp(addHp);    
        } 
        
        if(m > 0f) {
            if(m > 1f) addMp = m;
            else  addMp = Mathf.Floor(maxMp * m) ;
            
            AddMp(addMp); 
        }
        float[] values = {addHp,addMp};
            
        // The coroutine is started by name, with the two amounts passed as its one array argument.
        StartCoroutine("UseItemText",values);
    }
    
    /// <summary>
    /// Shows the requested amounts, not what was gained after clamping to the maxima; when both are
    /// present, mana shows 0.5 s after health.
    /// </summary>
    IEnumerator UseItemText(float[] values) {
        
        float h = values[0];
        float m = values[1];
        yield return new WaitForSeconds(0.5f);
        if(h > 0f && m == 0f) hits.HitText(transform.position,"+ " + h,new Color32(255,0,96,255));
        else if(h == 0f && m >0f) hits.HitText(transform.position,"+ " + m,Color.green);
        else if(h > 0f && m>0f) {
            hits.HitText(transform.position,"+ " + h,new Color32(255,0,96,255));
            yield return new WaitForSeconds(0.5f);
            hits.HitText(transform.position,"+ " + m,Color.green);
             
        }
    }

}
