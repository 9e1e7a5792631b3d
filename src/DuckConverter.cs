/*
 * Marks a flower that converts a touching duck to its configured type. It exposes that type, the
 * point the duck moves onto, and a read-only lock flag that Duck checks before converting.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class DuckConverter : MonoBehaviour
{
    [SerializeField] private Duck.QuarkType quarkType = Duck.QuarkType.Disco;
    [SerializeField] private GameObject _duckPosition;
    [SerializeField] GameObject lockObject;
    [SerializeField] SpriteRenderer flowerVisual;
    [SerializeField] Color lockColor;

    public bool IsLocked => isLocked;

    private bool isLocked;

    void Start()
    {
    }

    void Lock() {
        isLocked = true;
        lockObject.SetActive(true);
        flowerVisual.color = lockColor;
    }
    public Duck.QuarkType GetQuarkType() {
        return quarkType;
    }

    public Vector3 GetDuckShadowPosition() {
        return _duckPosition.transform.position;
    }
}
