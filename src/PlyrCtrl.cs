using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using TMPro;
using Random = UnityEngine.Random;

public class PlyrCtrl : MonoBehaviour
{
    [Header("ScriptControl")]
    [SerializeField]
    private bool isOnOff1;           //***MOST IMPORTANT VARIABLE FOR ON/OFF OF THIS SCRIPT***
    [SerializeField]                 //***SEE GROUND CHECKING FOR MORE DETAIL***
    private bool canMove;
    [SerializeField]
    private float pauseCameraSpeed;
    [SerializeField]
    private bool rotateGun = false;
    /// <summary>
    /// Read elsewhere; nothing in this class uses it.
    /// </summary>
    public bool canPickUpItem;           //***CURRENTLY ON, BUT IF INACTIVE THEN PICK UP OBJECTS = OFF***

    public GameObject playerEmptyObject;
    public Animator animator;

    [SerializeField]
    GameObject groundGun;
    [SerializeField]
    Transform groundGunParent;
    [SerializeField]
    RawImage miniMap;
    [SerializeField]
    Image healthBarImage1;
    [SerializeField]
    Image healthBarImage2;
    [SerializeField]
    GameObject bloodEffect;

    [SerializeField]
    EverythingScript everythingScript;

    [Header("User Interface")]
    public GameObject userInterface;       //***CONNECTED TO HEALTH AND GET RID TEXT VALUES***
    [SerializeField]
    GameObject healthBar;
    [SerializeField]
    GameObject gameOverText;
    private Volume globalVolume;
    private float healthBarSliderMult;
    private bool enemyHealthBarsOn;
    public bool isDead;
    private bool done2 = true;

    [Header("Health")]
    public float currentHealth;
    public float maxHealth = 100f;
    public int tookDmgCheck;
    private bool tookDmg;
    private int pastTookDmg;

    [Header("Score")]
    public float score;             //***1 POINT = 100 HEALTH***
    public float killPointsMult;    //***USED FOR EACH TYPE OF KILL AND PICK THE AMOUNT***   
    public float meleePointsMult;
    public float headPointsMult;
    public float bodyPointsMult;
    public float limbPointsMult;


    [Header("Ground Movement")]
    [SerializeField]
    private float currSpeed;         //***DEFAULT WALK SPEED***
    [SerializeField]
    private float aimingSpeed;       //***WHEN RIGHT CLICK OR AIMING THE WALKING SPEED***
    [SerializeField]
    private float shootingWalkSpeed; //***WHEN HOLD LEFT CLICK OR SHOOTING THE WALKING SPEED***
    [SerializeField]
    private float reloadingWalkSpeed;//***WHEN RELOADING THAT WALKING SPEED***
    [SerializeField]
    private float defaulSpeed;       //***DEFAULT SPEED FOR IF YOU DONT AIM OR SHOOT***
    [SerializeField]
    private float jumpHeight;        //***HOW HIGH ***
    [SerializeField]
    private float gravity;           //***HOW FAST YOU COME DOWN (4-7 IDEAL)***
    [SerializeField]
    private float turningSpeed = 500;
    [SerializeField]
    private float aimTurningSpeed = 500;//***ONLY MOVED TOWARDS A DIRECTION WHILE AIMING***
    [SerializeField]
    private GameObject duckObject;   //***THIS IS WHAT IS ACTUALLY ROTATED AND THE MODEL***
    private bool isJumping;
    private float verticalSpeed;
    private float lateralAxis;
    private float forwardBackwardAxis;
    private Vector3 movement;
    private Vector3 verticalMovement;
    private CharacterController charController;
    private int lookRot;
    private int duckRot;
    private GameObject upDetector;
    private GameObject downDetector;
    private bool isForward;               // NOT INIT, USED FOR DETECTING IF FACING THE SAME FORWARD THAT YOU ARE WHEN KEY IS RELEASED

    [Header("Mouse Movement")]
    [SerializeField]
    private float mouseSens;
    [SerializeField]
    private GameObject headAnchor;    //***HEAD ANCHOR IS THE ACTUAL PLAYER ROTATION, NOT THE PLAYEREMPTYOBJECT
    [SerializeField]
    private float upDetectLevel;
    [SerializeField]
    private float downDetectLevel;
    private float mouseHorizontal;
    private float mouseVertical;



    [Header("Ground Checking")]
    [SerializeField]
    private float groundCheckDistance;//***JUST THE LENGTH TWIXT GROUND AND FEET
    public bool isDetectingGround;    //***MOSTLY NOTRELEVANT, JUST ANIMATION TO STOP TWO JUMPS
    public bool isInGround;           //***FOR VIEWING IN EDITOR/???
    private bool enteredGround;       //***FOR SOUND EFFECT IF LANDS ON FOOTS
    private Vector3 playerPosition;
    private Vector3 feetPosition;
    private RaycastHit[] raycastGroundCheck; //THE ACTUAL RAYCAST


