/*
 * Runs the wave loop: it spawns farmers at random spawn points, counts rounds, and pauses between
 * rounds while showing the next round number. Update calls Rounds every frame, and the
 * waitedForFarmer flag paces spawning: WaitForSpawningFarmers sets it back every two seconds. When
 * the round's quota is spawned and spawnedFarmers reads zero, the player is healed and two
 * coroutines run the break and the round text. The next round's start stops both with
 * StopAllCoroutines. Farmers lower spawnedFarmers themselves when they die.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class GameObjects : MonoBehaviour
{
    [Header("Control")]

    [SerializeField] private bool isOnOff1;
    [SerializeField] private PlyrCtrl plyrCtrl;
    [SerializeField] private TextMeshProUGUI roundText;
    private int outerInnerChance, innerChanceNum, outerChanceNum;

    [Header("Object Assigning")]

    [SerializeField] private GameObject farmerPrefab;
    [SerializeField] private GameObject enemiesEmpty;
    private Transform currSpawnPoint;

    [Header("Rounds")]

    [SerializeField] private float secondsBetweenRounds;
    public int currentRound, firstRoundSpawnAmount, spawnAmountMult;
    public int[] roundOverride;
    private bool ongoingRound = false, finishedRound = false;
    /// <summary>
    /// Starts at 1 while farmers decrement it on death; it is not reset between rounds.
    /// </summary>
    public int spawnedFarmers = 1;
    public int currFarmSpawns = 0;
    private bool startedRound = true, waitedForFarmer = true;
    private int currShownRound = 1;

    private void AllStartCommands()
    {
        // This is the same first-child chain that farmers use to find the player.
        plyrCtrl = transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<PlyrCtrl>();
        currShownRound = 1;
    }
    
    /// <summary>
    /// After each wait of secs it re-enables spawning and hides the round text left from the break.
    /// It loops until StopAllCoroutines stops it.
    /// </summary>
    private IEnumerator WaitForSpawningFarmers(float secs)
    {
        while(true)
        {
            yield return new WaitForSeconds(secs);

            if (roundText.enabled)
            {
                roundText.enabled = false;
            }

            waitedForFarmer = true;
        }
    }

    private void Rounds()
    {
        if (startedRound)
        {
            // This runs once per round, on the first frame after WaitForNextRound clears
            // ongoingRound.
            if (ongoingRound == false)
            {
                currFarmSpawns = 0;
                // A roll of 2 out of 1 to 5 (one in five) doubles the multiplier, and any other
                // roll adds one. With firstRoundSpawnAmount 3 and spawnAmountMult 4, the quota
                // becomes 3 × 8 = 24 on a double or 3 × 5 = 15 otherwise.
                int rarityGold = Random.Range(1,6);

                if (rarityGold == 2)
                {
                    spawnAmountMult *= 2;
                }
                else
                {
                    spawnAmountMult += 1;
                }

                currentRound += 1;
                // Stops the previous break's WaitForNextRound and RoundTextShow loops, so they
                // cannot reset the round flags again mid-round.
                StopAllCoroutines();
            }

            ongoingRound = true;

            // A round listed in roundOverride spawns nothing; any other round spawns at most one
            // farmer per pass, every two seconds, once the whole list has been checked.
            for (int i = 0; i <= roundOverride.Length; i++)
            {
                if (waitedForFarmer == true && currFarmSpawns < firstRoundSpawnAmount * spawnAmountMult && i < roundOverride.Length && currentRound == roundOverride[i])
                {
                    Debug.Log("override");

                    break;
                }

                else if (waitedForFarmer == true && currFarmSpawns < firstRoundSpawnAmount * spawnAmountMult && i == roundOverride.Length)
                {
                    // Restarts the two-second pacing timer, so only one spawn timer runs at a
                    // time.
                    StopAllCoroutines();
                    waitedForFarmer = false;
                    StartCoroutine(WaitForSpawningFarmers(2));
                    SpawnFarmer();
                    currFarmSpawns += 1;
                    break;
                }
            }
        }

        // While the last farmers are alive this holds every frame, and spawn timers are stopped
        // each time. Once the round finishes, finishedRound and startedRound block re-entry during
        // the break.
        if (currFarmSpawns == firstRoundSpawnAmount * spawnAmountMult && finishedRound == false && startedRound == true)
        {
            StopAllCoroutines();

            if (spawnedFarmers == 0)
            {
                startedRound = false;
                finishedRound = true;
                // Refills the player's health between rounds.
                plyrCtrl.currentHealth = plyrCtrl.maxHealth;
                StartCoroutine(WaitForNextRound(secondsBetweenRounds));
                StartCoroutine(RoundTextShow());
            }
        }
    }

    /// <summary>
    /// Every secs it resets the round flags, until the next round's StopAllCoroutines ends it. The
    /// break therefore lasts secondsBetweenRounds.
    /// </summary>
    private IEnumerator WaitForNextRound(float secs)
    {
        while (true)
        {
            yield return new WaitForSeconds(secs);

            startedRound = true;

            ongoingRound = false;

            finishedRound = false;

            waitedForFarmer = true;
        }
    }

    /// <summary>
    /// Shows the round text, then after one second writes currentRound + 1. That is the number the
    /// coming round takes when Rounds increments it. It repeats each second until stopped.
    /// </summary>
    private IEnumerator RoundTextShow()
    {
        while(true)
        {
            roundText.enabled = true;

            yield return new WaitForSeconds(1f);

            currShownRound = currentRound + 1;

            roundText.text = currShownRound.ToString();
        }
    }

    private void SpawnFarmer()
    {
        // Values run 1 to 3. A 3 (one in three) picks among the first five children of
        // enemiesEmpty, and a 1 or 2 picks among children 5 to 8, so those nine spawn points must
        // exist in that order.
        outerInnerChance = Random.Range(1,4);

        if (outerInnerChance == 3)
        {
            innerChanceNum = Random.Range(1, 6);

            switch (innerChanceNum)
            {
                case 1:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(0).gameObject.transform;
                    break;
                case 2:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(1).gameObject.transform;
                    break;
                case 3:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(2).gameObject.transform;
                    break;
                case 4:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(3).gameObject.transform;
                    break;
                case 5:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(4).gameObject.transform;
                    break;
            }
        }
        
        else
        {
            innerChanceNum = Random.Range(1, 5);

            switch (innerChanceNum)
            {
                case 1:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(5).gameObject.transform;
                    break;
                case 2:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(6).gameObject.transform;
                    break;
                case 3:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(7).gameObject.transform;
                    break;
                case 4:
                    currSpawnPoint = enemiesEmpty.transform.GetChild(8).gameObject.transform;
                    break;
            }
        }
        

        // Parenting to the spawn point sets the farmer's place in the hierarchy, and FarmerType1's
        // fixed parent climbs depend on that place.
        Instantiate(farmerPrefab, currSpawnPoint);
        spawnedFarmers += 1;
    }

    private void Start()
    {
        AllStartCommands();
    }

    private void Update()
    {
        // E spawns one extra farmer outside the round quota, and that farmer still raises
        // spawnedFarmers.
        if (Input.GetKeyUp(KeyCode.E))
        {
            SpawnFarmer();
        }

        Rounds();
    }
}
