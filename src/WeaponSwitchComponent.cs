/*
 * Connects input and the Player to a WeaponView. Awake finds the Player, hands it to the view,
 * subscribes to the input manager's switch-weapon event, and passes the view's weapon changes on
 * as OnWeaponChanged. The public methods forward straight to the view.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class WeaponSwitchComponent : MonoBehaviour
{
    public WeaponView weaponView;
    public System.Action<WeaponType> OnWeaponChanged;
    public WeaponType activeWeaponType { get => weaponView.currentWeaponType;}
    public Player player;

    private void Awake() 
    {
        player = FindObjectOfType<Player>() ;
        weaponView.InjectPlayer( player );
        InputDeviceManager.Instance.OnSwitchWeapon += Handle_SwitchWeapon;
        weaponView.OnWeaponChange += Handle_OnWeaponChanged;
    }

    private void Handle_SwitchWeapon( InputAction.CallbackContext _context ) {

        // Switch input is dropped during cinematic blocking, outside the default player mode, and
        // while the game is paused.
        if ( player.CinematicInputBlocked )
        {
            return;
        }

        if ( player.mode != Player.PlayerMode.Default )
        {
            return;
        }
        if ( PauseMenu.GameIsPaused ) { return; }

        // Needs at least two unlocked weapons and acts only in the Performed phase. The sign of
        // the axis picks the direction, and a value of 0 does nothing.
        if (weaponView.UnlockWeaponsAvailable > 1 && _context.phase == InputActionPhase.Performed )
        {
            float value = _context.ReadValue<float>();
            if ( value > 0 )
            {
                weaponView.NextWeapon();
            }
            else if ( value < 0 )
            {
                weaponView.PrevWeapon();
            }
        }

    }

    public void SwitchToWeaponType(WeaponType _weaponType)
    {
        weaponView.ShowSpecificWeapon(_weaponType);
    }

    public void UnlockWeapon(WeaponType _weaponType) {
        weaponView.UnlockWeapon(_weaponType);
    }
    
    public void ShowBullet( BulletType _bullet )
    {
        weaponView.ShowBullet( _bullet );
    }

    public void ChangeWeaponState( WeaponType _weaponType, EWeaponState eWeaponState ) {
        weaponView.ChangeState( _weaponType, eWeaponState );
    }

    public void ForceChangeWeaponState( WeaponType _weaponType, EWeaponState eWeaponState ) {
        weaponView.ForceState(_weaponType, eWeaponState);
    }

    private void Handle_OnWeaponChanged( WeaponType _weaponType )
    {
        OnWeaponChanged?.Invoke(_weaponType);
    }

    public void OnDestroy() 
    {
        // Unsubscribes only while the input manager reports that it is alive.
        if ( InputDeviceManager.IsAlive ) {
            InputDeviceManager.Instance.OnSwitchWeapon -= Handle_SwitchWeapon;
        }
    }
}
