namespace GARVATRO.Device
{
    /// <summary>
    /// The state a controller event reports for a button (ControllerEventArgs.State): 1 while its
    /// mask bit is set (pressed), 0 when released.
    /// </summary>
    public enum ControllerKeyState
    {
        UP = 0,
        DOWN = 1
    }
}
