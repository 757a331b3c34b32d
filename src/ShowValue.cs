/*
 * Stores an integer and shows it as text on this object's UILabel.
 */
using UnityEngine;


public class ShowValue : MonoBehaviour
{
	public int Value;
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	public void SetValue(int n)
	{
        Value = n;
		GetComponent<UILabel>().text = Value.ToString();
    }

	public int GetValue()
	{
		return Value;
    }
}
