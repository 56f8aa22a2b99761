/*
 * Wraps a serialized RawImage that shows a photo, exposes its current texture, and lets callers
 * clear or assign that texture.
 */
using UnityEngine;
using UnityEngine.UI;


public class DetailViewItem : MonoBehaviour
{
    [SerializeField]
    private RawImage photoImage;

    public bool CheckTexture
    {
        get { return photoImage.texture != null; }
    }

    public Texture Texture
    {
        get { return photoImage.texture; }
    }

    public RawImage PhotoImage
    {
        get { return photoImage; }
    }

    /// <summary>
    /// A null path clears the texture and returns false; any other path leaves the texture as it is
    /// and returns true.
    /// </summary>
    public bool Indicate(string filePath)
    {
        if (filePath == null)
        {
            photoImage.texture = null;
            return false;
        }
        return true;
    }

    public void IndicateTex(Texture texture)
    {
        photoImage.texture = texture;
    }
}
