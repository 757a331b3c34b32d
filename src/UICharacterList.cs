/*
 * Fills an NGUI grid with one UICharacter cell per character of the kind set by CharType, drawing
 * from the static BaseCharacter lists or from Mansion.Main's owned heroes, servants and formation.
 * Start asks CharacterMsg for any NPC list it needs that is still empty. After that, Update calls
 * UpdateGrid every frame, and each Update* method returns unless CharType matches its own type, so
 * only one of them builds cells. A rebuild clears the grid, clones PrefabCharacter for each entry,
 * names each clone as a sort key and has the grid sort and reposition. Update also keeps a count
 * label and a selection preview in step with the shared UICharacter selections.
 */
using UnityEngine;
using System;

[AddComponentMenu("MM/ShareUI/CharacterList")]
public class UICharacterList : MonoBehaviour
{
    /// <summary>
    /// Optional preview cell; for CHAR_TYPE.男主 and CHAR_TYPE.妹子, Update copies UICharacter.sCurHero
    /// or sCurMM into it whenever they differ, so it follows selections made in other lists.
    /// </summary>
    public UICharacter UISelectCharacter = null;
    public UIGrid Grid;
    public UICharacter PrefabCharacter;
    public BaseCharacter.CHAR_TYPE CharType;
    /// <summary>
    /// With CHAR_TYPE.男主 this shows every hero template in BaseCharacter.CharacterList and takes
    /// precedence over FormationHero; with CHAR_TYPE.怪物 it also lets BOSS monsters through.
    /// </summary>
    public bool AllHero = false;
    /// <summary>
    /// Only read for CHAR_TYPE.男主 when AllHero is false: the grid is built from
    /// Mansion.Main.Formation instead of the owned heroes.
    /// </summary>
    public bool FormationHero = false;
    public UILabel LbCharCount;

    void Start()
    {
        // Each branch requests the missing list and skips the immediate build; Update keeps
        // calling UpdateGrid, so the cells appear on a frame after the list has been filled.
        if (CharType == BaseCharacter.CHAR_TYPE.护卫)
        {
            if (BaseCharacter.GuardList.Count == 0)
            {
                CharacterMsg.Instance().SubmitGetNpcGuard();
                return;
            }
        }
        else if (CharType == BaseCharacter.CHAR_TYPE.怪物)
        {
            if (BaseCharacter.MonsterList.Count == 0)
            {
                CharacterMsg.Instance().SubmitGetNpcMonster();                
                return;
            }
        }
        else if (CharType == BaseCharacter.CHAR_TYPE.男主)
        {
            if (AllHero)
            {
                if (BaseCharacter.CharacterList.Count == 0)
                {
                    CharacterMsg.Instance().SubmitGetNpcHero();
                    return;
                }
            }
        }
        UpdateGrid();
    }

    void Update()
    {
        UpdateGrid();

        if (LbCharCount != null)
        {
            string text = string.Empty;
            if (CharType == BaseCharacter.CHAR_TYPE.男主)
            {
                // Shows the owned count against capacity, e.g. 3 heroes with heroCount 10 gives
                // "3/10"; for any other CharType the label is set to an empty string.
                text = Mansion.Main.HeroNpces.Count.ToString() + "/" + Mansion.Main.heroCount.ToString();
            }
            else if (CharType == BaseCharacter.CHAR_TYPE.妹子)
            {
                text = Mansion.Main.ServantNpces.Count.ToString() + "/" + Mansion.Main.mmCount.ToString();
            }

            LbCharCount.text = text;
        }

        if (UISelectCharacter != null)
        {
            if (CharType == BaseCharacter.CHAR_TYPE.男主)
            {
                if (UISelectCharacter.InstChar != UICharacter.sCurHero)
                {
                    UISelectCharacter.InstChar = UICharacter.sCurHero;
                }
            }
            else if (CharType == BaseCharacter.CHAR_TYPE.妹子)
            {
                if (UISelectCharacter.InstChar != UICharacter.sCurMM)
                {
                    UISelectCharacter.InstChar = UICharacter.sCurMM;
                }
            }
        }
    }

    public void UpdateGrid()
    {
        // Without a prefab or a grid nothing is built; each Update* call below returns at once
        // unless CharType is its own type.
        if (PrefabCharacter == null || Grid == null)
        {
            return;
        }

        UpdateHero();
        UpdateMM();
        UpdateGuard();
        UpdateMonster();
    }