    [Header("Weapons")]
    [SerializeField]
    private GameObject gunHandObject;       //THIS IS THE SPECIFIC PART OF BACK HAND, FOR ROTATION
    public GameObject currentWeapon;        //THIS IS THE ACTUAL INSTANTIATED OBJECT, YOU DONT PROGRAM WITH THIS
    public GunShooting currGunShoot;        //THIS IS THE SCRIPT FOR THE INSTANTIATED OBJECT
    [SerializeField]
    private GameObject gunHolderEmpty;      //THIS IS AN EMPTY OBJECT TO ALIGN WITH THE BACK HANDS CENTER
    [SerializeField]
    private bool isUsingWeapon;             //BOOL FOR IF A GUN ANIMATION NEEDS TO BE PLAYING, NORMAL ANIM CHANGING...
    [SerializeField]
    private bool isAiming;                  //BASICALLY SAME REASON AS THE LINE ABOVE
    [SerializeField]
    private GunShooting gunShootingScript;  //THIS IS THE VAR THAT NEEDS TO BE CALLED EVERY TIME YOU WANT TO GET THE CURRENT GUN SHOOTING SCRIPT
    public bool hasGun;

    [Header("GunPositionPriorities")]
    [SerializeField]
    private int standingHoldingGunPriority;        //THESE ARE FOR THE GUN ROTATION SCRIPTS, BUT LITERALLY JUST THE LOWER THE PRIORITY THE MORE IMPORTANT/HIGHER
    [SerializeField]
    private int runningHoldingGunPriority;         //YOU DONT NEED TO CHANGE THIS AFTER PROGRAMMING IT
    [SerializeField]
    private int standingShootingGunPriority;
    [SerializeField]
    private int aimingGunPriority;

    [SerializeField]
    private GameObject gunRotationObject;            //THIS IS THE ACTUAL ROTATION GAMEOBJECT, THE GUN WILL ALWAYS LERP(no real lerping since its hard to control) TO IT
    [SerializeField]
    private GameObject gunPosition;         //THIS IS THE PREFAB EMPTY THAT OCCURS EVERY TIME YOU PICK UP A GUN
    private Coroutine shootingCoroutine;
    private float weaponFireRateSecs;
    private bool enumeratorBool;
    private ParticleSystem[] gunShootParticles = new ParticleSystem[2]; //MOSTLY UNECESSARY NEW SETTING, JUST FOR THE MUZZLE FLASH
    private bool shootingDelayDone = true;
    private bool isShooting;
    private bool isReloading;
    private bool died;             //*** = YOU ONLY DROP GUN ON DEATH ONCE NOT MANY TIMES***
    private bool stoppedShooting;  //USED TO STOP THE COROUTINE OR SHOOTING SINGLE BULLET MANUALLY
    private bool stoppedCoroutine; //BASICALLY SAME AS LINE ABOVE BUT THIS IS FOR AUTOMATIC SHOOTING
    private bool done1;            //CONFIRMING THAT YOU PICKED UP A GUN THE FIRST TIME
    public bool hasInstaKill;      //INSTA KILL POWERUP TIMER
    public Coroutine instaKillCoroutine;  //INSTAKILL TIMER
    public bool done3;             //CONFIRMERS FOR THE INSTA KILL TIMER



    [Header("Looking")]
    [SerializeField]
    private GameObject playerCamera;                 //THIS IS THE ACTUAL CAMERA COMPONENT SCRIPT
    [SerializeField]
    private float playerFieldOfView;
    [SerializeField]
    private float aimingFieldOfView;
    [SerializeField]
    private GameObject targetDirectionObject;
    public bool lookingAtFarmers;
    [SerializeField]
    private FarmerType1 lookedFarmerScript;
    private RaycastHit[] currentLookDirection;
    private bool toggledHealthBars;
    [SerializeField]
    private int aimingAngle;
    private bool isNormal;




    [Header("Global Volume")]
    ClampedFloatParameter chromAber;
    ClampedFloatParameter vignette;
    ClampedFloatParameter filmGrain;
    ClampedFloatParameter motionBlur;
    MinFloatParameter depthOfField;
    ClampedFloatParameter saturation;


    [Header("AudioPlaying")]
    public AudioSource camAudioSource;
    public AudioSource feetAudioSrc;
    public AudioSource upDetectAudioSource;
    public AudioSource downDetectAudioSource;
    [SerializeField]
    private AudioClip duckFootstep;

    [SerializeField]
    private AudioClip DuckSongStart;
    [SerializeField]
    private AudioClip DuckSongMid;
    [SerializeField]
    private AudioClip DuckSongLoop;
    private bool duckSongStart = true;
    private bool duckSongEnd;
    private bool instaKillTimerStopped;




    //THESE LETS THE COMPONENTS IN THE ANIMATOR RUN THEIR CODE
    void Awake()             
    {
        // The handler is found by fixed child indexes under the parent. Reordering that hierarchy
        // breaks the reload and footstep events.
        AnimationEventHandler aniEventHandler = this.transform.parent.GetChild(1).GetChild(0).GetComponent<AnimationEventHandler>();
        aniEventHandler.onFinishReload += ReloadFinish;   //THESE LET THE ANIM IMPORT ACTUAL CODE, LOOK TO A VIDEO FOR ADVANCED UNITY--NO I WONT PROVIDE A LINK-- IF WANT MORE DETAIL
        aniEventHandler.onDuckStep += DuckFootsteps;      //BASICALLY THESE LET ANIM CODE BE ACTUAL PROGRAMMING NOT VARIABLE CHANGES, PRETTY COOL IF YOU ASK ME
    }

