/*
 * Lets the user edit family and given names in two input fields and keeps a normalized, trimmed
 * copy of each for the saved user data. Start loads the stored names into the fields, hooks select
 * and end-edit listeners, and caps the display texts' font size. While a field is being edited,
 * its display text is made transparent. When editing ends, the text is normalized, cut to
 * NAME_LENGTH characters and shown again. Save writes both names only when neither is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class UserInputName : InputSave
{
    [SerializeField]
    private TMP_InputField inputFamilyName = default;
    [SerializeField]
    private TMP_InputField input = default;
    [SerializeField]
    private TextMeshProUGUI fNameText = default;
    [SerializeField]
    private TextMeshProUGUI nameText = default;
    [SerializeField]
    private TextMeshProUGUI sizeAdjuster = default;

    /// <summary>
    /// Maximum characters per name, and also the number of sample characters used to size the font.
    /// </summary>
    int NAME_LENGTH = 5;

    private string nowFamilyName = string.Empty;
    private string nowName = string.Empty;

    void Start()
    {
        var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
        this.nowFamilyName = userData.FamilyName;
        this.nowName = userData.Name;

        this.input.text = this.nowName;
        this.inputFamilyName.text = this.nowFamilyName;

        this.input.onSelect.AddListener(OnNameStartEdit);
        this.input.onEndEdit.AddListener(OnNameEndEdit);
        this.inputFamilyName.onSelect.AddListener(OnFNameStartEdit);
        this.inputFamilyName.onEndEdit.AddListener(OnFNameEndEdit);

        // Fills sizeAdjuster with NAME_LENGTH full-width characters and forces a mesh update so
        // its fontSize reflects that text. That size then caps both display texts so a full-length
        // name fits.
        for (int i = 0; i < NAME_LENGTH; i++)
        {
            sizeAdjuster.text += "あ";
        }
        sizeAdjuster.ForceMeshUpdate();
        float fontSizeAdjust = sizeAdjuster.fontSize;

        this.nameText.fontSizeMax = fontSizeAdjust;
        this.fNameText.fontSizeMax = fontSizeAdjust;
    }

    public void OnNameStartEdit(string str)
    {
        var color = nameText.color;
        color.a = 0.0f;
        nameText.color = color;
    }
    public void OnNameEndEdit(string str)
    {
        str = ReplaceYenMark(str);
        // For example, a seven-character entry keeps only its first five characters.
        if (str.Length > NAME_LENGTH)
        {
            str = str.Remove(NAME_LENGTH); // 5文字オーバー
        }
        input.text = str;

        nowName = input.text;

        var color = nameText.color;
        color.a = 1.0f;
        nameText.color = color;
    }
    public static string ReplaceYenMark(string str)
    {
        // The replacement runs before truncation and swaps one character for one, so it never
        // changes the length being checked.
        string s = "00A5";
        int i = System.Convert.ToInt32(s, 16);
        char c = System.Convert.ToChar(i);
        // 半角円記号を全角円記号に置換

        str = str.Replace(c, '￥');
        return str;
    }

    public void OnFNameStartEdit(string str)
    {
        var color = fNameText.color;
        color.a = 0.0f;
        fNameText.color = color;
    }
    public void OnFNameEndEdit(string str)
    {
        str = ReplaceYenMark(str);
        if (str.Length > NAME_LENGTH)
        {
            str = str.Remove(NAME_LENGTH); // 5文字オーバー
        }
        this.inputFamilyName.text = str;
        this.nowFamilyName = this.inputFamilyName.text;

        var color = fNameText.color;
        color.a = 1.0f;
        fNameText.color = color;
    }

    public override bool Save()
    {
        // Both names must be non-empty. Otherwise nothing is written, and false lets
        // UserMakingScene show its warning.
        if (!string.IsNullOrEmpty(this.nowFamilyName) && !string.IsNullOrEmpty(this.nowName))
        {
            var userData = SingletonMono<SaveSystem>.Instance.SaveData.UserData;
            userData.FamilyName = this.nowFamilyName;
            userData.Name = this.nowName;
            return true;
        }
        return false;
    }
}
