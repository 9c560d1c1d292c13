/*
 * Checks of DefaultProperty and of the 2D view's coordinate conversions. The DefaultProperty tests
 * make the main scene in a fresh ProgramRoot and run one frame. They then compare DefaultProperty
 * either with DefaultProperty.xml or with a plan the House has just saved. WithSavedDefaults
 * clears the static material-name fields that reading a plan sets, so no later test sees them. The
 * last test builds a Draw2DView on its own after EngineHost.Reset.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using MinoLix.Core;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class PiecesTests
    {
        [Fact]
        public void DefaultPropertyReadsItsValuesFromDefaultPropertyXml()
        {
            using var root = new ProgramRoot();
            Assert.Null(Player.Program.MakeScene("main"));
            // One frame runs after the scene is made and before any value is read. The test
            // expects DefaultProperty to be loaded by then.
            EngineHost.RunFrame();
            XmlDocument doc = new XmlDocument();
            doc.Load(Application.streamingAssetsPath + "/Config/DefaultProperty.xml");
            // Paths are relative to the Root element. A missing node makes SelectSingleNode return
            // null, so InnerText throws a NullReferenceException.
            Func<string, string> value = path => doc.SelectSingleNode("Root/" + path).InnerText;

            Assert.Equal(float.Parse(value("DefaultProperty/WALL_THICKNESS")), DefaultProperty.WALL_THICKNESS);
            Assert.Equal(float.Parse(value("DefaultProperty/MIN_FLOOR_HEIGHT")), DefaultProperty.MIN_FLOOR_HEIGHT);
            // The size is stored as three comma-separated numbers, read in order as x, y and z.
            float[] door = Array.ConvertAll(value("DefaultProperty/SINGLE_DOOR_SIZE").Split(','), float.Parse);
            Assert.Equal(new Vector3(door[0], door[1], door[2]), DefaultProperty.SINGLE_DOOR_SIZE);
            // A unit of "m" gives a ratio of 1; any other unit gives 1000.
            Assert.Equal(value("DefaultProperty/UNIT") == "m" ? 1 : 1000, DefaultProperty.UNIT_RATIO);
            Assert.Equal("FullScreen", value("DefaultProperty/CURRENT_RESOLUTION"));
            // The file's "FullScreen" resolution is expected to read as (-1, -1).
            Assert.Equal(new Vector2(-1, -1), DefaultProperty.VCURRENT_RESOLUTION);
            // GetRenderInfo returns an object array. Each element is cast to string and compared
            // with the comma-split text. A key the file lacks gives null, as the next assert
            // checks.
            Assert.Equal(value("RenderInfo/Hray_N_2").Split(','), Array.ConvertAll(DefaultProperty.GetRenderInfo("Hray_N_2"), o => (string)o));
            Assert.Null(DefaultProperty.GetRenderInfo("Hray_N_99"));
        }

        // The main scene's plan saved, and its default materials read back in; the names read
        // are forgotten again afterwards, as a new start would have them.
        static void WithSavedDefaults(Action check)
        {
            using var root = new ProgramRoot();
            Assert.Null(Player.Program.MakeScene("main"));
            EngineHost.RunFrame();
            string file = Path.Combine(root.Path, "plan.xml");
            Assert.True(TSingleton<House>.Instance().SaveXml(file));
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            try
            {
                // Reads the saved plan's Default node back into DefaultProperty and the House.
                DefaultProperty.SerializeIn(doc, doc.SelectSingleNode("Root/Default"));
                check();
            }
            finally
            {
                // This runs in finally, so the fields are cleared even when the check fails. The
                // names must match private static fields: a renamed field makes GetField return
                // null and SetValue throw.
                foreach (string name in new[] { "m_strFloorMaterial", "m_strCeilMaterial", "m_strWallMaterial", "m_strAreaMaterial", "m_strDropCeilingMaterial" })
                    typeof(DefaultProperty).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        [Fact]
        public void APlansDefaultMaterialsAreReadBackUnderTheirOwnNames()
        {
            WithSavedDefaults(() =>
            {
                Assert.Equal(DefaultProperty.DROPCEILING_MATERIAL.Name, TSingleton<House>.Instance().DropCeilingMaterial);
                Assert.Null(TSingleton<House>.Instance().AreaMaterial);
            });
        }

        [Fact]
        public void ADefaultMaterialsFileNameFindsTheMaterialOfThatName()
        {
            WithSavedDefaults(() =>
            {
                Material ceiling = DefaultProperty.GetDefaultMaterialFromResource(DefaultProperty.CEILING_MATERIAL.Name).material;
                // Looking up by the file name "Ceiling.mat" must return the same Material instance
                // that the resource lookup by name returned.
                Assert.Same(ceiling, DefaultProperty.GetDefaultMaterial("Ceiling.mat"));
            });
        }

        [Fact]
        public void Draw2DViewConvertsBetweenScreenAndMetersBothWays()
        {
            EngineHost.Reset();
            Draw2DView view = EngineHost.CreatePlaceholder("Draw2DCanvas").AddComponent<Draw2DView>();
            Draw2DModel model = new Draw2DModel();
            view.Draw2DModel = model;
            // With the model initialised to (400, 300), that screen point is the plan origin, as
            // the last assert shows.
            model.Init(new Vector2(400, 300));
            model.SetPixelScale(0.5f);
            float ppm = model.GetPixelPerMeter();
            Assert.True(ppm > 0);

            // Plan Y grows upward, screen Y the other way.
            Vector2 screen = view.MeterToScreen(new Vector2(2, 3));
            // With p pixels per metre, the plan point (2, 3) maps to (400 + 2p, 300 − 3p). For
            // example, p = 50 gives (500, 150). Converting back must return (2, 3) within 1e-4.
            Assert.True(Vector2.Distance(new Vector2(400 + 2 * ppm, 300 - 3 * ppm), screen) < 1e-3f);
            Assert.True(Vector2.Distance(new Vector2(2, 3), view.ScreenToMeter(screen)) < 1e-4f);
            Assert.Equal(Vector2.zero, view.ScreenToMeter(new Vector2(400, 300)));
        }
    }
}