    // Start is called before the first frame update
    void Start()            
    {
        PlayerAllStartCommands();
    } 

    // Update is called once per frame
    void Update()
    {
        Needs2GoFirst();         // IDK WHATS GOING ON HERE JUST PUTTING IT FIRST

        UserInterfaceCode();     // UI CODE Z

        // This reset runs before any other RotateObject call in the frame. It copies last frame's
        // winning priority into rotateObjectPriority and then sets the running minimum to 100.
        // Only callers whose priority equals last frame's winner actually rotate the gun, so a
        // change of pose takes effect one frame late.
        RotateObject(true, 1, null, new Vector3(00, 00, 00)); // RESETS THE GUN ROTATION PRIORITY EVERY FRAME

        playerGroundMovement();  // MOVEMENT FUNCTION

        AnimationPlaying();      // WALK RUN IDLE ANIMATIONS ANIMATIONS

        GroundChecking();        // CHECK IF THE PLAYER CAN FALL OR IS ON GROUND 

        Jumping(Input.GetButtonDown("Jump")); //JUST CONNECTS THE JUMP TO DIFF FUNCTION

        MouseMovement();         // NORMAL LOOKING AROUND

        Aiming(Input.GetButtonDown("Aim"), Input.GetButtonUp("Aim")); //AIMING FUNCTION, ISAIMING IS WHEN RIGHT CLICK

        Weapons();               // WEAPON FUNCTIONS (PICKING UP, SPECIAL EVENTS...)

        Shooting(Input.GetButtonDown("Fire"), Input.GetButtonUp("Fire"));  //JUST WORKS LOOK AT VIDEOS TO LEARN HOW TO MAKE THIS, IT IS A SUMMARY

        LookingDirection(); // THIS IS FOR LOOKING AT AN ENEMY/FARMER FUNCTIONS
    }
    /// <summary>
    /// Errors here are caught and only logged, so Update can still run with missing references.
    /// </summary>
    void PlayerAllStartCommands()  //BASICALLY STARTS THE GAME, CURSOR DETER ANIMATION...
    {
        try
        {
            isDead = false;
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            currentHealth = maxHealth;
            animator = duckObject.transform.GetChild(0).GetComponent<Animator>(); //ANIM IS INSIDE OF DUCKOBJ I THINK BEFORE ITS IN THE PLAYEREMPTY
            charController = playerEmptyObject.GetComponent<CharacterController>();
            // The detectors are found by fixed child indexes two levels up.
            upDetector = transform.parent.parent.GetChild(1).GetChild(0).gameObject;
            downDetector = transform.parent.parent.GetChild(1).GetChild(1).gameObject;
            StartCoroutine(drawRaycastLook());  // THIS A COROUTINE (JUST THINK ABOUT IT AS AN UNEDITED FUNC OFCOURSE)

            globalVolume = transform.GetChild(1).gameObject.GetComponent<Volume>();
        }
        catch
        {
            Debug.Log("Error At Start Commands");
        }
    }

    void UserInterfaceCode()  //NOT VERY EXIST IN HERE YET
    {
        // While paused, grain, aberration and saturation are pinned to their extremes. Unpausing
        // restores them next frame, because the else branch recomputes every value from health
        // each frame.
        if (everythingScript.gamePaused) //WHEN GAME IS PAUSED BASICALLY
        {

            if (globalVolume.profile.TryGet(out FilmGrain filmGrainEffect))
            {
                filmGrainEffect.intensity.value = 1f;
            }
            if (globalVolume.profile.TryGet(out ChromaticAberration chromAberEffect))
            {
                chromAberEffect.intensity.value = 1f;
            }
            if (globalVolume.profile.TryGet(out ColorAdjustments colorAdjustEffect))
            {
                colorAdjustEffect.saturation.value = -100f;
            }

        } else     //WHEN GAME IS NOT PAUSED BASICALLY
        {
            healthBar.GetComponent<Image>().fillAmount= currentHealth/maxHealth;
            if (globalVolume.profile.TryGet(out ChromaticAberration chromAberEffect))
            {
                // Chromatic aberration grows as health drops: 1 - 0.01 * health. At 100 health it
                // is 0, at 50 it is 0.5, at 0 it is 1. This uses raw currentHealth, not
                // currentHealth / maxHealth, so the ramp assumes maxHealth is 100.
                chromAberEffect.intensity.value = (-0.01f * currentHealth) + 1;
            }
            if (globalVolume.profile.TryGet(out Vignette vignetteEffect))
            {
                // Vignette is 0.3 - 0.003 * health. At 100 health it is 0, at 0 it is 0.3.
                vignetteEffect.intensity.value = (-0.003f * currentHealth) + 0.3f;
            }
            if (globalVolume.profile.TryGet(out FilmGrain filmGrainEffect))
            {
                // Film grain is 1 - 0.005 * health. At 100 health it is 0.5, at 0 it is 1, so some
                // grain is always present while unpaused.
                filmGrainEffect.intensity.value = (-0.005f * currentHealth) + 1;
            }
            if (globalVolume.profile.TryGet(out MotionBlur motionBlurEffect))
            {
                // Motion blur is 1 - 0.008 * health. At 100 health it is 0.2, at 0 it is 1.
                motionBlurEffect.intensity.value = (-0.008f * currentHealth) + 1;
            }
            if (globalVolume.profile.TryGet(out DepthOfField depthOfFieldEffect))
            {
                // The blur end distance shrinks with health. At 100 health it is 40, at 25 it is
                // 10, and at 0 the whole view is past the end.
                depthOfFieldEffect.gaussianEnd.value = 0.4f * currentHealth;
            }
            if (globalVolume.profile.TryGet(out ColorAdjustments colorAdjustEffect))
            {
                // Saturation is 2 * health - 100. At 100 health it is +100, at 50 it is 0, at 0 it
                // is -100, which is the same grey as the pause screen.
                colorAdjustEffect.saturation.value = (2f * currentHealth) - 100f;
            }
        }
    }

