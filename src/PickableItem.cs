using UnityEngine;

/// <summary>
/// A gun lying on the ground. Walking into its trigger while items can be picked up and no gun is
/// held puts a copy of its gun into the player's gun position with the rounds and reserve it kept.
/// </summary>
public class PickableItem : MonoBehaviour
{
    [Header("Ammo")]
    public int roundsLeftGround;
    public int ammoLeftGround;

    [Header("Script")]
    [SerializeField] private GameObject gun;
    private PlyrCtrl plyrCtrl;

    private void Start()
    {
        // Needs an object named exactly "{Duck Controller}" carrying PlyrCtrl in the scene.
        plyrCtrl = GameObject.Find("{Duck Controller}").transform.GetComponent<PlyrCtrl>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" && plyrCtrl.canPickUpItem && plyrCtrl.hasGun == false)
        {
            // The held gun must be child 0 of the gun position, child 0 of the player's child 2,
            // where PlyrCtrl and GunShooting look for it.
            Transform gunPosition = plyrCtrl.transform.parent.GetChild(2).GetChild(0);
            GunShooting gunShooting = Instantiate(gun, gunPosition).GetComponent<GunShooting>();
            gunShooting.roundsLeft = roundsLeftGround;
            gunShooting.ammoLeft = ammoLeftGround;
            plyrCtrl.hasGun = true;
            Destroy(gameObject);
        }
    }
}
