/*
 * Spawns the item prefab at spawnPos on request, then refuses further requests for the cooldown
 * while greying the button sprite.
 */
using System.Collections;
using UnityEngine;

public class Dispenser : MonoBehaviour
{
    [SerializeField] private GameObject Item;
    /// <summary>
    /// True while a dispense is allowed; DispenseItem clears it and the cooldown coroutine sets it
    /// again.
    /// </summary>
    public bool cool;
    [SerializeField] private Transform spawnPos;

    public SpriteRenderer buttonSprite;
    [SerializeField] private float cooldown = 1;

    void Start()
    {
        cool = true;
    }

    void Update()
    {
        if (!cool)
        {
            buttonSprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
        else if (cool)
        {
            buttonSprite.color = new Color(1f, 1f, 1f, 1f);
        }

    }

    public void DispenseItem()
    {
        if (cool)
        {
            cool = false;
            StartCoroutine(runCooldownTime());
            Instantiate(Item, spawnPos.position, Quaternion.identity);
        }
    }

    public IEnumerator runCooldownTime()
    {
        // This waits in scaled game time, so a slowed timeScale lengthens the real wait.
        yield return new WaitForSeconds(cooldown);
        cool = true;
    }

}