    void playerGroundMovement()
    {
        lateralAxis = Input.GetAxis("Horizontal");             //ARROWS OR ASDW, IMPORT HORIZONTAL/VERTICAL IN UNITY SETTINGS
        forwardBackwardAxis = Input.GetAxis("Vertical");

        // The movement vector is built from this transform's axes, so walking follows the camera
        // yaw set in MouseMovement. It is scaled by delta time, so currSpeed is in units per
        // second.
        movement = (transform.right * lateralAxis + transform.forward * forwardBackwardAxis) * (currSpeed * Time.deltaTime);

        // Dead or locked players still compute movement, so animation and turning continue. Only
        // the actual displacement is skipped.
        if (canMove == true && currentHealth >0)
        {
            charController.Move(movement);
        }

        // The vector is normalised after the Move, so the facing code below gets a pure direction
        // and walk speed is unaffected.
        movement.Normalize();

        // The +180 matches the model, which faces backward relative to the head anchor.
        lookRot = Mathf.RoundToInt(Mathf.Abs(from360To0(headAnchor.transform.rotation.eulerAngles.y + 180)));
        duckRot = Mathf.RoundToInt(Mathf.Abs(from360To0(duckObject.transform.rotation.eulerAngles.y)));

        if (movement != Vector3.zero && isUsingWeapon == false)
        {
            if (isAiming == false)
            {
                RotateObject(false, runningHoldingGunPriority, gunHandObject, new Vector3(311.74908f, 47.78697f, 234.72995f)); //DONE
            }
            // The movement is negated because the model's forward points away from travel. The
            // zero-vector case is excluded by the check above, which also keeps LookRotation from
            // receiving zero.
            Quaternion turnRot = Quaternion.LookRotation(movement * -1, Vector3.up);
            duckObject.transform.localRotation = Quaternion.RotateTowards(duckObject.transform.localRotation, turnRot, turningSpeed * Time.deltaTime);
        }
        if (isUsingWeapon)
        {
            // While aiming or shooting, the model turns toward camera yaw + 180 + aimingAngle
            // rather than toward the walk direction.
            Quaternion aimRot = Quaternion.Euler(0,headAnchor.transform.rotation.eulerAngles.y + 180 + aimingAngle,0);
       
            if (isNormal)
            {
                duckObject.transform.localRotation = Quaternion.RotateTowards(duckObject.transform.localRotation, aimRot, aimTurningSpeed * Time.deltaTime);
                // This exact quaternion equality is true only once RotateTowards has fully arrived
                // at the target.
                if (duckObject.transform.localRotation == aimRot)
                {
                    isForward = true;
                }
                else if (duckObject.transform.localRotation != aimRot)
                {
                    isForward = false;
                }
            } else
            {
                duckObject.transform.localRotation = Quaternion.RotateTowards(duckObject.transform.localRotation, aimRot, aimTurningSpeed * Time.deltaTime);
                if (duckObject.transform.localRotation == aimRot)
                {
                    isForward = true;
                }
                else if (duckObject.transform.localRotation != aimRot)
                {
                    isForward = false;
                }                                 
            }
        } 
    }
    void GroundChecking()
    {
        if (isOnOff1 == true)
        {
            // The ray points downward from the feet and is only groundCheckDistance long. Only a
            // hit tagged "Ground" counts, and the loop stops at the first such hit.
            raycastGroundCheck = Physics.RaycastAll(feetPosition, transform.up * (-1), groundCheckDistance);

            if (raycastGroundCheck.Length != 0)
            {
                for (int i = 0; i < raycastGroundCheck.Length; i++)
                {
                    if (raycastGroundCheck[i].collider.gameObject.tag == "Ground")
                    {
                        isInGround = true;
                        animator.SetBool("IsGrounded", true);

                        if (enteredGround == false)
                        {
                            enteredGround = true;
                        }
                        break;
                    }
                }
            }
            else if (raycastGroundCheck.Length == 0)
            {
                isInGround = false;
                animator.SetBool("IsGrounded", false);
                animator.SetBool("Jumped", false);
                enteredGround = false;
            }
        }
    }