    /// <summary>
    /// DestroyObject removes the children only at the end of the frame, so DetachChildren is needed
    /// to drop them from the grid now; otherwise childCount would still include the old cells, and
    /// the count checks and Reposition that follow would see them.
    /// </summary>
    void ClearGrid()
    {
        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            GameObject.DestroyObject(Grid.transform.GetChild(i).gameObject);
        }
        Grid.transform.DetachChildren();
    }

    void UpdateHero()
    {
        if (CharType != BaseCharacter.CHAR_TYPE.男主)
        {
            return;
        }

        if (AllHero)
        {
            // Rebuilds only when the number of cells differs from the list size; a change that
            // keeps the count the same is not redrawn.
            if (BaseCharacter.CharacterList.Count == Grid.transform.childCount)
            {
                return;
            }
            ClearGrid();

            int index = 0;
            foreach (var item in BaseCharacter.CharacterList)
            {
                BaseCharacter c = item.Value;

                // 生成图片对象。
                GameObject t = UnityEngine.Object.Instantiate(PrefabCharacter.gameObject) as GameObject;
                // Grid.sorted makes the grid order its cells by name, so the name is a sort key:
                // starNum 5 gives the prefix "1" and starNum 1 gives "5", which puts higher stars
                // first, and key plus the dictionary key break ties.
                t.name = (6 - c.starNum).ToString() + c.key + item.Key;

                index++;

                t.transform.parent = Grid.transform;
                t.transform.localPosition = new Vector3(0, 0, 0);
                t.transform.localScale = new Vector3(1f, 1f, 1f);
                UICharacter uiHero = t.GetComponent<UICharacter>();
                if (uiHero != null)
                {
                    // Templates are not owned characters, so a fresh level 1 instance is built
                    // only for display.
                    InstCharacter inst = new InstCharacter();
                    inst.Create(c);
                    inst.LvUp(1, c);
                    uiHero.InstChar = inst;
                }
            }
            Grid.sorted = true;
            Grid.Reposition();
        }
        else if (FormationHero)
        {
            // The formation grid is built once: while it holds any cell, later changes to
            // Mansion.Main.Formation are not shown.
            if (Grid.transform.childCount > 0)
            {
                return;
            }
            ClearGrid();

            foreach (var uid in Mansion.Main.Formation)
            {
                // Empty formation slots are skipped, so the grid holds only the filled positions.
                if (string.IsNullOrEmpty(uid))
                {
                    continue;
                }

                InstCharacter inst = Mansion.Main.GetHero(uid);

                // 生成图片对象。
                GameObject t = UnityEngine.Object.Instantiate(PrefabCharacter.gameObject) as GameObject;
                // Sorts by level, then quality, then stars, each inverted so that larger values
                // come first: Lv 40, qualityGrade 4 and starNum 3 give "215", "2", "3"; D3 keeps
                // the level part three digits wide so that levels compare correctly as text.
                t.name = (255 - inst.Lv).ToString("D3") + (6 - inst.qualityGrade).ToString() + (6 - inst.bsc.starNum).ToString() + inst.bsc.key + inst.name;

                t.transform.parent = Grid.transform;
                t.transform.localPosition = new Vector3(0, 0, 0);
                t.transform.localScale = new Vector3(1f, 1f, 1f);
                UICharacter uiHero = t.GetComponent<UICharacter>();
                if (uiHero != null)
                {                    
                    uiHero.InstChar = inst;
                }
            }
            Grid.sorted = true;
            Grid.Reposition();
        }
        else
        {
            if (Mansion.Main.HeroNpces.Count == Grid.transform.childCount)
            {
                return;
            }
            ClearGrid();

            int index = 0;
            foreach (var item in Mansion.Main.HeroNpces)
            {
                InstCharacter c = item.Value;

                // 生成图片对象。
                GameObject t = UnityEngine.Object.Instantiate(PrefabCharacter.gameObject) as GameObject;
                // Sorts by quality, then stars, both inverted: qualityGrade 5 and starNum 2 give
                // "14", followed by key and the dictionary key.
                t.name = (6 - c.qualityGrade).ToString() + (6 - c.bsc.starNum).ToString() + c.bsc.key + item.Key;

                index++;

                t.transform.parent = Grid.transform;
                t.transform.localPosition = new Vector3(0, 0, 0);
                t.transform.localScale = new Vector3(1f, 1f, 1f);
                UICharacter uiHero = t.GetComponent<UICharacter>();
                if (uiHero != null)
                {
                    uiHero.InstChar = c;
                }
            }
            Grid.sorted = true;
            Grid.Reposition();

            // After a rebuild, if the NPC house view is open but no NPC is chosen, the first child
            // cell becomes the current NPC.
            if (Grid.transform.childCount > 0 && UINpcHouse.Instance != null && UINpcHouse.CurNpc == null)
            {
                UINpcHouse.CurNpc = Grid.transform.GetChild(0).GetComponent<UICharacter>().InstChar;
            }
        }
    }

    void UpdateMM()
    {
        if (CharType != BaseCharacter.CHAR_TYPE.妹子)
        {
            return;
        }
        if (Mansion.Main.ServantNpces.Count == Grid.transform.childCount)
        {
            return;
        }

        ClearGrid();

        int index = 0;
        foreach (var item in Mansion.Main.ServantNpces)
        {
            InstCharacter c = item.Value;

            // 生成图片对象。
            GameObject t = UnityEngine.Object.Instantiate(PrefabCharacter.gameObject) as GameObject;
            // The padded enumeration index keeps the servants in dictionary order after sorting;
            // two digits hold that order for up to 100 entries.
            t.name = index.ToString("D2") + item.Key;

            index++;

            t.transform.parent = Grid.transform;
            t.transform.localPosition = new Vector3(0, 0, 0);
            t.transform.localScale = new Vector3(1f, 1f, 1f);
            UICharacter uiHero = t.GetComponent<UICharacter>();
            if (uiHero != null)
            {
                uiHero.InstChar = c;
            }
        }

        Grid.sorted = true;
        Grid.Reposition();
    }

    void UpdateGuard()
    {
        if (CharType != BaseCharacter.CHAR_TYPE.护卫)
        {
            return;
        }
        if (BaseCharacter.GuardList.Count == Grid.transform.childCount)
        {
            return;
        }
        ClearGrid();

        int index = 0;
        foreach (var item in BaseCharacter.GuardList)
        {
            BaseCharacter c = item.Value;

            // 生成图片对象。
            GameObject t = UnityEngine.Object.Instantiate(PrefabCharacter.gameObject) as GameObject;
            t.name = c.key + item.Key;

            index++;

            t.transform.parent = Grid.transform;
            t.transform.localPosition = new Vector3(0, 0, 0);
            t.transform.localScale = new Vector3(1f, 1f, 1f);
            UICharacter uiHero = t.GetComponent<UICharacter>();
            if (uiHero != null)
            {
                InstCharacter inst = new InstCharacter();
                inst.Create(c);
                // Guards are shown at the player's level Mansion.Main.lv, not at level 1.
                inst.LvUp(Mansion.Main.lv, c);
                uiHero.InstChar = inst;
            }
        }
        Grid.sorted = true;
        Grid.Reposition();
    }

    void UpdateMonster()
    {
        if (CharType != BaseCharacter.CHAR_TYPE.怪物)
        {
            return;
        }
        // Built only while the grid is empty, which also means an empty build is retried every
        // frame until MonsterList has entries.
        if (Grid.transform.childCount > 0)
        {
            return;
        }
        ClearGrid();

        int index = 0;
        foreach (var item in BaseCharacter.MonsterList)
        {
            BaseCharacter c = item.Value;

            // BOSS entries are hidden unless AllHero is set; because entries can be skipped, the
            // cell count need not equal MonsterList.Count.
            if (!AllHero && c.roleType == BaseCharacter.ROLE_TYPE.BOSS)
            {
                continue;
            }

            // 生成图片对象。
            GameObject t = UnityEngine.Object.Instantiate(PrefabCharacter.gameObject) as GameObject;
            t.name = c.key + item.Key;

            index++;

            t.transform.parent = Grid.transform;
            t.transform.localPosition = new Vector3(0, 0, 0);
            t.transform.localScale = new Vector3(1f, 1f, 1f);
            UICharacter uiHero = t.GetComponent<UICharacter>();
            if (uiHero != null)
            {
                InstCharacter inst = new InstCharacter();
                inst.Create(c);
                inst.LvUp(1, c);
                uiHero.InstChar = inst;
            }
        }
        Grid.sorted = true;
        Grid.Reposition();
    }
}
