/*
 * Drives the battle scene frame by frame through Game's host and checks movement, bat swings,
 * zombie spawning and chasing, level-ups, coins, the boss, damage, pause and the trial's end. It
 * checks these against the player's fields and against the event lines collected in Log. The
 * constructor loads the scene, runs one 0.02-second frame, and caches the Player component, the
 * player's tagged transform and the spawner. xUnit builds a new instance for each test, so each
 * test starts from a freshly loaded scene. Make places a prefab and steps a frame, and Count
 * counts the literal occurrences of a text in Log.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The battle scene: the player, the zombies, the coins, the boss, pause, game over and the trial's end.
public class BattleTests : Game
{
    readonly Player player;
    readonly Transform body;
    readonly SpawnManager spawn;

    public BattleTests()
    {
        Load("Scenes/SampleScene");
        // One frame (0.02 / 0.02 = 1 step) lets the loaded scene run before the lookups below.
        Run(0.02f);
        player = Find<Player>("Player");
        body = GameObject.FindWithTag("Player").transform;
        spawn = Find<SpawnManager>("SpawnManager");
    }

    // Leaves the player alone with what the test puts in the scene.
    void NoSpawns() => spawn.gameObject.SetActive(false);

    T Make<T>(GameObject prefab, float x, float z = 0f)
    {
        // The prefab is placed at (x, 0, z) with no rotation, and one frame runs before the test
        // acts on the returned component.
        T made = Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity).GetComponent<T>();
        Run(0.02f);
        return made;
    }

    /// <summary>
    /// Escaping makes the text match literally, so parentheses or dots in an event name are not
    /// read as pattern syntax.
    /// </summary>
    int Count(string text) => Regex.Matches(Log, Regex.Escape(text)).Count;

    [Fact]
    public void AxesMoveThePlayerFasterWithSpeedAndTheCameraFollows()
    {
        NoSpawns();
        // Half a second of input first lets any acceleration settle, so the next second measures
        // steady speed, expected between 3 and 8 units.
        Run(0.5f, "Horizontal=1");
        float x = body.position.x;
        Run(1f, "Horizontal=1");
        float normal = body.position.x - x;
        Assert.InRange(normal, 3f, 8f);

        // With speedTime above zero, the same second along -z must cover 1.5 times the normal
        // distance to two decimals; for example, a normal 5 units gives 7.5.
        player.speedTime = 60f;
        Run(0.5f, "Vertical=-1");
        float z = body.position.z;
        Run(1f, "Vertical=-1");
        Assert.Equal(1.5f, (z - body.position.z) / normal, 2);

        // After two idle seconds, the camera must be level with the player in x and 5 units behind
        // in z, within 0.1.
        Run(2f);
        Transform camera = GameObject.Find("Main Camera").transform;
        Assert.Equal(body.position.x, camera.position.x, 0.1f);
        Assert.Equal(body.position.z - 5f, camera.position.z, 0.1f);
    }

    [Fact]
    public void SwingsHurtAndKnockBackEnemiesAndTwoHitsKill()
    {
        NoSpawns();
        // The zombie stands 1.5 units to the player's +x side, and the bat object stays hidden
        // until a swing.
        EnemyBase zombie = Make<EnemyBase>(spawn.pfb, 1.5f);
        Assert.False(player.weaponObject.activeSelf);
        // Press holds Fire1 for one frame and releases it for one frame.
        Press("Fire1");
        Run(0.1f);
        Assert.True(player.weaponObject.activeSelf);
        Assert.Equal(1, Count("PlayOneShot Hit"));
        Run(0.1f);
        // Knockback carries the zombie from 1.5 past 3 within 0.2 seconds, yet one hit leaves it
        // alive.
        Assert.True(zombie.transform.position.x > 3f);
        Assert.False(zombie.isDead);
        // After 1.2 more seconds the swing has ended; a second swing kills the zombie and raises
        // the score and the kill counter text to 1.
        Run(1.2f);
        Assert.False(player.weaponObject.activeSelf);
        Press("Fire1");
        Run(0.6f);
        Assert.True(zombie.isDead);
        Assert.Equal(1, player.score);
        Assert.Contains("Kills:   1", Log);
        Run(3.6f);
        // Unity's bool conversion is false for a destroyed object, so this checks that the body is
        // removed 3.6 seconds after death.
        Assert.False(zombie);

        // With power, one hit kills.
        player.powerTime = 60f;
        zombie = Make<EnemyBase>(spawn.pfb, 1.5f);
        Press("Fire1");
        Run(0.1f);
        Assert.True(zombie.isDead);
        // Resetting power and waiting 1.2 seconds ends this swing before the next case.
        player.powerTime = 0f;
        Run(1.2f);

        // A knocked-back zombie passes the hit on to one it bumps, out of the bat's reach.
        zombie = Make<EnemyBase>(spawn.pfb, 1.5f);
        EnemyBase bumped = Make<EnemyBase>(spawn.pfb, 3f);
        // Counting from the current total isolates this swing, which must add two Hit sounds, one
        // for each zombie.
        int hits = Count("PlayOneShot Hit");
        Press("Fire1");
        Run(0.2f);
        Assert.Equal(hits + 2, Count("PlayOneShot Hit"));
        Assert.True(bumped.isInvincible);
    }

    [Fact]
    public void ZombiesAreToppedUpChaseHurtBounceAndGoWhenStuck()
    {
        // Invincibility keeps the player alive while the spawner runs freely.
        player.isInvincible = true;
        Transform zombies = GameObject.Find("EnemyRoot").transform;
        // Within 3.6 seconds EnemyRoot fills to 5, and every logged spawn point (x, z) lies 8
        // units from the origin.
        Run(3.6f);
        Assert.Equal(5, zombies.childCount);
        Assert.All(Regex.Matches(Log, @"Instantiate Zombie\(Clone\) (\S+) (\S+)"), m =>
            Assert.Equal(8f, new Vector3(float.Parse(m.Groups[1].Value), 0, float.Parse(m.Groups[2].Value)).magnitude));
        // At level 2 the count rises to 7 after 2.5 more seconds.
        player.level = 2;
        Run(2.5f);
        Assert.Equal(7, zombies.childCount);

        NoSpawns();
        while (zombies.childCount > 0) Object.DestroyImmediate(zombies.GetChild(0).gameObject);
        player.isInvincible = false;
        EnemyBase zombie = Make<EnemyBase>(spawn.pfb, 2f);
        // Waits up to 25 frames (0.5 s) for the zombie 2 units away to hit; hitpoint drops from 5
        // to 4 and the zombie switches to Knockback.
        for (int i = 0; i < 25 && player.hitpoint == 5; i++) Run(0.02f);
        Assert.Equal(4, player.hitpoint);
        Assert.Equal(EnemyBase.EnemyMode.Knockback, zombie.enemyMode);

        // Only five seconds stuck in a row count: stops with a move between them do not add up.
        Rigidbody pinned = zombie.GetComponent<Rigidbody>();
        // A kinematic body stops moving: 3 s stuck, 0.2 s free, then 3 s stuck leaves the zombie
        // alive; 2.2 s more makes 5.2 s stuck in a row, which kills it; 1.1 s later it is gone.
        pinned.isKinematic = true;
        Run(3f);
        pinned.isKinematic = false;
        Run(0.2f);
        pinned.isKinematic = true;
        Run(3f);
        Assert.False(zombie.isDead);
        Run(2.2f);
        Assert.True(zombie.isDead);
        Run(1.1f);
        Assert.False(zombie);
    }

    [Fact]
    public void KillsRaiseTheLevelAndCheer()
    {
        NoSpawns();
        // Score 9 plus this kill makes 10: the cheer texts and sound appear at once, a voice clip
        // follows within 0.7 s, and nextScore moves to 20.
        player.score = 9;
        // PutDamage(2) kills a fresh zombie in one call, as two swings do.
        Make<EnemyBase>(spawn.pfb, 5f).PutDamage(2);
        Assert.Contains("Text CheerEffectText: 10人斬り！", Log);
        Assert.Contains("Text CheerMessageText: たぶんわたし クリケットの才能がある！", Log);
        Assert.Contains("PlayOneShot Cheer ", Log);
        Run(0.7f);
        Assert.Contains("PlayOneShot CheerMes0", Log);
        Assert.Equal(20, player.nextScore);

        // Going from 14 to 15 does not reach 20, so the level stays 1; at level 18, a kill at
        // score 300 still leaves 18.
        player.score = 14;
        Make<EnemyBase>(spawn.pfb, 5f).PutDamage(2);
        Assert.Equal(1, player.level);
        player.score = 300;
        player.level = 18;
        Make<EnemyBase>(spawn.pfb, 5f).PutDamage(2);
        Assert.Equal(18, player.level);
    }

    [Fact]
    public void CoinsComeEvery15SecondsAwayFromTheLastPointsAndGiveTheirEffects()
    {
        player.isInvincible = true;
        Transform coins = GameObject.Find("ItemRoot").transform;
        // No coin appears at 14.9 seconds, one by 15.1 seconds, and a second by 45.1 seconds.
        Run(14.9f);
        Assert.Equal(0, coins.childCount);
        Run(0.2f);
        Assert.Equal(1, coins.childCount);
        Run(30f);
        Assert.Equal(2, coins.childCount);

        // Three direct ItemSpawn calls bring the total to five logged points; the four after the
        // first must all differ.
        for (int i = 0; i < 3; i++) spawn.ItemSpawn();
        string[] points = Regex.Matches(Log, @"Coin\(Clone\) (\S+ \S+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(5, points.Length);
        Assert.Equal(4, points.Skip(1).Distinct().Count());

        player.hitpoint = 3;
        player.speedTime = 150f;
        // One coin of each prefab drops on the player, so hitpoint goes from 3 to 5, speedTime and
        // powerTime reach the expected values, and the HUD shows them as whole numbers.
        foreach (GameObject coin in spawn.coinPfb) Make<Coin>(coin, body.position.x, body.position.z);
        Run(0.6f);
        Assert.Equal(5, player.hitpoint);
        Assert.Equal(178.4f, player.speedTime, 0.05f);
        Assert.Equal(59.4f, player.powerTime, 0.05f);
        Assert.Equal(3, Count("PlayOneShot Item"));
        Assert.Contains("PlayOneShot LifeUp", Log);
        Assert.Contains("PlayOneShot SpeedUp", Log);
        Assert.Contains("PlayOneShot PowerUp", Log);
        Assert.Contains("LIFE:5 Power: 59 Speed:178", Log);
    }

    [Fact]
    public void TheBossComesEvery90SecondsAndItsDeathBringsTheBattleMusicBack()
    {
        player.isInvincible = true;
        // The boss music has not started at 90 seconds but has by 91.1 seconds.
        Run(90f);
        Assert.DoesNotContain("Play BossBattle", Log);
        Run(1.1f);
        Assert.Contains("Play BossBattle", Log);
        Tale boss = GameObject.Find("bossRoot").GetComponentInChildren<Tale>();
        // Each of the first three 2-damage hits, 0.6 seconds apart, returns true and brings no
        // cheer; the fourth hit adds one kill and cheers.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(boss.PutDamage(2));
            Run(0.6f);
        }
        Assert.DoesNotContain("PlayOneShot Cheer", Log);
        int kills = player.score;
        boss.PutDamage(2);
        Assert.Equal(kills + 1, player.score);
        Assert.Contains("PlayOneShot Cheer", Log);
        Run(3.4f);
        // Searching only after the first BossBattle line ignores the NormalBattle line from scene
        // start; the battle music returns 3.4 to 3.6 seconds after the kill, once the boss is
        // gone.
        Assert.DoesNotContain("Play NormalBattle", Log.Substring(Log.IndexOf("BossBattle")));
        Run(0.2f);
        Assert.False(boss);
        Assert.Contains("Play NormalBattle", Log.Substring(Log.IndexOf("BossBattle")));
    }

    [Fact]
    public void DamageMakesThePlayerInvincibleAndNoLifeEndsTheGame()
    {
        NoSpawns();
        // One point of damage takes hitpoint from 5 to 4, with invincibility ending between 1.4
        // and 1.6 seconds later.
        player.PutDamage(1);
        Assert.Equal(4, player.hitpoint);
        Assert.True(player.isInvincible);
        Run(1.4f);
        Assert.True(player.isInvincible);
        Run(0.2f);
        Assert.False(player.isInvincible);

        player.hitpoint = 1;
        // At 1 hitpoint the next hit ends the game within 2.1 seconds: field of view becomes 25,
        // one of three death voices plays, and the game over text and music appear.
        player.PutDamage(1);
        Run(2.1f);
        Assert.True(player.isDead);
        Assert.Equal(25f, GameObject.Find("Main Camera").GetComponent<Camera>().fieldOfView);
        Assert.Matches("PlayOneShot (Dead|Okosanaide|Batarian)", Log);
        Assert.True(player.gameOverText.activeSelf);
        Assert.Contains("Play GameOver", Log);
        // Fire1 on the game over screen leads to the title load within 1.3 seconds.
        Run(0.02f, "Fire1");
        Run(1.3f);
        Assert.Contains("LoadScene Scenes/Title", Log);
    }

    [Fact]
    public void CancelPausesAndResumes()
    {
        // Cancel sets timeScale to 0, so the trial timer holds while frames run; a second Cancel
        // restores it, hides the cursor and plays the battle music a second time.
        Press("Cancel");
        Assert.Contains("Pause NormalBattle", Log);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Cursor.visible);
        float trial = player.trial_Timer;
        Run(1f);
        Assert.Equal(trial, player.trial_Timer);
        Press("Cancel");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Cursor.visible);
        Assert.Equal(2, Count("Play NormalBattle"));
    }

    [Fact]
    public void The180SecondTrialEnds()
    {
        player.isInvincible = true;
        // The trial end scene loads between 180 and 181.3 seconds.
        Run(180f);
        Assert.DoesNotContain("LoadScene Scenes/TrialEnd", Log);
        Run(1.3f);
        Assert.Contains("LoadScene Scenes/TrialEnd", Log);
    }

    [Fact]
    public void AnimationEventsChangeTheFaceAndTheBat()
    {
        // The animation event handlers are called directly: the face texture's name follows the
        // face type, and the bat tagged Weapon is hidden and shown again.
        Siono siono = body.GetComponent<Siono>();
        GameObject bat = GameObject.FindWithTag("Weapon");
        siono.OnCallChangeFace(Siono.FaceType.Surprise);
        Assert.Equal("Surprise", body.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial.GetTexture("_MainTex").name);
        siono.OnCallChangeBat(Siono.WeaponType.BatOff);
        Assert.False(bat.activeSelf);
        siono.OnCallChangeBat(Siono.WeaponType.BatOn);
        Assert.True(bat.activeSelf);
    }
}