    void Jumping(bool startJump)
    {
        if (isOnOff1 == true)
        {
            if (startJump == true && isInGround == true)
            {
                animator.SetBool("Jumped", true);
                verticalSpeed = 0;
                // The square root needs -2 * gravity * jumpHeight to be positive, so gravity must
                // be negative. With gravity -5 and jumpHeight 2 the take-off speed is sqrt(20),
                // about 4.47. A positive gravity gives NaN here and also makes the fall below
                // accelerate upward.
                verticalSpeed = Mathf.Sqrt(-2f * gravity * jumpHeight);
                
            }
            else if (isInGround == false)
            {
                // Speed only accumulates while no ground was found this frame. On the ground it
                // keeps whatever value it last had, and the Move on the next line still applies
                // it.
                verticalSpeed += gravity * Time.deltaTime;
            }
            verticalMovement = transform.up * verticalSpeed * Time.deltaTime;
            charController.Move(verticalMovement);
        }
    }


    void MouseMovement()
    {
        if (!everythingScript.gamePaused)
        {

            if (done2 == false)
            {
                done2 = true;
            }
            mouseHorizontal = Input.GetAxis("Mouse X");
            mouseVertical = Input.GetAxis("Mouse Y");
            upDetectLevel = upDetector.transform.position.y;
            downDetectLevel = downDetector.transform.position.y;
            // The two detectors are stacked vertically. When the up detector sits lower than the
            // down detector the view is upside down, so horizontal mouse input is negated to keep
            // turning consistent on screen.
            if (upDetectLevel > downDetectLevel)
            {
                isNormal = true;
                transform.Rotate(0f, mouseHorizontal * mouseSens, 0f);
                // Yaw is applied in world space so it stays about the vertical axis. Pitch on the
                // next step is local, so the two do not mix.
                headAnchor.transform.Rotate(new Vector3(0f, mouseHorizontal * mouseSens), Space.World);
                headAnchor.transform.Rotate(-mouseVertical * mouseSens, 0, 0);
            }
            else
            {
                isNormal = false;
                transform.Rotate(0f, (mouseHorizontal * mouseSens) * (-1), 0f);
                headAnchor.transform.Rotate(new Vector3(0f, (mouseHorizontal * mouseSens) * (-1)), Space.World);
                headAnchor.transform.Rotate(-mouseVertical * mouseSens, 0, 0);

            }

        } else     //WHEN GAME IS PAUSED BASICALLY
        {
            done2 = false;
            // While paused, the head anchor slowly orbits in world space at 0.1 * pauseCameraSpeed
            // degrees per frame. This rate is per frame, not per second.
            headAnchor.transform.Rotate(0, 0.1f * -pauseCameraSpeed, 0, Space.World);

        }
    }
    /// <summary>
    /// Returns Euler angles, which the Unity engine normalises to 0–360 per axis.
    /// </summary>
    public Vector3 GetAnchorRotation()
    {
        return headAnchor.transform.rotation.eulerAngles;
    }
    public void SetAnchorRotation(Vector3 newRot)
    {
        headAnchor.transform.rotation = Quaternion.Euler(newRot);
    }

    void Aiming(bool startAim, bool stopAim)
    {
        if (hasGun || stopAim)
        {
            // Aiming can only start while unpaused, but releasing the button always ends it, so a
            // release during pause is not lost.
            if (startAim == true && !everythingScript.gamePaused)
            {
                isUsingWeapon = true;
                isAiming = true;
                playerCamera.GetComponent<Camera>().fieldOfView = aimingFieldOfView;
            }
            if (stopAim == true)
            {
                isUsingWeapon = false;
                isAiming = false;
                playerCamera.GetComponent<Camera>().fieldOfView = playerFieldOfView;
            }
        }
    }

    void Weapons()
    {
        // Powerup handling. done3 makes the 30-second timer restart only once per activation.
        // instaKillTimerStopped makes it stop only once after expiry. Each flag clears the other's
        // branch.
        if (hasInstaKill == true)
        {
            // The timer starts before the damage is set, so it runs even when the try block swallows
            // the case where there is no gun yet. A timer still running is stopped first, so a new
            // pickup restarts it.
            try
            {
                if (done3 == false)
                {
                    Debug.Log("2");
                    if (instaKillCoroutine != null) StopCoroutine(instaKillCoroutine);
                    instaKillCoroutine = StartCoroutine(instaKillTime());
                    done3 = true;
                    Debug.Log("2.5");
                }
                currGunShoot.damage = 999999;
            }
            catch
            {
            }

            instaKillTimerStopped = false;
        } else if (hasInstaKill == false) 
        {
            done3 = false;
            try
            {
                currGunShoot.damage = currGunShoot.defaultDamage;
                if (instaKillTimerStopped == false)
                {
                    StopCoroutine(instaKillCoroutine);
                    instaKillTimerStopped = true;
                    Debug.Log("7.5");
                }
            }
            catch
            {
            }
        }
        try
        {
            // The held gun is whatever object is child 0 of gunPosition. With no gun, this throws
            // and the reload check is skipped.
            currentWeapon = gunPosition.transform.GetChild(0).gameObject;
            currGunShoot = currentWeapon.GetComponent<GunShooting>();
            // A reload can start only when the magazine is not already full and reserve ammo
            // remains.
            if (Input.GetKeyDown(KeyCode.R) && currGunShoot.roundsLeft != currGunShoot.magSize && !currGunShoot.outOfAmmo)
            {
                isReloading = true;
                currSpeed = reloadingWalkSpeed;
                animator.SetTrigger("Reloading");
            }
        } catch { }

        // The holder is copied onto the hand bone every frame so the gun follows the animation.
        gunHolderEmpty.transform.position = gunHandObject.transform.position;
        gunHolderEmpty.transform.rotation = gunHandObject.transform.rotation;


        // Dropping copies the rounds in the magazine and the reserve ammo onto the ground item, so
        // picking it back up restores them. Marking gettingDestroyed hands removal of the held gun
        // to GunShooting.
        if (Input.GetKeyDown(KeyCode.G) & hasGun)
        {
            var item = Instantiate(groundGun, playerPosition, duckObject.transform.localRotation, groundGunParent).GetComponent<PickableItem>();
            item.roundsLeftGround = gunShootingScript.roundsLeft;
            item.ammoLeftGround = gunShootingScript.ammoLeft;
            gunShootingScript.gettingDestroyed = true;
            hasGun = false;
        }

        // The died flag makes the death drop happen once. This drop does not copy ammo onto the
        // ground item.
        if (isDead && !died && hasGun)
        {
            died = true;
            Instantiate(groundGun, playerPosition, duckObject.transform.localRotation, groundGunParent).GetComponent<PickableItem>();
            gunShootingScript.gettingDestroyed = true;
            hasGun = false;
        }
    }

