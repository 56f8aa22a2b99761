/*
 * Shows a zero-based scroll index as a one-based number in the attached TextMeshPro text, and
 * parses displayed text back into an integer.
 */
using UnityEngine;
using TMPro;

public class BirthdayScrollItem : MonoBehaviour, IScrollItem
{
    TextMeshProUGUI tex;

    void Awake()
    {
        this.tex = this.GetComponent<TextMeshProUGUI>();
    }

    public void OnChange(int no)
    {
        tex.text = (no + 1).ToString();
    }

    public string GetContent()
    {
        return tex.text;
    }

    public int GetContentNo(string content)
    {
        return int.Parse(content);
    }
}
