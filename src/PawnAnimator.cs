using UnityEngine;

public class PawnAnimator : MonoBehaviour
{
    public Animator animator;
    private string jumpCondition = "jump"; // Name of the boolean parameter in the Animator

    /// <summary>
    /// Sets the animator bool parameter named by jumpCondition, which must exist on the controller.
    /// </summary>
    public void JumpAnim(bool _isJumping)
    {
        // Set the "jump" parameter to the given state
        animator.SetBool(jumpCondition, _isJumping);
    }
}
