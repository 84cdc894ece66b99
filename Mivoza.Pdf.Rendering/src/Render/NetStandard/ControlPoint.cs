namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Holds a pair of doubles, each read and written through one property.
	/// </summary>
	internal class ControlPoint
	{

    private double _autoHideWidth;
    private double _listener;

    internal ControlPoint()
    {
    }

    internal ControlPoint(double autoHideWidth, double listener)
    {
      _autoHideWidth = autoHideWidth;
      _listener = listener;
    }

    internal double ListMemory
    {
      get
      {
        return _autoHideWidth;
      }
      set
      {
        _autoHideWidth = value;
      }
    }

    internal double CloseBitmap
    {
      get
      {
        return _listener;
      }
      set
      {
        _listener = value;
      }
    }
  }
}
