// Test helpers: start the example's scenes as the start does, play script commands through the
// host, and reach the objects a player sees.
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in engine is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>Launches at the Main Menu with a fixed seed.</summary>
    public static void Menu(int seed = 1)
    {
        Script.Start();
        Random.InitState(seed);
    }

    /// <summary>
    /// Goes straight into Main Scene and plays its first frame; with quiet set, round 1 spawns nobody
    /// (its roundOverride branch), leaving the one farmer that stands in the scene.
    /// </summary>
    public static void Game(bool quiet = false, int seed = 1)
    {
        Menu(seed);
        Engine.LoadScene("Main Scene");
        if (quiet) Find("Game").GetComponent<GameObjects>().roundOverride = new[] { 1 };
        Engine.Step();
    }

    public static string Run(string commands)
    {
        var output = new StringWriter();
        Script.Run(commands, output);
        return output.ToString();
    }

    public static GameObject Find(string name) => Scenes.Find(name);
    public static PlyrCtrl Player => Find("{Duck Controller}").GetComponent<PlyrCtrl>();
    public static GunShooting Gun => Find("Gun Position").transform.GetComponentInChildren<GunShooting>();
    public static FarmerType1[] Farmers => Find("Enemies").GetComponentsInChildren<FarmerType1>();
    public static GameObjects Rounds => Find("Game").GetComponent<GameObjects>();
    public static Vector3 PlayerAt => Find("Player Group").transform.position;

    public static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    /// <summary>Drops a bonus of that type where the player stands, as a dying farmer does.</summary>
    public static BonusesScript Bonus(int type, float ahead = 0f)
    {
        BonusesScript bonus = Object.Instantiate(Find("Bonus"), PlayerAt + new Vector3(0f, 0.55f, ahead), Quaternion.identity,
            Find("Spawn Point 3").transform).GetComponent<BonusesScript>();
        bonus.bonusType = type;
        return bonus;
    }

    /// <summary>Takes away the farmer standing in the scene, for tests that play long enough to die.</summary>
    public static void Alone() => Object.Destroy(Farmers.Single().gameObject);

    /// <summary>Walks onto the ground gun lying ahead, which picks it up.</summary>
    public static void PickUpGun() => Run("hold W 1");
}