    /// <summary>
    /// Called by the reload animation event subscribed in Awake, not from Update.
    /// </summary>
    void ReloadFinish()
    {
        isReloading = false;
        currSpeed = defaulSpeed;
    }

    void Shooting(bool startFire, bool stopFire)    //COOL FUNCTION, JUST UNDERSTAND THAT THIS IS FOR AUTOMATIC LEFT CLICK HOLD SHOOTING GUNS
    {
        if (hasGun || stopFire)
        {
            // This pose requests a lower priority number than running or standing, so it outranks
            // them whenever the shooting priority is set lower.
            if (isShooting == true && currGunShoot.magIsOut == false)
            {
                RotateObject(false, standingShootingGunPriority, gunHandObject, new Vector3(311.64078f, 75.74197f, 208.67914f));
            }

            // shootingDelayDone blocks a new press from starting a second firing loop before the
            // current fire-rate wait ends.
            if (startFire == true && shootingDelayDone == true && currGunShoot.magIsOut == false && isReloading == false)
            {
                enumeratorBool = true;
                StartCoroutine(automaticShooting());
                isShooting = true;
                isUsingWeapon = true;
                if (isAiming == false && isReloading == false)
                {
                    currSpeed = shootingWalkSpeed;
                }
            }

            if (stopFire == true)
            {
                // Clearing enumeratorBool is what actually ends the loop. It exits after its
                // current wait finishes.
                enumeratorBool = false;
                StopCoroutine(automaticShooting());
                isShooting = false;
                // While aiming or reloading, the weapon stance and its speed are kept; the aim and
                // reload paths own those states.
                if (isAiming == false && isReloading == false)
                {
                    isUsingWeapon = false;
                    currSpeed = defaulSpeed;
                }
            }
        }
    }

