/*
 * Each test replays Level 1 from a fresh start, or Level 2 once loaded, by feeding input lines to
 * Game.Play. It checks state through Game's static object handles and counts the lines printed to
 * the captured console, such as "sound: hit". Tests share static state, so they run one at a time.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static state: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's levels from their start, with input lines as a player types them
public class GameTests
{
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Output is redirected before Game.Start, so the start's own "loaded Level 1" is already
        // counted once.
        Console.SetOut(output);
        Game.Start();
    }

    /// <summary>
    /// The returned status line is dropped, and Game.Play prints nothing itself, so Count sees only
    /// what the game prints.
    /// </summary>
    static void Play(params string[] lines)
    {
        foreach (var line in lines)
        {
            Game.Play(line);
        }
    }

    /// <summary>
    /// Level2 runs one idle frame after the load, before the test's input.
    /// </summary>
    static void Level2()
    {
        SceneManager.LoadScene("Level 2");
        Play("1");
    }

    /// <summary>
    /// The text is escaped so it matches literally, and non-overlapping occurrences are counted.
    /// </summary>
    int Count(string printed) => Regex.Matches(output.ToString(), Regex.Escape(printed)).Count;

    static T Of<T>(GameObject owner) => owner.GetComponent<T>();
    static Vector3 Position => Game.player.transform.position;
    static Vector2 Velocity => Of<Rigidbody2D>(Game.player).velocity;
    static string Anim => Of<Animator>(Game.player).currentState;
    static float Health(GameObject owner) => Of<Slider>(owner).value;
    static bool FacesLeft(GameObject owner) => Of<SpriteRenderer>(owner).flipX;
    static int Collectibles => GameObject.FindGameObjectsWithTag("Collectible").Length;

    [Fact]
    public void RunSetsVelocityFacingAnimationAndFootsteps()
    {
        Play("10 right");
        Assert.Equal(7, Velocity.x);
        Assert.False(FacesLeft(Game.player));
        Assert.Equal("running", Anim);
        Assert.True(Count("sound: footstep") > 0);
        Play("10 left");
        Assert.Equal(-7, Velocity.x);
        Assert.True(FacesLeft(Game.player));
        Play("5");
        Assert.Equal("idle", Anim);
    }

    [Fact]
    public void JumpsFromTheGroundOnly()
    {
        Play("1 jump");
        // The first jump frame gives 14. A second jump in the air adds nothing, so gravity has
        // already lowered the velocity below 13, and only one jump sound plays.
        Assert.Equal(14, Velocity.y);
        Play("5");
        Assert.Equal("jumping", Anim);
        Play("1 jump");
        Assert.True(Velocity.y < 13);
        Assert.Equal(1, Count("sound: jump"));
        Play("25");
        Assert.Equal("falling", Anim);
    }

    [Fact]
    public void DashesWithControlThenCoolsDown()
    {
        Play("1 right ctrl");
        Assert.Equal(20, Velocity.x);
        Assert.Equal("dashing", Anim);
        Play("15 right");
        Assert.Equal(7, Velocity.x);
        // A dash inside the cooldown is ignored and the speed stays at 7. After 50 more frames, a
        // dash works again.
        Play("1 right ctrl");
        Assert.Equal(7, Velocity.x);
        Play("50 right", "1 right ctrl");
        Assert.Equal(20, Velocity.x);
    }

    [Fact]
    public void FacingReachesOtherClientsWhoseViewsIgnoreLocalKeys()
    {
        Level2();
        var targetX = Game.target.transform.position.x;
        // The remote copy's facing follows through serialization. The target stays still because
        // its view is not mine, so local keys do not drive it.
        Play("5 left");
        Assert.True(FacesLeft(Game.remote));
        Assert.Equal(targetX, Game.target.transform.position.x);
        Play("5 right");
        Assert.False(FacesLeft(Game.remote));
    }

    [Fact]
    public void AttacksHurtTheEnemyOnceDeadAndLockMovement()
    {
        // Turning left faces the enemy at x -2, and fire1 lowers its health from 100 to 80. During
        // the attack, 10 frames of "right" leave the player in place.
        Play("1 left", "1 fire1");
        Assert.Equal(80, Health(Game.target));
        Assert.Equal(1, Count("sound: hit"));
        Assert.Equal("player_attack 0", Anim);
        var x = Position.x;
        Play("10 right");
        Assert.Equal(x, Position.x);
        Play("30", "1 fire2");
        Assert.Equal(50, Health(Game.target));
        // A fire1 two frames into a jump is a jump attack, 50 - 25 = 25. Then fire2 takes 25 down
        // to 0, and the later fire1 brings no second death sound.
        Play("30", "1 jump", "2", "1 fire1");
        Assert.Equal("player_jumpattack", Anim);
        Assert.Equal(25, Health(Game.target));
        Play("50", "1 fire2", "30", "1 fire1");
        Assert.Equal(0, Health(Game.target));
        Assert.Equal(1, Count("sound: enemy death"));
    }

    [Fact]
    public void AttackMissesWithNothingInTheBoxAndWaitsForItsCooldown()
    {
        // The player starts facing right, away from the enemy, so the first attack misses. A fire1
        // 22 frames after a hit is still within the cooldown.
        Play("1 fire1");
        Assert.Equal(100, Health(Game.target));
        Assert.Equal(0, Count("sound: hit"));
        Play("30", "1 left", "1 fire1");
        Assert.Equal(80, Health(Game.target));
        Play("21", "1 fire1");
        Assert.Equal(80, Health(Game.target));
    }

    [Fact]
    public void AttacksHurtAnotherPlayerFromTheLocalPlayerOnly()
    {
        Level2();
        // Through the RPC, the hit lowers both copies of the other player, target and victim. The
        // attacker's own health stays 100.
        Play("1 left", "1 fire1");
        Assert.Equal(80, Health(Game.target));
        Assert.Equal(80, Health(Game.victim));
        Assert.Equal(100, Health(Game.player));
    }

    [Fact]
    public void TrapHurtsThenFlashesWithoutFurtherDamage()
    {
        // The trap at x 4 deals 20. While invincible, the player flashes (alpha 0.5) and takes no
        // more damage; once that ends, standing in the trap deals another 20.
        Play("23 right");
        Assert.Equal(80, Health(Game.player));
        Assert.Equal("player_hurt", Anim);
        Assert.Equal(1, Count("sound: player hurt"));
        Play("5");
        Assert.Equal(0.5f, Of<SpriteRenderer>(Game.player).color.a);
        Play("20");
        Assert.Equal(80, Health(Game.player));
        Play("30");
        Assert.Equal(60, Health(Game.player));
    }

    [Fact]
    public void DeathAtZeroHappensOnceAndRestartsTheLevelAtTheClipsEnd()
    {
        // Standing in the trap hits again after each invincibility period until health reaches 0.
        // After the 1 s death clip, the level reloads with a new player at 100.
        Play("23 right", "230");
        Assert.Equal(0, Health(Game.player));
        Assert.Equal("player_death", Anim);
        Assert.Equal(RigidbodyType2D.Static, Of<Rigidbody2D>(Game.player).bodyType);
        Assert.Equal(1, Count("loaded Level 1"));
        Play("60");
        Assert.Equal(2, Count("loaded Level 1"));
        Assert.Equal(1, Count("sound: player death"));
        Assert.Equal(100, Health(Game.player));
    }

    [Fact]
    public void CollectingAddsTwentyUpToTheMaximum()
    {
        // The pickup at x 2 cannot raise health above 100. After the trap drops it to 80, the
        // pickup at x 6 restores it to 100.
        Play("15 right");
        Assert.Equal(100, Health(Game.player));
        Assert.Equal(1, Collectibles);
        Play("30 right");
        Assert.Equal(1, Count("sound: player hurt"));
        Assert.Equal(100, Health(Game.player));
        Assert.Equal(0, Collectibles);
        Assert.Equal(2, Count("sound: collect"));
    }

    [Fact]
    public void DeathZoneKillsThePlayer()
    {
        // Running right off the ground's edge at x 12 drops the player into the death zone below
        // the gap.
        Play("90 right", "40");
        Assert.Equal("player_death", Anim);
        Assert.Equal(RigidbodyType2D.Static, Of<Rigidbody2D>(Game.player).bodyType);
    }

    [Fact]
    public void FinishLoadsTheNextLevelTwoSecondsLaterOnce()
    {
        Play("60 left jump", "20 right", "20 left", "40");
        Assert.Equal(1, Count("sound: finish"));
        Assert.Equal("Level 1", SceneManager.GetActiveScene().name);
        Play("20");
        Assert.Equal("Level 2", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Count("loaded Level 2"));
    }

    [Fact]
    public void PlatformCyclesItsWaypoints()
    {
        Play("196");
        Assert.Equal(21, Game.platform.transform.position.x, 0.2);
        Play("196");
        Assert.Equal(13, Game.platform.transform.position.x, 0.2);
        Play("196");
        Assert.Equal(21, Game.platform.transform.position.x, 0.2);
    }

    [Fact]
    public void StickyPlatformCarriesThePlayerAndLetsGo()
    {
        Play("60 right", "310", "35 right", "1");
        Assert.Equal(Game.platform.transform, Game.player.transform.parent);
        var x = Position.x;
        Play("170");
        Assert.True(Position.x > x + 5);
        Play("20 right");
        Assert.Null(Game.player.transform.parent);
        Assert.Equal(0.5f, Position.y, 0.01);
    }

    [Fact]
    public void SpawnerAddsCollectiblesUntilThereAreMoreThanFive()
    {
        // A client that is not the master spawns nothing. The master adds collectibles until there
        // are six.
        PhotonNetwork.IsMasterClient = false; // another client of the room: the master client spawns
        Play("300");
        Assert.Equal(2, Collectibles);
        PhotonNetwork.IsMasterClient = true;
        Play("300");
        Assert.Equal(3, Collectibles);
        Play("1200");
        Assert.Equal(6, Collectibles);
    }

    [Fact]
    public void CameraFollowsThePlayerWhoseViewIsMine()
    {
        Level2();
        Play("10 right");
        var camera = Game.camera.transform.position;
        // The camera copies the player's x and y and keeps z at -10.
        Assert.Equal((Position.x, Position.y, -10f), (camera.x, camera.y, camera.z));
    }

    [Fact]
    public void EscapePausesMovementJumpsAndAttacksUntilPressedAgain()
    {
        // While paused, movement, jumps and attacks do nothing, and the velocity stays 0. A second
        // esc resumes play.
        Play("1 left", "1 esc");
        Assert.True(PauseMenu.GameIsPaused);
        Assert.Equal(0, Time.timeScale);
        var position = Position;
        Play("10 right", "1 jump", "1 fire1");
        Assert.Equal(position, Position);
        Assert.Equal(0, Velocity.y);
        Assert.Equal(100, Health(Game.target));
        Play("1 esc", "10 right");
        Assert.False(PauseMenu.GameIsPaused);
        Assert.True(Position.x > position.x);
    }
}
