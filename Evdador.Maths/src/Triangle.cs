/*
 * Holds three side lengths and three angles that are set freely, and classifies the shape only by
 * exact equality of the sides; the angles take no part.
 */
namespace Evdador.Maths
{
  public class Triangle
  {
    private double m_sideA;

    public double SideA
    {
      get { return m_sideA; }
      set { m_sideA = value; }
    }
    private double m_sideB;
    public double SideB
    {
      get { return m_sideB; }
      set { m_sideB = value; }
    }
    private double m_sideC;
    public double SideC
    {
      get { return m_sideC; }
      set { m_sideC = value; }
    }
    private double m_angleX;
    public double AngleX
    {
      get { return m_angleX; }
      set { m_angleX = value; }
    }
    private double m_angleY;
    public double AngleY
    {
      get { return m_angleY; }
      set { m_angleY = value; }
    }
    private double m_angleZ;
    public double AngleZ
    {
      get { return m_angleZ; }
      set { m_angleZ = value; }
    }

    /// <summary>
    /// Comparisons are exact on doubles, so sides differing only by rounding count as different; an
    /// equilateral shape is also isosceles, and a new instance with all sides zero reports both.
    /// </summary>
    public bool IsScalene { get { return SideA != SideB && SideA != SideC && SideB != SideC; } }
    public bool IsIsosceles { get { return SideA == SideB || SideA == SideC || SideB == SideC; } }
    public bool IsEquilateral { get { return SideA == SideB && SideA == SideC && SideB == SideC; } }
  }
}
