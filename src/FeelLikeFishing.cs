/*
 * Runs a small fishing minigame. Pressing F in a fixed zone swaps the gun for the rod, draws the
 * line, and shows a slider with the target at a random x. Pressing F again compares the swinging
 * ball with the target. A hit shows a random fish and its text, a miss shows a sad face, and the
 * result hides after five seconds.
 */
using UnityEngine;
using TMPro;

public class FeelLikeFishing : MonoBehaviour
{
    [SerializeField] GameObject gunFX;
    [SerializeField] GameObject fishingRod;
    [SerializeField] GameObject fishingBauble;
    [SerializeField] GameObject slider;
    [SerializeField] GameObject result;
    [SerializeField] LineRenderer lineR;
    [SerializeField] SpriteRenderer fishSR;
    [SerializeField] Sprite[] fishes;
    [SerializeField] string[] fishStrings;
    [SerializeField] Transform playerT;
    [SerializeField] Transform ballT;
    [SerializeField] Transform targetT;
    [SerializeField] TMP_Text resultTxt;
    [SerializeField] Player pl;

    private bool alreadyRunning;
    private float resultTimer;

    private void LetsGoFishing()
    {
        gunFX.SetActive(false);
        fishingRod.SetActive(true);
        fishingBauble.SetActive(true);
        lineR.enabled = true;
        Vector3 offset = new Vector3(0.4148f, 0.840672f, 0f);
        Vector3[]  pos = {fishingBauble.transform.position, gunFX.transform.position + offset};
        lineR.SetPositions(pos);
        slider.SetActive(true);
        targetT.localPosition = new Vector3(Random.Range(-0.4f, 0.4f), 0, 0);
        alreadyRunning = true;
    }

    private void CheckFishingResult()
    {
        gunFX.SetActive(true);
        fishingRod.SetActive(false);
        fishingBauble.SetActive(false);
        lineR.enabled = false;
        slider.SetActive(false);
        alreadyRunning = false;
        float upper = targetT.position.x + 0.05f;
        float lower = targetT.position.x - 0.05f;
        result.SetActive(true);
        resultTimer = 5f;

        if(ballT.position.x <= upper && ballT.position.x >= lower)
        {
            // Integer Random.Range excludes the upper bound, giving 0 to 4, so fishes and
            // fishStrings each need at least five entries in matching order.
            int fishIndex = Random.Range(0, 5);
            fishSR.sprite = fishes[fishIndex];
            resultTxt.text = fishStrings[fishIndex];
        }
        else
        {
            fishSR.sprite = null;
            resultTxt.text = ":(";
        }

    }

    void Start()
    {
        alreadyRunning = false;
        resultTimer = 5f;
    }

    void Update()
    {
        // The allowed y band is only 0.01 tall. An F press outside the zone while idle does
        // nothing.
        if(Input.GetKeyDown(KeyCode.F) && playerT.position.x < -1.09f && playerT.position.x > -6f && playerT.position.y < 1.54f && playerT.position.y > 1.53f && !alreadyRunning)
        {
            LetsGoFishing();
        }
        else if(Input.GetKeyDown(KeyCode.F) && alreadyRunning)
        {
            CheckFishingResult();
        }
        // The ball swings ±0.42 around the slider centre with a period of π seconds, even while
        // hidden. The target's ±0.4 range stays inside that swing.
        ballT.localPosition = new Vector3(0.42f * Mathf.Sin(Time.time * 2), 0, 0);
        resultTimer -= Time.deltaTime;
        if(resultTimer <= 0) result.SetActive(false);
    }
}
