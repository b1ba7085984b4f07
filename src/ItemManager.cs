/*
 * Spawns enemies, bonus items and a single gift at random spawn points on a timer while the player
 * is active. Each Update counts down swapOffset, and when it expires makes one spawn attempt per
 * entry of swapPointsMain before resetting the timer from the current game speed. Spawned objects
 * come from fixed pools and are reused: makeObj or the gift branch reparents an inactive pooled
 * object onto a random "SwapPointer"-tagged object and configures its ItemMovement so it restarts
 * its path.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemManager : MonoBehaviour
{
    [SerializeField]
    private GameObject player; 
    [SerializeField]
    private GameManager GameManager;

    [SerializeField]
    private GameObject[] enemies; 

    [SerializeField]
    private GameObject[] bonusItems; 

    [SerializeField]
    private GameObject[] swapPointsMain;

    [SerializeField]
    private GameObject giftItem;

    /// <summary>
    /// Seconds left before the next spawn wave; counted down in Update and recomputed after each
    /// wave.
    /// </summary>
    [SerializeField]
    private float swapOffset; 

    /// <summary>
    /// True once the countdown has expired; cleared again right after a wave spawns.
    /// </summary>
    private bool enemyIsOn;  

    /// <summary>
    /// Makes the tag search below happen once, on the first Update.
    /// </summary>
    private bool getSwapPointers;   

    private List<GameObject> swapPointsSubLocal = new List<GameObject>(); 

    private float initialGameSpeed; 
    private float initialSwapOffset; 

    private bool canGiftBonus = true; 

    /// <summary>
    /// Spawn locations found by tag; makeObj and the gift branch index into it at random, so it
    /// needs at least one entry before a wave runs.
    /// </summary>
    private GameObject[] swapPointsSub;

    void Start()
    {
        // Reference values for the interval formula in Update: at game speed 4 the interval is 1.5
        // seconds.
        initialSwapOffset = 1.5f; 
        initialGameSpeed = 4; 
    }

    void Update()
    {
        if (!getSwapPointers)
        {
            // Done in Update rather than Start, so the lookup happens after every object's Start
            // has run.
            swapPointsSub = GameObject.FindGameObjectsWithTag("SwapPointer");
            getSwapPointers = true; 
        }
        if (!enemyIsOn)
        {
            swapOffset -= Time.deltaTime;
            if(swapOffset < 0)
            {
                enemyIsOn = true; 
            }
        }
        // Waves wait while the player is inactive; the expired timer stays expired and the wave
        // fires once the player is back.
        if (enemyIsOn && player.gameObject.activeInHierarchy)
        {
            for(int i = 0; i < swapPointsMain.Length; i++)
            {
                // Integer roll from 0 to 99, redrawn for each main spawn point.
                int randomRoll = Random.Range(0, 100);
                if(GameManager.isSpell == false) 
                {
                    if(canGiftBonus == false)
                    {
                        makeObj(enemies);
                    }
                    else if (randomRoll <= 85)
                    {
                        // Rolls 0 to 85, 86 values out of 100, spawn an enemy.
                        makeObj(enemies);
                    }
                    else if (randomRoll > 15)
                    {
                        // Reached for rolls 86 to 99; a second roll picks a bonus for values 0 to
                        // 80 and tries the gift otherwise.
                        if (Random.Range(0, 100) <= 80)
                        {
                            makeObj(bonusItems);
                        }
                        else
                        {
                            // Only one gift exists, so while it is already out a bonus spawns
                            // instead.
                            if (!giftItem.activeInHierarchy)
                            {
                                int randomSP = Random.Range(0, swapPointsSub.Length);

                                giftItem.transform.position = swapPointsSub[randomSP].transform.position;
                                giftItem.transform.parent = swapPointsSub[randomSP].transform;

                                var giftMovement = giftItem.GetComponent<ItemMovement>();
                                giftMovement.enabled = true;
                                giftMovement.checkAwake = false;
                                // Speed is drawn within a factor of 1.3 of the current game speed,
                                // e.g. 3.08 to 5.2 at speed 4.
                                giftMovement.initialMoveSpeed = Random.Range(GameManager.gameSpeed / 1.3f, GameManager.gameSpeed * 1.3f);
                                giftItem.SetActive(true);
                            }
                            else
                            {
                                makeObj(bonusItems);
                            }
                        }
                    }
                }
                else if(GameManager.isSpell == true)
                {
                    // While a spell is active, rolls 0 to 50 give an enemy and 51 to 99 a bonus.
                    if (randomRoll <= 50)
                    {
                        makeObj(enemies);
                    }
                    else if (randomRoll > 50)
                    {
                        makeObj(bonusItems);
                    }
                }
            }
            var speedRatio = 1f / initialGameSpeed;
            var currentRatio = 1f / GameManager.gameSpeed;
            // This simplifies to initialSwapOffset times initialGameSpeed divided by gameSpeed, 6
            // / gameSpeed; at game speed 8 the next wave comes after 0.75 seconds.
            swapOffset = (currentRatio * initialSwapOffset) / speedRatio;  
            enemyIsOn = false; 
        }

    }

    /// <summary>
    /// Activates the first pooled object that is inactive and not in the player's upcomingBonuses,
    /// placing it at one random spawn point; if every object is busy nothing spawns.
    /// </summary>
    private void makeObj(GameObject[] obj)
    {
        int randomSP = Random.Range(0, swapPointsSub.Length);
        for (int j = 0; j < obj.Length; j++)
        {
            if (!obj[j].activeInHierarchy && !player.GetComponent<PlayerMovement>().upcomingBonuses.Contains(obj[j]))
            {
                obj[j].transform.parent = swapPointsSub[randomSP].transform;
                obj[j].transform.position = swapPointsSub[randomSP].transform.position;

                var itemMovement = obj[j].GetComponent<ItemMovement>();
                itemMovement.enabled = true;
                // Clearing checkAwake makes ItemMovement recompute its direction and end point
                // from the new position on its next Update.
                itemMovement.checkAwake = false;
                itemMovement.initialMoveSpeed = Random.Range(GameManager.gameSpeed / 1.3f, GameManager.gameSpeed * 1.3f);
                obj[j].SetActive(true);
                // Only one object is spawned per call.
                break;
            }
        }
    }

}
