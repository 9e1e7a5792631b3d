// Stand-in for DamageNumbersPro (inert popups: a spawn is a timed copy of the prefab holding its number).
using UnityEngine;

namespace DamageNumbersPro
{
    public class DamageNumber : MonoBehaviour
    {
        public float number;
        public float lifetime = 2f;

        public DamageNumber Spawn(Vector3 newPosition, float newNumber)
        {
            DamageNumber spawned = Instantiate(this, newPosition, Quaternion.identity);
            spawned.number = newNumber;
            Destroy(spawned.gameObject, lifetime);
            return spawned;
        }
    }
}
