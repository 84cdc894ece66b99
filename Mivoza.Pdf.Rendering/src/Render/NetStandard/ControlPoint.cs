/*
 * Stores a mutable pair of double coordinates, X and Y, which stay zero with the parameterless
 * constructor or take the two constructor arguments in that order.
 */
namespace Mivoza.Pdf.Render.NetStandard
{
	internal class ControlPoint
	{

    private double _x;
    private double _y;

    internal ControlPoint()
    {
    }

    internal ControlPoint(double autoHideWidth, double listener)
    {
      _x = autoHideWidth;
      _y = listener;
    }

    internal double X
    {
      get
      {
        return _x;
      }
      set
      {
        _x = value;
      }
    }

    internal double Y
    {
      get
      {
        return _y;
      }
      set
      {
        _y = value;
      }
    }
  }
}
