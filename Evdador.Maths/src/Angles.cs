/*
 * Converts between degrees and radians by fixed factors and derives lengths in isosceles
 * triangles; the pie-segment methods convert degrees first, then divide by the cosine of half the
 * apex angle.
 */
using System;

namespace Evdador.Maths
{
  public class Angles
  {

    public static double RadiansToDegrees(double radians)
    {
      return radians * 57.29577951308232;
    }
    public static double DegreesToRadians(double degrees)
    {
      return degrees * 0.017453292519943295;
    }

    /// <summary>
    /// CalculateExtendedIsoscelesTriangleSideFromPieSegment: Calculates the side of an extended isosceles that caps off a "pie" segment.
    /// </summary>
    /// <param name="angle">Angle in degrees</param>
    public static double CalculateExtendedIsoscelesTriangleSideFromPieSegment(double angle, double length)
    {
      return Angles.CalculateExtendedIsoscelesTriangleSideFromPieSegment(angle, true, length);
    }
    /// <summary>
    /// With angle 90 and length 1, half the angle is 45 degrees, so the result is 1/cos(45°) ≈
    /// 1.414; near 180 degrees the result grows without bound.
    /// </summary>
    public static double CalculateExtendedIsoscelesTriangleSideFromPieSegment(double angle, bool degrees, double length)
    {
      if(degrees)
      {
        angle = Angles.DegreesToRadians(angle);
      }

      // http://en.wikipedia.org/wiki/Pie_chart
      // http://en.wikipedia.org/wiki/Isosceles_triangle

      return length / Math.Cos(angle/2);
    }

    /// <summary>
    /// Legs ab=5 and base c=6 give 3·√(4/16) = 1.5; a base longer than 2·ab makes the square root
    /// NaN.
    /// </summary>
    public static double GetInscribedCircleRadiusFromIsoscelesTriangle(double ab, double c)
    {
      return c*(Math.Sqrt((2 * ab - c)/(2 * ab + c))/2);
    }
  }
}
