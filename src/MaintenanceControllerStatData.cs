using System;

/// <summary>
/// The maintenance controller of the machine that was repaired.
/// </summary>
[Serializable]
public class MaintenanceControllerStatData : AActionStatData
{
    public MaintenanceController Controller;

    public MaintenanceControllerStatData(MaintenanceController controller)
    {
        Controller = controller;
    }
}
