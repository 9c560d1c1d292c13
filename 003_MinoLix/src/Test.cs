/*
 * Test hooks for the config and UI systems. TestConfig round-trips an INI file and an XML file
 * under the writable Test folder: when a section is missing it creates and saves defaults,
 * otherwise it logs what it reads. It then copies the INI contents into the XML config and clears
 * every config held by the factory. The remaining static methods are UI handlers bound by
 * attribute to a view number and message id. They toggle fullscreen, open the dialog in view 3,
 * swap the background colour, hide the dialog, and realign views 3 and 4 together.
 */
using MinoLix.Core;
using MinoLix.Core.Config;
using MinoLix.Core.IO;
using MinoLix.UI;
using UnityEngine;

public static class Test
{
    /// <summary>
    /// On a first run neither file has its sections, so defaults are written. On a second run they
    /// are read back, and the INI is also saved as cpy.ini.
    /// </summary>
    static void TestConfig()
    {
        var strFolder = PathHelper.GetWritablePath("Test");
        PathHelper.CreateDirectory(strFolder);
        string strIni = PathHelper.GetWritablePath("Test/test.ini");

        var config0 = TSingleton<ConfigFactory>.Instance().Create<INIConfig>(strIni);
        var content0 = config0["MyContent"];
        if (content0 != null)
        {
            StaticLogger.Info(content0["GameLoopClass"]);
            // GetIntArray reports through its return value whether key "A" could be read as an
            // integer array; the array is only logged when it was.
            if (content0.GetIntArray("A", out int[] num))
            {
                StaticLogger.Info("Array count : {0}", num.Length);
                for (int i = 0; i < num.Length; i++)
                {
                    StaticLogger.Info("Array item {0} = {1}", i, num[i]);
                }
            }
            config0.Save(PathHelper.GetWritablePath("Test/cpy.ini"));
        }
        else
        {
            // Runs when MyContent is absent: creates the section with one key and saves it to the
            // same path, so the next run takes the read branch.
            content0 = config0.NewContent("MyContent");
            content0["GameLoopClass"] = "MainGameLoop";
            config0.Save(strIni);
        }

        string strXML = PathHelper.GetWritablePath("Test/test.xml");
        var config1 = TSingleton<ConfigFactory>.Instance().Create<XMLConfig>(strXML);
        var content1 = config1["MyContent0"];
        var content2 = config1["MyContent1"];
        // Both XML sections must exist for the read branch; if either is missing, both are rebuilt
        // and saved.
        if (content1 != null && content2 != null)
        {
            StaticLogger.Info(content1["key0"]);
            StaticLogger.Info(content2["key0"]);
        }
        else
        {
            content1 = config1.NewContent("MyContent0");
            content2 = config1.NewContent("MyContent1");
            content1["key0"] = "value0";
            content1["key1"] = "value1";
            content2["key2"] = "value2";
            content2["key0"] = "value0";
            config1.Save(strXML);
        }
        // The INI contents are merged into the XML config, saved as cpy.xml and loaded again
        // through the factory.
        config1.Copy(config0);
        config1.Save(PathHelper.GetWritablePath("Test/cpy.xml"));
        config1 = TSingleton<ConfigFactory>.Instance().Create<XMLConfig>(PathHelper.GetWritablePath("Test/cpy.xml"));
        content0 = config0["MyContent"];
        // Reads key "A" from the INI's MyContent a second time and logs it at warning level.
        if (content0 != null && content0.GetIntArray("A", out int[] num2))
        {
            StaticLogger.Warning("Array count : {0}", num2.Length);
            for (int i = 0; i < num2.Length; i++)
            {
                StaticLogger.Warning("Array item {0} = {1}", i, num2[i]);
            }
        }
        // Clears every config the factory holds, so a later Create on these paths starts fresh.
        TSingleton<ConfigFactory>.Instance().RemoveAll();
    }

    /// <summary>
    /// View 4, message 1: each press flips the parent view between fullscreen and windowed.
    /// </summary>
    [UIEvent(4, 1, UIEventType.LeftButtonDown)]
 	private static void OnChangeFullscreen(UIEvent e)
    {
        StaticLogger.Warning("switch fullscreen");
        e.parentView.fullscreen = !e.parentView.fullscreen;
    }

    [UIEvent(4, 2, UIEventType.LeftButtonDown)]
    private static void OnOpenDialog(UIEvent e)
    {
        StaticLogger.Warning("open dialog");
        // The cast turns the demo's own ViewType into the MinoLix.UI enum that Show expects; view
        // slot 3 is the dialog whose handlers follow.
        TSingleton<UIManager>.Instance().uiRoot[3].Show((MinoLix.UI.ViewType)ViewType.DialogView);
    }

    [UIEvent(4, 3, UIEventType.LeftButtonDown)]
    private static void OnChangeToBlueBackground(UIEvent e)
    {
        StaticLogger.Warning(e);
        // Any colour other than blue switches to blue, and blue switches to green, so repeated
        // presses alternate between the two.
        if (e.parentView.bgColor != UnityEngine.Color.blue)
        {
            e.parentView.bgColor = UnityEngine.Color.blue;
        }
        else
        {
            e.parentView.bgColor = UnityEngine.Color.green;
        }
    }

    //消息响应函数一定要记得用attribute标记好，view，消息号，消息类型
    [UIEvent(3, 1, UIEventType.LeftButtonDown)]
    private static void OnCloseDialog(UIEvent e)
    {
        // Message 1 of the dialog view hides the dialog that message 2 of view 4 opened.
        e.parentView.Hide();


    }

    /// <summary>
    /// Messages 2 to 6 of the dialog all share this handler, and e.msgId picks the alignment.
    /// </summary>
    [UIEvent(3, 2, UIEventType.LeftButtonClick)]
    [UIEvent(3, 3, UIEventType.LeftButtonClick)]
    [UIEvent(3, 4, UIEventType.LeftButtonClick)]
    [UIEvent(3, 5, UIEventType.LeftButtonClick)]
    [UIEvent(3, 6, UIEventType.LeftButtonClick)]
    private static void OnChangePosition(UIEvent e)
    {
        // View 4 and the dialog get the same alignment, so they move together. An unlisted msgId
        // changes neither.
        var dv = TSingleton<UIManager>.Instance().uiRoot[4];

        switch (e.msgId)
        {
            //处于左下角
            case 2:
                dv.alignment = AlignmentType.LeftBottom;
                e.parentView.alignment = AlignmentType.LeftBottom;
                break;
            //处于右下角
            case 3:
                dv.alignment = AlignmentType.Bottom;
                e.parentView.alignment = AlignmentType.Bottom;
                break;

            //处于中间
            case 4:
                dv.alignment = AlignmentType.Center;
                e.parentView.alignment = AlignmentType.Center;
                break;
            //处于左上角
            case 5:
                dv.alignment = AlignmentType.LeftTop;
                e.parentView.alignment = AlignmentType.LeftTop;

                break;
            //处于右上角
            case 6:
                dv.alignment = AlignmentType.RightTop;
                e.parentView.alignment = AlignmentType.RightTop;


                break;
        }

    }

}
