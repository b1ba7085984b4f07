using UnityEngine;

/// <summary>
/// Holds the game's state. Runs the spell that a gift starts, raises the game speed while the
/// player is alive, and reports the score once the player is gone.
/// </summary>
public class GameManager : MonoBehaviour
{
    public bool isSpell, slowerSpell, armorSpell, megaBonus, playerGifted;

    public float gameSpeed = 4;

    public int currentScore;

    // 0 means on.
    public int musicOn, soundOn;

    [SerializeField] private GameObject player;
    [SerializeField] private float spellDuration;
    // Game speed added per second.
    [SerializeField] private float speedIncrease;
    [SerializeField] private string leaderboardId;

    private float spellEndTime;
    private bool scoreReported;

    void Update()
    {
        // PlayerMovement sets playerGifted and one spell flag when the gift is taken.
        if (playerGifted && !isSpell)
        {
            isSpell = true;
            spellEndTime = Time.time + spellDuration;
        }
        else if (isSpell && Time.time >= spellEndTime)
        {
            isSpell = false;
            playerGifted = false;
            slowerSpell = false;
            armorSpell = false;
            megaBonus = false;
        }

        if (player.activeInHierarchy)
        {
            gameSpeed += speedIncrease * Time.deltaTime;
        }
        else if (!scoreReported)
        {
            // PlayerMovement.PlayerDestroy hides the player at the end of the hit animation.
            PlayGames.AddScoreToLeaderboard(leaderboardId, currentScore);
            scoreReported = true;
        }
    }
}
