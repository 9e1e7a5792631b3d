/*
 * Tracks the number of live hydras against a cap and queues spawn requests. It answers at most one
 * request per frame with a yes-or-no callback. Once StopSpawn is called, every waiting and future
 * request gets false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HydraInstanceController : SingletonAsComponent<HydraInstanceController> {

    public int maxHydrasInstances = 100;
    public System.Action OnEntityAdded;
    public System.Action OnEntityRemoved;

    private bool externalSpawnBlock;
    private int hydrasInGame = 0;
    /// <summary>
    /// An untyped queue; each entry is cast back to Action&lt;bool&gt; when it is dequeued.
    /// </summary>
    private Queue spawnQueue;

    public static HydraInstanceController Instance {
        get { return _Instance; }
    }

    private void Start() {
        spawnQueue = new Queue();
    }

    private void Update() {
        // Only one request is handled per frame, and permission is decided at dequeue time, so a
        // request queued under the cap can still be refused if the count rose in the meantime.
        if (spawnQueue.Count > 0) {
            (spawnQueue.Dequeue() as System.Action<bool>)?.Invoke(!externalSpawnBlock && CanSpawnMoreHydras());
        }
    }

    public void StopSpawn(){
        externalSpawnBlock = true;
    }

    public bool CanSpawnMoreHydras() {
        if (externalSpawnBlock){
            return false;
        }

        // With the default cap of 100, a request is allowed at 99 live hydras and refused at 100.
        return hydrasInGame < maxHydrasInstances;
    }

    public void IncreaseHydraCount() {
        hydrasInGame++;
        OnEntityAdded?.Invoke();
    }

    public void DecreaseHydraCount() {
        hydrasInGame--;
        OnEntityRemoved?.Invoke();
    }

    public void AddToSpawnQueue(System.Action<bool> _spawnCallback) {
        // Once spawning is stopped, a request is answered false immediately and never enters the
        // queue.
        if (externalSpawnBlock){
            _spawnCallback?.Invoke(false);
            return;
        }

        spawnQueue.Enqueue(_spawnCallback);
    }
}
