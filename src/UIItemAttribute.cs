/*
 * Shows one item attribute in a row, refreshed every frame from the Attribute field; the name
 * label and icon both use the attribute type's enum name. UIItem creates these rows and sets
 * Attribute and OwnerItem on them.
 */
using System;
using UnityEngine;

[AddComponentMenu("MM/ShareUI/ItemAttribute")]
public class UIItemAttribute : MonoBehaviour 
{
    public UILabel LbName;
    public UISprite SptIcon;
    public UILabel LbValue;
    public UILabel LbAddonValue;

    public BaseItem.AttributeParam Attribute = new BaseItem.AttributeParam();

    public InstItem OwnerItem { get; set; }

    public InstCharacter OwnerChar { get; set; }

    void Start()
    {

    }

    void Update()
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        if(LbName != null)
        {
            LbName.text = Attribute.type.ToString();
        }

        if (SptIcon != null)
        {
            SptIcon.spriteName = Attribute.type.ToString();
        }

        // With an owning instance, the value comes from its GetEquipValue for this type; otherwise
        // the base parameter value is shown.
        if (LbValue != null)
        {
            if (OwnerItem != null)
            {
                LbValue.text = OwnerItem.GetEquipValue(Attribute.type).ToString();
            }
            else
            {
                LbValue.text = Attribute.value.ToString();
            }
        }

        if (LbAddonValue != null)
        {
            if (OwnerChar != null)
            {
                // Shows the signed bonus in parentheses: 5 gives "(+5)", -3 gives "(-3)", and zero
                // clears the label. Without OwnerChar the label is left untouched.
                int a = OwnerChar.GetAddonValue(Attribute.type);
                if(a == 0)
                {
                    LbAddonValue.text = string.Empty;
                }
                else if (a > 0)
                {
                    LbAddonValue.text = "(+" + a.ToString() + ")";
                }
                else
                {
                    LbAddonValue.text = "(" + a.ToString() + ")";
                }
            }
        }
    }
}
