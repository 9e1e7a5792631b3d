/*
 * Shows a score on this object's text, adds 10 per left click while the game is not paused, and
 * keeps a duck price that grows fivefold with each purchase.
 */
using TMPro;
using UnityEngine;

public class PointsScript : MonoBehaviour
{
    public int scoreValue;
    public TextMeshProUGUI score;
    public int globalDuckPrice;

    private int ducksBought;

    // Start is called before the first frame update
    void Start()
    {
        score = GetComponent<TextMeshProUGUI>();
        score.text = scoreValue.ToString();
        // Overrides any inspector price, so purchases go 1000, 5000, 25000, 125000.
        globalDuckPrice = 1000;
    }

    // Update is called once per frame
    void Update()
    {
        // The text refreshes before the click is counted, so a click shows up on the next frame.
        score.text= this.scoreValue.ToString();

        if (Input.GetMouseButtonDown(0) && !PauseMenu.GameIsPaused)
        {
            scoreValue += 10;
        }
    }

    public void increasePrice()
    {
        globalDuckPrice *= 5;
        ducksBought++;
        // Equality fires the achievement once, on the third purchase only.
        if (ducksBought == 3) {
            AchievementsService.Instance.UnlockAchievement(AchievementsConstants.QUACK_SQUAD);
        }
    }


}
