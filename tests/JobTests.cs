// One test for each of the game's jobs, played through the example's scenes as a player would.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Play;

public class JobTests
{
    static string Scene => SceneManager.GetActiveScene().name;
    static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// Reads the effect of type T from the Global Volume's profile. In the stub, TryGet leaves it
    /// null when the profile has none, so a missing effect fails on its first read rather than
    /// here.
    /// </summary>
    static T Effect<T>() where T : VolumeComponent
    {
        Find("Global Volume").GetComponent<Volume>().profile.TryGet(out T effect);
        return effect;
    }

    [Fact]
    public void MainMenu_ShowsFarmersPlaysASongTurnsTheCameraAndStartsOrQuits()
    {
        Menu();
        Run("wait 1");
        Assert.True(Find("Farmers").activeSelf);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Single(Find("Music").GetComponentsInChildren<AudioSource>(), song => song.isPlaying);
        float heading = Find("Head Anchor").transform.rotation.eulerAngles.y;
        Assert.NotEqual(1f, heading, 0);
        Run("wait 1");
        // Adding 360 before the modulo keeps the difference positive when the heading wraps. For
        // example, a turn from 359.5 to 0.5 gives 0.5 - 359.5 + 360 = 1 rather than -359.
        Assert.Equal(1f, (Find("Head Anchor").transform.rotation.eulerAngles.y - heading + 360f) % 360f, 2);

        Run("click PlayGame");
        Assert.Equal("LoadingScreenToGame", Scene);
        // The menu is loaded again because PlayGame has left the menu scene.
        Menu();
        Run("click QuitGame");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void MenuFarmers_ThatRotate_FaceTheDuck()
    {
        Menu();
        Run("wait 0.1");
        Vector3 duck = Find("Duck").transform.position;
        Transform turned = Find("Farmer 1").transform, still = Find("Farmer 3").transform;
        // Farmer 1 faces the duck exactly, while Farmer 3 keeps its identity rotation, so only
        // some of the menu farmers turn.
        Assert.True(turned.forward == (duck - turned.position).normalized);
        Assert.True(still.rotation == Quaternion.identity);
    }

    [Fact]
    public void LoadingScreen_CyclesDotsThenLoadsTheGameWithinItsTime()
    {
        Menu();
        Run("click PlayGame");
        // The dots are read at 0.1, 0.6, 1.1, 1.6 and 2.1 s. A dot is added every half second, and
        // the text goes back to empty after three.
        string[] dots = new[] { "0.1", "0.5", "0.5", "0.5", "0.5" }.Select(wait => { Run("wait " + wait); return Text("Dots"); }).ToArray();
        Assert.Equal(new[] { "", ".", "..", "...", "" }, dots);
        // The count starts at 126 because the dot checks have already waited 0.1 + 4 × 0.5 = 2.1
        // s, which is 126 frames at 60 a second. Each loop step adds one frame of 0.0167 s, and
        // the cap of 300 ends the loop if the scene never changes.
        int frames = 126;
        for (; Scene == "LoadingScreenToGame" && frames < 300; frames++) Run("wait 0.0167");
        // The load must come between 2 s (120 frames) and 4 s (240 frames) after PlayGame, with
        // two frames to spare.
        Assert.InRange(frames, 2 * 60, 4 * 60 + 2);
        Assert.Equal("Main Scene", Scene);
    }

    [Fact]
    public void Player_WalksTurnsTheDuckLooksJumpsAndFalls()
    {
        Game(quiet: true);
        Alone();
        Run("hold S 1");
        // One second of walking backwards ends three units back on z.
        Assert.Equal(-3f, PlayerAt.z, 1);
        Run("hold W 2");
        // Two seconds forwards reaches the ground gun, which is picked up by walking into it.
        Assert.True(Player.hasGun);
        float from = PlayerAt.z;
        Run("hold W 1");
        // One second forwards now moves 2 units, measured from where the pick-up left the player.
        Assert.Equal(2f, PlayerAt.z - from, 1);
        Run("hold D 0.5");
        Assert.True(Find("Duck").transform.forward == -Vector3.right);

        Run("mouse 1 0 0.25");
        Run("mouse 0 1 0.25");
        Vector3 look = Find("Head Anchor").transform.rotation.eulerAngles;
        // The horizontal mouse move yaws the head anchor by 30 degrees. The vertical one pitches
        // it to 330, which is 30 degrees the other way from zero.
        Assert.Equal(30f, look.y, 1);
        Assert.Equal(330f, look.x, 1);

        Run("press Space");
        float rising = PlayerAt.y;
        Run("wait 0.2");
        Assert.True(PlayerAt.y > rising && rising > 0f);
        Run("press Space");
        Run("wait 0.2");
        float peak = PlayerAt.y;
        Run("wait 1");
        // The peak height, 0.4 s after the first jump, lies between 0.9 and 1.3. A further second
        // brings the player back to the ground at 0.
        Assert.InRange(peak, 0.9f, 1.3f);
        Assert.Equal(0f, PlayerAt.y, 3);
    }

    [Fact]
    public void HealthBarAndScreenEffects_FollowHealth_AndGoGreyWhilePaused()
    {
        Game(quiet: true);
        // Half health is 50 of 100, so the bar fills to 0.5 and each effect takes the half-health
        // value asserted below.
        Player.currentHealth = 50f;
        Run("wait 0.1");
        Assert.Equal(0.5f, Find("Player Health Bar").GetComponent<Image>().fillAmount);
        Assert.Equal(0.5f, Effect<ChromaticAberration>().intensity.value, 3);
        Assert.Equal(0.15f, Effect<Vignette>().intensity.value, 3);
        Assert.Equal(0.75f, Effect<FilmGrain>().intensity.value, 3);
        Assert.Equal(0.6f, Effect<MotionBlur>().intensity.value, 3);
        Assert.Equal(20f, Effect<DepthOfField>().gaussianEnd.value, 3);
        Assert.Equal(0f, Effect<ColorAdjustments>().saturation.value, 3);

        // Pausing overrides the health-driven values: grain and aberration go to their maximum of
        // 1, and saturation goes to its minimum of -100. The clamped parameters allow these exact
        // values.
        Run("press Escape");
        Run("wait 0.1");
        Assert.Equal(1f, Effect<FilmGrain>().intensity.value);
        Assert.Equal(1f, Effect<ChromaticAberration>().intensity.value);
        Assert.Equal(-100f, Effect<ColorAdjustments>().saturation.value);
    }

    [Fact]
    public void H_TogglesBarsAndMinimap_AndLookingAtAFarmerShowsItsHealthBar()
    {
        Game(quiet: true);
        Run("wait 0.1");
        // The farmer's bar starts hidden. After H it shows while the farmer is in view, hides when
        // five mouse units turn the view away, and shows again on turning back.
        FarmerType1 farmer = Farmers.Single();
        Assert.False(farmer.healthBarEmpty.activeSelf);
        Run("press H");
        Assert.True(Find("Minimap").GetComponent<RawImage>().enabled);
        Assert.True(Find("Health Bar Image 1").GetComponent<Image>().enabled && Find("Health Bar Image 2").GetComponent<Image>().enabled);
        Assert.True(farmer.healthBarEmpty.activeSelf);
        Run("mouse 5 0 0.2");
        Assert.False(farmer.healthBarEmpty.activeSelf);
        Run("mouse -5 0 0.2");
        Assert.True(farmer.healthBarEmpty.activeSelf);

        // A second H turns the minimap off and hides the farmer's bar, even though the farmer is
        // in view again.
        Run("press H");
        Assert.False(Find("Minimap").GetComponent<RawImage>().enabled);
        Assert.False(farmer.healthBarEmpty.activeSelf);
    }

    [Fact]
    public void Gun_IsPickedUpWithItsAmmo_DroppedWithG_AndDroppedOnceOnDeath()
    {
        Game(quiet: true);
        PickUpGun();
        Assert.True(Player.hasGun);
        // A picked-up gun starts with 30 rounds in the magazine and 120 in reserve. The magazine
        // is set to 12 so the dropped item can be shown to carry the held counts.
        Assert.Equal("30/120", Text("Ammo Text"));
        Gun.roundsLeft = 12;
        Run("press G");
        Assert.False(Player.hasGun);
        Assert.Null(Gun);
        PickableItem dropped = Find("Ground Guns").GetComponentsInChildren<PickableItem>().Single();
        Assert.Equal((12, 120), (dropped.roundsLeftGround, dropped.ammoLeftGround));

        // Half a second backwards walks onto the dropped gun. It comes back with the same 12 and
        // 120, and the ground is left empty.
        Run("hold S 0.5");
        Assert.True(Player.hasGun);
        Assert.Equal((12, 120), (Gun.roundsLeft, Gun.ammoLeft));
        Assert.Empty(Find("Ground Guns").GetComponentsInChildren<PickableItem>());

        // Death drops the gun once, so exactly one item is back on the ground.
        Player.currentHealth = 0f;
        Run("wait 0.5");
        Assert.False(Player.hasGun);
        Assert.Single(Find("Ground Guns").GetComponentsInChildren<PickableItem>());
    }

    [Fact]
    public void Aim_ChangesTheFieldOfViewAndBackOnRelease()
    {
        Game(quiet: true);
        PickUpGun();
        Transform hand = Find("Hand").transform;
        // While the right button is held, the field of view is 40 and the hand takes the aiming
        // pose. 0.1 s after release, the view is back at 60 and the hand returns to its other
        // pose.
        Run("hold Mouse1 0.5");
        Assert.Equal(40f, Find("Camera").GetComponent<Camera>().fieldOfView);
        // The pose is the aiming one, and the gun holder follows the hand.
        Assert.True(hand.localRotation == Quaternion.Euler(302.83f, 70.07f, 217.28f));
        Assert.True(Find("Gun Holder").transform.rotation == hand.rotation);
        Run("wait 0.1");
        Assert.Equal(60f, Find("Camera").GetComponent<Camera>().fieldOfView);
        Assert.True(hand.localRotation == Quaternion.Euler(320.66f, 33.63f, 245.14f));
    }

    [Fact]
    public void Shoot_DamagesTheHitFarmer_ScoresShowsTheScoreAndBleeds_UntilTheMagazineIsEmpty()
    {
        Game(quiet: true);
        PickUpGun();
        FarmerType1 farmer = Farmers.Single();
        // One shot takes 50 from a farmer at 100, scores 20 (the head-hitbox values in RuleTests)
        // and leaves 29 of 30 rounds.
        Run("press Mouse0");
        Assert.Equal(50f, farmer.currentHealth);
        Assert.Equal(20f, Player.score);
        Assert.Equal("29/120", Text("Ammo Text"));
        Assert.True(Find("Score").activeSelf);
        Assert.Equal("20", Text("Score"));
        Assert.Equal("Blood(Clone)", Find("HB Head").transform.GetChild(0).name);
        // The score display is gone 2.1 s after the hit.
        Run("wait 2.1");
        Assert.False(Find("Score").activeSelf);

        farmer.currentHealth = 1000f;
        // One second of holding the trigger spends 10 rounds, from 29 down to 19.
        Run("hold Mouse0 1");
        Assert.Equal(19, Gun.roundsLeft);
        Gun.roundsLeft = 0;
        // With the magazine at 0, holding fires nothing more. The farmer ends at 1000 - 10 × 50 =
        // 500, which is only the ten shots from the second before.
        Run("hold Mouse0 0.5");
        Assert.Equal(500f, farmer.currentHealth);
        Assert.Equal("0/120", Text("Ammo Text"));
    }

    [Fact]
    public void Reload_RefillsTheMagazineFromTheReserveWhenTheAnimationFinishes()
    {
        Game(quiet: true);
        PickUpGun();
        Gun.roundsLeft = 10;
        Run("press R");
        Run("wait 0.5");
        Assert.Equal((10, 120), (Gun.roundsLeft, Gun.ammoLeft));
        Run("wait 0.6");
        Assert.Equal((30, 100), (Gun.roundsLeft, Gun.ammoLeft));
    }

    [Fact]
    public void Farmers_ChaseAndHitOncePerSwing_UntilThePlayerDies_ThenWin()
    {
        Game(quiet: true);
        FarmerType1 farmer = Farmers.Single();
        // Waits in 0.1 s steps, for at most 20 s, until the first hit lands. By then the farmer is
        // within 1.5 units, and each hit takes 10.
        for (int wait = 0; wait < 200 && Player.tookDmgCheck == 0; wait++) Run("wait 0.1");
        Assert.InRange((farmer.transform.position - PlayerAt).magnitude, 0f, 1.5f);
        Assert.Equal(90f, Player.currentHealth);
        Assert.NotEmpty(Find("{Duck Controller}").GetComponentsInChildren<ParticleSystem>());
        Run("wait 3");
        // Three seconds later, four hits in all have landed, one per swing: 100 - 4 × 10 = 60.
        Assert.Equal(4, Player.tookDmgCheck);
        Assert.Equal(60f, Player.currentHealth);

        // From 10 health the next hit kills. Health ends at 0, not below, and the farmer's
        // animator is set to Win.
        Player.currentHealth = 10f;
        Run("wait 1");
        Assert.True(Player.isDead);
        Run("wait 2");
        Assert.Equal(0f, Player.currentHealth);
        Assert.True(farmer.GetComponentInChildren<Animator>().GetBool("Win"));
    }

    [Fact]
    public void FarmerDeath_ScoresRemovesTheBar_ThenTheAnimationDropsABonusAndRemovesTheFarmer()
    {
        Game(quiet: true);
        Run("wait 0.1");
        FarmerType1 farmer = Farmers.Single();
        // A drop chance of one in one makes the bonus certain, so the spawn point gets exactly
        // one.
        SetField(farmer, "bonusDropChanceOneInNum", 1);
        farmer.currentHealth = 0f;
        Run("wait 0.1");
        Assert.Equal(100f, Player.score);
        // The bar is removed at once, while the farmer object stays until somewhere between 0.2
        // and 1.6 s after death.
        Assert.True(farmer.healthBarEmpty == null);
        Assert.True(farmer != null);
        Run("wait 1.5");
        Assert.True(farmer == null);
        Assert.Equal(0, Rounds.spawnedFarmers);
        Assert.Single(Find("Spawn Point 3").GetComponentsInChildren<BonusesScript>());
    }

    [Fact]
    public void Rounds_SpawnEveryTwoSeconds_HealWhenAllAreDead_AndStartTheNextRound_AndESpawnsOneMore()
    {
        Game(seed: 3);
        Run("wait 0.1");
        Assert.Equal(1, Rounds.currentRound);
        // planned is the first round's spawn amount times its multiplier. The count goes to 2,
        // then to 3 two seconds later, and stops at planned + 1, so it holds one farmer besides
        // the planned spawns.
        int planned = Rounds.firstRoundSpawnAmount * Rounds.spawnAmountMult;
        Assert.Equal(2, Rounds.spawnedFarmers);
        Run("wait 2");
        Assert.Equal(3, Rounds.spawnedFarmers);
        Run("wait 6");
        Assert.Equal(planned + 1, Rounds.spawnedFarmers);

        // Killing every farmer while the player is at 30 empties the count and heals the player to
        // 100 within 1.7 s. A second later the round text shows 2, and after 4.5 s more, round 2
        // has started with one farmer.
        Player.currentHealth = 30f;
        foreach (FarmerType1 farmer in Farmers) farmer.currentHealth = 0f;
        Run("wait 1.7");
        Assert.Equal(0, Rounds.spawnedFarmers);
        Assert.Equal(100f, Player.currentHealth);
        Run("wait 1");
        Assert.True(Find("Round Text").GetComponent<TextMeshProUGUI>().enabled);
        Assert.Equal("2", Text("Round Text"));
        Run("wait 4.5");
        Assert.Equal(2, Rounds.currentRound);
        Assert.Equal(1, Rounds.spawnedFarmers);

        // E adds one farmer immediately.
        Run("press E");
        Assert.Equal(2, Rounds.spawnedFarmers);
    }

    [Fact]
    public void Bonus_ShowsItsModel_BlinksAt30s_GoesAt35s_AndOnThePlayerPlaysItsParticlesAndGoes()
    {
        Game(quiet: true);
        Alone();
        // The bonus is placed 5 units ahead so the player does not touch it. Of children 2 to 5,
        // only child 3, this type's model, is active.
        BonusesScript bonus = Bonus(2, ahead: 5f);
        Run("wait 0.1");
        Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(2, 4).Select(i => bonus.transform.GetChild(i).gameObject.activeSelf));
        // At 30.3 s the model's renderer is off because it is blinking. The bonus still exists at
        // 34.5 s and is gone by 35.1 s.
        Run("wait 30.2");
        Assert.False(bonus.transform.GetChild(3).GetComponent<MeshRenderer>().enabled);
        Run("wait 4.2");
        Assert.True(bonus != null);
        Run("wait 0.6");
        Assert.True(bonus == null);

        // Placed on the player, the bonus is taken: the model hides, the particles on child 1
        // play, and the object is gone within 0.9 s.
        bonus = Bonus(2);
        Run("wait 0.1");
        Assert.False(bonus.transform.GetChild(3).gameObject.activeSelf);
        Assert.True(bonus.transform.GetChild(1).GetComponent<ParticleSystem>().isPlaying);
        Run("wait 0.8");
        Assert.True(bonus == null);
    }

