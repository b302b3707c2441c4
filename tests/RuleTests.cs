// The rules and branches the jobs rest on.
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class RuleTests
{
    [Theory]
    [InlineData("HB Head", 50f, 20f)]
    [InlineData("HB Body", 25f, 10f)]
    [InlineData("HB Left Arm", 18.75f, 5f)]
    [InlineData("HB Right Arm", 18.75f, 5f)]
    [InlineData("HB Left Leg", 18.75f, 5f)]
    [InlineData("HB Right Leg", 18.75f, 5f)]
    public void Shot_DamagesByItsHitboxMultiplier_AndAddsHitPointsOnlyWhileTheFarmerLives(string hitbox, float damage, float points)
    {
        Game(quiet: true);
        PickUpGun();
        FarmerType1 farmer = Farmers.Single();
        BoxCollider[] boxes = farmer.GetComponentsInChildren<BoxCollider>();
        // Only the named hitbox stays enabled, and the stub's Physics skips disabled colliders, so
        // the shot can hit nothing else.
        foreach (BoxCollider box in boxes) box.enabled = box.name == hitbox;
        Transform hit = boxes.Single(box => box.name == hitbox).transform;
        hit.position = new Vector3(0f, 1.6f, farmer.transform.position.z);
        Run("press Mouse0");
        // With the gun's base damage of 25, the losses give the multipliers: head 50 = 2 ×, body
        // 25 = 1 ×, and each limb 18.75 = 0.75 ×.
        Assert.Equal(100f - damage, farmer.currentHealth);
        Assert.Equal(points, Player.score);

        Run("wait 0.1");
        farmer.currentHealth = 1f;
        hit.position = new Vector3(0f, 1.6f, farmer.transform.position.z);
        Run("press Mouse0");
        // From 1 health the shot kills, and the score rises by exactly 100, the kill award, with
        // no hitbox points added.
        Assert.Equal(points + 100f, Player.score);
    }

    [Fact]
    public void Shot_HitsTheNearestFarmer_AndAWallStopsIt()
    {
        Game(quiet: true);
        PickUpGun();
        FarmerType1 far = Farmers.Single();
        FarmerType1 near = Object.Instantiate(Find("Farmer"), PlayerAt + new Vector3(0f, 0f, 4f), Quaternion.identity,
            Find("Spawn Point 8").transform).GetComponent<FarmerType1>();
        Run("wait 0.1\npress Mouse0");
        // The stub's RaycastAll returns hits in no set order. Only the nearer farmer, 4 units
        // ahead, losing 50 shows that the nearest hit is the one taken.
        Assert.Equal(100f, far.currentHealth);
        Assert.Equal(50f, near.currentHealth);

        BoxCollider wall = Object.Instantiate(Find("Ground"), PlayerAt + new Vector3(0f, 1f, 1.5f), Quaternion.identity, null)
            .GetComponent<BoxCollider>();
        // A 4 × 4 × 0.2 box 1.5 units ahead stands between the player and the near farmer, and the
        // second shot leaves that farmer at 50.
        wall.size = new Vector3(4f, 4f, 0.2f);
        Run("wait 0.1\npress Mouse0");
        Assert.Equal(50f, near.currentHealth);
    }

    [Fact]
    public void LettingGoOfFireAndAim_AfterTheGunIsDropped_EndsBoth()
    {
        Game(quiet: true);
        Alone();
        PickUpGun();
        // The gun is dropped with G while fire and aim are held. Once both are let go, the view is
        // back at 60 and the shooting flag is off.
        Run("hold Mouse0+Mouse1 0.2\nhold Mouse0+Mouse1+G 0.1\nwait 0.1");
        Assert.Equal(60f, Find("Camera").GetComponent<Camera>().fieldOfView);
        Assert.False(Find("Duck Model").GetComponent<Animator>().GetBool("Shooting"));
    }

    [Fact]
    public void Reload_WithAShortReserve_TakesWhatIsLeft_AndNothingOnceItIsEmpty()
    {
        Game(quiet: true);
        Alone();
        PickUpGun();
        Gun.roundsLeft = 10;
        Gun.ammoLeft = 12;
        Run("wait 0.1\npress R\nwait 1.1");
        // With 10 in the magazine and 12 in reserve, a full refill would need 20, so it takes the
        // 12 left, giving 22 and 0. With the reserve empty, a magazine of 5 stays at 5.
        Assert.Equal((22, 0), (Gun.roundsLeft, Gun.ammoLeft));
        Gun.roundsLeft = 5;
        Run("wait 0.1\npress R\nwait 1.1");
        Assert.Equal((5, 0), (Gun.roundsLeft, Gun.ammoLeft));
    }

    [Theory]
    [InlineData(new[] { 5, 1 }, 0)]
    [InlineData(new int[0], 3)]
    public void RoundOverride_SpawnsNobodyInAListedRound_AndAnEmptyListSpawnsAsUsual(int[] overrides, int spawns)
    {
        Menu();
        Engine.LoadScene("Main Scene");
        // Round 1 is in the list {5, 1}, so nobody spawns in it, and an empty list spawns 3 in
        // five seconds. Farmers always counts one more than the spawns.
        Rounds.roundOverride = overrides;
        Run("wait 5");
        Assert.Equal(1, Rounds.currentRound);
        Assert.Equal(spawns, Rounds.currFarmSpawns);
        Assert.Equal(spawns + 1, Farmers.Length);
    }

    [Fact]
    public void Bonuses_MaxAmmoRefills_MedkitOverhealsAtFullElseHeals_InstaKillStarts()
    {
        Game(quiet: true);
        Alone();
        PickUpGun();
        Gun.roundsLeft = 3;
        Gun.ammoLeft = 0;
        // Type 1 refills 3/0 to 30/120. Type 2 at full health gives 120, but from 40 it heals only
        // to 100. Type 3 turns insta-kill on.
        Bonus(1);
        Run("wait 0.1");
        Assert.Equal((30, 120), (Gun.roundsLeft, Gun.ammoLeft));
        Bonus(2);
        Run("wait 0.1");
        Assert.Equal(120f, Player.currentHealth);
        Player.currentHealth = 40f;
        Bonus(2);
        Run("wait 0.1");
        Assert.Equal(100f, Player.currentHealth);
        Assert.False(Player.hasInstaKill);
        Bonus(3);
        Run("wait 0.1");
        Assert.True(Player.hasInstaKill);
    }

    [Fact]
    public void GroundGun_StaysWhilePickingUpIsOff_OrAGunIsHeld()
    {
        Game(quiet: true);
        Alone();
        // With picking up switched off, walking over the gun leaves it on the ground. Once it is
        // switched back on, walking off and back picks the gun up.
        Player.canPickUpItem = false;
        PickUpGun();
        Assert.False(Player.hasGun);
        Player.canPickUpItem = true;
        Run("hold S 0.5\nhold W 0.5");
        Assert.True(Player.hasGun);

        // A second ground gun 1.5 units behind stays where it is while one gun is held, and the
        // hand still holds a single gun.
        Object.Instantiate(Find("Ground Gun"), PlayerAt - new Vector3(0f, 0f, 1.5f), Quaternion.identity, Find("Ground Guns").transform);
        Run("wait 0.2");
        Assert.Single(Find("Ground Guns").GetComponentsInChildren<PickableItem>());
        Assert.Single(Find("Gun Position").GetComponentsInChildren<GunShooting>());
    }

    [Fact]
    public void Pause_IsIgnoredAfterDeath()
    {
        Game(quiet: true);
        Player.currentHealth = 0f;
        // Death already marks the game as paused, and pressing Escape afterwards leaves the time
        // scale at 1.
        Run("wait 0.1\npress Escape\nwait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Find("Everything").GetComponent<EverythingScript>().gamePaused);
    }
}
