/*
 * Shows one formation seat's buttons according to whether its UICharacter holds a character.
 * Update switches the select and cancel buttons every frame, Select hands the seat to
 * UIFormationOption.Instance, and Cancel frees the character and empties the seat.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/FormationSeat")]
public class UIFormationSeat : MonoBehaviour
{
    public UICharacter UIHero;
    public GameObject BtnSelect;
    public GameObject BtnCancel;
    /// <summary>
    /// Start sets the empty-seat state. If a character is already present, Update corrects it on
    /// the first frame.
    /// </summary>
    void Start()
    {
        if (BtnSelect != null)
        {
            BtnSelect.SetActive(true);
        }
        if (BtnCancel != null)
        {
            BtnCancel.SetActive(false);
        }
    }

    void Update()
    {
        if (UIHero != null && UIHero.InstChar != null)
        {
            // SetActive is called only when the state differs, so a filled seat hides select and
            // shows cancel without repeating calls every frame.
            if (BtnSelect != null && BtnSelect.activeInHierarchy)
            {
                BtnSelect.SetActive(false);
            }
            if (BtnCancel != null && !BtnCancel.activeInHierarchy)
            {
                BtnCancel.SetActive(true);
            }
        }
        else
        {
            if (BtnSelect != null && !BtnSelect.activeInHierarchy)
            {
                BtnSelect.SetActive(true);
            }
            if (BtnCancel != null && BtnCancel.activeInHierarchy)
            {
                BtnCancel.SetActive(false);
            }
        }
    }

    void Select()
    {
        // Only an empty seat can be selected.
        if (UIHero == null || UIHero.InstChar != null)
        {
            return;
        }

        UIFormationOption.Instance.SetSeat(this);
		// The state is set only if InstChar is non-null after SetSeat returns.
		if(UIHero.InstChar != null)
			UIHero.InstChar.state = InstCharacter.STATE.PREPARE;

    }

    void Cancel()
    {
        if (UIHero == null || UIHero.InstChar == null)
        {
            return;
        }
        // The character is marked FREE before the reference is cleared, so it does not stay in its
        // previous state once the seat is empty.
        UIHero.InstChar.state = InstCharacter.STATE.FREE;
        UIHero.InstChar = null;
    }
}
