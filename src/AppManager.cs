/*
 * Keeps a list of exams, each a name plus an answer string with one character per question. It
 * lets the user create, edit, delete, reorder, import and export them, and step through one exam's
 * answers while a timer runs. The full list is saved as JSON in PlayerPrefs under SAVE_KEY.
 * LoadData rebuilds the home list from it through a pool of ExamButton objects that stays
 * index-aligned with allExams. Edits, progress changes and completion flags all go through
 * SaveData, and LoadData then refreshes the buttons. Three main panels are switched so that
 * exactly the requested one is active. DragController's static edit flag decides whether list
 * buttons check, delete and edit, or select items for batch export.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using System.Text;

// --- 核心定義 ---

[Serializable]
public class ExamData {
    public string examName;
    /// <summary>
    /// The answer string is stored uppercase with spaces and newlines removed, and each character
    /// is one question, so its length is the question count used by progress text, navigation and
    /// jump checks.
    /// </summary>
    public string answerKey;
    /// <summary>
    /// Zero-based index of the question last reached; the list shows it plus one, so a value of 4
    /// on a 20-character key reads "(5/20)".
    /// </summary>
    public int lastQuestionIndex = 0;
    public bool isFinished = false; // 目前的完成狀態

    /// <summary>
    /// Only the name and key are set here; progress starts at 0 and the finished flag at false from
    /// the field initializers.
    /// </summary>
    public ExamData(string name, string key) {
        examName = name;
        answerKey = key;
    }
}

// 儲存時使用的外殻
[Serializable]
public class SaveWrapper {
    /// <summary>
    /// JsonUtility needs an object at the root, so the list is wrapped in this type before it is
    /// saved and unwrapped after it is loaded.
    /// </summary>
    public List<ExamData> exams;
}

/// <summary>
/// There is a single live instance, set in Awake, and it is exposed through Instance; the panels,
/// popups and list items call its public OnClick_ handlers.
/// </summary>
public class AppManager : MonoBehaviour {
    private const int MAX_INACTIVE_BUTTONS = 5;
    /// <summary>
    /// The in-memory exam list. LoadData replaces it when valid saved data exists, and
    /// SaveOrderFromUI replaces it with the on-screen order.
    /// </summary>
    private List<ExamData> allExams = new List<ExamData>();
    private ExamData currentExam;
    /// <summary>
    /// Pooled list buttons; entry i displays allExams[i] after LoadData, and entries past the exam
    /// count are hidden until they are trimmed.
    /// </summary>
    private List<ExamButton> cachedButtons = new List<ExamButton>();
    private const string SAVE_KEY = "MyExamData";
    private const int NAME_LIMIT = 14; // 名稱字數上限
    [Header("UI 面板")]
    public GameObject homePanel;
    public GameObject creationPanel;
    public GameObject checkingPanel;

    [Header("輸入元件 (Creation Panel)")]
    public InputField nameInput;
    public InputField answerInput;

    [Header("核對元件 (Checking Panel)")]
    public Text answerDisplay;
    public Text questionIndexText;
    public Button nextButton;
    public Button prevButton;

    [Header("列表生成設定")]
    public Transform listContent;
    public GameObject examButtonPrefab;

    [Header("跳轉題目設定")]
    public GameObject jumpPopup;
    public InputField jumpInput;
    public Text textoutput;

    [Header("刪除確認視窗")]
    public GameObject deletePopup;
    public Text deleteMessageText;

    [Header("續看功能視窗")]
    public GameObject resumePopup;
    public Text resumeMessageText;

    // 目前正在編輯的試卷 (null 表示新增)
    private ExamData currentEditingExam;

    [Header("簡易計時器")]
    public Text simpleTimerText;
    /// <summary>
    /// Seconds counted while the checking timer runs; Update adds frame time, and
    /// OnApplicationPause adds the time spent in the background.
    /// </summary>
    private float timeElapsed;
    private bool isTimerRunning;
    /// <summary>
    /// Wall-clock time recorded when the app is paused, used to credit background time on resume.
    /// </summary>
    private DateTime timeAtPause;

    public Text textchange;
    public Text textedit;

    [Header("計時器按鈕 (圖片版)")]
    public Image stopButtonImage;
    public Sprite iconPlay;
    public Sprite iconPause;

    [Header("打勾按鈕圖片")]
    public Sprite iconChecked;
    public Sprite iconUnchecked;

    [Header("匯入功能")]
    public InputField importInputField;

    [Header("Finish Button UI")]
    public Image finishButtonImage;
    public Text finishButtonText;

    [Header("動態按鈕切換")]
    public GameObject addButton;
    public GameObject exportButtonGroup;

    [Header("批次匯出設定")]
    public List<ExamData> selectedExamsForExport = new List<ExamData>();

    /// <summary>
    /// Set by the first AppManager to wake; any later one destroys its own GameObject so a single
    /// manager handles the UI.
    /// </summary>
    public static AppManager Instance { get; private set; }
    private int currentQuestionIndex;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The list is loaded after the home panel is shown so the buttons are built into the visible
    /// list.
    /// </summary>
    void Start() {
        Screen.SetResolution(1080, 1920, false);
        selectedExamsForExport.Clear();
        UpdateActionButtons();
        ShowHome();
        LoadData();
        // Clearing first keeps a single formatting listener on the answer field, even if one was
        // also wired in the scene.
        answerInput.onValueChanged.RemoveAllListeners();
answerInput.onValueChanged.AddListener(OnAnswerValueChanged);
        if (nameHintText != null)
{
    // 把文字原本的顏色存起來
    defaultNameHintColor = nameHintText.color;
}
  

// The name field is left with no value-changed listeners.
if (nameInput != null)
  {
    // 這樣才會覆蓋掉原本可能存在的「聽到字才亮紅燈」的舊邏輯
    nameInput.onValueChanged.RemoveAllListeners();
}
    }
    /// <summary>
    /// Runs when DragController raises its mode event. In edit mode each list item hides its delete
    /// and edit buttons and shows its selection checkbox; outside edit mode the reverse applies.
    /// </summary>
    private void HandleDragModeChanged(bool isEditMode) {
        // 如果是編輯模式，則不顯示刪除鈕
        bool visible = !isEditMode;
if (textedit != null)
    {
        // 編輯模式顯示「管理」，否則顯示標題
        textedit.text = isEditMode ? "管理" : "MCcheck卷王";
    }
        // Only items that carry an ExamButton are touched, so other children of the list are
        // skipped.
        foreach (Transform child in listContent) {
            // 嘗試獲取按鈕組件
            ExamButton btn = child.GetComponent<ExamButton>();
            if (btn != null) {
                // 控制刪除鈕
                if (btn.deleteButton != null)
                    btn.deleteButton.gameObject.SetActive(visible);
                    // --- 匯出鈕一併控制 ---
            if (btn.exportButton != null)
                btn.exportButton.gameObject.SetActive(visible);

                if (btn.markButton != null)
                    btn.markButton.gameObject.SetActive(isEditMode);
            }
        }
        // Swaps the add button for the export group so the header matches the new mode.
        UpdateActionButtons(); 
    }
    /// <summary>
    /// Subscribing in OnEnable and unsubscribing in OnDisable keeps the static event from calling a
    /// disabled manager.
    /// </summary>
    private void OnEnable() {
    // 訂閱事件
    DragController.OnDragModeChanged += HandleDragModeChanged;
}

private void OnDisable() {
    // 取消訂閱，防止記憶體洩漏
    DragController.OnDragModeChanged -= HandleDragModeChanged;
}
    // --- 切換面板 ---
    void Update() {
    // The timer text only updates while the timer is running and the Text is assigned; the elapsed
    // total keeps any fractional second.
    if (isTimerRunning && simpleTimerText != null) {
        timeElapsed += Time.deltaTime;
        int currentSeconds = Mathf.FloorToInt(timeElapsed);

        // 關鍵：只有當秒數真的改變時，才去計算時間字串並更新 UI
        if (currentSeconds != lastTimerSeconds) {
            // lastTimerSeconds starts at -1, so the first running frame always writes the text.
            // After that, the string is rebuilt once per whole second; for example 3725 seconds
            // shows 01:02:05.
            lastTimerSeconds = currentSeconds;

            TimeSpan t = TimeSpan.FromSeconds(currentSeconds);
            simpleTimerText.text = t.ToString(@"hh\:mm\:ss");
        }
    }
    // Enter triggers one action only, in priority order: delete popup, then resume popup, then
    // jump popup, then the creation panel's final save or import.
    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
        
        // 1. 如果刪除確認框是開著的 -> 確定刪除
        if (deletePopup.activeSelf) {
            ConfirmDelete();
        }
        // 2. 如果續看詢問框是開著的 -> 確定續看
        else if (resumePopup.activeSelf) {
            ConfirmResume();
        }
        // 3. 如果跳轉題目框是開著的 -> 確定跳轉
        else if (jumpPopup.activeSelf) {
            ConfirmJump();
        }
        // 4. 如果是在「新增試卷」面板 -> 執行儲存/匯入
        // 我們直接檢查面板有沒有開啟，而不依賴按鈕是否啟用
        else if (creationPanel.activeSelf) {
            OnClick_FinalImport(); // 這是綁定按鈕的那支處理函式
        }
    }
}
/// <summary>
/// Each panel is set active only when it is the argument, so passing homePanel shows home and hides
/// the other two.
/// </summary>
private void SwitchMainPanel(GameObject activePanel) {
    if (homePanel != null) homePanel.SetActive(homePanel == activePanel);
    if (creationPanel != null) creationPanel.SetActive(creationPanel == activePanel);
    if (checkingPanel != null) checkingPanel.SetActive(checkingPanel == activePanel);
}
    void ShowHome() {
        SwitchMainPanel(homePanel); // 只打開首頁
    }

/// <summary>
/// A null currentEditingExam marks the save as creating a new exam; the fields are cleared and both
/// input-mode buttons are enabled.
/// </summary>
public void OnClick_OpenCreate() {
    currentEditingExam = null;
    SwitchMainPanel(creationPanel);
    json = false;
    if (textchange != null) textchange.text = "新增試卷";
    nameInput.text = "";
    answerInput.text = "";
    
    // 確保按鈕啟用
    if (keyboardModeButton != null) keyboardModeButton.GetComponent<Button>().interactable = true;
    if (jsonModeButton != null) jsonModeButton.GetComponent<Button>().interactable = true;
}

/// <summary>
/// Keeps a reference to the existing ExamData, so OnClick_ConfirmSave edits that object in place.
/// The mode buttons are disabled so the edit stays in manual entry.
/// </summary>
public void OpenEditExamWindow(ExamData data) {
    currentEditingExam = data; // 記錄當前正在編輯的試卷
    SwitchMainPanel(creationPanel);
    json = false;
    if (textchange != null) textchange.text = "編輯試卷";

    // --- 進入編輯模式時 ---
    nameInput.text = data.examName;
    answerInput.text = data.answerKey;

    // 關鍵：編輯已存在的試卷時，必須鎖定為手動輸入，防止污染預設數據
    if (keyboardModeButton != null) keyboardModeButton.GetComponent<Button>().interactable = false;
    if (jsonModeButton != null) jsonModeButton.GetComponent<Button>().interactable = false;
}

 /// <summary>
 /// Keeps up to MAX_INACTIVE_BUTTONS hidden buttons beyond the active ones.
 /// </summary>
 void TrimButtonPool(int activeDataCount) {
    // 留 5 個緩衝，其餘刪除
    if (cachedButtons.Count - activeDataCount > MAX_INACTIVE_BUTTONS) {
        // With 10 cached buttons and 3 exams, 10-3=7 exceeds 5, so the target is 8 and indices 9
        // and 8 are destroyed. With 8 cached buttons and 3 exams, nothing is removed.
        int targetCount = activeDataCount + MAX_INACTIVE_BUTTONS;
        for (int i = cachedButtons.Count - 1; i >= targetCount; i--) {
            if (cachedButtons[i] != null) {
                Destroy(cachedButtons[i].gameObject);
            }
            cachedButtons.RemoveAt(i);
        }
        Debug.Log($"已清理多餘按鈕，目前快取池大小降為：{cachedButtons.Count}");
    }
}
     /// <summary>
     /// Validates, then creates or updates an exam, saves, reloads the list and returns the
     /// creation UI to its default state.
     /// </summary>
     public void OnClick_ConfirmSave() {
    string name = nameInput.text.Trim();
    string rawInput = answerInput.text;

    // 清理：轉大寫並去掉空格與換行，確保存入資料庫是乾淨的
    string answers = rawInput.ToUpper().Replace(" ", "").Replace("\n", "");

    // Both errors can be collected so that a single tip lists every missing field.
    List<string> errorMessages = new List<string>();
    if (string.IsNullOrEmpty(name)) errorMessages.Add("• 未輸入試卷名稱");
    if (string.IsNullOrEmpty(answers)) errorMessages.Add("• 未輸入答案內容");

    if (errorMessages.Count > 0) {
        string fullError = "儲存失敗：\n" + string.Join("\n", errorMessages);
        ShowTip(fullError);
        return;
    }

    // 此時 answers 已經是不含空格的格式，直接存
    if (currentEditingExam == null) {
        // A new exam is added to the end of the list with progress 0.
        ExamData newExam = new ExamData(name, answers);
        allExams.Add(newExam);
    } else {
        currentEditingExam.examName = name;
        currentEditingExam.answerKey = answers;
        // Example: progress at index 9 with a new 6-character key becomes index 5, so
        // UpdateCheckingUI never indexes past the key.
        currentEditingExam.lastQuestionIndex = Mathf.Min(currentEditingExam.lastQuestionIndex, answers.Length - 1); // 答案變短時，進度不可超過最後一題
        currentEditingExam = null;
    }

    // Saving before loading means LoadData reads back the list that was just written and refreshes
    // every button.
    SaveData();
    LoadData();
    ShowTip("試卷儲存成功！");
    FinishActionAndSwitchPanel();
}

    public void OnClick_Cancel() {
        textchange.text = "新增試卷";
        importInputField.text = "";
        json = false;
        ShowHome();
    }
/// <summary>
/// Forward moves are saved at once. On the last question, the completion popup opens only if the
/// exam is not yet marked finished.
/// </summary>
public void OnClick_NextQuestion() {
    // 檢查：當前題號是否「不是」最後一題
    if (currentQuestionIndex < currentExam.answerKey.Length - 1) {
        // 這裡面是「不是」最後一題時才會進來的邏輯
        currentQuestionIndex++;
        currentExam.lastQuestionIndex = currentQuestionIndex;
        UpdateCheckingUI();
        SaveData();
    }
    else {
        // --- 進入到這裡，表示你絕對在最後一題了 ---
        // 如果尚未標記為完成，才彈出自訂視窗，避免重複彈跳
        if (!currentExam.isFinished) {
            // The popup leads to OnClick_ConfirmComplete or OnClick_CancelComplete.
            completeConfirmPopup.SetActive(true);
        }
    }
}
    /// <summary>
    /// Moving back changes only the current index; lastQuestionIndex is written on the next forward
    /// move or when leaving the checking panel.
    /// </summary>
    public void OnClick_PrevQuestion() {
        if (currentQuestionIndex > 0) {
            currentQuestionIndex--;
            UpdateCheckingUI();
        }
    }
    /// <summary>
    /// The text is set only when both the panel and its Text are assigned.
    /// </summary>
    public void ShowTip(string message) {
    if (tipPanel != null && tipText != null) {
        tipText.text = message;
        tipPanel.SetActive(true);
    }
}
    public void OnClick_CloseTip() {
    tipPanel.SetActive(false);
}
    /// <summary>
    /// Does nothing when no exam is open; otherwise it flips the flag, saves, and redraws the
    /// button colors and label.
    /// </summary>
    public void ToggleFinishedStatus() {
    if (currentExam == null) return;

    // 1. 切換狀態：如果原本是 true 變 false，反之亦然
    currentExam.isFinished = !currentExam.isFinished;

    // 2. 存檔
    SaveData();

    // 3. 更新按鈕外觀 (文字、顏色)
    UpdateFinishButtonUI();
}
    /// <summary>
    /// Reads DragController's static flag: edit mode shows the export group, and otherwise the add
    /// button is shown.
    /// </summary>
    private void UpdateActionButtons() {
    bool dragMode = DragController.isDragEnabled;

    // 1. 切換顯示狀態
    if (addButton != null) 
        addButton.SetActive(!dragMode); 
    
    if (exportButtonGroup != null) 
        exportButtonGroup.SetActive(dragMode);

    // 2. 控制圖層順序：確保「目前要看的那一個」最靠前
    // 這樣就算兩個物件重疊，也只會看到上面的那一個
    if (dragMode && exportButtonGroup != null) {
        // Moving the visible control to the last sibling draws it above any overlapping sibling.
        exportButtonGroup.transform.SetAsLastSibling(); // 放在圖層最頂部
    } else if (!dragMode && addButton != null) {
        addButton.transform.SetAsLastSibling();
    }
}
    /// <summary>
    /// Returns early when no exam is open or either UI element is missing. Finished shows a green
    /// background with white text; unfinished shows white with green text.
    /// </summary>
    public void UpdateFinishButtonUI() {
    if (currentExam == null || finishButtonImage == null || finishButtonText == null) return;

    // 定義綠色 (34C759)
    Color targetGreen;
    // If the hex string fails to parse, Unity's built-in green is used instead.
    if (!ColorUtility.TryParseHtmlString("#34C759", out targetGreen)) {
        targetGreen = Color.green;
    }

    if (currentExam.isFinished) {
        // --- 狀態：已完成 (綠底白字) ---
        finishButtonImage.color = targetGreen;
        finishButtonText.color = Color.white;
        finishButtonText.text = "✓ 已完成 (點擊取消)";
    } else {
        // --- 狀態：未完成 (白底綠字) ---
        finishButtonImage.color = Color.white;
        finishButtonText.color = targetGreen;
        finishButtonText.text = "標記為已完成";
    }
}
/// <summary>
/// Stops the timer, stores the current index as progress, saves, and reloads so the list's progress
/// text matches.
/// </summary>
public void OnClick_BackFromChecking()
{
    isTimerRunning = false;
    if (currentExam != null) {
        currentExam.lastQuestionIndex = currentQuestionIndex;
        SaveData();
    }
    LoadData();
    ShowHome();
}
    
    // 按鈕設定，讓 LoadData 也能呼叫
private void SetupExamButton(ExamButton script, ExamData data) {
    // Names longer than NAME_LIMIT are cut to 11 characters plus an ellipsis. A 20-character name
    // shows its first 11 characters and "…", while a 14-character name is shown whole.
    string titleToSet = data.examName;
    if (titleToSet.Length > NAME_LIMIT) {
        titleToSet = titleToSet.Substring(0, 11) + "…";
    }
    
    script.SetTitle(titleToSet);
    script.myData = data;
    
    // 進度文字
    if (script.progressText != null) {
        // Converts the zero-based progress to a one-based count for display.
        int currentNumber = data.lastQuestionIndex + 1;
        int totalQuestions = data.answerKey.Length;
        script.progressText.text = $"({currentNumber}/{totalQuestions})";
    }

// --- 狀態判斷 Start ---
    if (data.isFinished) {
        // 1. 顯示綠方塊
        if (script.greenBlock != null) script.greenBlock.SetActive(true);
        
        // 2. 半透明化
        Image btnImage;
        // Finished exams are drawn at 60% alpha on both the button image and the title; the else
        // branch restores full alpha, since pooled buttons are reused for other exams.
        if (script.mainButton.TryGetComponent<Image>(out btnImage)) {
            Color imgColor = btnImage.color;
            imgColor.a = 0.6f;
            btnImage.color = imgColor;
        }
        
        // 3. 文字變半透明
        if (script.titleText != null) {
            Color txtColor = script.titleText.color;
            txtColor.a = 0.6f;
            script.titleText.color = txtColor;
        }
    } 
    else {
        // 狀態：未完成 -> 直接恢復為實心
        if (script.greenBlock != null) script.greenBlock.SetActive(false);
        Image btnImage;
        if (script.mainButton.TryGetComponent<Image>(out btnImage)) {
            Color imgColor = btnImage.color;
            imgColor.a = 1f; // 恢復 100%
            btnImage.color = imgColor;
        }
        // 3. 文字恢復為實心
        if (script.titleText != null) {
            Color txtColor = script.titleText.color;
            txtColor.a = 1f; // 恢復 100%
            script.titleText.color = txtColor;
        }
    }
// --- 狀態判斷 End ---
    script.mainButton.onClick.RemoveAllListeners();
    // Buttons are pooled and set up again on every LoadData, so old listeners are removed first;
    // otherwise one click would run a handler once for every past setup.
    if(script.deleteButton != null) script.deleteButton.onClick.RemoveAllListeners();
    if(script.exportButton != null) script.exportButton.onClick.RemoveAllListeners();
    if(script.markButton != null) script.markButton.onClick.RemoveAllListeners();

    // The lambdas capture this call's data and script, so each click acts on the exam currently
    // bound to that button.
    script.mainButton.onClick.AddListener(() => StartChecking(data));
    
    // 設定刪除按鈕
    if (script.deleteButton != null) {
    script.deleteButton.onClick.AddListener(() => AskToDelete(data, script.gameObject));
    // 根據當前模式設定刪除鈕顯示
    script.deleteButton.gameObject.SetActive(!DragController.isDragEnabled);
}

    // --- 打勾按鈕設定 ---
    if (script.markButton != null) {
        // 1. 初始顯示：在編輯模式才顯示，且根據數據正確打勾
        script.markButton.gameObject.SetActive(DragController.isDragEnabled);
        // The checkbox image comes from the selection list, so a reload keeps the selected items
        // ticked.
        script.markImage.sprite = selectedExamsForExport.Contains(data) ? iconChecked : iconUnchecked;

        // 2. 切換選取：點擊打勾按鈕時觸發
        script.markButton.onClick.AddListener(() => {
            ToggleExamSelection(data, script);
        });
    }

// This button opens the edit window for the exam and is hidden in edit mode, as the delete button
// is.
if(script.exportButton != null) {
        script.exportButton.onClick.AddListener(() => {
            OpenEditExamWindow(data); 
        });

    // 根據當前模式設定匯出鈕顯示
    script.exportButton.gameObject.SetActive(!DragController.isDragEnabled);
}

}
    /// <summary>
    /// Clicks are ignored while dragging or in edit mode. An exam with saved progress above 0
    /// prompts to resume; otherwise checking starts at question 1.
    /// </summary>
    private void StartChecking(ExamData data) {
        // 如果正在拖曳，則不執行任何切換
        if (DragController.isDraggingItem || DragController.isDragEnabled) return;
        currentExam = data;
        
        // 檢查是否有做一半
        if (data.lastQuestionIndex > 0) {
            // AskToResume reads currentExam, so currentExam must be set before this call.
            AskToResume(); // 詢問是否續看
        } else {
            StartActualChecking(0); // 直接從第一題開始
        }
    }
/// <summary>
/// Reads currentQuestionIndex, so callers set the index before calling this.
/// </summary>
void UpdateCheckingUI() {
        string keys = currentExam.answerKey;
        // An empty key returns before indexing, which leaves the previous text on screen.
        if (keys.Length == 0) return;
        // The index must be below keys.Length; the navigation, jump and resume paths keep it
        // within 0 to Length-1.
        char currentKey = keys[currentQuestionIndex];

        answerDisplay.text = currentKey.ToString();
        
        // 更新頁碼文字
        if (questionIndexText != null) {
            questionIndexText.text = $"第 {currentQuestionIndex + 1} / {keys.Length} 題";
        }

        // 按鈕狀態
        if (prevButton != null) prevButton.interactable = (currentQuestionIndex > 0);
        if (nextButton != null) {
        // 檢查：當前題號是否是「最後一題」
        bool isLastQuestion = (currentQuestionIndex >= currentExam.answerKey.Length - 1);

        // On the last question the Next button stays active until the exam is finished, because
        // pressing it is how the completion popup opens.
        if (isLastQuestion) {
            // 如果是最後一題且「已完成」，則按鈕灰掉（因為沒路可走了）
            // 如果是最後一題但「沒完成」，則按鈕依然亮著
            nextButton.interactable = !currentExam.isFinished;
        } else {
            // 不是最後一題，按鈕一定要亮著讓它走
            nextButton.interactable = true;
        }
    }
}

    /// <summary>
    /// Writes the entire allExams list under SAVE_KEY and flushes PlayerPrefs to storage right
    /// away.
    /// </summary>
    public void SaveData() {
        SaveWrapper wrapper = new SaveWrapper { exams = allExams };
        string json = JsonUtility.ToJson(wrapper);
        PlayerPrefs.SetString(SAVE_KEY, json);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Rebuilds allExams from the order of the active list children, such as after a drag, and then
    /// persists it.
    /// </summary>
    public void SaveOrderFromUI() {
    List<ExamData> orderedList = new List<ExamData>();
    
    // 按照場景中 Content 底下的現有順序重新排列資料
    foreach (Transform child in listContent) {
        if (child.gameObject.activeSelf) {
            ExamButton btn = child.GetComponent<ExamButton>();
            if (btn != null) orderedList.Add(btn.myData);
        }
    }
    
    allExams = orderedList;
    // Sorting the pool by sibling index keeps cachedButtons[i] aligned with allExams[i] for the
    // next LoadData.
    cachedButtons = cachedButtons.OrderBy(b => b.transform.GetSiblingIndex()).ToList(); // 按鈕池跟著畫面順序
    SaveData(); // 執行真正的 JSON 存檔
}
/// <summary>
/// Marks the exam finished, saves, refreshes the list, closes the popup, and returns home with a
/// tip.
/// </summary>
public void OnClick_ConfirmComplete()
{
    if (currentExam != null) 
    {
        currentExam.isFinished = true;
        SaveData();
        LoadData(); // 刷新列表狀態
    }

    // 關閉確認視窗
    if (completeConfirmPopup != null) 
    {
        completeConfirmPopup.SetActive(false);
    }

    ShowTip("試卷已標記為完成");
    
    // ★ 確認後返回主頁
    ShowHome(); 
}

// 按下「取消(×)」或彈窗背景
public void OnClick_CancelComplete()
{
    // Closes the popup only; the exam stays on the last question and stays unfinished.
    if (completeConfirmPopup != null) 
    {
        completeConfirmPopup.SetActive(false);
    }
}

/// <summary>
/// When no valid saved data exists, allExams keeps its current contents. The loop runs up to the
/// larger of the two counts, so it can both create missing buttons and hide extra ones.
/// </summary>
void LoadData() {
        // A. 讀取所有存檔資料
        if (PlayerPrefs.HasKey(SAVE_KEY)) {
            string json = PlayerPrefs.GetString(SAVE_KEY);
            // A malformed or empty save yields no list, and the current list is kept.
            SaveWrapper wrapper = JsonUtility.FromJson<SaveWrapper>(json);
            if (wrapper != null && wrapper.exams != null) {
                allExams = wrapper.exams;
            }
        }

        // B. 根據數量管理按鈕
        for (int i = 0; i < Mathf.Max(allExams.Count, cachedButtons.Count); i++) {
            
            // 情況 1：我們需要這個按鈕來顯示資料
            if (i < allExams.Count) {
                // 如果快取池沒這個按鈕，就補一個新的
                if (i >= cachedButtons.Count) {
                    // A new button is needed only when the pool is shorter than the exam list, and
                    // it goes straight into the pool at index i.
                    GameObject newBtn = Instantiate(examButtonPrefab, listContent);
                    cachedButtons.Add(newBtn.GetComponent<ExamButton>());
                }

                // 啟用並設定按鈕
                cachedButtons[i].gameObject.SetActive(true);
                SetupExamButton(cachedButtons[i], allExams[i]); 
            }
            // 情況 2：按鈕多出來了，隱藏它
            else {
                // Extra buttons are hidden rather than destroyed so later loads can reuse them;
                // TrimButtonPool caps how many stay.
                cachedButtons[i].gameObject.SetActive(false);
            }
        }
        
        // 修剪冗餘按鈕
        TrimButtonPool(allExams.Count);

        // --- 強制按鈕回到最上方 ---
        UpdateActionButtons(); 
        // The action buttons are moved to the end again because newly created list items were
        // added after them.
        if (addButton != null && addButton.activeSelf) {
        addButton.transform.SetAsLastSibling();
        }
        if (exportButtonGroup != null && exportButtonGroup.activeSelf) {
        exportButtonGroup.transform.SetAsLastSibling();
    }
    }
    
/// <summary>
/// Removes the exam from the list, destroys the given button object, and saves.
/// </summary>
void DeleteExam(ExamData examToDelete, GameObject buttonObj) {
    allExams.Remove(examToDelete);     // 1. 從「資料清單」移除這張試卷
    Destroy(buttonObj);                // 2. 直接銷毀發出點擊事件的這個按鈕物件
    SaveData();                        // 3. 存檔
}

    // --- 其餘工具功能 ---

public void QuitApp() {
    Application.Quit();
}

/// <summary>
/// The input is cleared each time the window opens.
/// </summary>
public void OpenJumpWindow() {
    jumpPopup.SetActive(true);
    jumpInput.text = ""; 
}
   /// <summary>
   /// Empty input is ignored. Non-numeric input and out-of-range numbers each show their own
   /// message and leave the popup open.
   /// </summary>
   public void ConfirmJump() {
    // 如果輸入框是空的，直接返回
    if (string.IsNullOrEmpty(jumpInput.text)) return;

    int targetNo;
    // int.TryParse 會檢查字串是不是數字
    if (int.TryParse(jumpInput.text, out targetNo)) {
        // Users type one-based numbers: typing 3 gives index 2, which is accepted only if the key
        // has at least 3 characters.
        int targetIndex = targetNo - 1; // 轉換為索引值

        // 判斷 A：範圍內 -> 成功
        if (targetIndex >= 0 && targetIndex < currentExam.answerKey.Length) {
            currentQuestionIndex = targetIndex;
            UpdateCheckingUI();
            CloseJumpWindow();
        } 
        // 判斷 B：超出範圍 -> 提示
        else {
            textoutput.text = $"題號超出範圍，請重新輸入";
        }
    } 
    // 判斷 C：輸入的是文字或符號 -> 提示
    else {
        textoutput.text = "格式錯誤！請輸入數字";
    }
}
    /// <summary>
    /// The message text is cleared so an earlier error does not appear when the window opens again.
    /// </summary>
    public void CloseJumpWindow() {
        jumpPopup.SetActive(false);
        textoutput.text = "";
    }
// 【切換打勾狀態】
    public void ToggleExamSelection(ExamData data, ExamButton script)
    {
        // ExamData does not override equality here, so Contains and Remove match the same object
        // rather than equal contents.
        if (selectedExamsForExport.Contains(data))
        {
            selectedExamsForExport.Remove(data);  // 如果已勾，則取消
            script.markImage.sprite = iconUnchecked;
        }
        else
        {
            selectedExamsForExport.Add(data);    // 如果未勾，則選取
            script.markImage.sprite = iconChecked;
        }

        UpdateActionButtons(); // 更新按鈕顯示狀態
    }
    // 【取消選取】
    public void OnClick_CancelSelection()
    {
        selectedExamsForExport.Clear();
        UpdateActionButtons();
        LoadData(); // 重跑列表，讓所有打勾符號都恢復為空白圖檔
    }

// 【執行批次匯出】
    public void OnClick_BatchExport() {
    // Copies the selected exams to the clipboard as a bare JSON array with progress reset to 0,
    // then clears the selection.
    if (selectedExamsForExport.Count == 0) {
        ShowTip("尚未選取任何試卷");
        return;
    }

    // 轉換過程中的「暫存清單」
    List<ExternalExamFormat> exportList = new List<ExternalExamFormat>();

    // 遍歷勾選的試卷清單，將它們轉換為外部格式
    foreach (var exam in selectedExamsForExport)
    {
        ExternalExamFormat item = new ExternalExamFormat();
        item.name = exam.examName;
        item.answers = exam.answerKey;
        item.lastIndex = 0; // 匯出時重設為 0 (第一題)
        exportList.Add(item);
    }

    // 將暫存清單包裝並轉成 JSON
    ExternalExamWrapper wrapper = new ExternalExamWrapper { Items = exportList.ToArray() };
    // The second argument makes JsonUtility format the JSON with line breaks and indentation.
    string json = JsonUtility.ToJson(wrapper, true);

    // 移除 JSON 外層的大括號 { }，只留陣列 [ ... ]
    int startIndex = json.IndexOf("[");
    // JsonUtility cannot write a top-level array, so the wrapper is serialized and only the text
    // from the first '[' to the last ']' is kept. ImportDataFromJson reverses this by wrapping the
    // array again.
    int endIndex = json.LastIndexOf("]");
    GUIUtility.systemCopyBuffer = json.Substring(startIndex, endIndex - startIndex + 1);

    // The count is read here, before the selection is cleared.
    ShowTip($"匯出成功！\n已複製 {selectedExamsForExport.Count} 份試卷到剪貼簿。");
    
    // 取消選取並回到原狀
    selectedExamsForExport.Clear();
    // OnClick_CancelSelection clears the selection, updates the action buttons and reloads, which
    // resets every checkbox icon.
    OnClick_CancelSelection();
}

/// <summary>
/// Reloads after clearing so every checkbox shows as unchecked.
/// </summary>
public void ClearSelectionsAndRefresh()
    {
        selectedExamsForExport.Clear();
        LoadData();
    }

    /// <summary>
    /// The exam and its button are stored in the pending fields until the user confirms or cancels.
    /// </summary>
    public void AskToDelete(ExamData data, GameObject btnObj)
{
    // 記住要刪除的內容
    pendingExamData = data;
    pendingButtonObj = btnObj;
    
    // 顯示自訂面板
    deletePopup.SetActive(true);
    if (deleteMessageText != null) {
        deleteMessageText.text = "確定要刪除「" + data.examName + "」這份試卷嗎？";
    }
}

/// <summary>
/// Runs only when both pending values are set, and always closes the popup and clears the pending
/// values.
/// </summary>
public void ConfirmDelete()
{
    if (pendingExamData != null && pendingButtonObj != null)
    {
        // 1. 執行刪除
        allExams.Remove(pendingExamData);
        // The button is hidden rather than destroyed, so it stays in the pool; LoadData then binds
        // the pool to the shortened list.
        pendingButtonObj.SetActive(false);
        
        // 2. 存檔
        SaveData();
        LoadData();
    }

    // 3. 關閉彈窗並清除暫存
    CloseDeletePopup();
}

/// <summary>
/// Clearing the pending values keeps a later Enter press from deleting an earlier target.
/// </summary>
public void CloseDeletePopup()
{
    deletePopup.SetActive(false);
    pendingExamData = null;
    pendingButtonObj = null;
}
/// <summary>
/// Checking is refused in edit mode. Otherwise the checking panel opens at the given index, and the
/// timer restarts from zero in the running state.
/// </summary>
private void StartActualChecking(int targetIndex) {
    // 最終保險：如果正在拖曳中，不准進入核對面板
    if (DragController.isDragEnabled) return;
    SwitchMainPanel(checkingPanel);    
    // The index is set before UpdateCheckingUI, which reads it.
    currentQuestionIndex = targetIndex;
    // --- 計時器啟動 ---
    timeElapsed = 0f;     // 確保從 0 開始
    isTimerRunning = true; // 讓 Update() 裡的邏輯跑起來
    
    if (simpleTimerText != null) {
        simpleTimerText.gameObject.SetActive(true); // 進入核對面板時顯示計時器
        simpleTimerText.text = "00:00:00"; // 畫面初始化顯示
    }
    if (stopButtonImage != null) stopButtonImage.sprite = iconPause; // 確保按鈕是「暫停符號」 (||)
    UpdateCheckingUI();
    UpdateFinishButtonUI();
}
/// <summary>
/// Shows the saved progress as a one-based question number, so a stored index of 4 reads as
/// question 5.
/// </summary>
void AskToResume() {
    // 如果當下是編輯模式，強制取消彈窗
    if (DragController.isDragEnabled) return; 
    resumePopup.SetActive(true);
    if (resumeMessageText != null) 
        resumeMessageText.text = $"偵測到上次做到第 {currentExam.lastQuestionIndex + 1} 題，\n是否跳轉？";
}

/// <summary>
/// Resumes at the stored progress index.
/// </summary>
public void ConfirmResume() {
    resumePopup.SetActive(false);
    StartActualChecking(currentExam.lastQuestionIndex); // 跳轉到舊進度
}

public void CancelResume() {
    resumePopup.SetActive(false);
    // The reset stays in memory; it is written to storage by the next SaveData call, such as on
    // the next forward move or when leaving the checking panel.
    currentExam.lastQuestionIndex = 0; // 歸零
    StartActualChecking(0);           // 從頭開始
}

// 當應用程式暫停（按 Home 鍵）或恢復時觸發
void OnApplicationPause(bool pauseStatus) {
    // Background time counts only if the timer was running. For example, pausing at 10 seconds and
    // returning 30 seconds later gives about 40 seconds.
    if (!isTimerRunning) return; // 如果錶沒在跑，就不用管它
    if (pauseStatus) {
        // 【剛退出時】紀錄當前時間
        timeAtPause = DateTime.Now;
    } else {
        // 【回到 App 時】計算經過時間
        // .TotalSeconds 會把時間差轉成「浮點數秒」
        double secondsDiff = (DateTime.Now - timeAtPause).TotalSeconds;
        // 加到原本的計時變數裡面
        timeElapsed += (float)secondsDiff;
    }
}

/// <summary>
/// Only the running flag and the icon change; the elapsed time is kept, so resuming continues from
/// the same value.
/// </summary>
public void OnClick_ToggleTimer() {
    // 切換狀態
    isTimerRunning = !isTimerRunning;

    // 關鍵：只改變圖片
    if (stopButtonImage != null) {
        stopButtonImage.sprite = isTimerRunning ? iconPause : iconPlay;
    }
}
/// <summary>
/// Stops the timer at zero and shows the play icon so the next press starts it.
/// </summary>
public void OnClick_ResetTimer() {
    timeElapsed = 0f;
    isTimerRunning = false;
    
    if (simpleTimerText != null) simpleTimerText.text = "00:00:00";
    
    // 在歸零按鈕的點擊事件裡手動改回播放圖
    if (stopButtonImage != null) stopButtonImage.sprite = iconPlay;
}

// 加入一個布林值防止無限迴圈
private bool isUpdating = false;

// --- 核心格式化函式 ---
public void OnAnswerValueChanged(string currentText) 
{
    // Assigning answerInput.text below raises onValueChanged again; this flag makes that nested
    // call return at once.
    if (isUpdating) return;

    string formattedText = FormatAnswerString(currentText);

    // The field is rewritten only when the formatted text differs, which ends the change cycle.
    if (answerInput.text != formattedText) {
        isUpdating = true;

        // The caret is moved by the change in length. Typing a sixth character into "ABCDE" gives
        // "ABCDEF" with the caret at 6; the text becomes "ABCDE F" (7 characters), so the caret
        // moves to 7.
        int oldCaretPos = answerInput.caretPosition;
        int oldLen = answerInput.text.Length;
        
        // 將處理好的字串賦值給輸入框
        answerInput.text = formattedText;

        // 補正游標位置
        int newLen = formattedText.Length;
        answerInput.caretPosition = oldCaretPos + (newLen - oldLen);

        isUpdating = false;
    }
}


// --- 鍵盤按鈕專用函式 ---

// 1. 輸入函式
    public void OnClick_KeyboardInput(string charToAdd) 
    {
        // 取得目前游標位置
        int pos = answerInput.caretPosition;
        // Setting the text runs the formatting listener, so the length difference includes any
        // grouping space that was added. Inserting "F" at position 5 of "ABCDE" gives "ABCDE F",
        // so the caret moves to 5+2=7.
        int oldLen = answerInput.text.Length;
        
        // 在游標位置插入字符
        answerInput.text = answerInput.text.Insert(pos, charToAdd);
        
        // 游標移到插入的字元之後：用格式化後的長度差計算，不會有中英/全半形切換時的離散誤差
        answerInput.caretPosition = pos + answerInput.text.Length - oldLen;
    }

    // 2. 退格函式
    public void OnClick_KeyboardBackspace() 
    {
        // This removes the last character no matter where the caret is. Removing "F" from "ABCDE
        // F" leaves "ABCDE ", which the formatter shortens to "ABCDE".
        if (answerInput.text.Length > 0) {
            // 刪掉最後一個字元
            answerInput.text = answerInput.text.Substring(0, answerInput.text.Length - 1);
            
            // 關鍵：刪除字元後，我們也必須「手動」同步修正游標位置到末尾
            answerInput.caretPosition = answerInput.text.Length;
        }
    }

    // 3. [清除] 按鈕
    public void OnClick_KeyboardClear() 
    {
        answerInput.text = "";
    }

/// <summary>
/// Splits the cleaned, uppercased text into groups of five separated by single spaces, with no
/// trailing space. For example "abcdefghij" becomes "ABCDE FGHIJ".
/// </summary>
private string FormatAnswerString(string rawText) {
        // 1. 統一清理：去掉換行和既有空格，再轉大寫
        string clean = rawText.Replace(" ", "").Replace("\n", "").ToUpper();

        // 2. 進行分區
        System.Text.StringBuilder sb = new System.Text.StringBuilder(clean.Length + clean.Length / 5);
        // The capacity covers one space per five characters, so the builder does not grow.
        for (int i = 0; i < clean.Length; i++) {
            sb.Append(clean[i]);
            // The i != Length-1 check stops a space after a final complete group; "ABCDE" stays
            // "ABCDE".
            if ((i + 1) % 5 == 0 && i != clean.Length - 1) {
                sb.Append(" ");
            }
        }
        return sb.ToString();
    }
    // 再回到「整份匯出」
    // A. 匯出所有資料
public void ExportDataToClipboard() {
    // Uses the same wrapper-and-slice approach as OnClick_BatchExport to produce a bare array.
    List<ExternalExamFormat> exportList = new List<ExternalExamFormat>();
    foreach (var item in allExams) {
        exportList.Add(new ExternalExamFormat {
            name = item.examName,
            answers = item.answerKey,
            lastIndex = item.lastQuestionIndex // 帶入目前進度
        });
    }

    ExternalExamWrapper wrapper = new ExternalExamWrapper { Items = exportList.ToArray() };
    string json = JsonUtility.ToJson(wrapper, true);

    int startIndex = json.IndexOf("[");
    int endIndex = json.LastIndexOf("]");
    GUIUtility.systemCopyBuffer = json.Substring(startIndex, endIndex - startIndex + 1);
}

// B. 匯入資料
public void ImportDataFromJson(string jsonString) {
    // Expects a bare JSON array, as the export methods produce. New exams are appended after
    // existing ones with progress 0, even if the input carries a lastIndex.
    if (string.IsNullOrEmpty(jsonString)) return;

    try {
        // Wraps the array under the Items key that the export methods write, so JsonUtility can
        // read it into the wrapper type.
        string fakeWrapper = "{\"Items\":" + jsonString + "}";
        ExternalExamWrapper wrapper = JsonUtility.FromJson<ExternalExamWrapper>(fakeWrapper);

        if (wrapper != null && wrapper.Items != null) {
            foreach (var item in wrapper.Items) {
                ExamData newExam = new ExamData(item.name, item.answers);
                // The list is saved here but not redrawn; OnClick_FinalImport refreshes it
                // afterwards through FinishActionAndSwitchPanel.
                newExam.lastQuestionIndex = 0; // 匯入時自動重設進度
                
                allExams.Add(newExam);
            }
            SaveData();
            ShowTip("匯入成功！");
        }
    } catch (Exception e) {
        ShowTip("匯入失敗，請檢查 JSON 格式：" + e.Message);
    }
}
    // 單張匯出
    public void ExportSingleDataToClipboard(ExamData specificExam)
    {
        // Copies one exam as a one-item array with progress reset to 0, using the same
        // wrapper-and-slice method as the other exports.
        List<ExternalExamFormat> exportList = new List<ExternalExamFormat>();
        ExternalExamFormat item = new ExternalExamFormat();
        item.name = specificExam.examName;
        item.answers = specificExam.answerKey;
        item.lastIndex = 0; // 單張分享時進度歸零
        exportList.Add(item);

        ExternalExamWrapper wrapper = new ExternalExamWrapper { Items = exportList.ToArray() };
        string json = JsonUtility.ToJson(wrapper, true);

        int startIndex = json.IndexOf("[");
        int endIndex = json.LastIndexOf("]");
        GUIUtility.systemCopyBuffer = json.Substring(startIndex, endIndex - startIndex + 1);
    }
    [Header("錯誤提示文字")]
public Text nameHintText; // 錯誤訊息 Text
    // 顏色快取
private Color defaultNameHintColor;
    // --- 輔助函式：切換子面板 ---
 private void SwitchSubPanel(bool showPanel1) {
    // 分開判斷，不使用 else，確保「全關」與「打開其中一個」是獨立檢查
    if (panel1 != null) panel1.SetActive(showPanel1);
    // Exactly one of the two sub-panels is shown: panel1 when the argument is true, and panel2
    // otherwise.
    if (panel2 != null) panel2.SetActive(!showPanel1);
}
// --- UI 旗標控制區 ---
    private bool json;
    /// <summary>
    /// Toggled by editchange and copied into DragController's static edit flag.
    /// </summary>
    private bool isedit;
    // 用來記錄最後要刪掉的對象
    private ExamData pendingExamData = null;
    /// <summary>
    /// Set by AskToDelete and cleared by CloseDeletePopup; ConfirmDelete acts only when both are
    /// set.
    /// </summary>
    private GameObject pendingButtonObj = null;
    [Header("輸入模式切換按鈕")] // 請在 Inspector 拖入兩個按鈕
    public GameObject keyboardModeButton;
    public GameObject jsonModeButton;
    // 這兩個物件負責顯示不同的輸入方式
    public GameObject panel1;
    public GameObject panel2;
    // --- 旗標控制函式 ---
// 只負責決定寫入哪個儲存格 (旗標 1)
    public void jsontrue() {
        // Set when the JSON input mode is chosen. OnClick_FinalImport then imports from
        // importInputField instead of saving the manual fields.
        json = true;
    }

    public void jsonfalse() {
        json = false;
    }

    // --- 切換編輯(拖曳)模式 ---
    public void editchange() {
    // 切換狀態
    isedit = !isedit;
    
    // 將狀態寫入 DragController 控制是否可拖曳
    DragController.isDragEnabled = isedit;

}
    /// <summary>
    /// OnClick_Cancel clears the import text, resets the JSON flag and returns home. panel1 is then
    /// shown again for the next visit, and the list is reloaded.
    /// </summary>
    private void FinishActionAndSwitchPanel() {
    // 1. 清除現有的輸入內容與暫存
    OnClick_Cancel();
    // 2. 強制顯示 panel1，隱藏 panel2
    if (panel1 != null) panel1.SetActive(true);
    if (panel2 != null) panel2.SetActive(false);
    // 3. 重新載入列表
    LoadData();
}
// --- 最後按下完成按鈕的邏輯 ---
public void OnClick_FinalImport() {
    // 條件 1：必須處於 JSON 模式 (json == true)
    // 條件 2：JSON 輸入框裡面必須有文字 (importInputField 不為空)
    bool hasJsonText = false;
    // The import text is checked only in JSON mode.
    if (json) {
        hasJsonText = !string.IsNullOrEmpty(importInputField.text);
    }

    //  JSON 模式且有打字 -> 執行匯入
    if (json && hasJsonText) {
        // After the import the field is cleared, the UI is reset, and the mode returns to manual.
        ImportDataFromJson(importInputField.text);
        importInputField.text = "";
        FinishActionAndSwitchPanel();
        jsonfalse(); // 切換回手動模式
    } 
    //  JSON 模式但沒打字 -> 提示；非 JSON 模式 -> 手動儲存
    else {
        // 如果處於 JSON 模式但沒輸入，給一個提示，否則可能會讓人覺得「怎麼沒反應」
        if (json && !hasJsonText) {
            // In JSON mode with an empty field, only a tip is shown and the mode is reset; nothing
            // is saved.
            ShowTip("請輸入 JSON 內容");
            jsonfalse(); // 切換回手動模式
            return; // 停止執行
        }
        // In manual mode the name and answer fields are validated and saved.
        OnClick_ConfirmSave();
        jsonfalse(); // 切換回手動模式
    }
}

    /// <summary>
    /// Same reset as FinishActionAndSwitchPanel but without reloading the list, and panel1 and
    /// panel2 must be assigned.
    /// </summary>
    private void FinalizeUISelection() {
    // 清除輸入並回到原始 UI 狀態
    OnClick_Cancel();
    panel1.SetActive(true);
    panel2.SetActive(false);
}
    /// <summary>
    /// Starts at -1, a value no real second count can match, so the first timer frame always writes
    /// the text.
    /// </summary>
    private int lastTimerSeconds = -1; 
    [Header("提示視窗設定")]
public GameObject tipPanel;            // 提示框的面板物件
/// <summary>
/// ShowTip writes only when both tipPanel and tipText are assigned.
/// </summary>
public Text tipText;                   // 面板裡顯示文字的 Text
[Header("自動跳轉設定 (自訂按鈕版)")]
public GameObject completeConfirmPopup; // 全屏「暗色背板」面板
}