    void LookingDirection()
    {
        // The flag is reset each frame, and each hit in the ray list overwrites it. An untagged
        // hit after a health-bar hit clears it again, and RaycastAll gives no ordering guarantee.
        lookingAtFarmers = false;
        //Lots of raycasts in raycast all
        //RaycastCamera check
        currentLookDirection = Physics.RaycastAll(playerCamera.transform.position, playerCamera.transform.forward, 1000f);
        for (int i = 0; i < currentLookDirection.Length; i++)
        {
            // The bars show only after the H toggle has turned them on.
            if(enemyHealthBarsOn == true)
            {
                switch (currentLookDirection[i].collider.gameObject.tag)
                {
                    case "HB Head":
                        lookingAtFarmers = true;
                        // Parent depth differs per body-part tag because each hitbox sits at a
                        // different depth in the enemy rig. A head hitbox is seven levels below
                        // the FarmerType1 owner.
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch { }
                        break;
                    case "HB Body":
                        lookingAtFarmers = true;
                        // Body hitboxes are four levels deep.
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.GetComponent<FarmerType1>();
                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch { }
                        break;
                    case "HB Left Arm":
                        lookingAtFarmers = true;
                        // Arm hitboxes are eight levels deep.
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch { }
                        break;
                    case "HB Right Arm":
                        lookingAtFarmers = true;
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch { }
                        break;
                    case "HB Left Leg":
                        lookingAtFarmers = true;
                        // Leg hitboxes are five levels deep.
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch { }
                        break;
                    case "HB Right Leg":
                        lookingAtFarmers = true;
                        lookedFarmerScript = currentLookDirection[i].collider.gameObject.transform.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                        try
                        {
                            lookedFarmerScript.healthBarEmpty.SetActive(true);
                        }
                        catch { }
                        break;
                    default:
                        lookingAtFarmers = false;
                        break;
                }
            }
        }
    }
    void AnimationPlaying()
    {
        if (hasGun)
        {
            animator.SetBool("Has Gun", true);
        }
        else
        {
            animator.SetBool("Has Gun", false);
        }
            
        // Running is set true here but cleared only in the movement == zero block below. While a
        // weapon is in use and the player is moving, it keeps its previous value.
        if (movement != Vector3.zero && isUsingWeapon == false)
        {
            animator.SetBool("Running", true);
        }

        if (isShooting == true && currGunShoot.magIsOut == false)
        {
            animator.SetBool("Shooting", true);
        }
        else
        {
            animator.SetBool("Shooting", false);
        }

        // Aiming overrides currSpeed every frame, so aim speed wins over the shooting and reload
        // speeds set elsewhere.
        if (isAiming == true)
        {
            currSpeed = aimingSpeed;
            RotateObject(false, aimingGunPriority, gunHandObject, new Vector3(302.8271f, 70.06714f, 217.27707f));
            animator.SetBool("Aiming", true);
            // Idle is only switched on here and is switched off by any nonzero axis below, so the
            // last true direction wins.
            if (forwardBackwardAxis == 0 && lateralAxis == 0)
            {
                animator.SetBool("AimIdle", true);
            }
            if (forwardBackwardAxis > 0)
            {
                animator.SetBool("AimGoForward", true);
                animator.SetBool("AimIdle", false);
                animator.SetBool("AimGoBackward", false);
            }
            else
            {
                animator.SetBool("AimGoForward", false);
            }
            if (forwardBackwardAxis < 0)
            {
                animator.SetBool("AimGoBackward", true);
                animator.SetBool("AimIdle", false);
                animator.SetBool("AimGoForward", false);
            }
            else
            {
                animator.SetBool("AimGoBackward", false);
            }
            if (lateralAxis > 0)
            {
                animator.SetBool("AimGoRight", true);
                animator.SetBool("AimIdle", false);
                animator.SetBool("AimGoLeft", false);
            }
            else
            {
                animator.SetBool("AimGoRight", false);
            }
            if (lateralAxis < 0)
            {
                animator.SetBool("AimGoLeft", true);
                animator.SetBool("AimIdle", false);
                animator.SetBool("AimGoRight", false);
            }
            else
            {
                animator.SetBool("AimGoLeft", false);
            }
        }
        else
        {
            animator.SetBool("Aiming", false);
            // Default speed is restored only when neither reload nor firing owns currSpeed.
            if (isReloading == false && isShooting == false) { 
                currSpeed = defaulSpeed;
            }
        }

        if (movement == Vector3.zero)
        {
            animator.SetBool("Running", false);
            if (isAiming == false)
            {
                RotateObject(false, standingHoldingGunPriority, gunHandObject, new Vector3(320.65796f, 33.627808f, 245.1357f));
            }
        }
    }

    void DuckFootsteps()
    {
        feetAudioSrc.PlayOneShot(duckFootstep);
    }

    /// <summary>
    /// Waits one second and destroys the blood effect. The destroy ends the effect after that first
    /// wait.
    /// </summary>
    IEnumerator BloodSelfDestroy(GameObject instance)
    {
        for (; ; )
        {
            yield return new WaitForSeconds(1f);
            Destroy(instance.gameObject);
            yield break;
        }
    }

    public void BloodEffectSpawn()
    {
        // Spawned 0.8 units below the player origin and parented to this transform, so it follows
        // the player.
        GameObject instance = Instantiate(bloodEffect, new Vector3(playerPosition.x, playerPosition.y - 0.8f, playerPosition.z), Quaternion.identity, this.transform);
        StartCoroutine(BloodSelfDestroy(instance));
        StopCoroutine(BloodSelfDestroy(instance));
    }

    void Needs2GoFirst() //PRIORITY
    {
        if (Input.GetKeyDown(KeyCode.H))
        {
            if (toggledHealthBars == true)
            {
                enemyHealthBarsOn = false;
                toggledHealthBars = false;
                miniMap.enabled = false;
                healthBarImage1.enabled = false;
                healthBarImage2.enabled = false;

            }
            else if (toggledHealthBars == false)
            {
                enemyHealthBarsOn = true;
                toggledHealthBars = true;
                miniMap.enabled = true;
                healthBarImage1.enabled = true;
                healthBarImage2.enabled = true;
            }
        }
        // Damage is detected by a change in the counter that other code bumps. Each change spawns
        // exactly one blood effect, however many hits happened between frames.
        if (tookDmgCheck != pastTookDmg)
        {
            tookDmg = true;
            pastTookDmg = tookDmgCheck;
            BloodEffectSpawn();
        } else
        {
            tookDmg = false;
        }

        // isDead is only ever set true here, never back to false, so death lasts until the next
        // Start.
        if (currentHealth <= 0)
        {
            isDead = true;
        }
        // Base walk speed is 3 without a gun and 2 with one. It is rewritten every frame, so
        // inspector values for defaulSpeed are overwritten.
        if (!hasGun) //UPDATES PLAYERS SPEED BASED ON HAVING GUN OR NOT
        {
            defaulSpeed = 3f;

        } else
        {
            defaulSpeed = 2f;
        }

        try
        {
            // The gun script and muzzle particles are looked up again by fixed child paths every
            // frame. With no gun, the lookup throws and the previous values are kept.
            gunShootingScript = gameObject.transform.parent.GetChild(2).GetChild(0).GetChild(0).GetComponent<GunShooting>(); //PROGRAMMING ORDER SEEMS WEIRD, BUT THIS ID THE ORDER
            gunShootParticles[0] = gunPosition.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<ParticleSystem>(); //MUZZLE FLASHES ARE CONNECTED TO THE EMPTY BOX CONTAING THE GUN
            gunShootParticles[1] = gunPosition.transform.GetChild(0).GetChild(1).GetChild(1).GetComponent<ParticleSystem>();
            weaponFireRateSecs = gunShootingScript.fireRateSecs;
        }
        catch
        {
        }
        playerPosition = transform.position;  //THE ACTUAL MODEL POSITION, RIGHT SIDE TOP SPOT
        // Child 0 is the feet marker used as the origin for the ground ray.
        feetPosition = transform.GetChild(0).transform.position; //THE EMPTY GROUND CHECK THING THE CHILD OF PLAYERTEMPLATE, NOT DUCKOBJECT
        // isInGround is cleared every frame here. Needs2GoFirst runs before GroundChecking, so
        // only a "Ground"-tagged hit found this same frame can set it back to true before Jumping
        // reads it.
        isInGround = false;
    }

