/*
 * Handles one gun: the ammo display, reload bookkeeping, firing a ray into the scene, and damaging
 * and scoring hits on farmer hitboxes. Start finds the player controller and the aim object by
 * fixed hierarchy positions, and Awake hooks ReloadGun to the reload animation's finish event.
 * Update refreshes the ammo text, the out-of-ammo flag, the ray origin and the fire-rate value.
 * ShootGun is public and uses the origin from the latest refresh. A hit lowers the farmer's
 * currentHealth directly, and FarmerType1 reacts to the drop on its next update.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class GunShooting : MonoBehaviour
{
    [Header("GunSpecs")]

    public float damage;
    public float defaultDamage;
    public int roundsLeft = 30;
    public int ammoLeft = 120;
    [SerializeField] private float range;
    /// <summary>
    /// This is a fixed constant in the fire-rate formula.
    /// </summary>
    private float fireRateNum2Secs = 1000f;
    public int magSize, startAmmo;
    public bool magIsOut, outOfAmmo, isReloading;
    [SerializeField] private float fireRateNum;
    public float fireRateSecs;

    [Header("DamageMultipliers")]

    [SerializeField] private float headShotMult;
    [SerializeField] private float bodyShotMult, leftArmShotMult, rightArmShotMult, leftLegShotMult, rightLegShotMult;

    [Header("Script")]

    [SerializeField] private PlyrCtrl plyrCtrl;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private GameObject targetDirection, objectBulletSpawn;
    [SerializeField] private FarmerType1 hitFarmerScript;
    [SerializeField] private AudioSource audioSrc;
    [SerializeField] private AudioClip gunShotSound;
    [SerializeField] private GameObject scoreText;
    [SerializeField] private TextMeshProUGUI scoreTMP;
    public GameObject bloodEffect;
    public bool gettingDestroyed = false;
    private Vector3 bulletSpawn;
    private bool enumSS = true;
    private Coroutine showScoreVar;

    private void StartCommands()
    {
        damage = defaultDamage;
        // The player controller sits three levels up and the aim object four levels up, under
        // fixed child indexes. The ray starts at the aim object's position and points along its
        // forward.
        plyrCtrl = transform.parent.parent.parent.GetChild(0).GetComponent<PlyrCtrl>();
        targetDirection = transform.parent.parent.parent.parent.GetChild(1).GetChild(2).GetChild(0).gameObject;
        objectBulletSpawn = targetDirection;
    }

    private void MainUpdateCode()
    {
        // Shown as rounds in the magazine over reserve ammo, such as "30/120".
        text.text = roundsLeft.ToString() + "/" + ammoLeft.ToString();
        
        if (ammoLeft < 1)
        {
            outOfAmmo = true;
        }
        else
        {
            outOfAmmo = false;
        }

        // Other code can request destruction by setting this flag, and the object is removed on
        // its next update.
        if (gettingDestroyed)
        {
            gettingDestroyed = false;
            Destroy(gameObject);
        }

        bulletSpawn = objectBulletSpawn.transform.position;

        // This works out as 10 / fireRateNum: a fireRateNum of 20 gives 1000 / 20 / 100 = 0.5
        // seconds.
        fireRateSecs = fireRateNum2Secs / fireRateNum / 100;
    }

    /// <summary>
    /// Runs when the reload animation finishes. Nothing changes when the magazine is already full
    /// or the reserve is empty.
    /// </summary>
    private void ReloadGun()
    {
        if (roundsLeft != magSize && outOfAmmo == false)
        {
            // Takes only the missing rounds from the reserve: with magSize 30, roundsLeft 10 and
            // ammoLeft 120, the reserve drops to 100 and the magazine fills.
            ammoLeft -= (magSize - roundsLeft);
            
            // Here the reserve could not cover the gap. With 15 in reserve and 20 missing,
            // ammoLeft becomes -5, roundsLeft becomes -5 + 30 = 25, and the reserve is clamped to
            // 0.
            if (ammoLeft < 0)
            {
                roundsLeft = ammoLeft + magSize;
                ammoLeft = Mathf.Max(0,ammoLeft);
            }
            else
            {
                roundsLeft = magSize;
            }

            magIsOut = false;
        }
    }

    /// <summary>
    /// Removes the spawned blood effect after one second of scaled time.
    /// </summary>
    private IEnumerator BloodSelfDestroy(GameObject instance)
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            Destroy(instance.gameObject);
            yield break;
        }
    }

    private void BloodEffectSpawn(RaycastHit hitLimb)
    {
        // The effect is parented to the hit limb, so it follows the limb's movement.
        var instance = Instantiate(bloodEffect,hitLimb.transform);
        StartCoroutine(BloodSelfDestroy(instance));
    }

    private IEnumerator ShowScoreTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(2);
            scoreText.SetActive(false);
            StopCoroutine(showScoreVar);
        }
    }

    /// <summary>
    /// Shows the current score and restarts the two-second hide timer. A string of hits keeps the
    /// score visible until two seconds after the last one.
    /// </summary>
    private void ShowScore()
    {
        scoreText.SetActive(true);
        scoreTMP.text = plyrCtrl.score.ToString();
        try
        {
            StopCoroutine(showScoreVar);
        }
        catch
        {
        }
        
        showScoreVar = StartCoroutine(ShowScoreTime());
    }

    public void ShootGun()
    {
        // With an empty magazine the shot only sets magIsOut, with no sound and no ray.
        if (roundsLeft > 0)
        {
            magIsOut = false;
            audioSrc.PlayOneShot(gunShotSound);
            roundsLeft -= 1;

            // RaycastAll does not sort hits by distance, so they are sorted here and the nearest
            // tagged hit is the one that counts.
            RaycastHit[] raycastHit = Physics.RaycastAll(bulletSpawn, targetDirection.transform.forward, range);
            System.Array.Sort(raycastHit, (a, b) => a.distance.CompareTo(b.distance));

            Debug.DrawRay(bulletSpawn, targetDirection.transform.forward, Color.red, 10f);
            
            // Only one hitbox per shot is damaged because each match breaks out of the loop, and a
            // solid collider before any hitbox, such as a wall, stops the shot.
            for (int i = 0; i < raycastHit.Length; i++)
            {
                if (raycastHit[i].collider.gameObject.CompareTag("HB Head"))
                {
                    
                    // Each hitbox tag sits at its own depth below the farmer's root. The parent
                    // climb is seven levels for the head, four for the body, eight for the arms
                    // and five for the legs, and these must match the farmer prefab.
                    hitFarmerScript = raycastHit[i].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    // Damage scales by the part's multiplier: with damage 20 and headShotMult 2,
                    // the farmer loses 40.
                    hitFarmerScript.currentHealth -= (damage * headShotMult);

                    // Hit points are awarded only while the farmer survives the hit. FarmerType1
                    // adds the kill award when it sees its health at or below zero.
                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score = plyrCtrl.score + plyrCtrl.headPointsMult;
                    }

                    ShowScore();

                    BloodEffectSpawn(raycastHit[i]);
                    
                    break;
                }
                
                else if (raycastHit[i].collider.gameObject.CompareTag("HB Body"))
                {
                    hitFarmerScript = raycastHit[i].collider.gameObject.transform.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    hitFarmerScript.currentHealth -= (damage * bodyShotMult);

                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score = plyrCtrl.score + plyrCtrl.bodyPointsMult;
                    }

                    ShowScore();

                    BloodEffectSpawn(raycastHit[i]);

                    break;
                }
                
                else if (raycastHit[i].collider.gameObject.CompareTag("HB Left Arm"))
                {
                    hitFarmerScript = raycastHit[i].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    hitFarmerScript.currentHealth -= (damage * leftArmShotMult);

                    if (hitFarmerScript.currentHealth > 0)
                    {
                        // Arms and legs share limbPointsMult for score, but each uses its own
                        // damage multiplier.
                        plyrCtrl.score = plyrCtrl.score + plyrCtrl.limbPointsMult;
                    }

                    ShowScore();

                    BloodEffectSpawn(raycastHit[i]);

                    break;
                }
                
                else if (raycastHit[i].collider.gameObject.CompareTag("HB Right Arm"))
                {
                    hitFarmerScript = raycastHit[i].collider.gameObject.transform.parent.parent.parent.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    hitFarmerScript.currentHealth -= (damage * rightArmShotMult);
                    
                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score = plyrCtrl.score + plyrCtrl.limbPointsMult;
                    }

                    ShowScore();

                    BloodEffectSpawn(raycastHit[i]);

                    break;
                }
                
                else if (raycastHit[i].collider.gameObject.CompareTag("HB Left Leg"))
                {
                    hitFarmerScript = raycastHit[i].collider.gameObject.transform.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    hitFarmerScript.currentHealth -= (damage * leftLegShotMult);
                        
                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score = plyrCtrl.score + plyrCtrl.limbPointsMult;
                    }

                    ShowScore();

                    BloodEffectSpawn(raycastHit[i]);

                    break;
                }
                
                else if (raycastHit[i].collider.gameObject.CompareTag("HB Right Leg"))
                {
                    hitFarmerScript = raycastHit[i].collider.gameObject.transform.parent.parent.parent.parent.parent.GetComponent<FarmerType1>();
                    hitFarmerScript.currentHealth -= (damage * rightLegShotMult);

                    if (hitFarmerScript.currentHealth > 0)
                    {
                        plyrCtrl.score = plyrCtrl.score + plyrCtrl.limbPointsMult;
                    }

                    ShowScore();

                    BloodEffectSpawn(raycastHit[i]);

                    break;
                }
                
                else
                {
                    // For an untagged collider, a trigger volume is skipped and the next hit is
                    // tried.
                    hitFarmerScript = null;

                    if (!raycastHit[i].collider.isTrigger)
                    {
                        break;
                    }
                }
            }
        }

        else
        {
            magIsOut = true;
        }
    }

    /// <summary>
    /// The handler is found on a fixed sibling path of the player object, not in this gun's
    /// children. Without it ReloadGun is not called and the magazine does not refill.
    /// </summary>
    private void Awake()
    {
        var animationEventHandler = transform.parent.parent.parent.GetChild(1).GetChild(0).transform.GetComponent<AnimationEventHandler>();

        if (animationEventHandler == null)
        {
            return;
        }
        
        animationEventHandler.onFinishReload += ReloadGun;
    }

    private void Start()
    {
        StartCommands();
    }

    private void Update()
    {
        MainUpdateCode();
    }
}
