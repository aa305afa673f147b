using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Smooths a polyline by joining midpoints between control points with Bezier segments.
/// </summary>
public class BezierCurve2 : MonoBehaviour
{

    /// <summary>
    /// Curve based on bezier function with quadratic and cubic interpolation method
    /// </summary>
    /// 
    /// <param name = "controls">
    ///     Points coordinates wich are used to calculate the curve points
    /// </param>
    /// 
    /// <param name = "detail">
    ///     Interval [0, 1[: Determine the precision of the curve,
    ///     the lower the detail, the smoother is the curve
    ///</param>
    public static List<Vector2>
        getCurvePoints(List<Vector2> controls, float detail) {

        // si detail n'est pas dans [0, 1[ ce qui peut
        // entrainer une boucle infinie ou une erreur
        if(detail > 1 || detail < 0)
        {
            Debug.LogError("la valeur de «detail» doit être comprise entre [0, 1[");
        }
        // A detail of zero or less returns an empty list, because the loops below would never move
        // forward.
        if (detail <= 0)
        {
            return new List<Vector2>();
        }
            

        List<Vector2> curvePoints = new List<Vector2>();

        List<Vector2> controlsInPairs= new List<Vector2>();

        Vector2 A, B, C, D;
        // On démarre à l'indice 1, car l'indice 0 représente le point de départ de la courbe
        // que l'on inclut pas dans la variable «controls»
        // On arrete la boucle avant les deux derniers points (représentant les point d'arrivé), qui ne sont donc pas pris en compte
        // On avance de deux en deux, ce qui nous sort un tableau de la forme [D,B,C,D,B,C,...]
        for (int i = 1; i < controls.Count - 1; i += 2) {
            // Each group is the midpoint before a pair, the pair itself, and the midpoint after
            // it. That midpoint is shared with the next group, so joined segments meet with
            // matching slopes.
            controlsInPairs.Add(center(controls[i - 1], controls[i]));
            controlsInPairs.Add(controls[i]);
            controlsInPairs.Add(controls[i + 1]);
            if (i + 2 < controls.Count - 1) {
                controlsInPairs.Add(center(controls[i + 1], controls[i + 2]));
            }
        }
        // On avance de 4 en 4, puisque l'on a un point de control,
        // un point de controle et deux centres (un précedent, et un suivant)
        for (int i = 0; i < (controlsInPairs.Count - 2); i += 4) {
            A = controlsInPairs[i];
            B = controlsInPairs[i + 1];
            C = controlsInPairs[i + 2];
            // Lorsque l'on est au point d'arrivée, il n'existe pas de suivant
            // On remarque qu'il n'existe que deux éléments dans le tableau
            if (i + 3 > controlsInPairs.Count - 1) {
                // t runs from 0 up to but not including 1, so each segment leaves out its own end
                // point. The last point of the whole curve is never produced.
                for (float j = 0; j < 1; j += detail) {
                    curvePoints.Add(quadBezier(A, B, C, j));
                }
            }
            // Quand on est à un milieu
            else {
                D = controlsInPairs[i + 3];
                for (float j = 0; j < 1; j += detail) {
                    curvePoints.Add(cubicBezier(A, B, C, D, j));
                }
            }
        }
        return curvePoints;
    }

    public static Vector2 cubicBezier(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, float t)
    {
        return new Vector2(
            cubicBezierPoint(p1.x, p2.x, p3.x, p4.x, t),
            cubicBezierPoint(p1.y, p2.y, p3.y, p4.y, t)
        );
    }

    public static Vector2 quadBezier(Vector2 p1, Vector2 p2, Vector2 p3, float t)
    {
        return new Vector2(
            quadBezierPoint(p1.x, p2.x, p3.x, t),
            quadBezierPoint(p1.y, p2.y, p3.y, t)
        );
    }

    private static float cubicBezierPoint(float a0, float a1, float a2, float a3, float t)
    {
        // Standard Bernstein form: (1-t)^3, 3(1-t)^2 t, 3(1-t) t^2 and t^3 weight the four points.
        return Mathf.Pow(1-t, 3)*a0  + 3*Mathf.Pow(1-t, 2)*t*a1 + 3*(1-t)*Mathf.Pow(t, 2)*a2 + Mathf.Pow(t, 3)*a3;
    }
    private static float quadBezierPoint(float a0, float a1, float a2, float t)
    {
        return Mathf.Pow(1 - t, 2) * a0 + 2 * (1 - t) * t * a1 + Mathf.Pow(t, 2) * a2;
    }

    public static Vector2 center(Vector2 p1, Vector2 p2)
    {
        return new Vector2((p1.x + p2.x) / 2,(p1.y + p2.y) / 2);
    }
}
