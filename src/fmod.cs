/*
 * Empty animator state behaviour; attaching it to a state adds nothing.
 */
using UnityEngine;
using FMOD;
using Debug = UnityEngine.Debug;

public class fmod : StateMachineBehaviour
{
    
}
