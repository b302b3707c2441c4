/*
 * Sets up the main menu: it frees the cursor, turns the camera anchor to a random heading and
 * keeps it turning, and plays one randomly chosen song from the music object's children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    [Header("Control")]

    [SerializeField] private float cameraSpeed;
    private int randSongNum, songAmount;

    [Header("Declare")]
    
    [SerializeField] private GameObject headAnchor, farmers, music;
    [SerializeField] private List<AudioSource> songs;

    private void Start()
    {
        farmers.SetActive(true);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        // Gives 1 to 360 degrees, since the int max is excluded.
        int rotAmount = Random.Range(1,361);
        headAnchor.transform.Rotate(transform.up, rotAmount, Space.Self);

        // Collects AudioSources until GetChild runs past the last child and throws. The catch then
        // plays a random one of the songAmount found and ends the loop.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                songs.Add(music.transform.GetChild(i).gameObject.GetComponent<AudioSource>());
                songAmount += 1;
            }
            catch
            {
                randSongNum = Random.Range(0,songAmount);
                
                songs[randSongNum].Play();
               break;
            }
        }
        
    }

    private void Update()
    {
        // Turns 0.1 × cameraSpeed degrees per second about the local Y axis.
        headAnchor.transform.Rotate(0,0.1f*cameraSpeed*Time.deltaTime,0,Space.Self);
    }

    public void PlayGame()
    {
        SceneManager.LoadScene("LoadingScreenToGame");
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
