/*
 * Runs the in-game pause and death screens and plays named sounds. On each Escape release Update
 * toggles pause, saving the player's anchor rotation through PlyrCtrl before pausing and restoring
 * it after resuming. It also shows the death screen for as long as PlyrCtrl reports the player
 * dead. PauseGame sets the time scale, canvases and cursor, and the two public scene methods serve
 * menu buttons.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EverythingScript : MonoBehaviour
{
    [Header("Script")]
    
    [SerializeField] private GameObject normalCanvas, pauseCanvas, deathCanvas;
    [SerializeField] private PlyrCtrl plyrCtrl;
    [SerializeField] private CharacterController plyrCharControl;
    [SerializeField] private SkinnedMeshRenderer plyrSkinnedMeshRenderer;
    public bool gamePaused = false;
    private Vector3 lastAnchorRotation;

    [Header("Audio")]
    
    [SerializeField] private AudioClip gunShotAudio;

    /// <summary>
    /// Only "GunShot" is matched, and any other string plays nothing. The AudioSource is looked up
    /// on this object at every call.
    /// </summary>
    public void AudioPlaying(string audio)
    {
        switch (audio)
        {
            case "GunShot":
                GetComponent<AudioSource>().PlayOneShot(gunShotAudio);
                break;
        }
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && gamePaused == false)
        {
            lastAnchorRotation = plyrCtrl.GetAnchorRotation();
            gamePaused = true;
            PauseGame(gamePaused);
        }
        
        else if (Input.GetKeyUp(KeyCode.Escape) && gamePaused == true)
        {
            gamePaused = false;
            PauseGame(gamePaused);
            plyrCtrl.SetAnchorRotation(lastAnchorRotation);
        }

        // This runs every frame while the player is dead, so the death screen settings are applied
        // again each frame.
        if (plyrCtrl.isDead)
        {
            DeathScreen();
        }
    }

    /// <summary>
    /// Turns off the player's controller and mesh, swaps the HUD canvas for the pause canvas and
    /// frees the cursor.
    /// </summary>
    public void DeathScreen()
    {
        plyrCharControl.enabled = false;
        plyrSkinnedMeshRenderer.enabled = false;
        normalCanvas.GetComponent<Canvas>().enabled = false;
        pauseCanvas.SetActive(true);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public void PauseGame(bool pausing)
    {
        // Once the player is dead the pause state is left alone, even though Update still flips
        // gamePaused on Escape.
        if (plyrCtrl.isDead == false)
        {
            if (pausing == true)
            {
                // A time scale of 0 also stalls WaitForSeconds coroutines, so round and spawn
                // timers wait during the pause.
                Time.timeScale = 0f;
                normalCanvas.GetComponent<Canvas>().enabled = false;
                pauseCanvas.SetActive(true);
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
            else if (pausing == false)
            {
                Time.timeScale = 1f;
                pauseCanvas.SetActive(false);
                normalCanvas.GetComponent<Canvas>().enabled = true;
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
    }

    public void GoMainMenu()
    {
        // Time may be stopped by the pause screen, and the loading screen waits on scaled time.
        Time.timeScale = 1f;
        SceneManager.LoadScene("LoadingScreenToMenu");
    }

    public void QuitInGame()
    {
        Application.Quit();
    }
}
