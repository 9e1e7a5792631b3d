/*
 * Shows the player's lives from GameStateService: one heart with a number when there are more than
 * three lives, or a row of hearts otherwise. Awake caches the Player, OnEnable hides the display
 * in tutorials or redraws it, and the shield overlay uses the same threshold to pick a container.
 */
using UnityEngine;
using TMPro;

public class PlayerLivesUI : MonoBehaviour
{
    public HeartView multipleHeart;
    public HeartContainerView heartMultipleContainerView;

    public HeartView[] heartArray;
    public HeartContainerView heartContainerView;

    public GameObject entireHeartsUI;
    public GameObject multipleHeartsUI;

    public TextMeshProUGUI livesText;
    /// <summary>
    /// HideLives sets this, after which UpdateLivesUI does nothing; nothing here clears it.
    /// </summary>
    private bool ignoreUpdates = false;
    private Player player;

    void Awake()
    {
        player = FindObjectOfType<Player>();
    }

    private void OnEnable()
    {
        // Needs the Player found in Awake.
        if(player.tutorial)
            HideLives();
        else
            UpdateLivesUI(true);

        if(!player.isInHubWorld && player.shieldIsActive) ActiveShieldView(true);
    }

    public void UpdateLivesUI(bool _simpleAnim = false, bool lose = false)
    {
        if (!isActiveAndEnabled) return;
        if (ignoreUpdates) return;

        // For example, 5 lives shows "5" beside a single heart, which plays the lose animation or
        // the fill animation.
        if (GameStateService.Instance.Lives > 3)
        {
            multipleHeartsUI.SetActive(true);
            heartMultipleContainerView.ShowBox();

            if (lose)
                multipleHeart.LoseHealth();
            else
                multipleHeart.FillAnim();

            entireHeartsUI.SetActive(false);
            livesText.text = GameStateService.Instance.Lives.ToString();
        }
        else
        {
            multipleHeartsUI.SetActive(false);
            entireHeartsUI.SetActive(true);

            // Every heart gets the same ShowHeart call with the animation flag passed straight
            // through.
            foreach (var heart in heartArray)
                heart.ShowHeart(_simpleAnim);

            heartContainerView.ShowBox();
        }
    }

    public void HideLives()
    {
        ignoreUpdates = true;
        multipleHeartsUI.SetActive(false);
        entireHeartsUI.SetActive(false);
    }

    public void ActiveShieldView(bool _enable)
    {
        // While this component is disabled the call is dropped, and OnEnable restores the shield
        // only outside the hub world.
        if(!isActiveAndEnabled) return;

        if (GameStateService.Instance.Lives > 3)
            heartMultipleContainerView.ShowShield(_enable);
        else
            heartContainerView.ShowShield(_enable);
    }
}
