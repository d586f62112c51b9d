/*
 * Lets items be reordered by dragging within a layout-managed parent, gated by a static switch
 * shared by every instance. Pressing takes the item out of layout, moves it to the last sibling
 * and puts a same-sized empty placeholder in its slot. Each Update then makes the item follow the
 * pointer vertically, auto-scrolls the ScrollRect near viewport edges and moves the placeholder
 * beside any overlapped ExamButton sibling. Releasing gives the item the placeholder's index,
 * destroys the placeholder and asks AppManager.Instance to save the order. Scale and alpha ease
 * toward their targets every frame.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragController : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    // --- 全域狀態 ---
    private static bool _isDragEnabled = false;
    /// <summary>
    /// Shared by all instances; set by the first OnDrag and cleared 0.1 s after release, so it
    /// stays true briefly after the pointer lifts.
    /// </summary>
    public static bool isDraggingItem = false;

    public static bool isDragEnabled
    {
        get { return _isDragEnabled; }
        set
        {
            // The event fires only on a real change, so assigning the current value again notifies
            // nobody.
            if (_isDragEnabled != value)
            {
                _isDragEnabled = value;
                OnDragModeChanged?.Invoke(_isDragEnabled);
            }
        }
    }

    public static event Action<bool> OnDragModeChanged;

    public static void ToggleGlobalDrag()
    {
        isDragEnabled = !isDragEnabled;
    }

    [Header("物件參照")]
    public RectTransform currentTransform;
    [Header("自動滾動設定")]
    public ScrollRect scrollRect;
    /// <summary>
    /// Speed in pixels per second reached at the very edge; the band height is in viewport local
    /// units.
    /// </summary>
    public float maxScrollSpeed = 400f;
    public float scrollZoneHeight = 120f;

    [Header("視覺回饋")]
    [Range(1f, 1.5f)] public float dragScaleMultiplier = 1.08f;
    [Range(0f, 1f)] public float dragAlpha = 0.6f;
    public float visualLerpSpeed = 15f;

    private Transform mainContent;
    private Camera dragCamera;
    /// <summary>
    /// Pointer-to-item vertical offset captured on press, so the item keeps the grabbed point under
    /// the pointer instead of jumping.
    /// </summary>
    private float pointerYOffset;
    private float lockedXPos;
    private GameObject placeholder;
    private LayoutElement myLayoutElement;

    private Vector3 targetScale;
    private Vector3 originalScale;
    private float targetAlpha = 1f;
    private CanvasGroup canvasGroup;

    void Start()
    {
        if (currentTransform == null) currentTransform = GetComponent<RectTransform>();
        if (scrollRect == null) scrollRect = GetComponentInParent<ScrollRect>();

        mainContent = currentTransform.parent;
        myLayoutElement = GetComponent<LayoutElement>();
        if (myLayoutElement == null) myLayoutElement = gameObject.AddComponent<LayoutElement>();

        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null) canvasGroup = gameObject.AddComponent<CanvasGroup>();

        originalScale = currentTransform.localScale;
        targetScale = originalScale;
        targetAlpha = 1f;
    }

    void Update()
    {
        // Easing by speed times deltaTime: at 15 and 60 fps, about 0.25 of the remaining gap
        // closes per frame.
        currentTransform.localScale = Vector3.Lerp(currentTransform.localScale, targetScale, visualLerpSpeed * Time.deltaTime);
        if (canvasGroup != null)
        {
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, targetAlpha, visualLerpSpeed * Time.deltaTime);
        }

        // Follow and auto-scroll run only after OnDrag has set the flag, and only on the instance
        // holding a placeholder, which is the pressed one.
        if (!isDragEnabled || !isDraggingItem || scrollRect == null || placeholder == null) return;

        // --- 【物理自動卷動邏輯】 ---
        Vector2 localPoint;
        // 必須轉換滑鼠座標到 Viewport 空間
        RectTransformUtility.ScreenPointToLocalPointInRectangle(scrollRect.viewport, Input.mousePosition, dragCamera, out localPoint);

        float viewportMax = scrollRect.viewport.rect.yMax;
        float viewportMin = scrollRect.viewport.rect.yMin;
        // Band edges: with yMin -300, yMax 300 and a 120 zone, the upper band starts at 180 and
        // the lower ends at -180.
        float distMax = viewportMax - scrollZoneHeight;
        float distMin = viewportMin + scrollZoneHeight;
        float scrollForce = 0f;

        // 上方邊界
        if (localPoint.y > distMax)
        {
            // Force ramps linearly across the band: pointer at 240 gives (240-180)/120 = 0.5, so
            // 200 px/s toward the top.
            float percent = Mathf.Clamp01((localPoint.y - distMax) / scrollZoneHeight);
            scrollForce = maxScrollSpeed * percent;
        }
        // 下方邊界
        else if (localPoint.y < distMin)
        {
            float percent = Mathf.Clamp01((distMin - localPoint.y) / scrollZoneHeight);
            scrollForce = -maxScrollSpeed * percent;
        }

        if (scrollForce != 0)
        {
            float contentHeight = scrollRect.content.rect.height;
            float viewportHeight = scrollRect.viewport.rect.height;
            
            // 只有當內容高度大於視窗時才卷動
            if (contentHeight > viewportHeight)
            {
                // 把「像素速度」換算成「歸一化推力」
                float normalizedForce = scrollForce / (contentHeight - viewportHeight);
                // Dividing by the scrollable range turns pixels per second into normalized units:
                // content 1300, viewport 600 gives 200/700 ≈ 0.29 per second.
                scrollRect.verticalNormalizedPosition += normalizedForce * Time.deltaTime;
                scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
            }
        }

        // --- 【座標同步邏輯】 ---
        Vector2 contentLocalPoint;
        // If the conversion fails, the item keeps its previous position this frame; x stays at the
        // locked value.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            mainContent.GetComponent<RectTransform>(),
            Input.mousePosition,
            dragCamera,
            out contentLocalPoint))
        {
            currentTransform.localPosition = new Vector3(lockedXPos, contentLocalPoint.y + pointerYOffset, currentTransform.localPosition.z);
        }
        // Runs after the move so overlap is tested against this frame's position.
        CheckAndSwapPlaceholder();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isDragEnabled) return;
        targetScale = originalScale * dragScaleMultiplier;
        targetAlpha = dragAlpha;

        // Turning off raycast blocking lets pointer hits pass through the held item.
        if (canvasGroup != null) canvasGroup.blocksRaycasts = false;
        // Kept for the screen-to-local conversions Update makes each frame.
        dragCamera = eventData.pressEventCamera;
        lockedXPos = currentTransform.localPosition.x;

        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            mainContent.GetComponent<RectTransform>(),
            eventData.position,
            dragCamera,
            out localPoint))
        {
            pointerYOffset = currentTransform.localPosition.y - localPoint.y;
        }
        else pointerYOffset = 0;

        // Index read before the item is moved to last, so the placeholder takes the item's
        // original slot.
        int originalIndex = currentTransform.GetSiblingIndex();
        placeholder = new GameObject("DragPlaceholder");
        placeholder.AddComponent<RectTransform>().SetParent(mainContent, false);
        LayoutElement pLayout = placeholder.AddComponent<LayoutElement>();
        // Copying the item's size keeps the gap in the layout the same height while the item
        // floats.
        pLayout.preferredHeight = currentTransform.rect.height;
        pLayout.preferredWidth = currentTransform.rect.width;
        placeholder.transform.SetSiblingIndex(originalIndex);

        // Ignoring layout stops the layout group from positioning the item, so Update can set it
        // directly; as last sibling it draws above the others.
        myLayoutElement.ignoreLayout = true;
        currentTransform.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only raises the shared flag; movement happens in Update from Input.mousePosition.
        if (!isDragEnabled) return;
        
        // 只要開始處理拖曳事件，就立刻上鎖
        isDraggingItem = true;
    }
        

    /// <summary>
    /// Walks siblings in index order, skipping the item, the placeholder, inactive children and
    /// anything without ExamButton; the first one whose world y lies within half the item's scaled
    /// height takes the placeholder, e.g. height 100 at scale 1.08 gives a threshold of 54.
    /// </summary>
    private void CheckAndSwapPlaceholder()
    {
        for (int i = 0; i < mainContent.childCount; i++)
        {
            Transform child = mainContent.GetChild(i);
            if (child == currentTransform || child == placeholder.transform) continue;
            if (!child.gameObject.activeSelf) continue;
            if (child.GetComponent<ExamButton>() == null) continue;

            float distance = Mathf.Abs(currentTransform.position.y - child.position.y);
            float threshold = (currentTransform.rect.height * currentTransform.lossyScale.y) * 0.5f;

            if (distance < threshold)
            {
                placeholder.transform.SetSiblingIndex(child.GetSiblingIndex());
                break;
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isDragEnabled) return;

        // 1. 恢復視覺狀態
        targetScale = originalScale;
        targetAlpha = 1f;
        if (canvasGroup != null) canvasGroup.blocksRaycasts = true;

        // 2. 還原布局控制
        myLayoutElement.ignoreLayout = false;

        // 3. 將當前物件放在佔位符原本的位置
        currentTransform.SetSiblingIndex(placeholder.transform.GetSiblingIndex());
        
        // 4. 清理並保存排序
        placeholder.transform.SetParent(null);
        // Destroy is deferred to the end of the frame, so the placeholder is detached first to
        // drop it from the child list before the order is saved.
        Destroy(placeholder);
        if (AppManager.Instance != null)
        {
            // Saving happens after the final sibling order is set.
            AppManager.Instance.SaveOrderFromUI();
        }

        // Delaying the reset keeps isDraggingItem true for 0.1 s after release.
        Invoke(nameof(ResetDragFlag), 0.1f);
    }

    void ResetDragFlag()
    {
        isDraggingItem = false;
    }
}
