/*
 * Shows the player's owned upgrades as a row of pooled UI elements that share one tooltip. On
 * Start it sets the grid's horizontal spacing from the screen's aspect ratio, hooks the menu
 * options so that selecting one hides the tooltip, and links the pool elements into a wrapping up
 * and down navigation loop. refreshUpgradeUI rebuilds the visible elements from the game state,
 * and AddUpgrade fills the next slot after them. Both use currentIndex as the next free pool slot.
 * A control-scheme change hides the tooltip and resets every pooled element.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CanvasUpgradeHUD : MonoBehaviour
{
    private Player player;
    private PauseMenu pauseMenu;
    /// <summary>
    /// On first access this is found with FindObjectOfType and cached, and it is searched for again
    /// on each access while none is found; PauseMenu and InputUpdater work the same way.
    /// </summary>
    public Player Player
    {
        get
        {
            if (player == null)
            {
                player = FindObjectOfType<Player>();
            }
            return player;
        }
    }
    public PauseMenu PauseMenu
    {
        get
        {
            if (pauseMenu == null)
            {
                pauseMenu = FindObjectOfType<PauseMenu>();
            }
            return pauseMenu;
        }
    }

    /// <summary>
    /// Screen height divided by width, clamped to 0..1, so a landscape 1920x1080 screen gives
    /// 0.5625 and any square or portrait screen gives 1.
    /// </summary>
    private float factor;
    [SerializeField] private float minSpacing;
    [SerializeField] private float maxSpacing;
    /// <summary>
    /// Any factor at or below this value gets maxSpacing, whatever the curve gives.
    /// </summary>
    [SerializeField] private float limit;
 
    public GameObject upgradeElementUI;
    public GameObject background;
    public Tooltip tooltipObject;
    public AnimationCurve curve;
    public GridLayoutGroup layoutGroup;
    public ContentSizeFitter contentSizeFitter;

    public List<UpgradeElementHUD> upgradesPool;

    public Selectable upSelectable;
    public List<OnSelectableElement> menuOptions;

    private PlayerInputUpdater inputUpdater;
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

    void Start()
    {
        CalculateFactor();
        SuscribeMenuOptions();
        SetNavigationToUpgradeElement();

        PauseMenu.OnPause += SetToolTipColor;
    }

    private void SetToolTipColor(bool _highlight)
    {
        tooltipObject.ChangeBackgroundColor(_highlight);
    }

    private void OnEnable()
    {
        if (InputUpdater != null) {
            InputUpdater.onSchemeChange.AddListener(Handle_OnSchemeChanged);
            // This is also called once at once, so each enable hides the tooltip and resets the
            // elements, not only later scheme changes.
            Handle_OnSchemeChanged(InputUpdater.CurrentScheme);
        }
    }

    private void OnDisable()
    {
        if (InputUpdater != null) {
            InputUpdater.onSchemeChange.RemoveListener(Handle_OnSchemeChanged);
        }
    }

    private void Handle_OnSchemeChanged(string _currentScheme)
    {
        HideUpgradeInfo();
        foreach (UpgradeElementHUD item in upgradesPool)
        {
            item.Reset();
        }
    }

    private void SuscribeMenuOptions() {
        foreach (OnSelectableElement target in menuOptions) {
            target.OnSelectElement += HideUpgradeInfo;
        }
    }

    private void HideUpgradeInfo() {
        tooltipObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// "Up" goes to the next index and "down" to the previous one, and both wrap. With a pool of 3,
    /// element 0 gets up 1 and down 2, and element 2 gets up 0 and down 1. The loop does not run
    /// for an empty pool.
    /// </summary>
    private void SetNavigationToUpgradeElement() {
        for (int i = 0; i < upgradesPool.Count; i++) {
            int upIndex   = i + 1;
            int downIndex = i - 1;

            Selectable upOption   = upIndex < upgradesPool.Count ? upgradesPool[upIndex].button : upgradesPool[0].button;
            Selectable downOption = downIndex < 0 ? upgradesPool[upgradesPool.Count - 1].button : upgradesPool[downIndex].button;

            upgradesPool[i].SetNavigation(upSelectable, upOption, downOption);
            upgradesPool[i].OnElementSelected += EditQuitNavigation;
        }
    }

    private void EditQuitNavigation(Selectable _lastSelectable)
    {
        PauseMenu.EditQuitNavigation(_lastSelectable);
    }

    private int currentIndex = 0;

    private void CalculateFactor()
    {
        factor = Mathf.Clamp01((float)Screen.height/ Screen.width);
        layoutGroup.spacing = GetScaling(curve.Evaluate(factor));
    }

    /// <summary>
    /// With min 10, max 50, a factor between limit and 1, and a curve value of 0.25, the spacing is
    /// 10 + 0.25 * 40 = 20. A factor of about 1 always gives min. Only x spacing is set; y is 0.
    /// </summary>
    Vector2 GetScaling(float curveValue)
    {
        float calculatedSpacing;
        if (factor <= limit)
        {
            calculatedSpacing = maxSpacing;
        }
        else if (Mathf.Approximately(factor, 1))
        {
            calculatedSpacing = minSpacing;
        }
        else
        {
            calculatedSpacing = minSpacing + (curveValue * (maxSpacing - minSpacing));
        }
        return new Vector2(calculatedSpacing, 0);
    }

    /// <summary>
    /// Rebuilds from game state with one element per upgrade whose stack is above 0, in upgrade
    /// order. Needs a pool at least as large as the owned count. AddUpgrade fills on after them.
    /// </summary>
    public void refreshUpgradeUI() {
        // Hides all elements and sets currentIndex back to 0 before slots are filled again from
        // the start.
        ResetPool();
        int currIx = 0;
        for(int i = 0; i < GameStateService.Instance.GetUpgradesCount(); ++i) {
            if(GameStateService.Instance.GetUpgradeStack(i) > 0) {
                var element = upgradesPool[currIx];
                element.myUpgrade = UpgradeCollection.Instance.upgrades[i];
                element.SetUpgradeElement(); 
                element.SetToolTipReference(tooltipObject);
                element.gameObject.SetActive(true);
                ++currIx;
            }
        }
        // The next free slot, so a later AddUpgrade goes right after the owned upgrades.
        currentIndex = currIx;
    }

    private void ResetPool() {
        currentIndex = 0;
        foreach (var element in upgradesPool) {
            element.gameObject.SetActive(false);
        }
    }

    public void AddUpgrade(Upgrade _upgrade)
    {
        // When every pool slot is used, the upgrade is not shown.
        if (currentIndex < upgradesPool.Count)
        {
            var element = upgradesPool[currentIndex];
            element.myUpgrade = _upgrade;
            element.SetUpgradeElement();
            element.tooltipObject = tooltipObject.gameObject;
            element.gameObject.SetActive(true);
            ++currentIndex;
        }
    }

    public void RemoveUpgrade() {}
}
