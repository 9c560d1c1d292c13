/*
 * Test view for mouse and keyboard input and immediate-mode drawing. A left-button drag moves the
 * view by the pointer's delta. Right clicks add polygon points, or stop drawing when they land
 * near an existing point. The C key clears the points. Each render draws a fixed red quad, the
 * closed outline through the points, and a dashed yellow line from the last point to the mouse
 * while drawing. A click flag set by OnButtonClick makes Tick log at most 20 frames.
 */
using System.Collections.Generic;
using MinoLix;
using MinoLix.Core;
using MinoLix.UI;
using MinoLix.Core.IO;

using UnityEngine;
using System.Linq;




public class TestView : BaseView
{
    private List<Vector3> points { get; } = new List<Vector3>();

    /// <summary>
    /// The last pointer position seen during a drag; each move adds only the difference since then.
    /// </summary>
    private Vector3 vCurrent = Vector3.zero;
    bool bDragged = false;

    bool bDrawLineMode = false; // 是否画线模式

    protected override bool OnLButtonDown(Vector3 pos)
    {
        bDragged = true;
        vCurrent = pos;
        return true;
    }

    protected override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
    {
        if (bDragged)
        {
            StaticLogger.Info($"delta move {pos - vCurrent}");
            // Moving by the delta since the last event keeps the view under the pointer without
            // needing the start offset.
            this.localPosition += pos - vCurrent;
            vCurrent = pos;
            return true;
        }
        return false;
    }

    protected override bool OnLButtonUp(Vector3 pos)
    {
        if (bDragged)
        {
            bDragged = false;
            return true;
        }
        return false;
    }

    protected override void OnCreate()
    {
        Debug.Log("TestView OnCreate");
    }


    bool bClick = false;

    void OnButtonClick()
    {
        Debug.Log($"OnButtonClick {Time.frameCount}");
        bClick = true;
    }

    /// <summary>
    /// Limits the tick log to 20 lines once bClick is set; nothing resets it.
    /// </summary>
    int Maxxxx = 0;

    protected override void Tick(float fDeltaTime)
    {
        if (bClick && Maxxxx < 20)
        {
            Debug.Log($"tick {Time.frameCount}");
            Maxxxx++;
        }
    }

    protected override void OnRenderUI()
    {
        GLDraw.DrawQuad2D(new Vector3(50, 50), new Vector3(50, 100), new Vector3(100, 100), new Vector3(100, 50), Color.red);

        for (int i = 0; i < points.Count; i++)
        {
            // The modulo links the last point back to the first, closing the outline. With a
            // single point it draws a zero-length line.
            GLDraw.DrawLine2D(points[i], points[(i + 1) % (points.Count)], Color.white);
        }

        if (bDrawLineMode)
        {
            // After C clears the points, bDrawLineMode may still be true; this count check is what
            // stops the dashed line.
            if (points.Count > 0)
            {
                GLDraw.DrawDashLine2D(points.Last(), TSingleton<InputController>.Instance().GetMousePos(), Color.yellow, 5f);
            }
        }
    }


    protected override bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
    {
        // Consuming C on key down as well as key up keeps both halves of the keypress in this
        // view, while the clearing only happens on key up.
        if (key == KeyCode.C)
        {
            return true;
        }
        return false;
    }

    protected override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
    {
        if (key == KeyCode.C)
        {
            points.Clear();
            return true;
        }
        return false;
    }

    protected override bool OnRButtonDown(Vector3 pos)
    {

        if (!PointTest(pos))
            return false;

        // A right click within 5 units of an existing point ends draw mode without adding a point.
        // Any other click appends a point and turns draw mode on.
        var idx = points.FindIndex((point) => CGMath.IsSameVector(point, pos, 5f));

        if (idx >= 0)
        {
            bDrawLineMode = false;
        }
        else
        {
            points.Add(pos);
            this.bDrawLineMode = true;
        }

        return true;
    }

    protected override bool OnRButtonUp(Vector3 pos)
    {
        // Returns true for every position PointTest accepts and false for the rest.
        if (!PointTest(pos))
        {
            return false;
        }
        return true;
    }

}
