using UnityEngine;
using System.Collections.Generic;
public class ShowChildRandom : MonoBehaviour {
    public List<GameObject> Children = new List<GameObject>();
	// Use this for initialization
	void Start () {
        if(Children.Count != 0)
        {
            // Range with ints excludes the max, so k is always a valid index. Only the chosen
            // child is activated; the others are left as they are.
            int k = Random.Range(0, Children.Count);
            Children[k].SetActive(true);
        }
	}
	
	// Update is called once per frame
	void Update () {
	}
}
