/*
 * Shows the highest level reached and the runs played, read once from GameStateService stats in
 * Start with 0 as the fallback. Update rewrites the text from these cached values each frame, so
 * stat changes after Start do not appear. In demo mode the runs-played display is hidden and the
 * demo-attempts display is shown instead.
 */
using UnityEngine;
using TMPro;

public class HighestLevelScript : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI highestLevelNumber;
    [SerializeField] private TextMeshProUGUI runsPlayedNumber;
    [SerializeField] private TextMeshProUGUI demoAttemptsLeftNumber;

    public GameObject runsPlayedGameObject;
    public GameObject demoAttemptsLeftGameObject;

    private int highestLevel;
    private int runsPlayed;

    // Start is called before the first frame update
    void Start()
    {
        highestLevel = GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_LEVELPROGRESS, 0);
        runsPlayed = GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_RUNSPLAYED, 0);
        
        UpdateHighestLevelText();
        
        if (DemoManager.DemoMode)
        {
            runsPlayedGameObject.SetActive(false);
            demoAttemptsLeftGameObject.SetActive(true);
        }

       

    }


    // Update is called once per frame
    void Update()
    {
        UpdateHighestLevelText();
    }

    private void UpdateHighestLevelText()
    {
        highestLevelNumber.text = highestLevel.ToString();
        runsPlayedNumber.text = runsPlayed.ToString();
        
    }
}
