/*
 * Drives the player every frame: it keeps the sprite inside the camera view, reads keyboard and
 * first-touch input, and tests a circle around the player for enemies, bonuses and gifts, writing
 * score and spell flags into the shared GameManager. FixedUpdate pulls nearby bonus objects toward
 * the player, and Update's overlap test then collects them. Effect and sound objects are reused as
 * small pools: each pickup switches on one inactive entry, and it is switched off once its
 * animation or audio has finished. Movement stays off until SetCanMove is called, and the hit
 * animation replaces it while isHitted is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [SerializeField] private GameManager GameManager;

    [SerializeField] private GameObject shield;
    [SerializeField] private GameObject[] bonusEffect;
    [SerializeField] private AudioSource GiftFX;
    [SerializeField] private AudioSource gameOverSound;
    [SerializeField] private UnityEngine.Canvas mainUI;
    [SerializeField] private GameObject bonusTxt;
    [SerializeField] private LayerMask bonusMask;
    [SerializeField] private AnimationClip playerHitAnim;
    [SerializeField] private AudioSource mainMusicIntro;
    [SerializeField] private AudioSource mainMusicMain;

    /// <summary>
    /// Bonus objects caught by the pull radius; FixedUpdate adds them, moves them toward the
    /// player, and drops them once they are deactivated.
    /// </summary>
    [HideInInspector] public List<GameObject> upcomingBonuses = new List<GameObject>();

    [SerializeField] private List<GameObject> bonusSoundFX = new List<GameObject>();
    [SerializeField] private List<AudioClip> coinSounds = new List<AudioClip>();
    [SerializeField] private float turnSpeed = 100f;

    /// <summary>
    /// colliderSize is the radius of the pickup and hit test and bonusPullingSize the radius within
    /// which bonuses are pulled; moveSpeed sets both keyboard movement and the pull speed.
    /// </summary>
    [SerializeField] private float minBonus, maxBonus, colliderSize, moveSpeed, bonusPullingSize;

    Vector3 prevLoc = Vector3.zero;
    Vector3 moveDirection = Vector3.zero;

    private Animation anim;
    private Animation bonusAnim;
    private Renderer rend;
    /// <summary>
    /// Clamp limits for the player's centre, set in Start from the camera view inset by half the
    /// sprite size.
    /// </summary>
    private float minX, maxX, minY, maxY;
    private float recoveredTime = 3f;
    public bool isHitted;

    private bool canMove;
    private bool isShield;

    private void Awake() 
    {
        // Update skips Moving while this is false, so the player cannot move until SetCanMove is
        // called.
        canMove = false;
    }

    private void Start()
    {
        isHitted = false;

        rend = GetComponent<Renderer>();
        anim = GetComponent<Animation>();

        isShield = false;

        // The start animation plays only if this object starts within the first five seconds of
        // fixed time.
        if(Time.fixedTime < 5f) {
            anim.Play("PlayerStart");
        }

        var spriteSizeX = rend.bounds.size.x;
        var spriteSizeY = rend.bounds.size.y;

        var leftBottom = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
        var rightTop = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));

        // Insetting by half the sprite size keeps the whole sprite on screen; for example, a view
        // from -5 to 5 with a sprite 1 wide gives minX -4.5 and maxX 4.5.
        minX = leftBottom.x + spriteSizeX / 2;
        maxX = rightTop.x - spriteSizeX / 2;
        minY = leftBottom.y + spriteSizeY / 2;
        maxY = rightTop.y - spriteSizeY / 2;

        // This replaces any gameOverSound set in the Inspector with the AudioSource on this
        // object.
        gameOverSound = GetComponent<AudioSource>();
    }

    private void Update()
    {
        // Returns pooled pickup effects to the pool once their PlayerPick animation has ended.
        for (int i = 0; i < bonusEffect.Length; i++)
        {
            if (bonusEffect[i].activeInHierarchy && 
                !bonusEffect[i].GetComponent<Animation>().IsPlaying("PlayerPick"))
            {
                bonusEffect[i].SetActive(false);
            }
        }

        // Only one collider is returned, so at most one enemy, bonus or gift is handled per frame.
        var hit = Physics2D.OverlapCircle(transform.position, 
            colliderSize);

        if (hit != null)
        {
            if (hit.gameObject.tag == "Enemy" && !isShield)
            {
                isHitted = true;

                // Both music tracks are paused, and the game-over sound starts only if music was
                // playing, the sound is not already playing, and GameManager.musicOn is 0.
                if (mainMusicIntro.isPlaying || mainMusicMain.isPlaying)
                {
                    mainMusicIntro.Pause();
                    mainMusicMain.Pause();

                    if (!gameOverSound.isPlaying && GameManager.musicOn == 0)
                    {
                        gameOverSound.Play();
                    }
                }
            }
            else if (hit.gameObject.tag == "Bonus")
            {
                // Activates the first idle effect in the pool; if every effect is busy, none is
                // shown.
                for (int i = 0; i < bonusEffect.Length; i++)
                {
                    if (!bonusEffect[i].activeInHierarchy)
                    {
                        bonusEffect[i].SetActive(true);
                        break;
                    }
                }

                if (GameManager.soundOn == 0)
                {
                    // play sound fx 
                    for (int i = 0; i < bonusSoundFX.Count; i++)
                    {
                        if (!bonusSoundFX[i].activeInHierarchy)
                        {
                            bonusSoundFX[i].SetActive(true);
                            break;
                        }
                    }
                }

                // With minBonus 10 and maxBonus 20 the roll lies between 10 and 20, or between 20
                // and 40 under megaBonus; the cast truncates, so a roll of 27.8 adds 27 and the
                // popup shows the same 27.
                float ranBonus = UnityEngine.Random.Range(minBonus, maxBonus);

                if (GameManager.megaBonus)
                {
                    ranBonus = UnityEngine.Random.Range(maxBonus, maxBonus * 2);
                }

                GameManager.currentScore += (int)ranBonus;

                // The popup is placed at the player's screen position, under the main UI canvas.
                var show_pos = Camera.main.WorldToScreenPoint(transform.position);
                var scorePopup = Instantiate(bonusTxt, show_pos, Quaternion.identity, mainUI.transform);

                scorePopup.GetComponent<BonusTxt>().score = (int)ranBonus;

                scorePopup.gameObject.SetActive(true);
                // Deactivating the bonus also lets FixedUpdate drop it from upcomingBonuses.
                hit.gameObject.SetActive(false);
            }
            else if (hit.gameObject.tag == "Gift" && !GameManager.isSpell)
            {
                // This branch runs only while GameManager.isSpell is unset, and each gift grants
                // exactly one spell flag.
                for (int i = 0; i < bonusEffect.Length; i++)
                {
                    if (!bonusEffect[i].activeInHierarchy)
                    {
                        bonusEffect[i].SetActive(true);
                        break;
                    }
                }

                if (GameManager.soundOn == 0)
                {
                    GiftFX.Play();
                }

                GameManager.playerGifted = true;

                // Range(0, 100) gives 0 to 99: 0 to 30 (31 values) sets slowerSpell, 31 to 60 (30
                // values) sets armorSpell, and 61 to 99 (39 values) sets megaBonus.
                int random = UnityEngine.Random.Range(0, 100);

                if (random <= 30)
                {
                    GameManager.slowerSpell = true;
                }
                else if (random <= 60 && random > 30)
                {
                    GameManager.armorSpell = true;
                }
                else if (random > 60)
                {
                    GameManager.megaBonus = true;
                }

                hit.gameObject.SetActive(false);
            }
        }

        // The shield mirrors GameManager.armorSpell every frame; because this runs after the hit
        // test, a change first counts in the next frame's enemy check.
        if (GameManager.armorSpell)
        {
            isShield = true;
        }
        else
        {
            isShield = false;
        }

        if (isShield)
        {
            shield.gameObject.SetActive(true);
        }
        else 
        {
            shield.gameObject.SetActive(false);
        }

        // Once hit, the hit animation is replayed every frame and no input is read.
        if (isHitted)
        {
            anim.Play(playerHitAnim.name);
        }
        else if(canMove)
        {
            Moving();
        }

        // Returns bonus sound objects to the pool once their audio has stopped.
        for (int i = 0; i < bonusSoundFX.Count; i++)
        {
            if (bonusSoundFX[i].activeInHierarchy)
            {
                var audioSource = bonusSoundFX[i].GetComponent<AudioSource>();

                if (!audioSource.isPlaying)
                {
                    bonusSoundFX[i].SetActive(false);
                }
            }
        }
    }

    private void FixedUpdate() {
        // Walking the list backwards lets inactive entries be removed without skipping the entry
        // that follows them.
        if (upcomingBonuses.Count > 0) 
        {
            for (int i = upcomingBonuses.Count - 1; i >= 0; i--) 
            {
                if(upcomingBonuses[i].activeInHierarchy)
                {
                    // A pulled bonus has its ItemMovement disabled and is moved toward the player
                    // by moveSpeed times the fixed step at most, without overshooting.
                    upcomingBonuses[i].GetComponent<ItemMovement>().enabled = false;
                    upcomingBonuses[i].transform.position = Vector3.MoveTowards(upcomingBonuses[i].transform.position, this.transform.position, moveSpeed * Time.deltaTime);
                }
                else 
                {
                    upcomingBonuses.Remove(upcomingBonuses[i]);
                }
            }
        }

        // Each collider on bonusMask within bonusPullingSize is queued; the Contains check keeps
        // an object from being added twice across steps.
        var bonusesArounded = Physics2D.OverlapCircleAll(transform.position, bonusPullingSize, bonusMask.value);
            
        if (bonusesArounded.Length > 0) 
        {
            for (int i = 0; i < bonusesArounded.Length; i++) 
            {
                if (bonusesArounded[i] != null) 
                {
                    if(upcomingBonuses.Count > 0) 
                    {
                        if(!upcomingBonuses.Contains(bonusesArounded[i].gameObject)) 
                        {
                            upcomingBonuses.Add(bonusesArounded[i].gameObject);
                        }
                    }
                    else
                    {
                        upcomingBonuses.Add(bonusesArounded[i].gameObject);
                    }
                }
            }
        }
    }

    private void Moving()
    {
        if (Input.GetKey("a"))
        {
            // A and D move the player horizontally and W and S vertically; within each pair the
            // first key wins when both are held.
            transform.Translate(Vector2.right * moveSpeed * -1 * Time.deltaTime);
        }
        else if(Input.GetKey("d"))
        {
            transform.Translate(Vector2.right * moveSpeed * 1 * Time.deltaTime);
        }

        if (Input.GetKey("w"))
        {
            transform.Translate(Vector2.up * moveSpeed * 1 * Time.deltaTime);
        }
        else if (Input.GetKey("s"))
        {
            transform.Translate(Vector2.up * moveSpeed * -1 * Time.deltaTime);
        }

        if (Input.touchCount > 0 && !isHitted) 
        {
            // Only the first touch is read, and an axis moves only when its frame delta exceeds
            // 0.2 in either direction.
            Touch touch = Input.GetTouch(0);

            if(touch.deltaPosition.x > 0.2f || touch.deltaPosition.x < -0.2f)
            {
                // Multiplying Vector2.right by the delta keeps only its x part: a delta of (5,
                // 0.1) moves 5 times deltaTime along x and nothing along y, because 0.1 is below
                // the threshold.
                transform.Translate(Vector2.right * 1 * Time.deltaTime * touch.deltaPosition);
            }

            if(touch.deltaPosition.y > 0.2f || touch.deltaPosition.y < -0.2f)
            {
                transform.Translate(Vector2.up * touch.deltaPosition * 1 * Time.deltaTime);
            }
            
        }

        // Clamping after all input keeps the centre within the limits set in Start, and this also
        // sets z to 0.
        transform.position = new Vector3(
            Mathf.Clamp(transform.position.x, minX, maxX),
            Mathf.Clamp(transform.position.y, minY, maxY));
    }

    public void PlayerDestroy() 
    {
        gameObject.SetActive(false);
    }

    public void SetCanMove() 
    {
        // Nothing in this class sets canMove back to false.
        canMove = true;
    }

    private void OnDrawGizmos () {
        // Draws the hit radius in green and the pull radius in red in the editor.
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere (transform.position, colliderSize);

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere (transform.position, bonusPullingSize);
    } 

}
