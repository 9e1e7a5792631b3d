/*
 * Runs the in-game cheat page of the QA popup. Start caches the Player and PlayerAimGun, and every
 * handler then changes player or GameStateService state directly. Each handler ends by calling
 * RefreshView, which redraws every toggle's On/Off object pair and the counters from that state.
 * The three world-item buttons stay disabled after use until the page is enabled again. OnEnable
 * runs before Start on first activation, so the initialized flag stops the first redraw from
 * happening before the player is found.
 */
using Cinemachine;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QAToolIngame : MonoBehaviour
{   
    [SerializeField]
    public GameObject shieldOn;
    [SerializeField]
    public GameObject shieldOff;
    [SerializeField]
    public GameObject energyOn;
    [SerializeField]
    public GameObject energyOff;
    [SerializeField]
    public GameObject immortalOn;
    [SerializeField]
    public GameObject immortalOff;
    [SerializeField]
    public GameObject pocketOn;
    [SerializeField]
    public GameObject pocketOff;
    [SerializeField]
    public GameObject world1On;
    [SerializeField]
    public GameObject world1Off;
    [SerializeField]
    public Button world1Btn;
    [SerializeField]
    public GameObject world2On;
    [SerializeField]
    public GameObject world2Off;
    [SerializeField]
    public Button world2Btn;
    [SerializeField]
    public GameObject world3On;
    [SerializeField]
    public GameObject world3Off;
    [SerializeField]
    public Button world3Btn;
    [SerializeField]
    public TMP_Text hpCount;
    [SerializeField]
    public TMP_Text energyCount;
    [SerializeField]
    public GameObject prefabDiscoFlower;
    [SerializeField]
    public GameObject prefabWashFlower;
    [SerializeField]
    private GameObject megaExplosion;
    [SerializeField]
    private GameObject megaDuck;
    [SerializeField]
    public Vector3 flowerOffest = new Vector3(0f, 2f, 0f);
    [SerializeField]
    public GameObject[] worldItem1Parts;
    [SerializeField]
    public GameObject[] worldItem2Parts;
    [SerializeField]
    public GameObject[] worldItem3Parts;
    /// <summary>
    /// This prefab is spawned by Handle_OnKronoShardW1Click.
    /// </summary>
    public GameObject kronoShardW1;

    private Player player;
    private PlayerAimGun playerGun;
    /// <summary>
    /// Fuel added or removed by each energy plus/minus click.
    /// </summary>
    public int m_EnergyStep = 10;

    private bool initialized;

    void Start()
    {
        player = FindObjectOfType<Player>();
        playerGun = FindObjectOfType<PlayerAimGun>();

        world1Btn.interactable = true;
        world2Btn.interactable = true;
        world3Btn.interactable = true;

        RefreshView();
        initialized = true;
    }

    private void OnEnable()
    {
        // On the first enable Start has not run yet and player is still null, so Start does the
        // first refresh instead.
        if (!initialized)
        {
            return;
        }

        world1Btn.interactable = true;
        world2Btn.interactable = true;
        world3Btn.interactable = true;

        RefreshView();
    }

    public void Handle_OnShieldClick()
    {
        if (player.shieldIsActive)
        {
            player.DeactivateShield();
        }
        else
        {
            player.ActivateShield();
        }

        RefreshView();
    }

    /// <summary>
    /// Acts as a toggle: empty fuel is filled to maxFuel, and any other amount, even a partial one,
    /// is set to zero. OnFuelChanged is raised so that listeners on the player pick up the new
    /// value.
    /// </summary>
    public void Handle_OnEnergyClick()
    {
        if (player.fuelState.currentFuel == 0)
        {
            player.fuelState.currentFuel = player.fuelState.maxFuel;
        }
        else
        {
            player.fuelState.currentFuel = 0;
        }
        player.OnFuelChanged?.Invoke();
        RefreshView();
    }

    public void Handle_OnPocketDuckClick()
    {
        // This button can only restart the pocket duck. It does nothing while the duck is active
        // and never turns it off.
        if (player.pocketDuckComponent.IsActive)
        {
            return;
        }
        player.pocketDuckComponent.Restart();
        RefreshView();
    }

    public void Handle_OnHPPlusClick()
    {
        player.GetExtraLife();
        RefreshView();
    }

    public void Handle_OnHPMinusClick()
    {
        // The player always keeps at least one life, so with one life left the click does nothing.
        if (GameStateService.Instance.Lives > 1)
        {
            GameStateService.Instance.Lives--;
            player.playerLivesUI.UpdateLivesUI(false, false);
            RefreshView();
        }
    }

    public void Handle_OnEnergyPlusClick()
    {
        // The step is added first and the result is then clamped. With max 100, current 95 and
        // step 10: 95 becomes 105, then 100.
        if (player.fuelState.currentFuel < player.fuelState.maxFuel)
        {
            player.fuelState.currentFuel += m_EnergyStep;
        }
        player.fuelState.currentFuel = Mathf.Min(player.fuelState.currentFuel, player.fuelState.maxFuel);
        player.OnFuelChanged?.Invoke();

        RefreshView();
    }

    public void Handle_OnEnergyMinusClick()
    {
        if (player.fuelState.currentFuel > 0)
        {
            // With current 5 and step 10 the value goes to -5 and is then clamped to 0.
            player.fuelState.currentFuel -= m_EnergyStep;
        }
        player.fuelState.currentFuel = Mathf.Max(player.fuelState.currentFuel, 0);
        player.OnFuelChanged?.Invoke();
        RefreshView();
    }

    /// <summary>
    /// Sets the world1 item state's shards and bossToken to zero and turns off rift slash. It then
    /// spawns each part prefab in a column above the player and revalidates the items UI.
    /// </summary>
    public void Handle_OnWorldItem1Click()
    {
        string worldName = "world1";
        WorldItemState item = GameStateService.Instance.GetWorldItemStateWithID(worldName);
        item.shards = 0;
        item.bossToken = 0;

        player.SetRiftSlashState(false);

        for (int i = 0; i < worldItem1Parts.Length; i++)
        {
            GameObject partObject = Instantiate(worldItem1Parts[i]);
            Transform part = partObject.GetComponent<Transform>();
            // The part at index i is placed (i+1)*1.5 units up, so the parts stack at 1.5, 3, 4.5
            // and so on.
            part.position = player.transform.position + Vector3.up * (i + 1) * 1.5f;
        }
        

        // Passing true lets the search also find a WorldItemsUI that is currently inactive.
        var itemsUI = FindObjectOfType<WorldItemsUI>(true);
        itemsUI.ValidateActiveItems();

        // The button stays off until the page is disabled and enabled again, because OnEnable
        // turns all three buttons back on.
        world1Btn.interactable = false;
        RefreshView();
    }

    /// <summary>
    /// Does the same as the world1 handler for world2, but clears the mini disco ball from the gun
    /// instead of changing rift slash.
    /// </summary>
    public void Handle_OnWorldItem2Click()
    {
        string worldName = "world2";
        WorldItemState item = GameStateService.Instance.GetWorldItemStateWithID(worldName);
        item.shards = 0;
        item.bossToken = 0;

        playerGun.ClearMiniDiscoBall();

        for (int i = 0; i < worldItem2Parts.Length; i++)
        {
            GameObject partObject = Instantiate(worldItem2Parts[i]);
            Transform part = partObject.GetComponent<Transform>();
            part.position = player.transform.position + Vector3.up * (i + 1) * 1.5f;
        }


        var itemsUI = FindObjectOfType<WorldItemsUI>(true);
        itemsUI.ValidateActiveItems();

        world2Btn.interactable = false;
        RefreshView();
    }

    /// <summary>
    /// Does the same as the world1 handler for world3, but clears the pocket duckinator from the
    /// gun.
    /// </summary>
    public void Handle_OnWorldItem3Click()
    {
        string worldName = "world3";
        WorldItemState item = GameStateService.Instance.GetWorldItemStateWithID(worldName);
        item.shards = 0;
        item.bossToken = 0;

        playerGun.ClearPocketDuckinator();

        for (int i = 0; i < worldItem3Parts.Length; i++)
        {
            GameObject partObject = Instantiate(worldItem3Parts[i]);
            Transform part = partObject.GetComponent<Transform>();
            part.position = player.transform.position + Vector3.up * (i + 1) * 1.5f;
        }


        var itemsUI = FindObjectOfType<WorldItemsUI>(true);
        itemsUI.ValidateActiveItems();

        world3Btn.interactable = false;
        RefreshView();
    }

    public void Handle_OnImmortalClick()
    {
        player.godMode = !player.godMode;
        RefreshView();
    }

    public void Handle_OnMegaExplosionClick()
    {
        // Spawns a 4 by 10 grid of 40 ducks, covering x from -9 to 0 and y from -3 to 0.
        for (int y = 0; y > -4; y--)
        {
            for (int x = 0; x > -10; x--)
            {
                var pos = new Vector3(x, y, 0);
                Instantiate(megaDuck, pos, Quaternion.identity);
            }
        }

        // A single explosion is spawned at the world origin, which is the top-right corner of the
        // duck grid.
        Instantiate(megaExplosion, Vector3.zero, Quaternion.identity);        
    }

    public void Handle_OnKronoShardW1Click()
    {
        // The shard appears one unit to the player's right.
        Instantiate(kronoShardW1, player.transform.position + new Vector3(1, 0, 0), Quaternion.identity); 
    }

    public void Handle_OnDiscoFlowerClick()
    {
        // Moves an existing Disco-type converter above the player. A new flower is spawned only
        // when none exists, so repeated clicks do not pile up flowers. Only the first Disco
        // converter found is moved.
        var flowers = FindObjectsOfType<DuckConverter>();

        if(flowers == null || flowers.Length == 0)
        {            
            Instantiate(prefabDiscoFlower, player.transform.position + flowerOffest, Quaternion.identity);
            return;
        }

        foreach(DuckConverter f in flowers)
        {
            if(f.GetQuarkType() == Duck.QuarkType.Disco)
            {
                f.transform.position = player.transform.position + flowerOffest;
                return;
            }
        }
        
        Instantiate(prefabDiscoFlower, player.transform.position + flowerOffest, Quaternion.identity);
        return;
    }

    public void Handle_OnWashFlowerClick()
    {
        // Works like the disco handler, but for the Rubber-type converter and the wash flower
        // prefab.
        var flowers = FindObjectsOfType<DuckConverter>();

        if (flowers == null || flowers.Length == 0)
        {       
            Instantiate(prefabWashFlower, player.transform.position + flowerOffest, Quaternion.identity);
            return;
        }

        foreach (DuckConverter f in flowers)
        {
            if (f.GetQuarkType() == Duck.QuarkType.Rubber)
            {
                f.transform.position = player.transform.position + flowerOffest;
                return;
            }
        }

        Instantiate(prefabWashFlower, player.transform.position + flowerOffest, Quaternion.identity);
        return;
    }

    private void RefreshView()
    {
        // "00" pads to two digits, so 3 lives shows as "03".
        hpCount.text = GameStateService.Instance.Lives.ToString("00");
        energyCount.text = player.fuelState.currentFuel.ToString();
        // Energy counts as on for any fuel above zero. Each On/Off pair is set to opposite states,
        // so exactly one object of each pair is shown.
        energyOn.SetActive(player.fuelState.currentFuel > 0);
        energyOff.SetActive(player.fuelState.currentFuel <= 0);
        shieldOn.SetActive(player.shieldIsActive);
        shieldOff.SetActive(!player.shieldIsActive);
        pocketOn.SetActive(player.pocketDuckComponent.IsActive);
        pocketOff.SetActive(!player.pocketDuckComponent.IsActive);
        immortalOn.SetActive(player.godMode);
        immortalOff.SetActive(!player.godMode);

        // A world reads as unlocked once GameStateService reports that its item is complete.
        bool world1Unlocked = GameStateService.Instance.IsWorldItemCompleteForID("world1");
        world1On.SetActive(world1Unlocked);
        world1Off.SetActive(!world1Unlocked);

        bool world2Unlocked = GameStateService.Instance.IsWorldItemCompleteForID("world2");
        world2On.SetActive(world2Unlocked);
        world2Off.SetActive(!world2Unlocked);

        bool world3Unlocked = GameStateService.Instance.IsWorldItemCompleteForID("world3");
        world3On.SetActive(world3Unlocked);
        world3Off.SetActive(!world3Unlocked);
    }
}
