/*
 * Keeps the list of weapons the player can use and shows one of them at a time. Initialize builds
 * the unlocked list once, called from Start or from the first ShowSpecificWeapon, whichever comes
 * first. Next, previous and direct selection all go through ActiveWeaponAtIndex. That method
 * refuses an uncharged disco weapon; otherwise it hides every weapon, shows the chosen one and
 * raises OnWeaponChange. InjectPlayer has to run before any selection, because the disco check
 * reads the player, and it also links the glitch state to a material property.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using FMODUnity;

public class WeaponView : MonoBehaviour
{
    public WeaponElementView[] weaponElements;
    public WeaponType currentWeaponType;
    [SerializeField]
    private int currentIndex;
    private Player player;
    private List<WeaponElementView> unlockedWeapons;
    public System.Action<WeaponType> OnWeaponChange;
    public Image glitchableImage;
    private Material glitchedMaterial;
    private const string materialKeyFrequency = "_noiseFrequency";
    private float materialFrequencyValue = 1;
    private bool ready;

    public int UnlockWeaponsAvailable => unlockedWeapons.Count;

    void Start()
    {
        if ( !ready ) { Initialize(); }
    }

    private void Initialize() {
        unlockedWeapons = new List<WeaponElementView>();
        unlockedWeapons.Clear();

        // In the hub only the first element is unlocked, whatever the saved progress.
        if ( SceneManager.GetActiveScene().name == "HUB Level" ) {
            unlockedWeapons.Add( weaponElements[0] );
            ready = true;
            return;
        }

        foreach ( var item in weaponElements ) {
            // Elements with no world id are always available. The rest need their world item to be
            // complete, looked up by the enum name.
            if ( item.weaponId == Worlds.none ) {
                unlockedWeapons.Add( item );
            } else if ( GameStateService.Instance.IsWorldItemCompleteForID( item.weaponId.ToString() ) ) {
                unlockedWeapons.Add( item );
            }
        }
        ready = true;
    }

    public void InjectPlayer(Player _player)
    {
        player = _player;
        glitchedMaterial = glitchableImage.material;
        player.OnKronoGlitchChange += Handle_OnGlitchChanged;
    }

    private void Handle_OnGlitchChanged(bool _glitchActive)
    {
        if (_glitchActive)
        {
            glitchedMaterial.SetFloat(materialKeyFrequency, materialFrequencyValue);

        }
        else
        {
            glitchedMaterial.SetFloat(materialKeyFrequency, 0);
        }
    }
    

    public void ShowSpecificWeapon(WeaponType _weaponType)
    {
        if ( !ready ) { Initialize(); }

        int w = unlockedWeapons.FindIndex(x => x.m_weaponType == _weaponType);

        // Activates without the switch sound. currentIndex moves only when the type is unlocked
        // and the activation succeeds.
        if (w >= 0 && ActiveWeaponAtIndex(w, false))
        {
            currentIndex = w;
        }
    }
   

	public void NextWeapon()
    {
	    if ( unlockedWeapons.Count == 0 ) { return; }

		// Wraps around, so with 3 unlocked weapons index 2 goes to 0.
		currentIndex = (currentIndex + 1) % unlockedWeapons.Count;
		// A refused weapon is skipped by trying the next one.
		if (!ActiveWeaponAtIndex(currentIndex)) NextWeapon();
	}

    public void PrevWeapon()
    {
		if ( unlockedWeapons.Count == 0 ) { return; }

		// Adding the count keeps the result non-negative, so index 0 of 3 becomes 2.
		currentIndex = (currentIndex - 1 + unlockedWeapons.Count) % unlockedWeapons.Count;
		if (!ActiveWeaponAtIndex(currentIndex)) PrevWeapon();
	}


    private bool ActiveWeaponAtIndex(int index, bool _playAudio = true)
    {
        // An uncharged disco weapon is skipped, and the current type stays as it was.
        if (unlockedWeapons[index].m_weaponType == WeaponType.Disco && !player.playerAimGun.IsMiniDiscoBallCharged) { return false; }

        currentWeaponType = unlockedWeapons[index].m_weaponType;

        // All elements are hidden, including ones that are not in the unlocked list.
        DisableAllWeapons();
        unlockedWeapons[index].weaponObject.SetActive(true);

        if (_playAudio) {
            RuntimeManager.PlayOneShot("event:/Gameplay/SFX/Characters/Normal/WorldItem_WeaponSwitch");
        }

        OnWeaponChange?.Invoke(currentWeaponType);

        return true;
    }

    private void DisableAllWeapons() {
        foreach ( var item in weaponElements ) { item.ActiveWeapon(false); }
    }

    public void UnlockWeapon(WeaponType _weaponType)
    {
        WeaponElementView w = System.Array.Find(weaponElements, x => x.m_weaponType == _weaponType);

        if (w != null)
        {
            // Nothing checks for an entry already in the list, so unlocking the same type twice
            // adds it twice.
            unlockedWeapons.Add(w);
            currentIndex = unlockedWeapons.Count - 1;
            // If the new weapon is an uncharged disco weapon, currentIndex points at it while the
            // previous weapon stays shown.
            ActiveWeaponAtIndex(currentIndex, true);
        }
    }
    
    public void ShowBullet( BulletType _bullet )
    {
        // Bullet changes apply to the first element only.
        weaponElements[ 0 ].ActiveBullet( _bullet );
    }

    public void ChangeState( WeaponType _weaponType, EWeaponState eWeaponState ) {
        var wElement = System.Array.Find( weaponElements, x =>  x.m_weaponType == _weaponType  );
        if ( wElement != null ) { wElement.ActiveWeaponState( eWeaponState ); }
    } 

    public void ForceState( WeaponType _weaponType, EWeaponState eWeaponState ) {

        foreach ( var item in weaponElements ) {
            if ( item.m_weaponType == _weaponType ) {
                item.weaponObject.SetActive(true);
                item.ActiveWeaponState( eWeaponState );
            } else {
                item.weaponObject.SetActive(false);
            }
        }
    }
}	

[System.Serializable]
public class WeaponElement
{
    public WeaponType m_weaponType;
    public GameObject weaponObject;
    public Worlds weaponId;
}
