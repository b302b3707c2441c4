/*
 * A pickup whose bonusType, read once in Start, picks which render is shown and which effect flags
 * are set. When the Player enters its trigger, it applies the flagged effects to the PlyrCtrl
 * found by object name. It then hides its renders, plays the particle burst on child 1 and
 * destroys itself. Independently, LifeSpan started in Start removes the pickup after blinking if
 * nobody collects it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class BonusesScript : MonoBehaviour
{
    //special variables:
    [Header("Type")]
    public int lifetime;
    /// <summary>
    /// Read only in Start, so it must be set before the first frame. Values outside 1 to 4 leave
    /// every flag false and no render shown.
    /// </summary>
    public int bonusType;
    /// <summary>
    /// Overwritten in Start from bonusType, so values set in the inspector have no effect.
    /// </summary>
    [SerializeField] bool maxAmmo, medkit, instaKill, doublePoints, nuke;
    public int bonusesAmount = 2;
    [Header("Script")]
    [SerializeField] GameObject[] bonusesRenders;

    //components:
    PlyrCtrl plyrCtrl;
    ParticleSystem particleSys;

    //functions:
    IEnumerator DestroySelf()
    {
        // Destroying the object stops this coroutine at its next yield, so the loop does not keep
        // cycling.
        while (true)
        {
            for (int x = 0; x < bonusesRenders.Length; x++)
            {
                bonusesRenders[x].SetActive(false);
            }
            // Child 1 is the particle object. It is enabled just before Play so the burst shows
            // after the renders are hidden.
            transform.GetChild(1).gameObject.SetActive(true);
            particleSys.Play();
            yield return new WaitForSeconds(0.8f);
            Destroy(gameObject);
        }
    }
    IEnumerator LifeSpan()
    {
        while (true)
        {
            // Timing traced: 30 s of waiting, then ten 0.5 s waits between five off/on render
            // toggles, so an uncollected pickup disappears after 35 s.
            yield return new WaitForSeconds(30f);
            // Children from index 2 onward must be the bonus renders, one per bonusesRenders
            // entry, each with a MeshRenderer. Toggling the renderer keeps the active state chosen
            // in Start.
            for (int x = 2; x < bonusesRenders.Length + 2; x++)
            {
                transform.GetChild(x).GetComponent<MeshRenderer>().enabled = false;
            }
            yield return new WaitForSeconds(0.5f);
            for (int y = 2; y < bonusesRenders.Length + 2; y++)
            {
                transform.GetChild(y).GetComponent<MeshRenderer>().enabled = true;
            }
            yield return new WaitForSeconds(0.5f);
            for (int z = 2; z < bonusesRenders.Length + 2; z++)
            {
                transform.GetChild(z).GetComponent<MeshRenderer>().enabled = false;
            }
            yield return new WaitForSeconds(0.5f);
            for (int a = 2; a < bonusesRenders.Length + 2; a++)
            {
                transform.GetChild(a).GetComponent<MeshRenderer>().enabled = true;
            }
            yield return new WaitForSeconds(0.5f);
            for (int b = 2; b < bonusesRenders.Length + 2; b++)
            {
                transform.GetChild(b).GetComponent<MeshRenderer>().enabled = false;
            }
            yield return new WaitForSeconds(0.5f);
            for (int c = 2; c < bonusesRenders.Length + 2; c++)
            {
                transform.GetChild(c).GetComponent<MeshRenderer>().enabled = true;
            }
            yield return new WaitForSeconds(0.5f);
            for (int d = 2; d < bonusesRenders.Length + 2; d++)
            {
                transform.GetChild(d).GetComponent<MeshRenderer>().enabled = false;
            }
            yield return new WaitForSeconds(0.5f);
            for (int e = 2; e < bonusesRenders.Length + 2; e++)
            {
                transform.GetChild(e).GetComponent<MeshRenderer>().enabled = true;
            }
            yield return new WaitForSeconds(0.5f);
            for (int f = 2; f < bonusesRenders.Length + 2; f++)
            {
                transform.GetChild(f).GetComponent<MeshRenderer>().enabled = false;
            }
            yield return new WaitForSeconds(0.5f);
            for (int g = 2; g < bonusesRenders.Length + 2; g++)
            {
                transform.GetChild(g).GetComponent<MeshRenderer>().enabled = true;
            }
            yield return new WaitForSeconds(0.5f);
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LifeSpan());
        // If no object has this exact name, Find returns null and this line throws, so no flag
        // below gets set.
        plyrCtrl = GameObject.Find("{Duck Controller}").transform.GetComponent<PlyrCtrl>();
        particleSys = transform.GetChild(1).GetComponent<ParticleSystem>();

        // Each check sets its flag to either true or false, so the flags depend only on bonusType.
        if(bonusType == 1)
        {
            maxAmmo = true;
            bonusesRenders[0].SetActive(true);
        }
        else
        {
            maxAmmo = false;
        }
        if (bonusType == 2)
        {
            medkit = true;
            bonusesRenders[1].SetActive(true);
        }
        else
        {
            medkit = false;
        }
        if (bonusType == 3)
        {
            instaKill = true;
            bonusesRenders[2].SetActive(true);
        }
        else
        {
            instaKill = false;
        }
        if (bonusType == 4)
        {
            doublePoints = true;
            bonusesRenders[3].SetActive(true);
        }
        else
        {
            doublePoints = false;
        }
        if (bonusType == 2)
        {
            nuke = true;
            bonusesRenders[1].SetActive(true);
        }
        else
        {
            nuke = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            if(maxAmmo == true)
            {
                // Any exception, such as currentWeapon being null or lacking GunShooting, is
                // swallowed. The ammo stays unchanged, but the pickup is still consumed.
                try
                {
                    GunShooting gunShooting = plyrCtrl.currentWeapon.GetComponent<GunShooting>();
                    // Refills both the magazine and the reserve to their starting sizes and clears
                    // both empty states, so shooting can resume at once.
                    gunShooting.roundsLeft = gunShooting.magSize;
                    gunShooting.ammoLeft = gunShooting.startAmmo;
                    gunShooting.magIsOut = false;
                    gunShooting.outOfAmmo = false;
                }
                catch { }

            }
            if (medkit == true)
            {
                // At full health or above, the medkit overheals to 20 over the maximum; otherwise it
                // restores health to the maximum.
                if(plyrCtrl.currentHealth >= plyrCtrl.maxHealth)
                {
                    plyrCtrl.currentHealth = plyrCtrl.maxHealth + 20f;
                }
                else
                {
                    plyrCtrl.currentHealth = plyrCtrl.maxHealth;
                }

            }
            if (instaKill == true)
            {
                plyrCtrl.done3 = false;
                plyrCtrl.hasInstaKill = true;
            }
            // Runs for every Player trigger contact, even when the bonus type grants nothing. The
            // trigger is turned off so the pickup applies once while its particles play.
            GetComponent<Collider>().enabled = false;
            StartCoroutine(DestroySelf());
        }
    }
}
