/// <summary>
/// Limits continuous saber contact to one damage tick per cooldown period. OnEnter or the first
/// OnStay starts a timer, and OnUpdate advances it while contact lasts. After the cooldown, OnStay
/// returns true once and resets the timer. OnExit stops timing, so the first hit of each contact
/// waits a full cooldown.
/// </summary>
public class LightSaberDamageControl {

    private float lightSaberCooldown;
    private float lightSaberTimer = 0;

    private bool canApplyLightSaberDamage = false;
    private bool isLightSaberActive = false;

    public LightSaberDamageControl(float _cooldown){
        lightSaberCooldown = _cooldown;
    }

    public void OnUpdate(float _dt) {
        if(isLightSaberActive){
            lightSaberTimer += _dt;
            // For example, with a cooldown of 0.5 and steps of 0.2, damage is allowed on the third
            // update (0.6). The flag stays set until OnStay consumes it.
            if(lightSaberTimer >= lightSaberCooldown) {
                canApplyLightSaberDamage = true;
            }
        }
    }

    public void OnEnter(){
        // A repeated enter while contact is already active does not restart the timer.
        if(!isLightSaberActive){
            canApplyLightSaberDamage = false;
            isLightSaberActive = true;
            lightSaberTimer = 0;
        }
    }

    /// <summary>
    /// Returns if the damage press on the enemy must be applied
    /// </summary>
    public bool OnStay(){
        if(canApplyLightSaberDamage){
            canApplyLightSaberDamage = false;
            lightSaberTimer = 0;
            return true;
        }

        // OnStay without a prior OnEnter also starts timing.
        if(!isLightSaberActive){
            isLightSaberActive = true;
            lightSaberTimer = 0;
        }

        return false;
    }

    public void OnExit(){
        isLightSaberActive = false;
        lightSaberTimer = 0;
    }
}
