/*
 * Shows one exam entry and fits its title into 740 units: the full text if it fits, else the
 * longest prefix plus "..." that fits, measured with titleText's generation settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExamButton : MonoBehaviour
{
    [Header("UI 參照")]
    public Text titleText;
    public Text progressText;        
    public Button mainButton;
    public Button deleteButton;
    
    [Header("新增：打勾按鈕元件")]
    public Button markButton;        
    public Image markImage;          

    [HideInInspector] public ExamData myData;

    [Header("編輯按鈕 (原匯出按鈕)")]
    public Button exportButton;      

    [Header("長度偵測設定 (新增)")]
    private float maxWidth = 740f;
    public GameObject greenBlock;

    public void SetTitle(string fullText)
    {
        if (GetTextWidth(fullText) <= maxWidth)
        {
            titleText.text = fullText;
            return;
        }
        // Shortest prefix tried is one character; if even that with "..." is too wide, the title
        // text stays unchanged.
        for (int i = fullText.Length - 1; i > 0; i--)
        {
            string test = fullText.Substring(0, i) + "...";
            if (GetTextWidth(test) <= maxWidth)
            {
                titleText.text = test;
                break;
            }
        }
    }

    private float GetTextWidth(string text)
    {
        TextGenerator generator = new TextGenerator();
        // Huge extents keep wrapping from limiting the measured width.
        TextGenerationSettings settings = titleText.GetGenerationSettings(new Vector2(9999, 9999));
        return generator.GetPreferredWidth(text, settings);
    }
}