    /// <summary>
    /// Lower numbers win. A priority of 100 or more never becomes the current winner because the
    /// reset value is 100. Nothing rotates unless rotateGun is on, and the whole method does
    /// nothing while paused, which keeps the pose frozen.
    /// </summary>
    void RotateObject(bool reset, int priority, GameObject Object, Vector3 Rotation) //DYNAMIC ROTATION SYSTEM (I KNOW NOT LERP,GETS ON)
    {
        if (!everythingScript.gamePaused)
        {
            if (reset == true)  //ACTUALLY SETS EVERYTHING TO VERY UNIMPORTANT ON RESET
            {
                rotateObjectPriority = rotateObjectCurrent;
                rotateObjectCurrent = 100;

            }
            else
            {
                if (priority < rotateObjectCurrent)
                {
                    rotateObjectCurrent = priority;
                }
                if (priority == rotateObjectPriority && rotateGun == true) //CHANGES ROTATION IF GUN ROTATION IS READY
                {
                    Object.transform.localRotation = Quaternion.Euler(Rotation);
                }
            }
        }
    }
    /// <summary>
    /// The per-frame minimum priority, rebuilt after each reset.
    /// </summary>
    int rotateObjectCurrent;  //THESE ARE VERY CONFUSING TO CALL IT FROM ANOTHER 
    /// <summary>
    /// Last frame's winning priority; only a call with this exact value applies its rotation.
    /// </summary>
    int rotateObjectPriority;

    /// <summary>
    /// Wraps by a single 360 only. Input must stay between -360 and 720, or the result falls
    /// outside 0 to 360. Example: 450 becomes 90 and -30 becomes 330.
    /// </summary>
    float from360To0 (float numb) //METHOD NEEDED TO ROTATE BECAUSE CORRECTS THE NUMBER I THINK
    {
        if (numb > 360)
        {
            numb -= 360;
        }
        if (numb < 0)
        {
            numb += 360;
        }
        return numb;
    }

    //--------------------------------------------------------------------------------------------------COROUTINES-------------------------------------------------COROUTINES----------------------------

    IEnumerator automaticShooting()  //COROUTINE (IM NO DESCRIBING A COROUTINE, PLEASE JUST WATCH VIDEO, "THIS FUNTION JUST GOES TROUGH ONE LOAD OF IT AND THEN GOES TO UPDATE, UPDATE ONLY UPDATES IF VARIABLE CHANGES")
    {
        // Fires one shot and both muzzle particles, then waits weaponFireRateSecs. A rate of 0.1
        // gives ten shots per second while the button is held.
        while (enumeratorBool == true)
        {

            gunShootingScript.ShootGun();
            // Both slots must have been filled in Needs2GoFirst. An unfilled slot is null here.
            foreach (ParticleSystem shootingGunParticles in gunShootParticles)
            {
                shootingGunParticles.Play();
            }
            shootingDelayDone = false;
            yield return new WaitForSeconds(weaponFireRateSecs);
            shootingDelayDone = true;
        }
    }
    
    /// <summary>
    /// Draws the look ray every 0.1 s in the Scene view; it has no gameplay effect.
    /// </summary>
    IEnumerator drawRaycastLook() //NOT ACTUAL COROUTINE, BUT IS ACTUAL RAYCAST ON THE WHOLE OF THE THING
    {
        while (true) //THIS JUST MEANS IT IS ALOWAYS ON
        {
            yield return new WaitForSeconds(0.1f); //EXTREME LAG REDUCING, DUNO HOW IT WORKS
            Debug.DrawRay(targetDirectionObject.transform.position, playerCamera.transform.forward, Color.blue, 0.1f);
        }
    }

    /// <summary>
    /// The loop body runs once. After a 30-second wait it turns the powerup off, and Weapons then
    /// restores default damage.
    /// </summary>
    public IEnumerator instaKillTime() //COROUTINE TIMER FOR INSTAKILL POWERUP (ALSO NOT ACTUAL COROUTINE IN THAT SENSE JUST A COUROUTINE)
    {
        while (hasInstaKill)
        {
            Debug.Log("4");
            yield return new WaitForSeconds(30.0f);
            hasInstaKill = false;
            Debug.Log("5");
        }
    }
}
