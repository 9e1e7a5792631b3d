/*
 * Ends a journey when the player brings a following duck back. Entering the trigger with a duck
 * makes this object the duck's follow target. Update then waits until the duck is within 0.1
 * units, hides it, clears the journey, and loads the first level of the next journey. It also
 * plays a teleport sound and stores levelToUnlock under levelAt in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;

public class FinalTimeMachine : MonoBehaviour
{
    private Player thePlayer;

    public string nextLevel;
    public int levelToUnlock;

    public SpriteRenderer theSR;
    public Sprite duckReturnedSprite;

    public bool duckReturned;
    public bool waitingForReturn;
    public int ducksReturned;

    void Start()
    {
        thePlayer = FindObjectOfType<Player>();
    }

    void Update()
    {
        // Reads thePlayer.followingDuck every frame while waiting, so the duck reference must stay
        // set until the duck arrives.
        if (waitingForReturn && Vector3.Distance(thePlayer.followingDuck.transform.position, transform.position) < .1f){
            waitingForReturn = false;

            if(theSR != null){
                theSR.sprite = duckReturnedSprite;
            }

            thePlayer.followingDuck.gameObject.SetActive(false);
            thePlayer.followingDuck = null;

            JourneyProgressionService.Instance.ClearJourney();
            string nextLevel = JourneyProgressionService.Instance.GetNextLevel(1);
            LoadSceneWithName(nextLevel);
            ProgressMapService.Instance.LoadSceneByCommand(ProgressMapService.LoadCommandType.FirstLevel, nextLevel);
            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Other/TeleportSFX");
            
            WinLevel();
        }
    }

    private void LoadSceneWithName(string _name)
    {
        SceneManager.LoadScene(_name);
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.tag == "Player"){
            if(thePlayer.followingDuck != null){

                thePlayer.followingDuck.followTarget = transform;

                waitingForReturn = true;
            }
        }
    }

    public void WinLevel(){
        PlayerPrefs.SetInt("levelAt", levelToUnlock);
    }

}
