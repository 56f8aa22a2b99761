/*
 * Shows one category and title row through Enable and hides it through Disable. The warn flag
 * switches its SkinColor between the warning and the normal main text colour.
 */
using UnityEngine;
using TMPro;

public class ShopIncItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI category;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private SkinColor skinColor;

    public TextMeshProUGUI Category
    {
        get
        {
            return category;
        }
    }

    public TextMeshProUGUI Title
    {
        get
        {
            return title;
        }
    }

    public void Enable(string cate, string title,bool warn)
    {
        GameObjectExtension.HxSetActive(gameObject, true);
        this.category.text = cate;
        this.title.text = title;
        if(warn)
        {
            skinColor.Change(SkinInfo.Types.Color.Warn_main);
        }
        else
        {
            skinColor.Change(SkinInfo.Types.Color.Text_main);
        }

    }

    public void Disable()
    {
        GameObjectExtension.HxSetActive(gameObject, false);
    }
}
