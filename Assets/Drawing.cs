/*
 * Draws a straight line in immediate-mode GUI by stretching and rotating a 1x1 texture. The
 * shorter overloads fill in GUI.contentColor and a width of 1. The Rect overloads use the rect's
 * top-left and bottom-right corners as the endpoints.
 */
using UnityEngine;

public class Drawing {

    public static Texture2D lineTex;

    public static void DrawLine(Rect rect)
    {
        Drawing.DrawLine(rect, GUI.contentColor, 1);
    }

    public static void DrawLine(Rect rect, Color color)
    {
        Drawing.DrawLine(rect, color, 1);
    }

    public static void DrawLine(Rect rect, float width)
    {
        Drawing.DrawLine(rect, GUI.contentColor, width);
    }

    public static void DrawLine(Rect rect, Color color, float width)
    {
        Drawing.DrawLine(new Vector2(rect.x, rect.y), new Vector2(rect.x + rect.width, rect.y + rect.height), color, width);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB)
    {
        Drawing.DrawLine(pointA, pointB, GUI.contentColor, 1);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color)
    {
        Drawing.DrawLine(pointA, pointB, color, 1);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB, float width)
    {
        Drawing.DrawLine(pointA, pointB, GUI.contentColor, width);
    }

    public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width)
    {
        Matrix4x4 matrix = GUI.matrix;

        // Creates the shared texture on first use and keeps it for later calls.
        if (!lineTex)
        {
            lineTex = new Texture2D(1, 1);
        }

        Color savedColor = GUI.color;

        GUI.color = color;

        // Vector3.Angle returns an unsigned angle from 0 to 180. GUI y grows downward, so the
        // angle is negated when B lies above A. Example: from A(0,0) to B(10,10) gives +45° and a
        // length of about 14.1.
        float angle = Vector3.Angle(pointB - pointA, Vector2.right);

        if (pointA.y > pointB.y)
        {
            angle = -angle; 
        }
        // Stretches the 1x1 quad to the line length on x and the width on y, around a pivot at A
        // shifted half a pixel down.
        GUIUtility.ScaleAroundPivot(new Vector2((pointB - pointA).magnitude, width), new Vector2(pointA.x, pointA.y + 0.5f));

        GUIUtility.RotateAroundPivot(angle, pointA);
        GUI.DrawTexture(new Rect(pointA.x, pointA.y, 1, 1), lineTex);

        // Restores the saved GUI matrix and color so later GUI drawing is not transformed or
        // tinted.
        GUI.matrix = matrix;
        GUI.color = savedColor;
    }
}
