namespace GARVATRO.Device
{
    /// <summary>
    /// How a training drives a trainer that knows several modes (the FE-C modes): no mode, a
    /// basic resistance, a target power, the simulation of the course; Last stands for the mode
    /// used last.
    /// </summary>
    public enum OperationMode
    {
        None,
        BasicResistance,
        TargetPower,
        Simulation,
        Last
    }
}
