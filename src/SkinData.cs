/*
 * Holds one skin's tag-to-sprite and tag-to-color pairs as parallel serialized arrays. Init
 * rebuilds the int-keyed dictionaries that SkinSystem reads through ImageData and ColorData, and
 * those dictionaries stay empty until Init runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Hexa/SkinData")]
public class SkinData : ScriptableObject
{
    [SerializeField]
    private SkinInfo.Types.Image[] imageKeys;

    [SerializeField]
    private Sprite[] imageValues;

    [SerializeField]
    private SkinInfo.Types.Color[] colorKeys;

    [SerializeField]
    private Color[] colorValues;

    private Dictionary<int, Sprite> runtimeImageData = new Dictionary<int, Sprite>();
    public Dictionary<int, Sprite> ImageData
    {
        get
        {
            return runtimeImageData;
        }
    }

    private Dictionary<int, Color> runtimeColorData = new Dictionary<int, Color>();
    public Dictionary<int, Color> ColorData
    {
        get
        {
            return runtimeColorData;
        }
    }

    /// <summary>
    /// データをセットアップする
    /// </summary>
    public void Init()
    {
        runtimeImageData.Clear();
        runtimeColorData.Clear();

        if (imageKeys != null && imageValues != null)
        {
            // Arrays of unequal length are paired only up to the shorter one; for example, 5 keys
            // and 3 sprites yield 3 entries.
            var count = Mathf.Min(imageKeys.Length, imageValues.Length);

            for (int i = 0; i < count; ++i)
            {
                // Dictionary.Add throws if the same tag appears twice in the keys array.
                runtimeImageData.Add((int)imageKeys[i], imageValues[i]);
            }
        }

        if (colorKeys != null && colorValues != null)
        {
            var count = Mathf.Min(colorKeys.Length, colorValues.Length);

            for (int i = 0; i < count; ++i)
            {
                runtimeColorData.Add((int)colorKeys[i], colorValues[i]);
            }
        }
    }
}
