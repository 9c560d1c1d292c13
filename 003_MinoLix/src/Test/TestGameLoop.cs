/*
 * Test game loop. Init loads the UI skin configuration from streaming assets in a coroutine, then
 * shows the top menu, sets the menu alignment and builds a cube test model. A second coroutine
 * checks once per frame until the model's mesh root exists, then attaches a Y-axis rotator to it.
 */
using System.Collections;
using UnityEngine;
using MinoLix.Core;
using MinoLix.UI;
using alteNex.selroRex;
using MinoLix.Game;
using MinoLix.Core.IO;

namespace MinoLix.Test
{
    public class TestGameLoop : BaseGameLoop
    {
        public override void Init()
        {
            base.Init();
            string filePath = PathHelper.GetStreamAssetPath("Config/UISkin.xml");
            systemRoot.StartCoroutine(InitRoot(filePath));
        }

        IEnumerator InitRoot(string xmlPath)
        {
            // Waits for the asynchronous UI configuration to finish before uiRoot is read on the
            // next line.
            yield return TSingleton<UIManager>.Instance().InitConfigurationAsync(xmlPath);

            // test:
            UIRoot root = TSingleton<UIManager>.Instance().uiRoot;
            if(null != root)
            {
                var topMenu = root[(int)ViewIndex.TopMenu];
                topMenu.alignment = AlignmentType.Top;
                topMenu.Show(ViewType.Default);

                var bottomMenu = root[(int)ViewIndex.BottomMenu];
                bottomMenu.alignment = AlignmentType.Top;
            }
            // test end.

            // test model
            EditorModel model = (new GameObject("TestModel")).AddComponent<EditorModel>() as EditorModel;
            model.isAutoBuild = true;
            model.AddBrush<Brush>(BrushType.Additive, BuilderType.Cube, null);
            systemRoot.StartCoroutine(AddRotationY(model));
        }

        IEnumerator AddRotationY(EditorModel model)
        {
            var root = model.GetMeshRoot();
            // Yielding 0 resumes on the next frame; the loop repeats until GetMeshRoot returns
            // non-null.
            while(null == root)
            {
                yield return 0;
                root = model.GetMeshRoot();
            }
            root.AddComponent<RotationAroundY>();
        }
    }
}
