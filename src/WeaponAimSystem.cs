/*
 * Each frame, rotates this transform about Z so its right axis points at the closest target: the
 * vector from target to self gives the opposite angle, and the 180-degree offset turns it around.
 */
using UnityEngine;

public class WeaponAimSystem : MonoBehaviour {
    
    [SerializeField] private FindClosestTarget m_findClosestTarget;
    Transform target
    {
        get { return m_findClosestTarget.target; }
    }

    const float angleOffset = 180f;
    private void Update() {
        if (target != null){
            Vector2 dir = (transform.position - target.position).normalized;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            transform.eulerAngles = new Vector3(0, 0, angle+angleOffset);
        }
    }
}
