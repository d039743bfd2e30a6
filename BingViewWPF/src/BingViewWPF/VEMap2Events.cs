namespace BingViewWPF
{
    /// <summary>
    /// Raised by VEMap2.CourseSelected with the course marker that was clicked on the globe.
    /// </summary>
    public delegate void CourseSelectedEventHandler(GARVATRO.BingView.CourseMarkerData data);

    /// <summary>
    /// Raised by VEMap2.CameraFlightMessage when a camera flight step starts: the line number and
    /// name for a flight along a line, otherwise empty.
    /// </summary>
    public delegate void CameraFlightEvent(string message);
}
