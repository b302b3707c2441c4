/*
 * Drives one spawned enemy: it chases the player on a NavMesh, swings when in reach, shows a
 * health bar and may drop a random bonus on death. Start finds the round manager, the player and
 * the bonus container by fixed positions in the scene hierarchy. Awake ties the attack, step and
 * death callbacks of an AnimationEventHandler in the children to this enemy. Each frame Update
 * moves the enemy, checks its health and applies damage, while animation events decide when a
 * swing starts and ends and when the body is removed. Other code damages this enemy by lowering
 * currentHealth.
 */
using UnityEngine;
using UnityEngine.AI;

public class FarmerType1 : MonoBehaviour
{
    [Header("Control")]

    [SerializeField] private GameObjects gameObjectsScript;
    [SerializeField] private PlyrCtrl playerCtrlScript;
    private int bonusChance;
    public GameObject Bonus;
    private Transform BonusParent;
    
    [Header("Farmer Stats")]

    [SerializeField] public float defaultHealth;
    [SerializeField] private float damage;
    private bool attackDelayDone;
    [SerializeField] private float speedMin, speedMax, attackDistance = 1f, gravity;
    [SerializeField] private int bonusDropChanceOneInNum = 10;
    private Animator animator;
    private bool isExecutingAttack = false;
    private bool hasHitPlayer = false;
    private bool isDead = false;

    [Header("Health Bar")]
    
    public GameObject healthBarEmpty;
    private GameObject healthBarGreen;
    private float greenBarSize2HealthComparison;

    [Header("Current Stats")]

    public float currentHealth;
    private NavMeshAgent agent;

    [Header("Audio")]
    public AudioSource feetSrc, headSrc;
    public AudioClip[] footsteps;
    private int randomStep;
    public AudioClip[] attacks;
    private int randomAttack;

    /// <summary>
    /// The three-parent climb reaches the object carrying GameObjects, and that object's
    /// first-child chain leads to the player. These indexes must match the scene layout, or the
    /// lookups return the wrong object or throw. Speed is rolled once, between speedMin and
    /// speedMax.
    /// </summary>
    private void FarmerAllStartCommands()
    {
        gameObjectsScript = transform.parent.parent.parent.GetComponent<GameObjects>();
        playerCtrlScript = transform.parent.parent.parent.GetChild(0).GetChild(0).GetChild(0).GetComponent<PlyrCtrl>();
        currentHealth = defaultHealth;
        healthBarEmpty = transform.GetChild(1).gameObject;
        healthBarGreen = transform.GetChild(1).GetChild(0).gameObject;
        agent = GetComponent<NavMeshAgent>();
        agent.speed = Random.Range(speedMin, speedMax);

        attackDelayDone = true;
        animator = transform.GetChild(0).GetComponent<Animator>();
        BonusParent = transform.parent.parent.GetChild(2).transform;
    }

    private void FarmerMovement()
    {
        // Distance is measured in a straight line, not along the path. Beyond attackDistance the
        // agent is sent toward the player's current position every frame.
        if ((transform.position - playerCtrlScript.playerEmptyObject.transform.position).magnitude > attackDistance)
        {
            agent.isStopped = false;
            agent.SetDestination(playerCtrlScript.playerEmptyObject.transform.position);

            animator.SetBool("Running", true);
            animator.SetBool("Attacking", false);
        }
        else
        {
            agent.isStopped = true;

            animator.SetBool("Running", false);

            if (attackDelayDone == true)
            {
                animator.SetBool("Attacking", true);
            }
        }
    }

    private void HealthControl()
    {
        if (playerCtrlScript.lookingAtFarmers == false)
        {
            healthBarEmpty.SetActive(false);
        }

        // Full health fills half the bar width: with defaultHealth 100 and currentHealth 50, the x
        // scale is 50 / 200 = 0.25.
        greenBarSize2HealthComparison = defaultHealth * 2;
        healthBarGreen.transform.localScale = new Vector3(currentHealth/greenBarSize2HealthComparison, healthBarGreen.transform.localScale.y,healthBarGreen.transform.localScale.z);

        // Setting isDead stops Update from calling this again, so the kill score and the death
        // roll happen once. The body stays until the death animation fires OnDeath.
        if (currentHealth <= 0)
        {
            agent.isStopped = true;
            // The int range gives 1 to 5, which selects the death animation.
            int deathAnim = Random.Range(1,6);
            animator.SetBool("IsDead", true);
            animator.SetInteger("DeathAnim",deathAnim);
            isDead = true;
            playerCtrlScript.score += playerCtrlScript.killPointsMult;
            Destroy(healthBarEmpty);
        }
    }

