/*
 * Central feedback service for combat and UI: it spawns short-lived effect and projectile prefabs,
 * plays sounds through AudioSource components, and shows floating and centered text on the
 * player's canvas. Start finds the player, canvases, text objects, animators, camera and this
 * object's own AudioSources by name or tag, so every other method relies on Start having run and
 * on those scene objects existing. Most effect methods instantiate a prefab, play a clip on the
 * spawned object's AudioSource through Audio3D, and schedule its destruction. Non-positional
 * sounds reuse this object's sources: index 0 for item and generic sounds, index 1 for level-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Hits : MonoBehaviour
{

    GameObject player;
    Canvas playerUI;

    GameObject hitText;
    Text centerText;
    Text centerTextUI;

    Animator anim;
    Animator animCenterTextUI;

    Camera cam;


    public AudioClip openDoor;
    public AudioClip closeDoor;

    public GameObject arrow;
    public GameObject bullet;
    public GameObject bomb;
    public GameObject gunShot;
    public AudioClip gunShotClip;
    public GameObject gunHit;
    public AudioClip gunHitClip;
    public GameObject hammerHit;
    public AudioClip hammerClip;
    public GameObject hitAnimal;
    public AudioClip hitAnimalClip;
    public GameObject bombDamaged;
    public AudioClip bombDamagedClip;
    public GameObject playerDamaged;
    public AudioClip playerDamagedClip;
    public GameObject greenDamaged;
    public GameObject redDamaged;
    public GameObject damaged;
    public AudioClip damagedClip;
    public GameObject parry;
    public AudioClip parryClip;
    public GameObject block;
    public AudioClip blockClip;

    /// <summary>
    /// AudioSources on this GameObject in GetComponents order; index 0 and index 1 are both used,
    /// so AudioLevelUp needs at least two.
    /// </summary>
    AudioSource[] srcs;

    public AudioClip whooshClip;
    public AudioClip bowClip;
    public AudioClip gunClip;
    public AudioClip getItemClip;
    public AudioClip addItemClip;
    public AudioClip levelUpClip;
    public AudioClip breakToolClip;

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        playerUI = GameObject.Find("PlayerUI").GetComponent<Canvas>();
        hitText = GameObject.Find("HitTextObject");
        centerText = playerUI.gameObject.transform.Find("CenterText").GetComponent<Text>();
        centerTextUI = GameObject.Find("CenterTextUI").GetComponentInChildren<Text>();
        anim = playerUI.GetComponent<Animator>();
        animCenterTextUI = GameObject.Find("CenterTextUI").GetComponent<Animator>();
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        srcs = GetComponents<AudioSource>();
    }


    /// <summary>
    /// Converts a world point into screen coordinates and spawns a copy of the hit text object
    /// there under the player canvas, writing the string and color into its first child's Text; the
    /// copy is destroyed after 2 seconds. While the canvas is disabled, for example during CTUI,
    /// nothing is spawned.
    /// </summary>
    public void HitText(Vector3 pos, string s, Color color)
    {
        // UIがオンのときだけ

        if (playerUI.enabled)
        {
            // One unit is added to y so the text starts above the hit point rather than on it.
            Vector3 screenPoint = cam.WorldToScreenPoint(new Vector3(pos.x, pos.y + 1, pos.z));
            Quaternion rotation = Quaternion.Euler(0, 0, 0);
            GameObject t = Instantiate(hitText, screenPoint, rotation);
            // Parenting to the canvas is what makes the instantiated UI Text render as part of the
            // player UI.
            t.transform.SetParent(playerUI.transform);
            t.transform.GetChild(0).GetComponent<Text>().text = s;
            t.transform.GetChild(0).GetComponent<Text>().color = color;

            Destroy(t, 2f);
        }
    }

    public void CenterText(string s)
    {
        centerText.text = s;
        anim.SetTrigger("centerText");
    }

    /// <summary>
    /// Only the exact string "red" gives red; anything else, including the default empty string,
    /// resets the color to white.
    /// </summary>
    public void CenterTextUI(string s, string c = "")
    {
        if (c == "red") centerTextUI.color = Color.red;
        else centerTextUI.color = Color.white;
        StartCoroutine("CTUI", s);
    }
    /// <summary>
    /// Hides the player canvas for 2.5 seconds while the separate CenterTextUI animator plays, then
    /// shows it again. Each call runs its own coroutine, so an earlier call re-enables the canvas
    /// at its own 2.5-second mark.
    /// </summary>
    IEnumerator CTUI(string s)
    {
        playerUI.enabled = false;
        centerTextUI.text = s;
        animCenterTextUI.SetTrigger("centerText");
        yield return new WaitForSeconds(2.5f);
        playerUI.enabled = true;
    }

    /// <summary>
    /// Returns null when no prefab is assigned, so callers must check the result; otherwise the
    /// arrow destroys itself after 10 seconds. Bullet and Bomb follow the same pattern with 5
    /// seconds.
    /// </summary>
    public GameObject Arrow(Vector3 position, Quaternion rotation)
    {
        GameObject arrow_ = null;
        if (arrow != null)
        {
            arrow_ = Instantiate(arrow, position, rotation);
            Destroy(arrow_, 10);
        }
        return arrow_;
    }

    public GameObject Bullet(Vector3 position, Quaternion rotation)
    {
        GameObject bullet_ = null;
        if (bullet != null)
        {
            bullet_ = Instantiate(bullet, position, rotation);
            Destroy(bullet_, 5);
        }
        return bullet_;
    }

    public GameObject Bomb(Vector3 position, Quaternion rotation)
    {
        GameObject bomb_ = null;
        if (bomb != null)
        {
            bomb_ = Instantiate(bomb, position, rotation);
            Destroy(bomb_, 5);
        }
        return bomb_;
    }

    public void GunShot(Transform t)
    {
        if (gunShot != null)
        {
            // TransformPoint(0, 1, 1) places the shot one unit up and one unit forward in t's
            // local space, scaled by t's scale, so it appears in front of the shooter.
            GameObject shot = Instantiate(gunShot, t.TransformPoint(0f, 1f, 1f), t.rotation);

            Audio3D(shot, gunShotClip);
            Destroy(shot, 2);
        }
    }

    public void GunHit(Transform t)
    {
        if (gunHit != null)
        {
            GameObject hit = Instantiate(gunHit, t.transform.position, t.rotation);
            Audio3D(hit, gunHitClip);
            Destroy(hit, 2);
        }
    }

    public void HammerHit(Transform t)
    {
        if (hammerHit != null)
        {
            GameObject hit = Instantiate(hammerHit, t.transform.position, t.rotation);
            Audio3D(hit, hammerClip);
            Destroy(hit, 2);
        }
    }

    public void OnAnimal(Transform t)
    {
        if (hitAnimal != null)
        {
            GameObject hit = Instantiate(hitAnimal, t.transform.position, t.rotation);
            Audio3D(hit, hitAnimalClip );
            Destroy(hit, 2);
        }
    }

    /// <summary>
    /// GreenDamaged, RedDamaged and Damaged differ only in prefab; all three play damagedClip.
    /// </summary>
    public void GreenDamaged(Transform t)
    {
        if (greenDamaged != null)
        {
            GameObject damaged = Instantiate(greenDamaged, t.transform.position, t.rotation);
            Audio3D(damaged, damagedClip);

            Destroy(damaged, 2);
        }
    }
    public void RedDamaged(Transform t)
    {
        if (redDamaged != null)
        {
            GameObject damaged = Instantiate(redDamaged, t.transform.position, t.rotation);
            Audio3D(damaged, damagedClip);

            Destroy(damaged, 2);
        }
    }


    public void Damaged(Transform t)
    {
        if (damaged != null)
        {
            GameObject damaged_ = Instantiate(damaged, t.transform.position, t.rotation);
            Audio3D(damaged_, damagedClip);

            Destroy(damaged_, 2);
        }
    }

    public void Parry(Transform t)
    {
        if(parry != null)
        {
            GameObject parry_ = Instantiate(parry, t.transform.position, t.rotation);
            Audio3D(parry_, parryClip );
            Destroy(parry_, 2);
        }
    }

    public void Block(Transform t)
    {
        if (block != null)
        {
            GameObject block_ = Instantiate(block, t.transform.position, t.rotation);
            Audio3D(block_, blockClip);
            Destroy(block_, 2);
        }
    }

    public void PlayerDamaged(Transform t)
    {
        if (playerDamaged != null)
        {
            GameObject damaged = Instantiate(playerDamaged, t.transform.position, t.rotation);
            Audio3D(damaged, playerDamagedClip);
            Destroy(damaged, 2);
        }
    }

    public void BombDamaged(Vector3 pos)
    {
        if (bombDamaged != null)
        {
            // Euler(0, 0, 0) is the identity rotation, so the bomb effect ignores any orientation.
            GameObject damaged = Instantiate(bombDamaged, pos, Quaternion.Euler(0, 0, 0));
            Audio3D(damaged, bombDamagedClip);
            Destroy(damaged, 2);
        }
    }

    /// <summary>
    /// These audio wrappers spawn nothing; they play on the AudioSource already attached to t's
    /// GameObject.
    /// </summary>
    public void AudioWhoosh(Transform t)
    {
        Audio3D(t.gameObject,whooshClip);
    }

    public void AudioBow(Transform t)
    {
        Audio3D(t.gameObject, bowClip);
    }

    public void AudioGun(Transform t)
    {
        Audio3D(t.gameObject, gunClip);
    }

    public void AudioHammer(Transform t)
    {
        Audio3D(t.gameObject, hammerClip);

    }
    public void OpenDoor(Transform t)
    {
        Audio3D(t.gameObject, openDoor);
    }

    public void CloseDoor(Transform t)
    {
        Audio3D(t.gameObject, closeDoor);
    }


    /// <summary>
    /// Item sounds share srcs[0], so a new one replaces whatever clip is playing there.
    /// </summary>
    public void AudioGetItem()
    {
        srcs[0].clip = getItemClip;
        srcs[0].Play();
    }

    public void AudioAddItem()
    {
        srcs[0].clip = addItemClip;
        srcs[0].Play();
    }

    public void AudioLevelUp()
    {
        // Volume drops to 0.25 for the level-up clip; SetAudioDefault on index 1 restores it two
        // seconds later.
        srcs[1].volume = 0.25f;
        srcs[1].clip = levelUpClip;
        srcs[1].Play();
        StartCoroutine("SetAudioDefault", 1);
    }

    /// <summary>
    /// Same as Audio3D but with pitch fixed at 1; go must carry an AudioSource, and a null go is
    /// skipped.
    /// </summary>
    public void Audio3DNormal(GameObject go, AudioClip clip)
    {
        if (go != null)
        {
            AudioSource src = go.GetComponent<AudioSource>();

            src.clip = clip;
            src.pitch = 1;
              src.Play();
        }
    }


    public void Audio3D(GameObject go, AudioClip clip)
    {
        if (go != null)
        {
            AudioSource src = go.GetComponent<AudioSource>();

            src.clip = clip;
            // Random.Range with ints excludes the maximum, so the result is 8 to 11 and the pitch
            // is 0.8, 0.9, 1.0 or 1.1.
            src.pitch = Random.Range(8, 12) / 10.0f;

            src.Play();
        }
    }

    public void Audio2D(AudioClip clip)
    {
        srcs[0].clip = clip;

        srcs[0].Play();
    }

    /// <summary>
    /// Resets volume, pitch and looping on source i after 2 seconds, whatever clip it is playing.
    /// </summary>
    IEnumerator SetAudioDefault(int i)
    {
        yield return new WaitForSeconds(2);
        srcs[i].volume = 1;
        srcs[i].pitch = 1;
        srcs[i].loop = false;
    }


    public void BreakTool()
    {
        // Plays on the player's own AudioSource at normal pitch, so the player object must carry
        // one.
        Audio3DNormal(player, breakToolClip); 
    }
}
