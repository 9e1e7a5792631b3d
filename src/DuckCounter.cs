/*
 * Counts collected ducks and sends the running total to the FMOD global parameter named in
 * aGlobalParameter on each increment.
 */
using UnityEngine;

public class DuckCounter : MonoBehaviour
{
    public int numberOfDucks;

    [FMODUnity.ParamRef]
    [SerializeField] string aGlobalParameter;

    private void Awake()
    {

    }

    private void Start()
    {
    }

    public void addOneDuck(){
        numberOfDucks++;
        FMODUnity.RuntimeManager.StudioSystem.setParameterByName(aGlobalParameter, numberOfDucks);
    }

}
