/*
 * Lets a grid block hold one object that the player can drag to another block. The object follows
 * the pointer while dragged, and on drop it moves into an empty block or swaps with the occupant.
 * Each placement snaps the object to the block's parent position and reports it through
 * ResetGuarderPos. A double click returns the occupant to the free pool.
 */
using UnityEngine;

public class BlockLogic : MonoBehaviour
{
    private GameObject m_ObjOnBlock;

    public GameObject ObjOnBlock
    {
        get { return m_ObjOnBlock; }
        set { m_ObjOnBlock = value; }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private float HoverTime;
    void OnDrop(GameObject dropItem)
    {
        if (m_ObjOnBlock != null)
        {
            //1->起点
            //2->当前落点
            BlockLogic drop = dropItem.GetComponent<BlockLogic>();
            // dropItem is the block the drag started from; nothing happens unless it has a
            // BlockLogic holding an object.
            if (drop == null || drop.ObjOnBlock == null)
                return;
            GameObject dragObj = ObjOnBlock;

            m_ObjOnBlock = dropItem.GetComponent<BlockLogic>().ObjOnBlock;
            dropItem.GetComponentInChildren<BlockLogic>().ObjOnBlock = dragObj;

            // Called before snapping, so the first argument is the dragged object's position under
            // the pointer; true marks a swap and false a move into an empty block.
            Room.Instance().ResetGuarderPos(ObjOnBlock.transform.localPosition, transform.parent.transform.localPosition, true);

            m_ObjOnBlock.transform.localPosition = transform.parent.transform.localPosition;
            dropItem.GetComponentInChildren<BlockLogic>().ObjOnBlock.transform.localPosition = dropItem.transform.parent.transform.localPosition;
        }
        else
        {
            BlockLogic drop = dropItem.GetComponent<BlockLogic>();
            if (drop == null || drop.ObjOnBlock == null)
                return;
            GameObject newObj = drop.ObjOnBlock;

            m_ObjOnBlock = newObj;
            dropItem.GetComponent<BlockLogic>().ObjOnBlock = null;

            Room.Instance().ResetGuarderPos(ObjOnBlock.transform.localPosition, transform.parent.transform.localPosition, false);

            m_ObjOnBlock.transform.localPosition = transform.parent.transform.localPosition;
        }
    }

    void OnPress(bool pressed)
    {
        // On release the current occupant is snapped back to this block's parent position.
        if (!pressed && m_ObjOnBlock != null)
        {
            m_ObjOnBlock.transform.localPosition = transform.parent.transform.localPosition;
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (m_ObjOnBlock != null)
        {
            m_ObjOnBlock.transform.position = MyInput.Getpositon();
        }
    }

    public void StandOnBlock(GameObject obj)
    {
        m_ObjOnBlock = obj;
    }

    void OnHover(bool isOver)
    {
        if (isOver)
        {
            HoverTime = Time.time;
        }
        else
        {
            HoverTime = 0;
        }
    }

    void OnClick()
    {
        
    }

    void OnDoubleClick()
    {
        if (m_ObjOnBlock != null)
        {
            // The room is found by the scene object name assignLogic. The guarder is marked FREE
            // and removed at its stored index, and a guard entry matching its character name gets
            // one more unused count.
            Room self = GameObject.Find("assignLogic").GetComponent<Room>();
            AssignLiving living = ObjOnBlock.GetComponent<GuarderLogic>().attribute;
            living.attribute.state = InstCharacter.STATE.FREE;
            self.RemoveGuarder(living.index, living.attribute);

            Mansion.GuardInfo gi = Mansion.Main.GetGuard(living.attribute.bsc.name);
            if (gi != null)
            {
                gi.unuseCount++;

            }
            
        }
    }

    
}
