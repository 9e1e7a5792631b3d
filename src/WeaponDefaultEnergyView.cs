/*
 * Shows the player's fuel as a fill bar with an edge marker, updated whenever the Player raises
 * OnFuelChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponDefaultEnergyView : MonoBehaviour
{
    public Image filler;
    public RectTransform fillerEdge;
    public float botPosition, topPosition;

    private Player player;

    private void Start() {
        player = FindObjectOfType<Player>();
        player.OnFuelChanged += Handle_OnFuelChanged;

        filler.fillAmount = 1;
    }

    private void Handle_OnFuelChanged() {

        // A maximum of zero leaves the bar unchanged instead of dividing by zero.
        if ( player.fuelState.maxFuel == 0 ) { return; }
        filler.fillAmount = player.fuelState.currentFuel / player.fuelState.maxFuel;
        // The edge height follows the fill. With bot -50 and top 50, a fill of 0.5 puts it at 0.
        float newEdgePosition = Mathf.Lerp( botPosition, topPosition, filler.fillAmount );
        fillerEdge.localPosition = new Vector3(0, newEdgePosition, 0);
    }
}
