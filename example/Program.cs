// The host's part of MCcheck卷王, in place of the Unity scene and player: builds what the scene holds,
// runs the player loop, passes typed input and prints the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the object tree that AppManager's fields point at, wires each button to an AppManager
/// method, and turns each console command into input, one frame through PlayerLoop and a text
/// picture of what is active.
/// </summary>
public class Scene : IDisposable
{
    public readonly GameObject root;
    public readonly AppManager app;
    /// <summary>
    /// Read by the default clock and restarted on each read, so each frame gets the time since the
    /// previous frame.
    /// </summary>
    readonly Stopwatch watch = Stopwatch.StartNew();
    /// <summary>
    /// While set, Run advances no frames until resume.
    /// </summary>
    bool paused;
    /// <summary>
    /// The indent of the last printed line when that line was only bracketed buttons, otherwise
    /// null; a following button line at the same indent is appended to it, so sibling buttons print
    /// on one row such as "[go] [close]".
    /// </summary>
    string row;

    // Seconds since the last frame: real time, unless a test sets its own.
    public Func<float> clock;

    public Scene()
    {
        // The first call measures the time since the stopwatch was created with this object.
        clock = () => { float dt = (float)watch.Elapsed.TotalSeconds; watch.Restart(); return dt; };
        // The drag flags are static, and a previous scene may have left them set.
        DragController.isDragEnabled = false;
        DragController.isDraggingItem = false;
        root = Make("canvas", null, 1080, 1920);
        root.transform.localPosition = new Vector3(540, 1920, 0);
        // AppManager is added while the root is inactive; the root is activated only after every
        // field of app is filled in, and a first frame runs then.
        root.SetActive(false);
        app = root.AddComponent<AppManager>();
        Transform r = root.transform;

        GameObject home = app.homePanel = Make("home", r);
        app.textedit = Label("title", home.transform, "MCcheck卷王", 60);
        Btn("manage", home.transform, app.editchange);
        Btn("exportAll", home.transform, app.ExportDataToClipboard);
        Btn("quit", home.transform, app.QuitApp);
        // The list is a ScrollRect whose content stacks its children vertically; AutoDisableScroll
        // gets the same three references.
        GameObject list = Make("list", home.transform, 1080, 1400);
        list.transform.localPosition = new Vector3(0, -300, 0);
        var scroll = list.AddComponent<ScrollRect>();
        scroll.viewport = (RectTransform)Make("viewport", list.transform, 1080, 1400).transform;
        scroll.content = (RectTransform)Make("content", scroll.viewport, 1080, 0).transform;
        scroll.content.gameObject.AddComponent<VerticalLayoutGroup>();
        var fit = list.AddComponent<AutoDisableScroll>();
        fit.scrollRect = scroll;
        fit.content = scroll.content;
        fit.viewport = scroll.viewport;
        Transform content = app.listContent = scroll.content;
        // The add button and the export group are children of the content too, so they scroll with
        // the exams; Items skips them because they carry no ExamButton.
        app.addButton = Btn("add", content, app.OnClick_OpenCreate, 150).gameObject;
        app.exportButtonGroup = Make("exportGroup", content, 1080, 150);
        Btn("batchExport", app.exportButtonGroup.transform, app.OnClick_BatchExport);
        Btn("cancelSelection", app.exportButtonGroup.transform, app.OnClick_CancelSelection);

        // The item prefab hangs under root but stays inactive, so Top and Show never pick it.
        GameObject item = app.examButtonPrefab = Make("exam", r, 1080, 150);
        item.SetActive(false);
        var exam = item.AddComponent<ExamButton>();
        exam.mainButton = Btn("main", item.transform, null);
        exam.mainButton.gameObject.AddComponent<Image>();
        exam.titleText = Label("name", item.transform, "", 60);
        exam.progressText = Label("progress", item.transform);
        exam.greenBlock = Make("greenBlock", item.transform);
        exam.greenBlock.AddComponent<Image>().sprite = Icon("green");
        exam.deleteButton = Btn("delete", item.transform, null);
        // The object named edit backs the exportButton field; "N.export" in Click goes through no
        // button at all.
        exam.exportButton = Btn("edit", item.transform, null);
        exam.markButton = Btn("mark", item.transform, null);
        exam.markImage = exam.markButton.gameObject.AddComponent<Image>();
        item.AddComponent<DragController>();
        app.iconChecked = Icon("checked");
        app.iconUnchecked = Icon("unchecked");

        GameObject create = app.creationPanel = Make("create", r);
        Transform c = create.transform;
        app.textchange = Label("heading", c, "新增試卷", 60);
        GameObject keys = app.panel1 = Make("keyboard", c), json = app.panel2 = Make("jsonPanel", c);
        app.keyboardModeButton = Btn("keyboardMode", c, () => { app.jsonfalse(); keys.SetActive(true); json.SetActive(false); }).gameObject;
        app.jsonModeButton = Btn("jsonMode", c, () => { app.jsontrue(); keys.SetActive(false); json.SetActive(true); }).gameObject;
        app.nameInput = Field("name", keys.transform);
        app.answerInput = Field("answers", keys.transform);
        // foreach gives each iteration its own letter, so each lambda sends its own key.
        foreach (string letter in new[] { "A", "B", "C", "D", "E" }) Btn(letter, keys.transform, () => app.OnClick_KeyboardInput(letter));
        Btn("backspace", keys.transform, app.OnClick_KeyboardBackspace);
        Btn("clear", keys.transform, app.OnClick_KeyboardClear);
        json.SetActive(false);
        app.importInputField = Field("json", json.transform);
        Btn("save", c, app.OnClick_FinalImport);
        Btn("cancel", c, app.OnClick_Cancel);

        Transform k = (app.checkingPanel = Make("check", r)).transform;
        app.questionIndexText = Label("number", k);
        app.answerDisplay = Label("answer", k, "", 200);
        app.simpleTimerText = Label("timer", k);
        app.stopButtonImage = Btn("toggleTimer", k, app.OnClick_ToggleTimer).gameObject.AddComponent<Image>();
        app.iconPlay = Icon("play");
        app.iconPause = Icon("pause");
        Btn("resetTimer", k, app.OnClick_ResetTimer);
        app.prevButton = Btn("prev", k, app.OnClick_PrevQuestion);
        app.nextButton = Btn("next", k, app.OnClick_NextQuestion);
        Btn("jump", k, app.OpenJumpWindow);
        Btn("back", k, app.OnClick_BackFromChecking);
        Button finish = Btn("finish", k, app.ToggleFinishedStatus);
        app.finishButtonImage = finish.gameObject.AddComponent<Image>();
        app.finishButtonText = Label("finishLabel", finish.transform);

        // Popups are made after the panels and start hidden; as later children of root, an open
        // popup wins over any panel in Top, and the tip, made last, wins over all.
        Transform p = Popup(app.jumpPopup = Make("jumpPopup", r));
        app.jumpInput = Field("number", p);
        app.textoutput = Label("message", p);
        Btn("go", p, app.ConfirmJump);
        Btn("close", p, app.CloseJumpWindow);
        p = Popup(app.deletePopup = Make("deletePopup", r));
        app.deleteMessageText = Label("message", p);
        Btn("yes", p, app.ConfirmDelete);
        Btn("no", p, app.CloseDeletePopup);
        p = Popup(app.resumePopup = Make("resumePopup", r));
        app.resumeMessageText = Label("message", p);
        Btn("yes", p, app.ConfirmResume);
        Btn("no", p, app.CancelResume);
        p = Popup(app.completeConfirmPopup = Make("completePopup", r));
        Btn("yes", p, app.OnClick_ConfirmComplete);
        Btn("no", p, app.OnClick_CancelComplete);
        p = Popup(app.tipPanel = Make("tip", r));
        app.tipText = Label("message", p);
        Btn("ok", p, app.OnClick_CloseTip);

        root.SetActive(true);
        // Uses the stopwatch clock even in tests, since an object initializer assigns clock only
        // after this constructor returns.
        Frame(clock());
    }