    private void BonusSpawn()
    {
        // Random.Range with ints excludes the max, so the max is one past the number; with 10 the
        // roll is 1..10 and the drop chance is one in ten.
        bonusChance = Random.Range(1,bonusDropChanceOneInNum + 1);

        if (bonusChance == 1)
        {
            GameObject instantiatedBonus = Instantiate(Bonus, new Vector3(transform.position.x,transform.position.y + 0.55f, transform.position.z), Quaternion.identity, BonusParent);
            BonusesScript instantiatedBonusScript = instantiatedBonus.GetComponent<BonusesScript>();
            // The type roll spans 1 to bonusesAmount inclusive.
            instantiatedBonusScript.bonusType = Random.Range(1,instantiatedBonusScript.bonusesAmount + 1);
        }
    }

    /// <summary>
    /// The death animation event calls this: it rolls the drop, lowers the manager's spawnedFarmers
    /// and removes the farmer.
    /// </summary>
    private void OnDeath()
    {
        BonusSpawn();
        gameObjectsScript.spawnedFarmers -= 1;
        Destroy(gameObject);
    }

    /// <summary>
    /// Deals damage at most once per swing. AttackTrue opens the window when the swing animation
    /// starts, hasHitPlayer closes it after one hit, and ResetMeleeAttack clears both when the
    /// swing ends. The player must still be within attackDistance while the window is open.
    /// </summary>
    private void ExecuteAttack()
    {
        if (isExecutingAttack == false || hasHitPlayer == true)
        {
            return;
        }

        var distance = (transform.position - playerCtrlScript.playerEmptyObject.transform.position).magnitude;

        if (distance < attackDistance)
        {
            playerCtrlScript.tookDmgCheck += 1;
            playerCtrlScript.currentHealth -= damage;
            hasHitPlayer = true;
        }
    }

    private void AttackTrue()
    {
        randomAttack = Random.Range(0,attacks.Length);
        headSrc.PlayOneShot(attacks[randomAttack]);
        isExecutingAttack = true;
    }

    private void ResetMeleeAttack()
    {
        hasHitPlayer = false;
        isExecutingAttack = false;
    }

    private void FarmerFootStep()
    {
        randomStep = Random.Range(0, footsteps.Length);
        feetSrc.PlayOneShot(footsteps[randomStep]);
    }

    private void Awake()
    {
        // If no handler is found in the children, none of the callbacks are hooked. The farmer
        // then cannot hurt the player, play steps or be removed after dying.
        var animationEventHandler = GetComponentInChildren<AnimationEventHandler>();

        if (animationEventHandler == null)
        {
            return;
        }

        animationEventHandler.onStartMeleeAttack += AttackTrue;
        animationEventHandler.onFinishMeleeAttack += ResetMeleeAttack;
        animationEventHandler.onFarmerDeath += OnDeath;
        animationEventHandler.onFarmerStep += FarmerFootStep;
    }

    private void Start()
    {
        FarmerAllStartCommands();
    }

    private void Update()
    {
        // Once the player's health reaches zero, every living farmer stops and plays the win
        // animation instead of acting.
        if (playerCtrlScript.currentHealth <= 0 && isDead == false)
        {
            animator.SetBool("Win", true);
            agent.isStopped = true;
            return;
        }

        if (isDead == false)
        {
            // An exception in any step ends this farmer's update for the frame, and the same steps
            // run again next frame.
            try
            {
                FarmerMovement();
                HealthControl();
                ExecuteAttack();
            }
            catch
            {
                return;
            }
        }
    }
}
