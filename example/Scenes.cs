// The host's scenes, built in code the way Unity loads a scene: the tree is made, serialized fields
// (private ones too) are set, then the stand-in engine wakes it. Templates that the game instantiates
// sit, active themselves, under an inactive root "Prefabs", so only their copies run.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Main Menu", MainMenuScene);
        // Both loading screens share one builder; the flag only reaches LoadingScreen's
        // startingGame field, so the two scenes are otherwise built alike.
        Engine.RegisterScene("LoadingScreenToGame", () => LoadingScene(true));
        Engine.RegisterScene("LoadingScreenToMenu", () => LoadingScene(false));
        Engine.RegisterScene("Main Scene", MainScene);
        // Fills the Input button table so that the names Fire, Aim and Jump stand for the left
        // mouse button, the right mouse button and the space bar.
        Input.buttons["Fire"] = KeyCode.Mouse0;
        Input.buttons["Aim"] = KeyCode.Mouse1;
        Input.buttons["Jump"] = KeyCode.Space;
    }

    /// <summary>Finds an object of the current scene by name, inactive ones too.</summary>
    public static GameObject Find(string name)
    {
        // Every root is searched depth first, the root itself included, and the first name match
        // wins. A template under Prefabs and its copies share child names such as Hips or Health
        // Bar, so for those the order of the roots decides which one comes back. Null when nothing
        // matches.
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                if (t.name == name) return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The object is parented without keeping its world position, so x, y and z are always local to
    /// the parent, and a null parent makes a root. Only position is set; rotation and scale keep
    /// their defaults.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    /// <summary>
    /// The component is added first and only then are the given fields written into it, so any
    /// field not named keeps the value its own initializer gave it.
    /// </summary>
    static T Add<T>(GameObject g, params object[] fields) where T : Component, new()
    {
        T component = g.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    /// <summary>Sets fields by name, private ones too, as Unity's serializer does: pairs of name and value.</summary>
    static void Set(object target, params object[] fields)
    {
        // Names and values alternate, so an odd count fails on the missing last value. GetField
        // searches the runtime type, which also finds inherited public fields but not private ones
        // declared in a base class; a name it cannot find gives null, and SetValue then throws.
        // Primitive fields go through Convert.ChangeType, so writing 2 for a float height stores
        // 2f. Any other type must be given exactly, a Vector3 as a Vector3.
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = target.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(target, field.FieldType.IsPrimitive ? Convert.ChangeType(fields[i + 1], field.FieldType) : fields[i + 1]);
        }
    }

    /// <summary>
    /// The sample count is seconds times 44100, truncated, in one channel at 44100 a second: 0.3
    /// seconds gives 13230 samples and 150 gives 6615000. The name is what Script's status shows
    /// for a playing song.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static void MainMenuScene()
    {
        GameObject menu = Obj("Menu");
        // The head anchor stands 1.6 up and 6 back from the menu root, with the camera at its
        // origin; Script reports the anchor's yaw as the camera heading.
        GameObject headAnchor = Obj("Head Anchor", menu.transform, 0f, 1.6f, -6f);
        Add<Camera>(Obj("Camera", headAnchor.transform));
        GameObject farmers = Obj("Farmers", menu.transform);
        for (int i = 0; i < 3; i++)
        {
            // Farmers stand at x = 2i - 2, so at -2, 0 and 2, all 3 ahead. The test i < 2 makes
            // Farmer 1 and Farmer 2 rotate and leaves Farmer 3 still.
            Add<MenuRotateFarmers>(Obj("Farmer " + (i + 1), farmers.transform, 2f * i - 2f, 0f, 3f), "rotates", i < 2);
        }
        // The group is switched off only after its farmers are built. They keep activeSelf true
        // but stay inactive in the hierarchy until the group is turned on.
        farmers.SetActive(false);
        GameObject music = Obj("Music", menu.transform);
        foreach (string song in new[] { "Duck Tales", "Farm Fight", "Feather Storm" })
        {
            // One source per song, each holding a 150-second clip named after it; Script finds the
            // playing one under Music by that name.
            Add<AudioSource>(Obj(song, music.transform), "clip", Clip(song, 150f));
        }
        Obj("Duck", menu.transform, 1f, 0f, 6f);
        // MainMenu goes on last, once every object it is given exists; songs starts as an empty
        // list of its own.
        Add<MainMenu>(menu, "cameraSpeed", 10, "headAnchor", headAnchor, "farmers", farmers, "music", music,
            "songs", new List<AudioSource>());
    }

    static void LoadingScene(bool startingGame)
    {
        GameObject screen = Obj("Loading Screen");
        // The Dots text is made inside the argument list, so it exists before LoadingScreen is
        // added; Script prints its text after the word loading.
        Add<LoadingScreen>(screen, "startingGame", startingGame, "loadingSecsMin", 2, "loadingSecsMax", 4,
            "dots", Add<TextMeshProUGUI>(Obj("Dots", screen.transform)));
    }

    static void MainScene()
    {
        GameObject game = Obj("Game");
        // The Player tag sits on the group that carries the CharacterController. Its capsule is
        // centred 1 up with height 2, so it spans from the group's origin at 0 up to 2.
        GameObject playerGroup = Obj("Player Group", game.transform, tag: "Player");
        CharacterController controller = Add<CharacterController>(playerGroup, "center", new Vector3(0f, 1f, 0f), "height", 2, "radius", 0.5f);
        GameObject player = Obj("Player", playerGroup.transform);
        GameObject duckController = Obj("{Duck Controller}", player.transform);
        // Ground Check sits 0.1 above the feet; PlyrCtrl is later given a groundCheckDistance of
        // 0.3.
        Obj("Ground Check", duckController.transform, 0f, 0.1f, 0f);
        // All six effects must stay in the profile, because Script's status fetches each one with
        // TryGet and reads its values, which fails on a missing one.
        var profile = new VolumeProfile();
        profile.Add<ChromaticAberration>();
        profile.Add<Vignette>();
        profile.Add<FilmGrain>();
        profile.Add<MotionBlur>();
        profile.Add<DepthOfField>();
        profile.Add<ColorAdjustments>();
        Add<Volume>(Obj("Global Volume", duckController.transform), "profile", profile);
        GameObject duck = Obj("Duck", player.transform);
        GameObject duckModel = Obj("Duck Model", duck.transform);
        Animator duckAnimator = Add<Animator>(duckModel);
        duckAnimator.AddClip("Reloading", 1f, false, (1f, "FinishReloading"));
        duckAnimator.AddClip("Running", 0.35f, true, (0.35f, "DuckStep"));
        Add<AnimationEventHandler>(duckModel);
        SkinnedMeshRenderer duckRenderer = Add<SkinnedMeshRenderer>(duckModel);
        AudioSource duckFeet = Add<AudioSource>(duckModel);
        GameObject hand = Obj("Hand", duckModel.transform, 0.3f, 0.8f, 0.2f);
        GameObject gunHolder = Obj("Gun Holder", player.transform);
        GameObject gunPosition = Obj("Gun Position", gunHolder.transform);
        // The head anchor hangs off the group rather than the player, at height 1.6. The detectors
        // 1 above and 1 below it end up at 2.6 and 0.6 from the feet.
        GameObject headAnchor = Obj("Head Anchor", playerGroup.transform, 0f, 1.6f, 0f);
        Obj("Up Detector", headAnchor.transform, 0f, 1f, 0f);
        Obj("Down Detector", headAnchor.transform, 0f, -1f, 0f);
        GameObject camera = Obj("Camera", headAnchor.transform);
        // This field of view of 60 equals the playerFieldOfView passed to PlyrCtrl below.
        Add<Camera>(camera, "fieldOfView", 60);
        AudioSource cameraAudio = Add<AudioSource>(camera);
        GameObject targetDirection = Obj("Target Direction", camera.transform, 0f, 0f, 0.3f);
        // Nine spawn points straight ahead, so farmers come at the player's view.
        GameObject enemies = Obj("Enemies", game.transform);
        for (int i = 0; i < 9; i++)
        {
            // The formula x = 0.15 * (i % 5) - 0.3 gives -0.3, -0.15, 0, 0.15 and 0.3 for the
            // first five points, at z 12, and -0.3 to 0.15 for the last four, at z 20.
            Obj("Spawn Point " + (i + 1), enemies.transform, 0.15f * (i % 5) - 0.3f, 0f, i < 5 ? 12f : 20f);
        }

        // The ground is its own root, tagged Ground; its 200 by 1 by 200 box is centred half a
        // unit down, so its top lies at y 0.
        Add<BoxCollider>(Obj("Ground", null, 0f, -0.5f, 0f, "Ground"), "size", new Vector3(200f, 1f, 200f));
        GameObject groundGuns = Obj("Ground Guns");
        GameObject everything = Obj("Everything");
        Add<AudioSource>(everything);
        // EverythingScript is added bare because it and PlyrCtrl refer to each other; Set fills
        // its fields once PlyrCtrl exists.
        EverythingScript everythingScript = Add<EverythingScript>(everything);

        GameObject normalCanvas = Obj("Normal Canvas");
        Add<Canvas>(normalCanvas);
        GameObject healthBar = Obj("Player Health Bar", normalCanvas.transform);
        Add<Image>(healthBar);
        // The two health bar images and the minimap start with their enabled field false.
        Image healthBarImage1 = Add<Image>(Obj("Health Bar Image 1", normalCanvas.transform), "enabled", false);
        Image healthBarImage2 = Add<Image>(Obj("Health Bar Image 2", normalCanvas.transform), "enabled", false);
        RawImage miniMap = Add<RawImage>(Obj("Minimap", normalCanvas.transform), "enabled", false);
        TextMeshProUGUI ammoText = Add<TextMeshProUGUI>(Obj("Ammo Text", normalCanvas.transform));
        GameObject score = Obj("Score", normalCanvas.transform);
        TextMeshProUGUI scoreText = Add<TextMeshProUGUI>(score);
        // Score starts inactive, so the status line leaves out its text until something activates
        // it. GunShooting gets both the object and its text.
        score.SetActive(false);
        // The round text starts at 1, and the status shows it while it is active and enabled.
        TextMeshProUGUI roundText = Add<TextMeshProUGUI>(Obj("Round Text", normalCanvas.transform), "text", "1");
        GameObject pauseCanvas = Obj("Pause Canvas");
        Add<Canvas>(pauseCanvas);
        pauseCanvas.SetActive(false);
        GameObject deathCanvas = Obj("Death Canvas");
        Add<Canvas>(deathCanvas);
        deathCanvas.SetActive(false);

        GameObject prefabs = Obj("Prefabs");
        prefabs.SetActive(false);
        GameObject blood = Obj("Blood", prefabs.transform);
        Add<ParticleSystem>(blood);

        GameObject gun = Obj("Gun", prefabs.transform);
        Obj("Gun Model", gun.transform);
        // The muzzle sits 0.6 ahead of the gun and 0.1 up, with the flash and the smoke at its
        // origin.
        GameObject muzzle = Obj("Muzzle", gun.transform, 0f, 0.1f, 0.6f);
        Add<ParticleSystem>(Obj("Muzzle Flash", muzzle.transform));
        Add<ParticleSystem>(Obj("Muzzle Smoke", muzzle.transform));
        // scoreText takes the Score object, while scoreTMP takes its text. The gun's AudioSource
        // is made inline on the gun itself. Every limb multiplier is 0.75, against 2 for the head
        // and 1 for the body.
        Add<GunShooting>(gun, "defaultDamage", 25, "range", 100, "magSize", 30, "startAmmo", 120, "fireRateNum", 100,
            "headShotMult", 2, "bodyShotMult", 1, "leftArmShotMult", 0.75f, "rightArmShotMult", 0.75f,
            "leftLegShotMult", 0.75f, "rightLegShotMult", 0.75f, "text", ammoText, "audioSrc", Add<AudioSource>(gun),
            "gunShotSound", Clip("Gun Shot", 0.3f), "scoreText", score, "scoreTMP", scoreText, "bloodEffect", blood);

        // The trigger lies 1.5 ahead along the gun's own forward, so a dropped gun is a step away.
        GameObject groundGun = Obj("Ground Gun", prefabs.transform);
        Add<BoxCollider>(groundGun, "center", new Vector3(0f, 0.5f, 1.5f), "isTrigger", true);
        // The ground gun points at the gun template, and its 30 rounds and 120 ammo match the
        // gun's magSize and startAmmo.
        Add<PickableItem>(groundGun, "gun", gun, "roundsLeftGround", 30, "ammoLeftGround", 120);

        GameObject bonus = Obj("Bonus", prefabs.transform);
        Add<BoxCollider>(bonus, "isTrigger", true);
        Obj("Base", bonus.transform);
        GameObject particles = Obj("Particles", bonus.transform);
        Add<ParticleSystem>(particles);
        particles.SetActive(false);
        var models = new List<GameObject>();
        foreach (string model in new[] { "Max Ammo", "Medkit", "Insta Kill", "Double Points" })
        {
            // models[^1] is always the model just added. The array passed below keeps the order
            // Max Ammo, Medkit, Insta Kill, Double Points, and every model starts inactive.
            models.Add(Obj(model, bonus.transform));
            Add<MeshRenderer>(models[^1]);
            models[^1].SetActive(false);
        }
        Add<BonusesScript>(bonus, "bonusesAmount", 3, "bonusesRenders", models.ToArray());

        GameObject farmer = Obj("Farmer", prefabs.transform);
        GameObject farmerModel = Obj("Farmer Model", farmer.transform);
        Animator farmerAnimator = Add<Animator>(farmerModel);
        farmerAnimator.AddClip("Running", 0.4f, true, (0.4f, "FarmerStep"));
        farmerAnimator.AddClip("Attacking", 1f, true, (0.3f, "StartMeleeAttack"), (0.6f, "FinishMeleeAttack"));
        farmerAnimator.AddClip("IsDead", 1.5f, false, (1.5f, "FarmerDeath"));
        Add<AnimationEventHandler>(farmerModel);
        // Each hitbox sits as many levels below the Farmer as GunShooting and PlyrCtrl count up.
        Transform hips = Obj("Hips", Obj("Armature", farmerModel.transform).transform).transform;
        // The bones all sit at their parents' origin, so heights count from the model. The boxes
        // stack as legs 0 to 0.7, body 0.7 to 1.4 and head 1.4 to 1.8, with the arms at 0.8 to 1.4
        // and x of plus or minus 0.55.
        Hitbox("HB Body", hips, 0f, 1.05f, 0.8f, 0.7f);
        Transform spine = Obj("Spine", hips).transform;
        Hitbox("HB Left Leg", spine, -0.2f, 0.35f, 0.35f, 0.7f);
        Hitbox("HB Right Leg", spine, 0.2f, 0.35f, 0.35f, 0.7f);
        Transform neck = Obj("Neck", Obj("Chest", spine).transform).transform;
        Hitbox("HB Head", neck, 0f, 1.6f, 0.8f, 0.4f);
        Transform shoulders = Obj("Shoulders", neck).transform;
        Hitbox("HB Left Arm", shoulders, -0.55f, 1.1f, 0.3f, 0.6f);
        Hitbox("HB Right Arm", shoulders, 0.55f, 1.1f, 0.3f, 0.6f);
        GameObject farmerHealthBar = Obj("Health Bar", farmer.transform, 0f, 2.1f, 0f);
        Obj("Green", farmerHealthBar.transform).transform.localScale = new Vector3(0.5f, 1f, 1f);
        Add<NavMeshAgent>(farmer);
        // FarmerType1's Bonus field takes the bonus template. Its two audio sources sit on the
        // farmer root and on the neck bone.
        Add<FarmerType1>(farmer, "Bonus", bonus, "defaultHealth", 100, "damage", 10, "speedMin", 1f, "speedMax", 2f,
            "attackDistance", 1.5f, "feetSrc", Add<AudioSource>(farmer), "headSrc", Add<AudioSource>(neck.gameObject),
            "footsteps", new[] { Clip("Farmer Step", 0.2f) }, "attacks", new[] { Clip("Farmer Grunt", 0.5f) });

        // A ground gun copy sits 2 ahead of the player under Ground Guns, the object later passed
        // as groundGunParent. Its trigger centre lands at (0, 0.5, 3.5).
        UnityEngine.Object.Instantiate(groundGun, new Vector3(0f, 0f, 2f), Quaternion.identity, groundGuns.transform);
        // One farmer copy starts under Spawn Point 1. The template's local position is zero, so
        // the copy stands on that point at (-0.3, 0, 12). The copy is active, because only the
        // Prefabs root was switched off.
        UnityEngine.Object.Instantiate(farmer, enemies.transform.GetChild(0));

        // The groundGun field takes the template, not the copy placed above. currSpeed starts at
        // the defaulSpeed of 3, while aiming, shooting and reloading each walk at 1.5.
        PlyrCtrl plyrCtrl = Add<PlyrCtrl>(duckController, "isOnOff1", true, "canMove", true, "pauseCameraSpeed", 5,
            "canPickUpItem", true, "playerEmptyObject", playerGroup, "groundGun", groundGun, "groundGunParent", groundGuns.transform,
            "miniMap", miniMap, "healthBarImage1", healthBarImage1, "healthBarImage2", healthBarImage2, "bloodEffect", blood,
            "everythingScript", everythingScript, "healthBar", healthBar,
            "killPointsMult", 100, "headPointsMult", 20, "bodyPointsMult", 10, "limbPointsMult", 5,
            "currSpeed", 3, "aimingSpeed", 1.5f, "shootingWalkSpeed", 1.5f, "reloadingWalkSpeed", 1.5f, "defaulSpeed", 3,
            "jumpHeight", 1, "gravity", -9.81f, "duckObject", duck, "mouseSens", 2, "headAnchor", headAnchor,
            "groundCheckDistance", 0.3f, "gunHandObject", hand, "gunHolderEmpty", gunHolder, "rotateGun", true,
            "standingHoldingGunPriority", 4, "runningHoldingGunPriority", 3, "standingShootingGunPriority", 2, "aimingGunPriority", 1,
            "gunPosition", gunPosition, "playerCamera", camera, "playerFieldOfView", 60, "aimingFieldOfView", 40,
            "targetDirectionObject", targetDirection, "camAudioSource", cameraAudio, "feetAudioSrc", duckFeet,
            "duckFootstep", Clip("Duck Step", 0.2f));
        // This gun shot clip is a new clip with the same name and length as the gun's own.
        Set(everythingScript, "normalCanvas", normalCanvas, "pauseCanvas", pauseCanvas, "deathCanvas", deathCanvas,
            "plyrCtrl", plyrCtrl, "plyrCharControl", controller, "plyrSkinnedMeshRenderer", duckRenderer,
            "gunShotAudio", Clip("Gun Shot", 0.3f));
        // GameObjects goes on last, once the round text, the farmer template and the spawn points
        // it is given all exist; roundOverride holds a single 0.
        Add<GameObjects>(game, "secondsBetweenRounds", 5, "firstRoundSpawnAmount", 2, "spawnAmountMult", 1,
            "roundOverride", new[] { 0 }, "roundText", roundText, "farmerPrefab", farmer, "enemiesEmpty", enemies);
    }

    /// <summary>A trigger, so rays find it and the player never stands on it.</summary>
    static void Hitbox(string tag, Transform bone, float x, float y, float width, float height) =>
        Add<BoxCollider>(Obj(tag, bone, x, y, 0f, tag), "size", new Vector3(width, height, width), "isTrigger", true);
}
