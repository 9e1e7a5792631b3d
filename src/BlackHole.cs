using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The DuckHole upgrade's black hole, spawned where a combo kill happened. While it exists no
/// other can spawn. Enemies inside its trigger lose their pathing speed (they do that themselves
/// on the BLACK_HOLE_TAG) and are pulled to its centre; it lasts longer with more stacks and gives
/// every caught enemy its speed back when it collapses.
/// </summary>
public class BlackHole : MonoBehaviour
{
    #region Variables
    public static bool blackHoleIsCurrentlyActive = false;

    public float baseDuration = 3f;
    public float durationPerExtraStack = 1f;
    public float pullSpeed = 2f;

    private readonly HashSet<Enemy> m_caught = new HashSet<Enemy>();
    private float m_remaining;
    #endregion

    #region Unity Messages
    private void Awake()
    {
        blackHoleIsCurrentlyActive = true;
    }

    private void Start()
    {
        int stacks = Mathf.Max(1, GameStateService.Instance.GetUpgradeStack((int)Upgrades.BlackHole));
        m_remaining = baseDuration + (stacks - 1) * durationPerExtraStack;
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        m_remaining -= dt;
        if (m_remaining <= 0f)
        {
            Destroy(gameObject);
            return;
        }

        m_caught.RemoveWhere(e => e == null);
        foreach (var enemy in m_caught)
        {
            enemy.transform.position = Vector3.MoveTowards(enemy.transform.position, transform.position, pullSpeed * dt);
        }
    }

    private void OnTriggerEnter2D(Collider2D _other)
    {
        Enemy enemy = _other.GetComponentInParent<Enemy>();
        if (enemy != null && !enemy.dead)
        {
            m_caught.Add(enemy);
        }
    }

    private void OnTriggerExit2D(Collider2D _other)
    {
        Enemy enemy = _other.GetComponentInParent<Enemy>();
        if (enemy != null)
        {
            m_caught.Remove(enemy);
        }
    }

    private void OnDestroy()
    {
        blackHoleIsCurrentlyActive = false;
        foreach (var enemy in m_caught)
        {
            if (enemy != null && !enemy.dead)
            {
                enemy.ActivatePathFinding();
            }
        }
        m_caught.Clear();
    }
    #endregion
}
