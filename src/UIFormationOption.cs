/*
 * Lets the player arrange heroes into formation seats and save the result. Start fills the seats
 * from Mansion.Main.Formation and marks those heroes PREPARE. A hero picked through SelectHero is
 * placed with SetSeat, and Confirm sends the seat contents through CharacterMsg. On destroy, every
 * hero still in a seat is set back to FREE.
 */
using UnityEngine;

[AddComponentMenu("MM/ShareUI/FormationOption")]
public class UIFormationOption : MonoBehaviour
{
    public static UIFormationOption Instance;

    public UICharacter CurSelectHero;
    public GameObject CurHeroObject;

    public UIFormationSeat[] Seats;
    public UICharacter UIMM;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        if (CurHeroObject != null)
        {
            CurHeroObject.SetActive(false);
        }

        if (Seats != null)
        {
            for (int i = 0; i < Seats.Length; ++i)
            {
                string heroId = Mansion.Main.Formation[i];
                InstCharacter inst = Mansion.Main.GetHero(heroId);
                // Seat i shows Formation[i], so Formation needs at least as many entries as Seats.
                if (inst != null && Seats[i].UIHero != null)
                {
                    inst.state = InstCharacter.STATE.PREPARE;
                    Seats[i].UIHero.InstChar = inst;
                }
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }
    private void OnSelectGrid()
    {
        SelectHero(UICorpsGrid.CurGrid.UIHero);
    }

    /// <summary>
    /// The preview object is activated the first time a hero is picked, while the preview still
    /// holds none.
    /// </summary>
    public void SelectHero(UICharacter uiHero)
    {
        if (CurSelectHero.InstChar == null && CurHeroObject != null)
        {
            CurHeroObject.SetActive(true);
        }
        CurSelectHero.InstChar = uiHero.InstChar;
    }

    private void OnDestroy()
    {
        Cancel();
        Instance = null;
    }

    public void SetSeat(UIFormationSeat seat)
    {
        if (Seats == null)
        {
            return;
        }
        if (CurSelectHero == null || CurSelectHero.InstChar == null)
        {
            return;
        }

        // A hero already sitting in another seat is not placed again. Placing a hero into an
        // occupied seat replaces the hero there.
        for (int i = 0; i < Seats.Length; ++i)
        {
            //过滤非空阵位
            if (Seats[i] != seat && Seats[i].UIHero != null && Seats[i].UIHero.InstChar == CurSelectHero.InstChar)
            {
                return;
            }
        }
        
        seat.UIHero.InstChar = CurSelectHero.InstChar;
    }

    private void Confirm()
    {
        if (Seats == null)
        {
            return;
        }

        // Names are taken by seat index up to Formation.Length, and a missing or empty seat gives
        // an empty string. For example, with three formation slots and two seats, the third name
        // is empty.
        string[] formationNpces = new string[Mansion.Main.Formation.Length];
        for (int i = 0; i < formationNpces.Length; ++i)
        {
            if (i < Seats.Length && Seats[i].UIHero != null && Seats[i].UIHero.InstChar != null)
            {
                formationNpces[i] = Seats[i].UIHero.InstChar.name;
            }
            else
            {
                formationNpces[i] = string.Empty;
            }
        }
        CharacterMsg.Instance().SubmitSaveFormation(formationNpces, null);
    }

    /// <summary>
    /// Resets only the heroes that are in seats at the time of the call.
    /// </summary>
    private void Cancel()
    {
        if (Seats != null)
        {
            for (int i = 0; i < Seats.Length; ++i)
            {
                if (Seats[i].UIHero.InstChar != null)
                {
                    Seats[i].UIHero.InstChar.state = InstCharacter.STATE.FREE;
                }
            }
        }
    }
}
