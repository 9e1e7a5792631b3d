/*
 * Switches a TextMeshPro label to a fixed highlight color while the pointer is over this element,
 * and back to white when it leaves.
 */
using static UnityEngine.GraphicsBuffer;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;


public class UIMouseOver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private TextMeshProUGUI menuText;

    Color logoColor;
    void Start()
    {
        logoColor = new Color(0.624f, 0.808f, 0.369f, 1.0f);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        menuText.color = logoColor;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        menuText.color = Color.white;
    }
}
