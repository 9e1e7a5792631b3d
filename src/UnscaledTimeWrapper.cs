using UnityEngine;

public class UnscaledTimeWrapper : MonoBehaviour
{
    private Material mat;

    // Start is called before the first frame update
    void Start()
    {
        // The material is read once, so a material swapped later is not updated.
        mat = GetComponent<UnityEngine.UI.Image>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // Lets the shader keep animating while timeScale is 0.
        mat.SetFloat("_UnscaledTime", Time.unscaledTime);
    }
}
