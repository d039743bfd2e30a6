namespace PELLERIX.Chart.DX
{
    /// <summary>
    /// The side of the plot an Axis sits on.
    /// </summary>
    public enum AxisOrientation
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
