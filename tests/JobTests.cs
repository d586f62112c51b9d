/*
 * Drives the example's Scene command by command, as a user at the console would, and checks the
 * printed screen, the clipboard and the raw PlayerPrefs file. Each test first calls one of the
 * Start overloads, which point PlayerPrefs at the test's own temporary file, optionally seed saved
 * exams there, and build a Scene with a fixed 0.02-second clock. Run then feeds commands and
 * returns the last screen. xUnit makes a fresh instance per test, so Dispose removes that test's
 * scene and file afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The drag flags and AppManager.Instance are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of JOBS.md, through the example's scene, then the rules they rest on.
public class JobTests : IDisposable
{
    /// <summary>
    /// A new random file name per instance, and so per test, so saved exams never leak from one
    /// test into another.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    Scene scene;

    // Starts (or restarts) the app on this test's own PlayerPrefs file.
    Scene Start()
    {
        // The old scene is destroyed first so its objects do not linger beside the new ones.
        // Setting the path also drops PlayerPrefs' cached values, so the new app reads the file
        // afresh; this is how a test simulates a restart.
        scene?.Dispose();
        PlayerPrefs.path = prefs;
        scene = new Scene { clock = () => 0.02f };
        return scene;
    }

    // Saved exams as a returning user has them: "name:answers[:progress][:done]".
    Scene Start(params string[] exams)
    {
        PlayerPrefs.path = prefs;
        // Only entries with three or more parts set progress, and four or more mark the exam
        // finished whatever the fourth part says: "Mock:ABCDE:2" saves name Mock, answers ABCDE
        // and lastQuestionIndex 2, while "Done:AB:1:done" also sets isFinished.
        PlayerPrefs.SetString("MyExamData", JsonUtility.ToJson(new SaveWrapper
        {
            exams = exams.Select(e => e.Split(':')).Select(e => new ExamData(e[0], e[1])
            { lastQuestionIndex = e.Length > 2 ? int.Parse(e[2]) : 0, isFinished = e.Length > 3 }).ToList()
        }));
        // Written to disk before Start, because Start resets the cache and the app then loads from
        // the file.
        PlayerPrefs.Save();
        return Start();
    }

    /// <summary>
    /// Every command runs a frame, but only the screen after the last one is returned.
    /// </summary>
    string Run(params string[] commands)
    {
        string screen = "";
        foreach (string command in commands) screen = scene.Run(command);
        return screen;
    }
    /// <summary>
    /// The exam list is stored as one JSON string inside the prefs object, so its quotes appear
    /// backslash-escaped in this text, which is why the assertions search for escaped keys.
    /// </summary>
    string Saved => File.Exists(prefs) ? File.ReadAllText(prefs) : "";

    public void Dispose()
    {
        scene?.Dispose();
        File.Delete(prefs);
    }

    [Fact]
    public void Start_ShowsHomeWithSavedExams()
    {
        // Saved index 2 shows as 3/5, one more than the index; a finished exam is faded and
        // carries the green block. Scene never calls SetResolution, so the 1080 by 1920 size comes
        // from the app's start-up.
        string screen = Start("Mock:ABCDE:2", "Done:AB:1:done").Show();
        Assert.Equal((1080, 1920), (Screen.width, Screen.height));
        Assert.Contains("== home == \n  MCcheck卷王", screen);
        Assert.Contains("1. [main] Mock (3/5)", screen);
        Assert.Contains("2. [main] Done (faded) (2/2) <green>", screen);
    }

    [Fact]
    public void CreateExam_SavesCleanAnswersOrRefusesMissingFields()
    {
        Start();
        Assert.Contains("新增試卷", Run("click add"));
        // Each missing field is listed; a name made of spaces counts as missing, and nothing
        // reaches the file until a save succeeds.
        Assert.Contains("儲存失敗： • 未輸入試卷名稱 • 未輸入答案內容", Run("click save"));
        Assert.Contains("儲存失敗： • 未輸入答案內容", Run("click ok", "type name 期中考", "click save"));
        Assert.Contains("儲存失敗： • 未輸入試卷名稱", Run("click ok", "type name  ", "type answers ab", "click save"));
        Assert.False(File.Exists(prefs));
        // Letters are upper-cased and shown in groups of five while the saved key has no spaces:
        // "ab cdef" shows ABCDE F and saves ABCDEF, six answers, so the new exam starts at 1/6.
        Assert.Contains("answers: [ABCDE F]", Run("click ok", "type name 期中考", "type answers ab cdef"));
        string screen = Run("click save");
        Assert.Contains("試卷儲存成功！", screen);
        Assert.Contains("1. [main] 期中考 (1/6)", screen);
        Assert.Contains(@"\""answerKey\"":\""ABCDEF\""", Saved);
    }

    [Fact]
    public void Keyboard_InsertsAtCaretKeepsGroupsBackspacesAndClears()
    {
        Start();
        // Six letters show as ABCDE A; Backspace removes the A together with the group space; a D
        // entered with the caret after "abcdeabc" gives ABCDE ABCD.
        Assert.Contains("answers: [ABCDE A]", Run("click add", "click A", "click B", "click C", "click D", "click E", "click A"));
        Assert.Contains("answers: [ABCDE]", Run("click backspace"));
        Assert.Contains("answers: [ABCDE ABCD]", Run("type answers abcdeabc", "click D"));
        Assert.Contains("answers: []", Run("click clear"));
    }

    [Fact]
    public void EditExam_ChangesItInPlace()
    {
        Start("Mock:ABCDE:4", "Other:AB");
        string screen = Run("click 1.edit");
        Assert.Contains("編輯試卷", screen);
        Assert.Contains("name: [Mock]", screen);
        Assert.Contains("answers: [ABCDE]", screen);
        // In edit mode both input-mode buttons are disabled. Saving replaces exam 1 in place, so
        // no third item appears, and its saved index 4 with only three answers now resumes on
        // question 3 of 3.
        Assert.Contains("[keyboardMode (disabled)] [jsonMode (disabled)]", screen);
        screen = Run("type name Final", "type answers abc", "click save");
        Assert.Contains("1. [main] Final (3/3)", screen);
        Assert.DoesNotContain("3.", screen);
        Assert.Contains("第 3 / 3 題", Run("click ok", "click 1.main", "click yes"));
    }

    [Fact]
    public void CheckAnswers_StepsSavesAndReturnsHome()
    {
        Start("Mock:ABC");
        string screen = Run("click 1.main");
        // The first question disables prev; moving to question 2 saves index 1 at once.
        Assert.Contains("第 1 / 3 題\n  A\n", screen);
        Assert.Contains("[prev (disabled)]", screen);
        screen = Run("click next");
        Assert.Contains("第 2 / 3 題\n  B\n", screen);
        Assert.Contains(@"\""lastQuestionIndex\"":1", Saved);
        Assert.Contains("第 1 / 3 題", Run("click prev"));
        // From question 1, two steps reach the last, and home then shows 3/3.
        Assert.Contains("1. [main] Mock (3/3)", Run("click next", "click next", "click back"));
    }

    [Fact]
    public void Resume_YesOpensSavedQuestionNoStartsOver()
    {
        Start("Mock:ABCDE:2");
        // Index 2 is offered as question 3; yes opens it, no starts at question 1, and home then
        // shows 1/5.
        Assert.Contains("偵測到上次做到第 3 題，", Run("click 1.main"));
        Assert.Contains("第 3 / 5 題\n  C\n", Run("click yes"));
        Run("click back", "click 1.main");
        Assert.Contains("第 1 / 5 題", Run("click no"));
        Assert.Contains("1. [main] Mock (1/5)", Run("click back"));
    }

    [Fact]
    public void Jump_GoesInRangeAndExplainsErrors()
    {
        Start("Mock:ABCDE");
        Run("click 1.main", "click jump");
        // For five questions both 6 and 0 are out of range and text is a format error; closing
        // clears the message, and go with an empty field leaves the popup as it was, with no
        // message.
        Assert.Contains("題號超出範圍，請重新輸入", Run("type number 6", "click go"));
        Assert.Contains("題號超出範圍，請重新輸入", Run("type number 0", "click go"));
        Assert.Contains("格式錯誤！請輸入數字", Run("type number x", "click go"));
        Assert.DoesNotContain("格式錯誤", Run("click close", "click jump"));
        Assert.Contains("== jumpPopup == \n  number: []\n  [go] [close]", Run("click go"));
        Assert.Contains("第 4 / 5 題\n  D\n", Run("type number 4", "click go"));
    }

    [Fact]
    public void Finish_AsksOnLastQuestionAndToggles()
    {
        Start("Mock:AB");
        // Next on the last question asks to complete instead of moving; no closes the popup, yes
        // marks the exam finished, returns home and shows a tip. Reopened, the finished exam has
        // next disabled and never asks again; its finish button takes the colour shown, and
        // toggling it saves isFinished false.
        Assert.Contains("== completePopup ==", Run("click 1.main", "click next", "click next"));
        Assert.DoesNotContain("completePopup", Run("click no"));
        string screen = Run("click next", "click yes");
        Assert.Contains("試卷已標記為完成", screen);
        Assert.Contains("1. [main] Mock (faded) (2/2) <green>", screen);
        screen = Run("click ok", "click 1.main", "click yes");
        Assert.Contains("[next (disabled)]", screen);
        Assert.Contains("<#34C759>\n    ✓ 已完成 (點擊取消)", screen);
        Assert.DoesNotContain("completePopup", Run("click next"));
        screen = Run("click finish");
        Assert.Contains("[finish]\n    標記為已完成", screen);
        Assert.Contains(@"\""isFinished\"":false", Saved);
    }

    [Fact]
    public void Timer_CountsPausesResetsAndAddsTimeAway()
    {
        Start("Mock:ABC");
        // Each Frame call is the only time that passes: 2.5 seconds shows 00:00:02, and a paused
        // timer ignores 5 more. Across pause and resume the fixed clock adds only 0.02 per frame,
        // yet the 1.1 seconds slept while paused still reach the timer, taking it from about 2.5
        // to 00:00:03. Reset zeroes and stops it, so 3 more seconds change nothing.
        Assert.Contains("00:00:00\n  [toggleTimer] <pause>", Run("click 1.main"));
        scene.Frame(2.5f);
        Assert.Contains("00:00:02", scene.Show());
        Assert.Contains("<play>", Run("click toggleTimer"));
        scene.Frame(5);
        Assert.Contains("00:00:02\n  [toggleTimer] <pause>", Run("click toggleTimer"));
        Run("pause");
        Thread.Sleep(1100);
        Assert.Contains("00:00:03", Run("resume"));
        Assert.Contains("00:00:00\n  [toggleTimer] <play>", Run("click resetTimer"));
        scene.Frame(3);
        Assert.Contains("00:00:00", scene.Show());
    }

    [Fact]
    public void Delete_AsksThenRemovesOrKeeps()
    {
        Start("A:AB", "B:AB");
        // The saved text is searched for the escaped name, so B is gone from the stored list, not
        // merely hidden.
        Assert.Contains("確定要刪除「B」這份試卷嗎？", Run("click 2.delete"));
        Assert.Contains("2. [main] B", Run("click no"));
        string screen = Run("click 2.delete", "click yes");
        Assert.DoesNotContain("2. [main]", screen);
        Assert.DoesNotContain(@"\""B\""", Saved);
    }

    [Fact]
    public void ManageMode_SwapsButtonsAndOpensNothing()
    {
        Start("A:AB");
        // Manage mode retitles home, replaces delete and edit with a tick box, hides add and shows
        // the export pair, and clicking an exam opens nothing; a second click restores everything.
        string screen = Run("click manage");
        Assert.Contains("管理", screen);
        Assert.Contains("1. [main] A (1/2) [mark] <unchecked>", screen);
        Assert.Contains("[batchExport] [cancelSelection]", screen);
        Assert.DoesNotContain("[add]", screen);
        Assert.StartsWith("== home ==", Run("click 1.main"));
        screen = Run("click manage");
        Assert.Contains("MCcheck卷王", screen);
        Assert.Contains("1. [main] A (1/2) [delete] [edit]", screen);
        Assert.Contains("[add]", screen);
    }

    [Fact]
    public void BatchExport_CopiesTickedExamsOrSaysNoneTicked()
    {
        Start("A:AB:1", "B:ABC", "C:ABCD");
        // With nothing ticked, batch export only warns. Ticking 2 twice unticks it, so A and C go
        // out in list order with lastIndex 0 although A had 1; ticks clear after export and on
        // cancel.
        Assert.Contains("尚未選取任何試卷", Run("click manage", "click batchExport"));
        Assert.Contains("3. [main] C (1/4) [mark] <checked>", Run("click ok", "click 1.mark", "click 2.mark", "click 2.mark", "click 3.mark"));
        Assert.Contains("匯出成功！ 已複製 2 份試卷到剪貼簿。", Run("click batchExport"));
        Assert.Equal("[{\"name\":\"A\",\"answers\":\"AB\",\"lastIndex\":0},{\"name\":\"C\",\"answers\":\"ABCD\",\"lastIndex\":0}]",
            JArray.Parse(GUIUtility.systemCopyBuffer).ToString(Newtonsoft.Json.Formatting.None));
        Assert.DoesNotContain("<checked>", scene.Show());
        Assert.DoesNotContain("<checked>", Run("click ok", "click 2.mark", "click cancelSelection"));
    }

    [Fact]
    public void Export_AllWithProgressOrOneFromStart()
    {
        Start("A:AB:1", "B:ABC:2");
        Run("click exportAll");
        // Export all keeps each saved index, while the single export of B gives 0.
        Assert.Equal(new[] { 1, 2 }, JArray.Parse(GUIUtility.systemCopyBuffer).Select(e => (int)e["lastIndex"]));
        Run("click 2.export");
        Assert.Equal("B:0", string.Join(",", JArray.Parse(GUIUtility.systemCopyBuffer).Select(e => $"{e["name"]}:{e["lastIndex"]}")));
    }

    [Fact]
    public void Import_AddsExamsOrExplainsBadInput()
    {
        Start("A:AB");
        // Empty and broken JSON both add nothing; a good import adds B at 1/3, its lastIndex 2 not
        // carried over.
        Assert.Contains("請輸入 JSON 內容", Run("click add", "click jsonMode", "click save"));
        string screen = Run("click ok", "click cancel", "click add", "click jsonMode", "type json [{\"name\":", "click save");
        Assert.Contains("匯入失敗，請檢查 JSON 格式：", screen);
        Assert.DoesNotContain("2. [main]", screen);
        screen = Run("click ok", "click add", "click jsonMode", "type json [{\"name\":\"B\",\"answers\":\"ABC\",\"lastIndex\":2}]", "click save");
        Assert.Contains("匯入成功！", screen);
        Assert.Contains("2. [main] B (1/3)", screen);
    }

    [Fact]
    public void Drag_ReordersLiftsAndSavesTheOrder()
    {
        Start("A:AB", "B:AB", "C:AB");
        // In manage mode, drag 1 3 leaves A last and still lifted on the screen of that same
        // frame, and 0.2 seconds of frames follow. Items sit four levels under home, hence the
        // eight-space indent; the order survives leaving manage mode, a trip to checking and a
        // restart.
        string screen = Run("click manage", "drag 1 3");
        Assert.Contains("1. [main] B", screen);
        Assert.Contains("2. [main] C", screen);
        Assert.Contains("3. (lifted) [main] A", screen);
        scene.Frame(0.2f);
        screen = Run("click manage", "click 1.main", "click back");
        Assert.Contains("1. [main] B (1/2) [delete] [edit]\n        2. [main] C (1/2) [delete] [edit]\n        3. [main] A", screen);
        Assert.Contains("1. [main] B (1/2) [delete] [edit]\n        2. [main] C (1/2) [delete] [edit]\n        3. [main] A", Start().Show());
    }

    [Fact]
    public void Drag_NearTheViewportEdgeScrollsTheList()
    {
        Start(Enumerable.Range(1, 10).Select(i => $"E{i}:AB").ToArray());
        // Ten items overflow the viewport and start at the top, 1.00; dragging the first to the
        // last moves the list away from the top.
        Assert.Contains("(scrolls, at 1.00)", Run("click manage"));
        Assert.DoesNotContain("(scrolls, at 1.00)", Run("drag 1 10"));
    }

    [Fact]
    public void Persistence_ExamsProgressAndFinishSurviveARestart()
    {
        Start();
        // Progress and the finished mark come back from the file after Start rebuilds the app: A,
        // left at index 1, shows 2/3, and B, confirmed complete on its last question, shows
        // finished.
        Run("click add", "click jsonMode", "type json [{\"name\":\"A\",\"answers\":\"ABC\"},{\"name\":\"B\",\"answers\":\"AB\"}]", "click save", "click ok");
        Run("click 1.main", "click next", "click back", "click 2.main", "click next", "click next", "click yes");
        string screen = Start().Show();
        Assert.Contains("1. [main] A (2/3)", screen);
        Assert.Contains("2. [main] B (faded) (2/2) <green>", screen);
    }

    [Fact]
    public void EnterKey_ConfirmsTheOpenPopupOrTheCreationPanel()
    {
        Start("A:ABCDE:1", "B:AB");
        // Enter confirms whatever is open: the delete popup, the resume question (index 1 gives
        // question 2), the jump number and the creation panel's save; with B deleted, the new C is
        // second.
        Assert.DoesNotContain("2. [main]", Run("click 2.delete", "key enter"));
        Assert.Contains("第 2 / 5 題", Run("click 1.main", "key enter"));
        Assert.Contains("第 4 / 5 題", Run("click jump", "type number 4", "key enter"));
        Assert.Contains("2. [main] C (1/2)", Run("click back", "click add", "type name C", "type answers ab", "key enter"));
    }

    [Fact]
    public void ScrollLock_ShortListStaysAtTopLongListScrolls()
    {
        Start(Enumerable.Range(1, 10).Select(i => $"E{i}:AB").ToArray());
        // After the drag the list scrolls; deleting two of ten leaves a list that fits, and one
        // more frame runs through wait 0 before the checks.
        Run("click manage", "drag 1 10");
        Assert.Contains("(scrolls, at", Run("click manage"));
        string screen = Run("click 1.delete", "click yes", "click 1.delete", "click yes", "wait 0");
        Assert.Contains("(does not scroll)", screen);
        Assert.Equal(0, ((RectTransform)scene.app.listContent).anchoredPosition.y);
    }

    [Fact]
    public void TitleFit_CutsLongNamesAndWideTitles()
    {
        // Twenty Latin letters are cut to eleven plus one ellipsis character, fourteen full-width
        // ones to ten plus three dots, and a short name is untouched.
        string screen = Start("ABCDEFGHIJKLMNOPQRST:AB", "一二三四五六七八九十壹貳參肆:AB", "短名:AB").Show();
        Assert.Contains("1. [main] ABCDEFGHIJK… (1/2)", screen);
        Assert.Contains("2. [main] 一二三四五六七八九十... (1/2)", screen);
        Assert.Contains("3. [main] 短名 (1/2)", screen);
    }

    [Fact]
    public void TipCancelAndQuit()
    {
        Start();
        // Ok closes the tip; cancel from JSON mode returns home, and the reopened panel's JSON
        // field is empty. Quit only sets a static flag, which is put back for the tests that
        // follow.
        Assert.DoesNotContain("== tip ==", Run("click add", "click save", "click ok"));
        Assert.StartsWith("== home ==", Run("click jsonMode", "type json [1]", "click cancel"));
        Assert.Contains("json: []", Run("click add"));
        Run("click cancel", "click quit");
        Assert.True(PlayerLoop.quitRequested);
        PlayerLoop.quitRequested = false;
    }

    [Fact]
    public void ButtonPool_KeepsAtMostFiveSpares()
    {
        // Eight exams with seven deleted leave one visible item and five spares under the list
        // content, six ExamButton objects in all, counted whether active or not.
        Start(Enumerable.Range(1, 8).Select(i => $"E{i}:AB").ToArray());
        for (int i = 0; i < 7; i++) Run("click 1.delete", "click yes");
        Assert.Equal(6, scene.app.listContent.Cast<Transform>().Count(t => t.GetComponent<ExamButton>() != null));
        Assert.Contains("1. [main] E8", scene.Show());
    }
}
