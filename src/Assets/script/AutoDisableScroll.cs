/*
 * Each frame compares content and viewport heights; when content is shorter, vertical scrolling is
 * switched off and content snapped to y 0, otherwise scrolling is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoDisableScroll : MonoBehaviour
{
    public ScrollRect scrollRect;
    public RectTransform content;
    public RectTransform viewport;

    void Update()
    {
        // 當內容高度小於視窗高度，就鎖死滾動並拉回頂部
        if (content.rect.height < viewport.rect.height)
        {
            scrollRect.vertical = false;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
        }
        else
        {
            scrollRect.vertical = true;
        }
    }
}
