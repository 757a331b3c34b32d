// Stand-in for the NGUI widget kit: the inventory example (item databases, items, equipment)
// and the item slot that shows and swaps an item.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The description of an item kind, as kept in an item database.</summary>
public class InvBaseItem
{
    public enum Slot
    {
        None,
        Weapon,
        Shield,
        Body,
        Shoulders,
        Bracers,
        Boots,
        Trinket
    }

    public int id;
    public Slot slot = Slot.None;
    public int minItemLevel = 1;
    public int maxItemLevel = 50;
}

/// <summary>An item in the game: an item kind with a quality and a level.</summary>
public class InvGameItem
{
    public enum Quality
    {
        Broken,
        Cursed,
        Damaged,
        Worn,
        Sturdy,
        Polished,
        Improved,
        Crafted,
        Superior,
        Enchanted,
        Epic,
        Legendary
    }

    public Quality quality = Quality.Sturdy;
    public int itemLevel = 1;

    readonly InvBaseItem mBaseItem;

    /// <summary>An item of the kind bi, whose id is id.</summary>
    public InvGameItem(int id, InvBaseItem bi)
    {
        mBaseItem = bi;
    }

    public InvBaseItem baseItem
    {
        get { return mBaseItem; }
    }
}

/// <summary>A database of item kinds. Every active database of the scene is in list.</summary>
public class InvDatabase : MonoBehaviour
{
    public List<InvBaseItem> items = new List<InvBaseItem>();

    public static InvDatabase[] list
    {
        get { return FindObjectsOfType<InvDatabase>(); }
    }

    /// <summary>The item kind with that id in any database, or null.</summary>
    public static InvBaseItem FindByID(int id)
    {
        foreach (InvDatabase db in list)
        {
            foreach (InvBaseItem item in db.items)
            {
                if (item.id == id)
                {
                    return item;
                }
            }
        }
        return null;
    }
}

/// <summary>The items worn by a character, one per slot.</summary>
public class InvEquipment : MonoBehaviour
{
    readonly Dictionary<InvBaseItem.Slot, InvGameItem> mItems = new Dictionary<InvBaseItem.Slot, InvGameItem>();

    /// <summary>Puts the item in the slot and returns what was there. An item that belongs in
    /// another slot is not taken: it is returned.</summary>
    public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
    {
        if (slot == InvBaseItem.Slot.None)
        {
            return item;
        }
        if (item != null && (item.baseItem == null || item.baseItem.slot != slot))
        {
            return item;
        }
        mItems.TryGetValue(slot, out InvGameItem prev);
        if (item == null)
        {
            mItems.Remove(slot);
        }
        else
        {
            mItems[slot] = item;
        }
        return prev;
    }

    /// <summary>Puts the item in its own slot and returns what was there.</summary>
    public InvGameItem Equip(InvGameItem item)
    {
        if (item == null || item.baseItem == null)
        {
            return item;
        }
        return Replace(item.baseItem.slot, item);
    }

    /// <summary>The item in the slot, or null.</summary>
    public InvGameItem GetItem(InvBaseItem.Slot slot)
    {
        mItems.TryGetValue(slot, out InvGameItem item);
        return item;
    }
}

/// <summary>
/// A slot that shows an item. A click swaps the item held by the pointer with the slot's item
/// (the slot decides what it takes through Replace).
/// </summary>
public abstract class UIItemSlot : MonoBehaviour
{
    static InvGameItem sHeldItem;

    protected abstract InvGameItem observedItem { get; }

    protected abstract InvGameItem Replace(InvGameItem item);

    void OnClick()
    {
        sHeldItem = Replace(sHeldItem);
    }
}
