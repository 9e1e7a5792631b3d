/*
 * Spawns one duck for each level reached, using GameStateService's level-progress stat with a
 * default of 0. Each duck starts at a random anchor. Every duck gets its own empty target object
 * under targetParentTransform and shares this manager's anchors parent and speed. These are
 * assigned right after Instantiate, before the duck's own Start reads them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HubDucksManager : MonoBehaviour
{

    public GameObject hubDuckPrefab;

    public Transform anchorsParentTransform;

    public Transform ducksParentTransform;

    public Transform targetParentTransform;

    public float targetSpeed;

    private int highestLevel;
    private Transform[] anchors;

    List<GameObject> allHubDucks;

    // Start is called before the first frame update
    void Start()
    {
        anchors = GetAnchors();

        allHubDucks = new List<GameObject>();

        highestLevel = GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_LEVELPROGRESS, 0);

        SpawnHubDucks(highestLevel);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SpawnHubDucks(int amount) {
        for (int i = 0; i < amount; i++) {
            // Anchors are picked with replacement, so several ducks can start on the same anchor.
            SpawnHubDuck(anchors[Random.Range(0, anchors.Count())].position);
        }
    }

    public void SpawnHubDuck(Vector3? position = null) {
        // Each duck needs its own target, because HubDuck moves it every frame.
        GameObject targetObj = new GameObject("HubDuckTarget");

        targetObj.transform.SetParent(targetParentTransform);

        GameObject hubDuckObj = Instantiate(hubDuckPrefab, ducksParentTransform);
        
        // Without a position, the duck keeps the prefab's local position under
        // ducksParentTransform.
        if (position != null) {
            hubDuckObj.transform.localPosition = position.Value;
        }

        HubDuck hubDuck = hubDuckObj.GetComponent<HubDuck>();
        hubDuck.target = targetObj.transform;
        hubDuck.anchorsParentTransform = this.anchorsParentTransform;
        hubDuck.targetSpeed = this.targetSpeed;

        allHubDucks.Add(hubDuckObj);
    }

    public Transform[] GetAnchors() {
        List<Transform> anchorsListBuffer = new List<Transform>();

        anchorsListBuffer.AddRange(anchorsParentTransform.GetComponentsInChildren<Transform>(true));

        anchorsListBuffer.Remove(anchorsParentTransform);

        return anchorsListBuffer.ToArray();
    }
}