    static GameObject Make(string name, Transform parent, float width = 1080, float height = 1920)
    {
        var go = new GameObject(name);
        var rect = go.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(width, height);
        rect.SetParent(parent, false);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "", int fontSize = 40)
    {
        var label = Make(name, parent, 1080, 100).AddComponent<Text>();
        label.text = text;
        label.fontSize = fontSize;
        return label;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick, float height = 100)
    {
        var button = Make(name, parent, 1080, height).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static InputField Field(string name, Transform parent) => Make(name, parent, 1080, 100).AddComponent<InputField>();
    static Sprite Icon(string name) => new Sprite { name = name };

    // Typed text replaces the field's text and leaves the caret at its end.
    static void Type(InputField field, string text)
    {
        field.text = text;
        field.caretPosition = field.text.Length;
    }

    static Transform Popup(GameObject popup)
    {
        popup.SetActive(false);
        return popup.transform;
    }

    public void Frame(float deltaTime) => PlayerLoop.Frame(deltaTime);

    // One command of the example: acts, runs a frame and returns the screen.
    public string Run(string line)
    {
        // At most three parts, so text after the field name keeps its spaces; "type name  " trims
        // to two parts and types an empty string.
        string[] w = line.Trim().Split(' ', 3);
        switch (w[0])
        {
            case "click": if (!Click(w[1])) return $"no button {w[1]} to click\n"; break;
            // The field is looked up only inside the topmost panel or popup.
            case "type": Type(Find<InputField>(Top(), w[1]), w.Length > 2 ? w[2] : ""); break;
            // Any word after key presses Return.
            case "key": Input.Press(KeyCode.Return); break;
            case "drag": Drag(int.Parse(w[1]), int.Parse(w[2])); break;
            // Returns at once: no frame runs while paused.
            case "pause": paused = true; PlayerLoop.Pause(true); return "(paused)\n";
            // Restarting the stopwatch keeps the paused span out of the next frame's deltaTime.
            case "resume": paused = false; watch.Restart(); PlayerLoop.Pause(false); break;
            // Sleeps in real time; the following frame carries that time only with the default
            // clock, and "wait 0" just runs a frame.
            case "wait": Thread.Sleep((int)(float.Parse(w[1], CultureInfo.InvariantCulture) * 1000)); break;
            case "clipboard": return GUIUtility.systemCopyBuffer + "\n";
            // Only sets the quit flag; Main's loop checks it before reading the next line.
            case "quit": Application.Quit(); return "";
            default: return "commands: click NAME | click N.NAME | type NAME TEXT | key enter | drag I J | pause | resume | wait SECONDS | clipboard | quit\n";
        }
        // Every acting command is followed by a frame, so a key pressed for the next frame is seen
        // before the screen is printed.
        if (!paused) Frame(clock());
        return Show();
    }

    // NAME, or N.NAME for a button of the list's exam N; N.export shares exam N alone, which has no button of its own.
    // Only the topmost panel or popup takes clicks.
    bool Click(string name)
    {
        Transform scope = Top();
        string[] parts = name.Split('.');
        if (parts.Length == 2)
        {
            // N counts from 1 over active exam items in list order; an N out of range throws,
            // which Main reports.
            scope = Items().ElementAt(int.Parse(parts[0]) - 1);
            name = parts[1];
            // The exam must lie in the topmost panel's active tree, so an open popup blocks clicks
            // on the list.
            if (!Below(Top()).Contains(scope)) return false;
            if (name == "export") { app.ExportSingleDataToClipboard(scope.GetComponent<ExamButton>().myData); return true; }
        }
        Button button = Find<Button>(scope, name);
        // A missing or non-interactable button gives false, and Run prints that it cannot be
        // clicked.
        if (button == null || !button.interactable) return false;
        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// The last active child of root, so build order decides which panel or popup counts as on top.
    /// </summary>
    Transform Top() => root.transform.Cast<Transform>().Last(t => t.gameObject.activeSelf);

    IEnumerable<Transform> Items() => app.listContent.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.GetComponent<ExamButton>() != null);

    // The topmost active one of that name.
    static T Find<T>(Transform scope, string name) where T : Component =>
        Below(scope).Select(t => t.GetComponent<T>()).LastOrDefault(c => c != null && c.gameObject.name == name);

    /// <summary>
    /// Preorder walk that stops at any object with activeSelf false, so a hidden parent hides its
    /// whole subtree; Find's last match is therefore the one latest in tree order.
    /// </summary>
    static IEnumerable<Transform> Below(Transform t) =>
        t.gameObject.activeSelf ? new[] { t }.Concat(t.Cast<Transform>().SelectMany(Below)) : Enumerable.Empty<Transform>();

    // Presses item I, moves the pointer to where item J is, and releases.
    void Drag(int from, int to)
    {
        // Both centres are taken before the drag starts, so the target is where item J was at that
        // moment.
        var item = Items().ElementAt(from - 1);
        var drag = item.GetComponent<DragController>();
        Vector2 start = Centre(item), end = Centre(Items().ElementAt(to - 1));
        Input.mousePosition = start;
        drag.OnPointerDown(new PointerEventData { position = start });
        // Ten steps along y only, each with 16 ms of real sleep and a frame, so the drag code sees
        // gradual movement; from y 100 to 400, step 3 is at 190.
        for (int step = 1; step <= 10; step++)
        {
            Input.mousePosition = new Vector3(start.x, start.y + (end.y - start.y) * step / 10, 0);
            drag.OnDrag(new PointerEventData { position = Input.mousePosition });
            Thread.Sleep(16);
            Frame(clock());
        }
        drag.OnPointerUp(new PointerEventData { position = end });
    }

    /// <summary>
    /// Treats the transform's position as its top edge and drops half the rect height to reach the
    /// vertical middle.
    /// </summary>
    static Vector2 Centre(Transform t) => new Vector2(t.position.x, t.position.y - ((RectTransform)t).rect.height / 2);

    // The visible screen: texts, fields, buttons, icons; a list item on one line.
    public string Show()
    {
        var screen = new StringBuilder();
        foreach (Transform t in root.transform) Show(t, "", screen);
        return screen.ToString();
    }

    void Show(Transform t, string indent, StringBuilder screen)
    {
        if (!t.gameObject.activeSelf) return;
        bool item = t.GetComponent<ExamButton>() != null;
        // A list item prints as one line: its 1-based place among Items, then the parts of its
        // whole active subtree, as in "1. [main] Mock (3/5)"; its children are not walked again
        // below.
        string line = string.Join(" ", item ? Below(t).SelectMany(Parts).Prepend($"{Items().ToList().IndexOf(t) + 1}.") : Parts(t));
        if (t.parent == root.transform) line = $"== {t.gameObject.name} == {line}";
        // Inserted just before the line break that AppendLine wrote last, joining the previous
        // row.
        if (line.StartsWith('[') && row == indent) screen.Insert(screen.Length - Environment.NewLine.Length, " " + line);
        else if (line != "") screen.AppendLine(indent + line);
        // Objects that print nothing leave row as it was, so an empty object between two buttons
        // does not split their row.
        if (line != "") row = line.StartsWith('[') ? indent : null;
        if (!item) foreach (Transform child in t) Show(child, indent + "  ", screen);
    }

    static IEnumerable<string> Parts(Transform t)
    {
        // Empty texts print nothing; line breaks are flattened, and a text with alpha under 1 is
        // marked faded.
        if (t.TryGetComponent(out Text text) && text.text != "") yield return text.text.Replace("\n", " ") + (text.color.a < 1 ? " (faded)" : "");
        if (t.TryGetComponent(out InputField field)) yield return $"{t.gameObject.name}: [{field.text}]";
        if (t.TryGetComponent(out Button button)) yield return button.interactable ? $"[{t.gameObject.name}]" : $"[{t.gameObject.name} (disabled)]";
        // A sprite prints its name; without one, an image whose colour is not pure white prints as
        // hex, each channel times 255 and truncated, so r 0.5 gives 7F.
        if (t.TryGetComponent(out Image image) && image.sprite != null) yield return $"<{image.sprite.name}>";
        else if (image != null && (image.color.r < 1 || image.color.g < 1 || image.color.b < 1))
            yield return $"<#{(int)(image.color.r * 255):X2}{(int)(image.color.g * 255):X2}{(int)(image.color.b * 255):X2}>";
        if (t.TryGetComponent(out ScrollRect scroll)) yield return scroll.vertical ? $"(scrolls, at {scroll.verticalNormalizedPosition:0.00})" : "(does not scroll)";
        // A canvas group under 0.99 alpha is shown as lifted.
        if (t.TryGetComponent(out CanvasGroup lifted) && lifted.alpha < 0.99f) yield return "(lifted)";
    }

    /// <summary>
    /// Destroys the whole tree so that a following Scene starts without this one's objects.
    /// </summary>
    public void Dispose() => UnityEngine.Object.Destroy(root);
}

public static class Program
{
    public static void Main()
    {
        var scene = new Scene();
        Console.Write(scene.Show());
        string line;
        // Stops at end of input or once the app has asked to quit; a failing command prints its
        // text and the exception message, and the loop goes on.
        while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
            try { Console.Write(scene.Run(line)); }
            catch (Exception e) { Console.WriteLine($"{line}: {e.Message}"); }
    }
}
