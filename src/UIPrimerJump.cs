/*
 * Holds a primer phase and, when destroyed with one set, advances the primer to its next phase.
 */
using UnityEngine;

public class UIPrimerJump : MonoBehaviour 
{
    public PrimerData primerData { get; set; }
	
    void Start()
    {

    }

    void Update()
    {

    }

    void OnDestroy()
    {
        if (primerData == null)
        {
            return;
        }
        UIPrimerMgr.Instance().getNextPhase();
    }
}
