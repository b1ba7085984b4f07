/*
 * Runs the game in process through Program's static Open and Run and checks it frame by frame:
 * scene loading, swap pointer layout, wave timing, item movement, input, bonuses, gifts, spells,
 * enemy hits and sound settings. The tests read and set Program's shared static objects directly.
 * xUnit builds a new instance for each test, so the constructor captures console output and calls
 * Open before every test. Tests that follow single items disable itemManager and place the items
 * with Send or Touch, so no wave interferes. The timings assume 50 frames per second: 50 frames
 * move a speed-4 bonus by 4 units.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Program;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test opens scene 0 as the example does, which loads the game scene.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Collects everything written to the console, including the stub Debug.Log, so tests can
    /// search the game's printed lines such as the Play Games ones.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        Console.SetOut(output);
        Open(1);
    }

    private static Vector3 Position(GameObject target) => target.transform.position;

    private static GameObject Pointer(float x, float y)
    {
        // First throws if no pointer lies within 0.01 of (x, y); the tolerance lets a rounded
        // coordinate such as -8.89 find its pointer.
        return GameObject.FindGameObjectsWithTag("SwapPointer")
            .First(p => Math.Abs(Position(p).x - x) < 0.01f && Math.Abs(Position(p).y - y) < 0.01f);
    }

    // Sends the item from the pointer as ItemManager does.
    private static void Send(GameObject item, GameObject pointer, float speed)
    {
        item.transform.parent = pointer.transform;
        item.transform.position = Position(pointer);
        var movement = item.GetComponent<ItemMovement>();
        movement.enabled = true;
        movement.checkAwake = false;
        movement.initialMoveSpeed = speed;
        // Activation comes last, after the parent, position, checkAwake and speed are already set.
        item.SetActive(true);
    }

    // A still item on the player, off the centre so that it is not at its own end.
    private static void Touch(GameObject item)
    {
        // The pointer only supplies a parent and an enabled ItemMovement; speed 0 keeps the item
        // where the next line puts it, 0.3 above the player.
        Send(item, Pointer(7, 5), 0);
        item.transform.position = Position(player) + new Vector3(0, 0.3f);
    }

    private static GameObject[] ActiveItems() => enemies.Concat(bonuses).Append(gift).Where(i => i.activeSelf).ToArray();

    [Fact]
    public void OpeningSceneZeroLoadsTheGameAndSignsIn()
    {
        Assert.True(player.activeInHierarchy);
        // Every object tagged Untagged is checked, so no LevelLoader may remain once the game
        // scene is up.
        Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Untagged"), o => o.GetComponent<LevelLoader>() != null);
        Assert.Contains("Play Games: signed in", output.ToString());
    }

    [Fact]
    public void SwapPointersLieAlongEachEdgeInsideTheView()
    {
        foreach (var manager in swapPoints)
        {
            var edge = Position(manager.gameObject);
            var pointers = GameObject.FindGameObjectsWithTag("SwapPointer").Where(p => p.transform.parent == manager.transform).Select(Position).ToList();
            // Direction 0 gives a horizontal row of 15 pointers sharing the edge's y exactly, with
            // x inside ±8.8; any other direction gives 9 sharing its x, with y inside ±5.
            if (manager.SwapPointDirection == 0)
            {
                Assert.Equal(15, pointers.Count);
                Assert.All(pointers, p => Assert.True(p.y == edge.y && Math.Abs(p.x) < 8.8f));
            }
            else
            {
                Assert.Equal(9, pointers.Count);
                Assert.All(pointers, p => Assert.True(p.x == edge.x && Math.Abs(p.y) < 5));
            }
        }
    }

    [Fact]
    public void WavesStartAtPointersAfterTheFirstWaitAndComeSoonerAsTheGameSpeedsUp()
    {
        // swapOffset is private, so reflection reads it; GetField returns null if no field has
        // that name.
        var swapOffset = typeof(ItemManager).GetField("swapOffset", BindingFlags.Instance | BindingFlags.NonPublic);
        // The first wave appears between frames 96 and 100: none after 95, some after 100.
        Run(95);
        Assert.Empty(ActiveItems());

        Run(5);
        Assert.NotEmpty(ActiveItems());
        Assert.All(ActiveItems(), i => Assert.Equal(Position(i.transform.parent.gameObject), Position(i)));
        Assert.Equal(6 / gameManager.gameSpeed, (float)swapOffset.GetValue(itemManager), 3);

        // The wait that the next wave sets.
        gameManager.gameSpeed = 8;
        // The loop runs one frame at a time until swapOffset rises above its last value; with
        // gameSpeed 8 the wait is 6 / 8 = 0.75, and the lower bound 0.74 allows gameSpeed to grow
        // to about 8.11 (6 / 0.74) by then.
        float last, wait = (float)swapOffset.GetValue(itemManager);
        do
        {
            last = wait;
            Run(1);
            wait = (float)swapOffset.GetValue(itemManager);
        }
        while (wait <= last);
        Assert.Equal(6 / gameManager.gameSpeed, wait, 3);
        Assert.InRange(wait, 0.74f, 0.75f);
    }

    [Fact]
    public void NoGiftComesDuringASpell()
    {
        // Seed 3 rolls for a gift within this time.
        Open(3);
        // As taking a gift does; the armor keeps the player alive.
        gameManager.playerGifted = true;
        gameManager.armorSpell = true;
        // The gift is checked after every one of the 390 frames (7.8 s), not only at the end.
        for (int frame = 0; frame < 390; frame++)
        {
            Run(1);
            Assert.False(gift.activeSelf);
        }
        Assert.True(gameManager.isSpell);
        // Bonuses still arrive, so waves go on during the spell and only the gift is held back.
        Assert.Contains(bonuses, b => b.activeSelf);
    }

    [Fact]
    public void ItemsCrossToTheOppositeEdgeThenGoInactive()
    {
        itemManager.enabled = false;
        Send(enemies[0], Pointer(7, 5), 4);
        Send(bonuses[0], Pointer(-8.89f, 4), 4);
        // The enemy crosses 10 units at 4 per second in 2.5 s, 125 frames; MoveTowards lands
        // exactly on the target, so the exact comparison holds after 130.
        Run(130);
        Assert.Equal(new Vector3(7, -5), Position(enemies[0]));

        // An enemy stays 1.2 s so that its trail can fade; a bonus goes at the end.
        Run(65);
        // By frame 195 the enemy has waited 70 frames, past 1.2 s (60 frames), while the bonus,
        // crossing 17.78 units at 4 per second, needs about 222 frames and is still moving; by
        // frame 225 it has arrived.
        Assert.False(enemies[0].activeSelf);
        Assert.True(bonuses[0].activeSelf);
        Run(30);
        Assert.False(bonuses[0].activeSelf);
    }

    [Fact]
    public void SlowerSpellHoldsEnemiesAtTwoAndMegaBonusGrowsBonuses()
    {
        itemManager.enabled = false;
        gameManager.slowerSpell = true;
        gameManager.megaBonus = true;
        Send(enemies[0], Pointer(7, 5), 4);
        Send(bonuses[0], Pointer(-8.89f, 4), 4);
        Run(2);
        var enemyStart = Position(enemies[0]);
        var bonusStart = Position(bonuses[0]);

        // Over these 50 frames (1 s) the slowed enemy covers 2 units though sent at 4, while the
        // bonus keeps its full 4 per second.
        Run(50);
        Assert.Equal(enemyStart.y - 2, Position(enemies[0]).y, 3);
        Assert.Equal(bonusStart.x + 4, Position(bonuses[0]).x, 3);
        Assert.Equal(1.5f, bonuses[0].transform.localScale.x);

        // The scale follows megaBonus while the bonus moves, not only when it was sent.
        gameManager.megaBonus = false;
        Run(1);
        Assert.Equal(1f, bonuses[0].transform.localScale.x);
    }

    [Fact]
    public void KeysMoveThePlayerOnlyAfterTheIntroAndInsideTheView()
    {
        itemManager.enabled = false;
        // Keys do nothing for at least the first 40 frames, yet work by frame 60, so the intro
        // ends between 0.8 s and 1.2 s.
        Run(40, "d");
        Assert.Equal(Vector3.zero, Position(player));

        Run(20);
        // 10 frames of w move the player 1 unit up, 5 units per second.
        Run(10, "w");
        Assert.Equal(1f, Position(player).y, 3);

        // Holding a and s for 4 s drives the player into the bottom-left corner, held 0.5 inside
        // the view: 16 / 9 × 5 ≈ 8.89, so x ≈ -8.39, and y = -5 + 0.5 = -4.5.
        Run(200, "as");
        Assert.Equal(new Vector3(-16f / 9f * 5 + 0.5f, -4.5f), Position(player));
    }

    [Fact]
    public void ATouchDragMovesThePlayerButNotWithinPointTwo()
    {
        itemManager.enabled = false;
        Run(60);
        // Each axis of this drag is exactly 0.2, which still leaves the player at the origin.
        Run(10, "", new Vector2(0.2f, -0.2f));
        Assert.Equal(Vector3.zero, Position(player));

        // The drag (20, -10) leaves the player at (4, -2), a fifth of it on each axis.
        Run(10, "", new Vector2(20, -10));
        Assert.Equal(4f, Position(player).x, 3);
        Assert.Equal(-2f, Position(player).y, 3);
    }

    [Fact]
    public void ABonusAddsThePopupsNumberAndThePopupRemovesItself()
    {
        itemManager.enabled = false;
        Touch(bonuses[0]);
        Run(2);
        Assert.False(bonuses[0].activeSelf);
        Assert.InRange(gameManager.currentScore, 5, 10);
        // The popup shows the whole score, which relies on the score being 0 after Open; Single
        // fails unless exactly one popup exists.
        Assert.Equal("+" + gameManager.currentScore, GameObject.FindGameObjectsWithTag("Popup").Single().GetComponent<UnityEngine.UI.Text>().text);
        Assert.Contains(coinSounds, s => s.GetComponent<AudioSource>().isPlaying);
        Assert.Contains(bonusEffects, e => e.activeSelf);

        Run(50);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Popup"));
        Assert.DoesNotContain(coinSounds.Concat(bonusEffects), o => o.activeSelf);
    }

    [Fact]
    public void ABonusInsideThePullingRadiusIsPulledIn()
    {
        itemManager.enabled = false;
        // Its path passes the player 1 apart, out of reach unless pulled.
        Send(bonuses[0], Pointer(1, 5), 4);
        // 100 frames, 2 s, cover 8 units, enough to pass the player on the way down from y = 5.
        Run(100);
        Assert.False(bonuses[0].activeSelf);
        Assert.True(gameManager.currentScore > 0);

        // A listed bonus that goes inactive does not hold up the one after it.
        Send(bonuses[1], Pointer(7, 5), 0);
        Send(bonuses[2], Pointer(7, 5), 0);
        // Both sit 1.5 from the player with speed 0, so any change in x comes from the pull alone.
        bonuses[1].transform.position = new Vector3(1.5f, 0);
        bonuses[2].transform.position = new Vector3(-1.5f, 0);
        Run(1);
        bonuses[1].SetActive(false);
        Run(1);
        Assert.Equal(-1.4f, Position(bonuses[2]).x, 3);
    }

    [Fact]
    public void AGiftCastsOneSpellForTheSetTime()
    {
        itemManager.enabled = false;
        Touch(gift);
        Run(2);
        Assert.False(gift.activeSelf);
        Assert.True(giftSound.isPlaying);
        Assert.True(gameManager.isSpell);
        // Assert.Single with true counts the flags equal to true, so exactly one of the three
        // spells is on.
        Assert.Single(new[] { gameManager.slowerSpell, gameManager.armorSpell, gameManager.megaBonus }, true);

        // The spell is still on 392 frames after the touch and over by 412, so it lasts about 8 s.
        Run(390);
        Assert.True(gameManager.isSpell);
        Run(20);
        Assert.False(gameManager.isSpell || gameManager.slowerSpell || gameManager.armorSpell || gameManager.megaBonus);

        // A second gift casts again once the first spell is over.
        Touch(gift);
        Run(2);
        Assert.True(gameManager.isSpell);
    }

    [Fact]
    public void WithArmorTheShieldShowsAndAnEnemyPassesHarmlessly()
    {
        itemManager.enabled = false;
        gameManager.playerGifted = true;
        gameManager.armorSpell = true;
        // This enemy's path runs down x = 0, through the player at the origin.
        Send(enemies[0], Pointer(0, 5), 4);
        Run(200);
        Assert.True(shield.activeSelf);
        Assert.True(player.activeSelf);
        Assert.False(player.GetComponent<PlayerMovement>().isHitted);

        // 450 frames in all, 9 s, outlast the roughly 8 s spell seen in
        // AGiftCastsOneSpellForTheSetTime.
        Run(250);
        Assert.False(shield.activeSelf);
    }

    [Fact]
    public void AnEnemyHitEndsTheGameAndReportsTheScoreOnce()
    {
        // 130 frames is past the first wave, so some items are moving when the hit comes.
        Run(130);
        var moving = ActiveItems();
        gameManager.currentScore = 42;
        Touch(enemies[9]);
        Run(1);
        Assert.False(musicIntro.isPlaying || musicMain.isPlaying);
        Assert.True(player.GetComponent<AudioSource>().isPlaying);

        // Items freeze where they are for the next 49 frames, and the player hides 50 to 60 frames
        // after the hit.
        var positions = moving.Select(Position).ToArray();
        Run(49);
        Assert.Equal(positions, moving.Select(Position));
        Assert.True(player.activeSelf);

        Run(10);
        Assert.False(player.activeSelf);
        var speed = gameManager.gameSpeed;
        var active = ActiveItems();
        // 300 more frames bring no new wave and no rise in gameSpeed, and the score line is
        // printed once, not every frame.
        Run(300);
        Assert.Equal(active, ActiveItems());
        Assert.Equal(speed, gameManager.gameSpeed);
        Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("Play Games: score 42 reported to leaderboard"));
    }

    [Fact]
    public void WithSoundOffNoCoinGiftOrGameOverSoundPlays()
    {
        itemManager.enabled = false;
        // The test treats 1 in soundOn and musicOn as off.
        gameManager.soundOn = 1;
        gameManager.musicOn = 1;
        Touch(bonuses[0]);
        Run(1);
        Assert.True(gameManager.currentScore > 0);
        Assert.DoesNotContain(coinSounds, s => s.activeSelf);

        Touch(gift);
        Run(1);
        Assert.True(gameManager.isSpell);
        Assert.False(giftSound.isPlaying);

        // 410 frames let the gift's random spell run its course, so that an armor spell does not
        // keep the enemy from hitting.
        Run(410);
        Touch(enemies[0]);
        Run(1);
        Assert.True(player.GetComponent<PlayerMovement>().isHitted);
        Assert.False(player.GetComponent<AudioSource>().isPlaying);
    }
}
