/*
 * Shows a loading screen for a random time while animating dots, then loads the game scene or the
 * menu scene depending on startingGame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField] private bool startingGame;
    [SerializeField] private float loadingSecsMin;
    [SerializeField] private float loadingSecsMax;
    private float loadingSecs;
    [SerializeField] private TextMeshProUGUI dots;
    private Coroutine loadingDots;
    private Coroutine loadingScene;

    private void Start()
    {
        // A float Range includes both ends, so the wait can be anywhere from loadingSecsMin to
        // loadingSecsMax.
        loadingSecs = Random.Range(loadingSecsMin,loadingSecsMax);
        loadingDots = StartCoroutine(LoadingDots());
        loadingScene = StartCoroutine(WaitForNextScene());
    }

    private IEnumerator WaitForNextScene()
    {
        while(true)
        {
            // This wait uses scaled time, so time must be running when this scene is entered.
            yield return new WaitForSeconds(loadingSecs);
        
            if (startingGame == true)
            {
                SceneManager.LoadScene("Main Scene");
            }
            else
            {
                SceneManager.LoadScene("Main Menu");
            }
            
        }
    }

    /// <summary>
    /// One cycle of empty, one, two and three dots takes two seconds and repeats until the scene
    /// changes.
    /// </summary>
    private IEnumerator LoadingDots()
    {
        while(true)
        {
            dots.text = "";
            yield return new WaitForSeconds(0.5f);
            dots.text = ".";
            yield return new WaitForSeconds(0.5f);
            dots.text = "..";
            yield return new WaitForSeconds(0.5f);
            dots.text = "...";
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void Update()
    {
        
    }
}
