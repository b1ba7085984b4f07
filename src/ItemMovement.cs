/*
 * Moves a spawned item across the screen in a straight line to the position mirrored through the
 * origin, then deactivates it so ItemManager can reuse it. The axis comes from which coordinate of
 * the spawn point's parent is zero, and the speed is set again each frame from the item's tag and
 * the GameManager spell flags. Enemy trails are rescaled to the current speed and allowed to fade
 * before the enemy disappears.
 */
using UnityEngine;

public class ItemMovement : MonoBehaviour
{
    /// <summary>
    /// Set by ItemManager on each spawn; enemies and bonuses move at this speed when no spell
    /// changes it.
    /// </summary>
    public float initialMoveSpeed; 

    [SerializeField]
    private PlayerMovement playerMovement; 
    [SerializeField]
    private GameManager GameManager;
    [SerializeField]
    private ParticleSystem trail;

    /// <summary>
    /// ItemManager sets this false on spawn so the next Update reinitialises the path.
    /// </summary>
    [HideInInspector]
    public bool checkAwake; 
    [HideInInspector]
    public bool deActivate;
    [HideInInspector]
    public bool hitted; 

    private Vector2 endPos;
    private bool endReached;

    /// <summary>
    /// Time at the last frame the item was still moving; used to keep an enemy alive for a short
    /// fade.
    /// </summary>
    private float timeWhenEndReached;
    private float moveSpeed;
    private float direction;

    private float initialLifeTime; 

    private void Start()
    {
        // Kept so ChangeParticleSpeed can scale the trail relative to the spawn speed.
        initialLifeTime = trail.startLifetime; 
    }
    private void Update()
    {
        // Speeding up trail when game is fasten. 
        if(gameObject.tag == "Enemy")
        {
            ChangeParticleSpeed();
        }

        if (!checkAwake)
        {
            endReached = false;
            // Requires the item to sit two levels below a parent; a spawn point whose parent lies
            // on y = 0 moves the item horizontally, and one on x = 0 moves it vertically.
            if (transform.parent.transform.parent.position.y == 0) 
            {
                direction = 0;
            }
            else if (transform.parent.transform.parent.position.x == 0) 
            {
                direction = 1;
            }
            // Mirrors through the origin, e.g. a spawn at (5, 2) on a horizontal path ends at x =
            // -5, keeping y = 2.
            endPos = new Vector2(transform.position.x * -1, transform.position.y * -1);          
            checkAwake = true; 
        }
        else if(direction == 0 && hitted == false)
        {
            transform.position = Vector2.MoveTowards(transform.position, new Vector2(endPos.x, transform.position.y), moveSpeed * Time.deltaTime);
            if(transform.position.x == endPos.x)
            {
                endReached = true; 
            }
        }
        else if(direction == 1 && hitted == false)
        {
            transform.position = Vector2.MoveTowards(transform.position, new Vector2(transform.position.x, endPos.y), moveSpeed * Time.deltaTime);
            if (transform.position.y == endPos.y)
            {
                endReached = true;
            }
        }
        // While the player is hit, speed is forced to 0 so items freeze; otherwise SpellOn
        // restores the speed every frame.
        if(playerMovement.isHitted == false)
        {
            SpellOn();
        }
        else
        {
            moveSpeed = 0; 
        }


        if(endReached) {
            if(gameObject.tag == "Enemy") {
                var main = trail.main; 
                main.loop = false;

                // The enemy stays for 1.2 seconds after reaching its end so its non-looping trail
                // can die out; other tags vanish at once.
                if(Time.fixedTime - timeWhenEndReached > 1.2f) {
                    gameObject.SetActive(false);
                }
            }else {
                gameObject.SetActive(false);
            }
        }else {
            if(gameObject.tag == "Enemy") {
                var main = trail.main;
                main.loop = true; 
            }
            timeWhenEndReached = Time.fixedTime; //To calculate how long has been around in other side of camera
        }
    }
    void SpellOn()
    {
        if(gameObject.tag == "Enemy")
        {
            // SPELL: Enemy moves slower 
            if (GameManager.slowerSpell == true)
            {
                // The slow spell uses a fixed speed of 2 regardless of the spawn speed.
                moveSpeed = 2;
            }
            else
            {
                moveSpeed = initialMoveSpeed;
            }
        }else if(gameObject.tag == "Gift") {
            if(moveSpeed != 7) {
                // Gifts always move at 7, ignoring initialMoveSpeed.
                moveSpeed = 7; 
            }
        }else if(gameObject.tag == "Bonus")
        {
            // SPELL: 50% increase in size 
            if (GameManager.megaBonus == true)
            {
                transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            }
            else
            {
                transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }

        if(gameObject.tag == "Bonus")
        {
            // Bonuses only change in size with the spell; their speed stays at the spawn value.
            moveSpeed = initialMoveSpeed;
        }
    }

    void ChangeParticleSpeed()
    {
        var speedRatio = 1f / initialMoveSpeed;
        var currentRatio = 1f / moveSpeed;

        var main = trail.main;
        var em = trail.emission;

        // Lifetime scales by initialMoveSpeed over moveSpeed: spawned at 4 and slowed to 2, a 1
        // second trail lasts 2 seconds.
        main.startLifetime = (currentRatio * initialLifeTime) / speedRatio;
        // Emission grows with speed, e.g. 8 particles per second at speed 4.
        em.rateOverTime = moveSpeed * 2;
    }
}
