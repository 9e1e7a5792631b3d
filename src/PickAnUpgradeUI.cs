/*
 * Runs the upgrade-choice screen: it passes picked cards and rerolls to RandomUpgradesManager,
 * tracks how many rerolls remain, and sets gamepad navigation between the cards. The reroll budget
 * is the stack count of the GamblerDuck upgrade in GameStateService. It is read in Start, shown
 * one frame later, and topped up on each enable if the stack has grown. When the input scheme
 * changes, focus moves to the first button for gamepads and is cleared otherwise.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// Handle update of active upgrades
/// </summary>
public class PickAnUpgradeUI : MonoBehaviour
{    
    private RandomUpgradesManager manager;
    public UpgradeCard upgradeCard1;
    public UpgradeCard upgradeCard2;
    public UpgradeCard worldCard;
    public UpgradeCard[] upgradeCards;
    public GameObject rerollButton;
    public GameObject firstSelectedButton;

    public ShowTooltipForSeconds showTooltipForSeconds;



    public TextMeshProUGUI AmountRolls;
    public TextMeshProUGUI pickUpText;

    public Selectable rerollBtn;

    private PlayerInputUpdater inputUpdater;
    /// <summary>
    /// This looks up the updater once and caches it, and looks again on later reads while none is
    /// found.
    /// </summary>
    private PlayerInputUpdater InputUpdater
    {
        get
        {
            if (inputUpdater == null)
            {
                inputUpdater = FindObjectOfType<PlayerInputUpdater>();
            }
            return inputUpdater;
        }
    }
    private Player player;

    public int rolls;
    public int maxrolls;




    private void Start()
    {
        manager = FindObjectOfType<RandomUpgradesManager>(true);

        player = FindObjectOfType<Player>(true);

        // Both values start at the stack count, so two GamblerDuck stacks give two rerolls.
        maxrolls = GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_25_GamblerDuck);
        rolls = GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_25_GamblerDuck);


        StartCoroutine(LateStart());

        
        
    }

    IEnumerator LateStart()
    {
        // Yielding 0 waits one frame before the rolls are shown.
        yield return 0;
        UpdateRolls();
    }


    public void OnEnable()
    {
        if (InputUpdater != null)
        {
            InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
        }

        // Only the growth in the stack is added, so spent rolls stay spent. For example, with
        // maxrolls 2, rolls 0 and a new stack of 3, rolls becomes 1 and maxrolls becomes 3.
        if(GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_25_GamblerDuck) > maxrolls)
        {
            rolls += GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_25_GamblerDuck) - maxrolls;
            maxrolls = GameStateService.Instance.GetUpgradeStack(Player.upgradeIdx_25_GamblerDuck);
        }
        UpdateRolls();

    }


    private void OnDisable()
    {
        if (InputUpdater != null)
        {
            InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
        }
    }

    private void Handle_OnSchemeChanged(string _currentScheme)
    {
        // The scheme name must match "Gamepad" exactly, including case.
        if(_currentScheme.Equals("Gamepad"))
        {
            EventSystem.current.SetSelectedGameObject(firstSelectedButton);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        

    }


    public void PickCard(UpgradeCard _card)
    {
        manager.PickCard(_card);

        

        // The tooltip is shown only for cards that have no world item.
        if(_card.cardWorldItem == null)
        {
            showTooltipForSeconds.showTooltipForSeconds();
        }
        



    }





    public void Reroll()
    {
        
        UIAudioManager.Instance.PlayUIBtnSFX(ButtonChoiceForSFXOption._PickAnUpgradeUIRerollClick);
        // The count goes down before the manager rerolls, and the button hides once the count
        // reaches zero.
        rolls -= 1;
        manager.Rerroll();

        if (rolls <= 0)
        {
            rerollButton.SetActive(false);
        }

        AmountRolls.text = rolls.ToString();

        // Clearing first makes the EventSystem treat the next call as a new selection even when
        // that button was already selected.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(firstSelectedButton);

        



    }


    public void SelectFirstButtonGamepad()
    {
        if(InputDeviceManager.Instance.gamepad == true)
        {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(firstSelectedButton);
        }
    }

    private void UpdateRolls()
    {
        // Nothing is updated until a Player has been found in Start.
        if (player == null)
        {
            return;
        }

            AmountRolls.text = rolls.ToString();

        if (rolls <= 0)
        {
            rerollButton.SetActive(false);
        }
        else
        {
            rerollButton.SetActive(true);
        }
    }


    public void ConfigCards()
    {
        // In impossible mode only the world card takes focus, and both of its navigation targets
        // are set to null.
        if(GameStateService.Instance.ImpossibleModeActive)
        {
            firstSelectedButton = worldCard.cardBtn.gameObject;
            worldCard.SetNavigation(null, null);
            EventSystem.current.SetSelectedGameObject(firstSelectedButton);
            return;
        }

        // With the world card active, the three cards link to each other in a ring; for example,
        // upgradeCard1 links to worldCard and upgradeCard2. Otherwise the two upgrade cards link
        // only to each other.
        if (worldCard.isActiveAndEnabled)
        {
            upgradeCard1.SetNavigation(worldCard.cardBtn, upgradeCard2.cardBtn);
            worldCard.SetNavigation(upgradeCard2.cardBtn, upgradeCard1.cardBtn);
            upgradeCard2.SetNavigation(upgradeCard1.cardBtn, worldCard.cardBtn);
        }
        else
        {
            upgradeCard1.SetNavigation(upgradeCard2.cardBtn, upgradeCard2.cardBtn);
            upgradeCard2.SetNavigation(upgradeCard1.cardBtn, upgradeCard1.cardBtn);
        }

    }


}
