using UnityEngine;

/// <summary>
/// Detaches to the scene root in Start. Its world position is kept.
/// </summary>
public class unparentOnStart : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
	    if(transform.parent != null)
	    {
	        transform.SetParent(null);
	    }
    }
}
