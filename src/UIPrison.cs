/*
 * Forwards prison actions on the character shown in UIMM to the server through CharacterMsg. These
 * are ending a teaching with its outcome, and adding life either normally or paid with gold. Each
 * action is skipped when no character is bound.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/Prison")]
public class UIPrison : MonoBehaviour
{
    public static UIPrison Instance;

    public UICharacter UIMM;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
    }

    public void TeachOver(bool bSuccessful)
    {
        if (UIMM == null || UIMM.InstChar == null)
        {
            return;
        }
        CharacterMsg.Instance().SubmitTeachMMOver(UIMM.InstChar.name, bSuccessful);
    }

    public void AddLife()
    {
        if (UIMM == null || UIMM.InstChar == null)
        {
            return;
        }
        CharacterMsg.Instance().SubmitAddMMLife(UIMM.InstChar.name, false);
    }

    public void AddLifeByGold()
    {
        if (UIMM == null || UIMM.InstChar == null)
        {
            return;
        }
        CharacterMsg.Instance().SubmitAddMMLife(UIMM.InstChar.name, true);
    }
}
