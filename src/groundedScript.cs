/*
 * Sets isGrounded while this trigger overlaps a collider whose layer bit is in platformsLayerMask.
 * Any exit clears it until the next stay event sets it again.
 */
using UnityEngine;

public class groundedScript : MonoBehaviour
{
    [SerializeField] public LayerMask platformsLayerMask;

    public bool isGrounded;
    public bool printCollisionName;
    private void OnTriggerStay2D(Collider2D collider){
        isGrounded = collider != null && ((1 << collider.gameObject.layer) & platformsLayerMask) != 0;

        if (printCollisionName){
            Debug.Log("OnTriggerStay2D -> name: "+ collider.gameObject.name);
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        isGrounded = false;
    }
}
