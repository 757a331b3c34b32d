/*
 * A component that holds a BaseStage reference and runs in edit mode, with empty Start and Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GameStage : MonoBehaviour {
    public BaseStage stage = null;
	
	
    void Start()
    {
    }
    void Update()
    {
    }
}