    [Fact]
    public void InstaKill_Lasts30Seconds_AndAPickupWhileItLastsRestartsIt()
    {
        Game(quiet: true);
        Alone();
        PickUpGun();
        // Insta-kill raises the gun's damage from 25 to 999999 for 30 s. It is still on at 29.8 s
        // and off at 30.2 s.
        Bonus(3);
        Run("wait 0.2");
        Assert.Equal(999999f, Gun.damage);
        Run("wait 29.6");
        Assert.Equal(999999f, Gun.damage);
        Run("wait 0.4");
        Assert.Equal(25f, Gun.damage);

        Bonus(3);
        Run("wait 20");
        // The second pickup, 20 s into the first, restarts the 30 s. The damage is still raised at
        // 49.6 s, well past the first run's end at 30 s, and is back to 25 by 50.2 s.
        Bonus(3);
        Run("wait 29.6");
        Assert.Equal(999999f, Gun.damage);
        Run("wait 0.6");
        Assert.Equal(25f, Gun.damage);
    }

    [Fact]
    public void Pause_StopsTimeAndOrbitsTheCamera_AndResumingRestoresTheView()
    {
        Game(quiet: true);
        Run("mouse 1 0 0.25");
        Quaternion view = Find("Head Anchor").transform.rotation;
        Run("press Escape");
        // Pausing sets the time scale to 0, so Time.time does not move during the wait, yet the
        // camera still orbits more than 10 degrees. Resuming restores the saved view to within 0.1
        // degree.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Find("Pause Canvas").activeSelf);
        Assert.False(Find("Normal Canvas").GetComponent<Canvas>().enabled);
        Assert.True(Cursor.visible);
        float time = Time.time;
        Run("wait 1");
        Assert.Equal(time, Time.time);
        Assert.True(Quaternion.Angle(view, Find("Head Anchor").transform.rotation) > 10f);

        Run("press Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Find("Pause Canvas").activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(Quaternion.Angle(view, Find("Head Anchor").transform.rotation) < 0.1f);
    }

    [Fact]
    public void DeathScreen_Shows_AndItsMainMenuAndQuitButtonsWork_FromDeathAndFromPause()
    {
        Game(quiet: true);
        // Death shows the pause canvas, hides the duck model and disables the player's controller,
        // so its Move then does nothing.
        Player.currentHealth = 0f;
        Run("wait 0.1");
        Assert.True(Find("Pause Canvas").activeSelf);
        Assert.False(Find("Normal Canvas").GetComponent<Canvas>().enabled);
        Assert.False(Find("Player Group").GetComponent<CharacterController>().enabled);
        Assert.False(Find("Duck Model").GetComponent<SkinnedMeshRenderer>().enabled);
        Assert.True(Cursor.visible);
        Run("click GoMainMenu");
        // The main menu arrives through the loading scene within 4.1 s, and the same button works
        // from the pause screen.
        Assert.Equal("LoadingScreenToMenu", Scene);
        Run("wait 4.1");
        Assert.Equal("Main Menu", Scene);

        Game(quiet: true);
        Run("press Escape");
        Run("click GoMainMenu");
        Run("wait 4.1");
        Assert.Equal("Main Menu", Scene);

        Game(quiet: true);
        Run("press Escape");
        // Run returns its script's output, which must record that the game quit within a second of
        // the click.
        Assert.Contains("The game quit.", Run("click QuitInGame\nwait 1"));
    }

    [Fact]
    public void AudioPlaying_GunShot_PlaysTheGunShotClip()
    {
        Game(quiet: true);
        AudioSource speaker = Find("Everything").GetComponent<AudioSource>();
        Assert.False(speaker.isPlaying);
        // Asking for the GunShot sound starts the AudioSource on Everything, which was silent
        // before.
        Find("Everything").GetComponent<EverythingScript>().AudioPlaying("GunShot");
        Assert.True(speaker.isPlaying);
    }
}
